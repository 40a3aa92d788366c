// Stand-in of the breadcrumb items of the maker's Common library (Common.FilesystemTreeview): an item shows an
// icon and a text, which report a mouse down, and an arrow that opens a drop-down menu filled by its owner.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Common.FilesystemTreeview
{
    public delegate void BreadCrumbControlItemMouseDown(BreadCrumbControlItem sender);

    public delegate void BreadCrumbControlPopulateList(BreadCrumbControlItem sender, BreadCrumbControlPopulateListArgs args);

    public class BreadCrumbControlItem : ContentControl
    {
    }

    public class BreadCrumbControlPopulateListArgs : EventArgs
    {
        public BreadCrumbControlPopulateListArgs(BreadCrumbControlItem item, ContextMenu contextMenu)
        {
            Item = item;
            ContextMenu = contextMenu;
        }

        public BreadCrumbControlItem Item { get; }

        /// <summary>The drop-down menu; it opens if the handlers add items.</summary>
        public ContextMenu ContextMenu { get; }
    }

    public class DefaultBreadCrumbControlItem : BreadCrumbControlItem
    {
        private readonly Image m_Icon = new Image { Width = 16, Height = 16, Margin = new Thickness(2, 0, 2, 0) };
        private readonly TextBlock m_Text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBlock m_Arrow = new TextBlock
        {
            Text = "\u203A",
            Margin = new Thickness(4, 0, 4, 0),
            VerticalAlignment = VerticalAlignment.Center
        };

        public DefaultBreadCrumbControlItem(BreadCrumbControl owner)
        {
            Owner = owner;
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(m_Icon);
            panel.Children.Add(m_Text);
            panel.Children.Add(m_Arrow);
            Content = panel;
            m_Icon.MouseLeftButtonDown += OnItemMouseDown;
            m_Text.MouseLeftButtonDown += OnItemMouseDown;
            m_Arrow.MouseLeftButtonDown += OnArrowMouseDown;
        }

        public event BreadCrumbControlPopulateList PopulateContextMenu;

        public event BreadCrumbControlItemMouseDown MouseDownEventHandler;

        public BreadCrumbControl Owner { get; }

        public object UserData { get; set; }

        public string ItemText
        {
            get { return m_Text.Text; }
            set { m_Text.Text = value; }
        }

        public ImageSource ItemIcon
        {
            get { return m_Icon.Source; }
            set { m_Icon.Source = value; }
        }

        /// <summary>The style of the item's text (a TextBlock).</summary>
        public Style TextStyle
        {
            get { return m_Text.Style; }
            set { m_Text.Style = value; }
        }

        private void OnItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            MouseDownEventHandler?.Invoke(this);
            e.Handled = true;
        }

        private void OnArrowMouseDown(object sender, MouseButtonEventArgs e)
        {
            ContextMenu menu = new ContextMenu { PlacementTarget = m_Arrow, Placement = PlacementMode.Bottom };
            PopulateContextMenu?.Invoke(this, new BreadCrumbControlPopulateListArgs(this, menu));
            if (menu.Items.Count > 0)
                menu.IsOpen = true;
            e.Handled = true;
        }
    }
}
