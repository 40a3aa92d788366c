// Stand-in of Common.BreadCrumbControl from the maker's Common library: shows a path as a row of items, the root
// leftmost; the items fade in one after the other when the row is set.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Common.FilesystemTreeview;

namespace Common
{
    public class BreadCrumbControl : UserControl
    {
        private readonly StackPanel m_Panel = new StackPanel { Orientation = Orientation.Horizontal };

        public BreadCrumbControl()
        {
            Content = m_Panel;
        }

        public void SetItemsAnimation(List<BreadCrumbControlItem> items)
        {
            m_Panel.Children.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                DoubleAnimation fadeIn = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(150))
                {
                    BeginTime = TimeSpan.FromMilliseconds(40 * i)
                };
                m_Panel.Children.Add(items[i]);
                items[i].BeginAnimation(OpacityProperty, fadeIn);
            }
        }
    }
}
