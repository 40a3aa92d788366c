using System;
using System.Windows;
using System.Windows.Controls;
using Photooptimizer.classes;
using Photooptimizer.classes.utils;
using Uri = Peru.Uri;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Collections;

namespace Photooptimizer
{
    public partial class myTreeview : UserControl
    {
        public myTreeview()
        {
            InitializeComponent();
        }
        public TreeViewItemEx FindItemWithUri(ItemContainerGenerator itemContainerGenerator, ICollection items, Uri uri, bool bSearchInSubElems, out TreeViewItem treeViewItem)
        {
            if (uri == null)
            {
                treeViewItem = null;
                return null;
            }

            // Only items whose containers are already generated are examined, and items without a
            // container are skipped.
            foreach (TreeViewItemEx subitem in items)
            {
                //depending on your data type, the actual collection item might be a TreeViewItem or something else.
                TreeViewItem testTvi = itemContainerGenerator.ContainerFromItem(subitem) as TreeViewItem;
                if (testTvi != null)
                {
                    if (subitem.uri != null)
                    {
                        if (subitem.uri.Equals(uri))
                        {
                            treeViewItem = testTvi;
                            return subitem;
                        }

                        // For file URIs, a subtree is entered only if its URI is a base of the
                        // target, which prunes unrelated branches.
                        if (common.uriHasScheme(subitem.uri, "file"))
                        {
                            if (!subitem.uri.IsBaseOf(uri))
                                continue;
                        }
                        if (bSearchInSubElems)
                        {
                            // Children are loaded synchronously. The ItemsSource binding is then
                            // refreshed so the placeholder collection is replaced. UpdateLayout
                            // makes the child containers exist before recursing.
                            subitem.EnsureChildrenInitialized();
                            testTvi.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();

                            testTvi.IsExpanded = true;

                            TreeView.UpdateLayout();

                            TreeViewItemEx found = FindItemWithUri(testTvi.ItemContainerGenerator, testTvi.Items, uri, true, out treeViewItem);

                            if (found != null)
                            {
                                // The recursion may return a found item without a container, so
                                // the container is looked up at this level.
                                if (treeViewItem == null)
                                    treeViewItem = testTvi.ItemContainerGenerator.ContainerFromItem(found) as TreeViewItem;
                                return found;
                            }

                            // The branch is collapsed again when the target was not found beneath
                            // it.
                            testTvi.IsExpanded = false;

                            TreeView.UpdateLayout();
                        }
                    }
                }
            }

            treeViewItem = null;

            return null;
        }
       public TreeViewItemEx FindItem(ItemContainerGenerator itemContainerGenerator, ICollection items, TreeViewItem searchItem)
        {
        // Maps a container back to its data item, searching depth first through generated
        // containers only.
        foreach (TreeViewItemEx item in items)
        {
            //depending on your data type, the actual collection item might be a TreeViewItem or something else.
            TreeViewItem testTvi = itemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (testTvi != null)
            {
               if (testTvi == searchItem) {
                  return item;
               }

               TreeViewItemEx found = FindItem(testTvi.ItemContainerGenerator, testTvi.Items, searchItem);
               if (found != null) {
                  return found;
               }
            }
         }

         return null;
      }

      /// <summary>
      /// Searches the treeview (including subitems) to find a
      /// specific item instance
      /// </summary>
      /// <param name="uri">The Data object to search for</param>
      public TreeViewItemEx FindItemWithUri(Uri uri, out TreeViewItem treeViewItem)
        {
            return FindItemWithUri(this.TreeView.ItemContainerGenerator, this.TreeView.Items, uri, true, out treeViewItem);
        }

      /// <summary>
      /// Searches the treeview (including subitems) to find the uiobject for a
      /// specific item instance
      /// </summary>
      /// <param name="item">The Data object to search for</param>
      public TreeViewItem FindItem(TreeViewItemEx item)
      { 
          return this.FindItem(this.TreeView.ItemContainerGenerator, this.TreeView.Items, item);
      }

      /// <summary>
      /// Searches the treeview (including subitems) to find a
      /// specific item instance
      /// </summary>
      /// <param name="dataItem">The Data object to search for</param>
      private TreeViewItem FindItem(ItemContainerGenerator itemContainerGenerator, ICollection items, TreeViewItemEx dataItem)
        {
         //depending on your data type, the actual collection item might be 
         //a TreeViewItem or something else containing the TreeViewItem.
         TreeViewItem searchItem = itemContainerGenerator.ContainerFromItem(dataItem) as TreeViewItem;
         // Checks this level directly before descending into generated child containers.
         if (searchItem != null) {
            return searchItem;
         }

         foreach (TreeViewItemEx item in items)
         {
            //depending on your data type, the actual collection item might be a TreeViewItem or something else.
                TreeViewItem parentTvi = itemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (parentTvi != null)
                {
                    searchItem = FindItem(parentTvi.ItemContainerGenerator, parentTvi.Items, dataItem);
                    if (searchItem != null) {
                        return searchItem;
                    }
                }
            }

         return null;
      }

      public void ExpandItem(TreeViewItemEx item)
      {
         // Only top-level items are looked up here. A nested item has no container in the root
         // generator, so nothing happens for it.
         TreeViewItem viewItem = TreeView.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
         if (viewItem != null)
         {
            viewItem.IsExpanded = true;
         }
      }

      private void TreeView_Expanded(object sender, RoutedEventArgs e)
      {
         // Expanded bubbles up from nested items, so OriginalSource is the item that was actually
         // expanded.
         TreeViewItem item = e.OriginalSource as TreeViewItem;
         if (item != null)
         {
            TreeViewItemEx tviItem = FindItem(TreeView.ItemContainerGenerator, TreeView.Items, item);
            if (tviItem != null)
            {
               // Starts the asynchronous load. The Children change notification then replaces the
               // placeholder.
               tviItem.EnsureChildrenLoaded();
            }
         }
      }
    }
}
