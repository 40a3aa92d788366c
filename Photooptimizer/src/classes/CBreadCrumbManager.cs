/*
 * Shows the path of a folder tree item as a breadcrumb trail and turns breadcrumb clicks back into
 * tree selections. SetCurrentFolder walks from the given tree item up through its parents, builds
 * one breadcrumb item per level, and hands them to the control root first. Each breadcrumb keeps
 * its tree item in UserData, and both event handlers read it from there. A mouse-down selects that
 * folder through MainWindow.Instance, and the context menu lists the folder's children, each of
 * which can be selected the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Security;
using System.Security.Permissions;

using Common;
using Common.FilesystemTreeview;

namespace Photooptimizer.classes
{
    public class CBreadCrumbManager
    {
        /// <summary>
        /// Receives every trail built by SetCurrentFolder; each breadcrumb item is also created as
        /// a child of this control.
        /// </summary>
        private Common.BreadCrumbControl m_BreadCrumbControl;
        /// <summary>
        /// Applied as TextStyle to every breadcrumb item; it may be null if the caller passed null.
        /// </summary>
        private Style m_itemFontStyle = null;

        public CBreadCrumbManager(Common.BreadCrumbControl breadCrumbControl, Style itemFontStyle)
        {
            m_itemFontStyle = itemFontStyle;
            m_BreadCrumbControl = breadCrumbControl;
        }

        /// <summary>
        /// Replaces the whole trail on every call with new items and new handler subscriptions. For
        /// a folder Trips under Photos under a drive root, the loop collects Trips, Photos and then
        /// the root. A null argument yields an empty list.
        /// </summary>
        public void SetCurrentFolder(TreeViewItemEx treeViewItem)
        {
            List<BreadCrumbControlItem> items = new List<BreadCrumbControlItem>();
            TreeViewItemEx item = treeViewItem;
            while (item != null)
            {
                DefaultBreadCrumbControlItem bitem = new DefaultBreadCrumbControlItem(m_BreadCrumbControl);
                bitem.UserData = item;
                bitem.PopulateContextMenu += breadCrumb_PopulateContextMenu;
                bitem.MouseDownEventHandler += breadCrumb_MouseDownHandler;
                bitem.ItemText = item.Header;
                bitem.ItemIcon = item.Icon;
                bitem.TextStyle = m_itemFontStyle;
                items.Add(bitem);

                item = item.Parent;
            }
            // The walk runs from leaf to root, so reversing puts the root first and the current
            // folder last.
            items.Reverse();
            m_BreadCrumbControl.SetItemsAnimation(items);
        }

        /// <summary>
        /// Items of another type, or items whose UserData is not a tree item, are ignored without
        /// error.
        /// </summary>
        private void breadCrumb_MouseDownHandler(BreadCrumbControlItem sender)
        {
            if (!(sender is DefaultBreadCrumbControlItem))
            {
                return;
            }
            TreeViewItemEx tvi = ((DefaultBreadCrumbControlItem)sender).UserData as TreeViewItemEx;
            if (tvi == null)
            {
                return;
            }
            MainWindow.Instance.onTreenodeSelected(tvi);
        }

        /// <summary>
        /// Assumes args.Item is a DefaultBreadCrumbControlItem whose UserData is a tree item, which
        /// holds for every item SetCurrentFolder creates; the direct cast and dereference fail
        /// otherwise.
        /// </summary>
        private void breadCrumb_PopulateContextMenu(BreadCrumbControlItem sender, BreadCrumbControlPopulateListArgs args)
        {
            DefaultBreadCrumbControlItem item = (DefaultBreadCrumbControlItem)args.Item;
            TreeViewItemEx tvi = item.UserData as TreeViewItemEx;
            // A folder that was never expanded still holds only its loading placeholder.
            tvi.EnsureChildrenInitialized();
            foreach (TreeViewItemEx fItem in tvi.Children)
            {
                System.Windows.Controls.MenuItem menuItem;
                // Each click lambda captures its own copy, so every menu entry selects the child
                // it shows.
                TreeViewItemEx selectedItem = fItem;
                menuItem = new System.Windows.Controls.MenuItem();
                menuItem.Header = fItem.Header;
                menuItem.Icon = new System.Windows.Controls.Image { Source = fItem.Icon };
                menuItem.Click += (s, e) =>
                {
                    MainWindow.Instance.onTreenodeSelected(selectedItem);
                };
                args.ContextMenu.Items.Add(menuItem);
            }
        }
    }
}
