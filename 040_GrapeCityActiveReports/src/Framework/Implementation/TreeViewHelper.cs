using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.ActiveReports.Framework.Implementation
{
    /// <summary>
    /// Used to work with Attached property of TreeView's SelectedItem
    /// </summary>
    public static class TreeViewHelper
    {
        /// <summary>
        /// Allows us to set a selected item in TreeView.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.RegisterAttached("SelectedItem", typeof(object), typeof(TreeViewHelper), new PropertyMetadata(null, (o, args) => SelectItem(args.NewValue, o as ItemsControl)));

        /// <summary>
        /// Sets a SelectedItem to control
        /// </summary>
        /// <param name="o">Control to set the Attached property</param>
        /// <param name="propertyValue">A selected item</param>
        public static void SetSelectedItem(DependencyObject o, object propertyValue)
        {
            o.SetValue(SelectedItemProperty, propertyValue);
        }

        /// <summary>
        /// Gets a SelectedItem in control
        /// </summary>
        /// <param name="o">Parent control</param>
        public static object GetSelectedItem(DependencyObject o)
        {
            return o.GetValue(SelectedItemProperty);
        }

        private static void SelectItem(object o, ItemsControl parent)
        {
            if (parent == null)
            {
                return;
            }

            // The container is found only among this level's generated containers. Items that are
            // collapsed or virtualized have no container and cannot be selected.
            var viewItem = parent.ItemContainerGenerator.ContainerFromItem(o) as TreeViewItem;
            if (viewItem != null)
            {
                viewItem.IsSelected = true;
            }
            else if (!(parent is TreeViewItem) || ((TreeViewItem)parent).IsExpanded)
            {
                for (var i = 0; i < parent.Items.Count; i++)
                {
                    SelectItem(o, parent.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem);
                }
            }
        }
    }
}
