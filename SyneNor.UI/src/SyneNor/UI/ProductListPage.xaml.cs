/*
 * Code-behind for the product list. It shows the import button only in "offline" connection mode,
 * rebuilds the ProductCatalog2 list whenever that mode changes, and handles show/hide links that
 * expand or collapse the expired-keys section of a product entry.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SyneNor.UI
{
    public partial class ProductListPage : UserControl
    {
        public ProductListPage()
        {
            InitializeComponent();
            // The handler filters on the UIConnectionMode property name, so changes to other
            // settings do nothing here.
            ClientSettingsHelper.Current.PropertyChanged += OnClientSettingPropertyChange;
            UpdateImportButtonVisibility();
        }

        private void UpdateImportButtonVisibility()
        {
            // This is an exact, case-sensitive string comparison, so any other value, including
            // null, collapses the button.
            if (ClientSettingsHelper.Current.UIConnectionMode == "offline")
            {
                importBtn.Visibility = Visibility.Visible;
            }
            else
            {
                importBtn.Visibility = Visibility.Collapsed;
            }

            // If DataContext is not a ProductCatalog2, for example when it is not set yet during
            // construction, only the button visibility is updated.
            ProductCatalog2? viewModel = this.DataContext as ProductCatalog2;
            if (viewModel != null)
            {
                // Passing null makes ProductCatalog2 reload the catalog and rebuild every product
                // entry.
                viewModel.Refresh(null);
            }
        }

        private void Hyperlink_Show_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink h)
            {
                StackPanel? expiredKeysPanel = GetExpiredKeysPanel(h);
                if (expiredKeysPanel != null)
                {
                    ToggleExpand(expiredKeysPanel, true);
                }
            }
        }

        private void Hyperlink_Hide_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink h)
            {
                StackPanel? expiredKeysPanel = GetExpiredKeysPanel(h);
                if (expiredKeysPanel != null)
                {
                    ToggleExpand(expiredKeysPanel, false);
                }
            }
        }

        /// <summary>
        /// Returns the expired-keys panel for a link. The link's CommandParameter is used first,
        /// then the logical tree is walked upward to the first StackPanel named "expiredKeysPanel".
        /// It returns null when the walk reaches the root with no match, and callers then do
        /// nothing.
        /// </summary>
        private StackPanel? GetExpiredKeysPanel(Hyperlink hyperlink)
        {
            // 首先尝试从Hyperlink的CommandParameter获取
            if (hyperlink.CommandParameter is StackPanel panel)
            {
                return panel;
            }
            
            // 如果CommandParameter为空，手动遍历祖先节点
            DependencyObject parent = hyperlink;
            while (parent != null)
            {
                if (parent is StackPanel stackPanel && stackPanel.Name == "expiredKeysPanel")
                {
                    return stackPanel;
                }
                parent = LogicalTreeHelper.GetParent(parent);
            }
            
            return null;
        }

        /// <summary>
        /// With showMore true, the "show" text is collapsed and the "hide" text and the list become
        /// visible; false reverses all three. A named element that is not found is skipped.
        /// </summary>
        private void ToggleExpand(StackPanel expiredKeysPanel, bool showMore)
        {
            // 获取StackPanel内部的控件
            var showExpiredKeysText = expiredKeysPanel.FindName("showExpiredKeysText") as TextBlock;
            if (showExpiredKeysText != null)
            {
                showExpiredKeysText.Visibility = showMore ? Visibility.Collapsed : Visibility.Visible;
            }

            var hideExpiredKeysText = expiredKeysPanel.FindName("hideExpiredKeysText") as TextBlock;
            if (hideExpiredKeysText != null)
            {
                hideExpiredKeysText.Visibility = showMore ? Visibility.Visible : Visibility.Collapsed;
            }

            var expiredKeysList = expiredKeysPanel.FindName("expiredKeysList") as ItemsControl;
            if (expiredKeysList != null)
            {
                expiredKeysList.Visibility = showMore ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void OnClientSettingPropertyChange(object? sender, PropertyChangedEventArgs? e)
        {
            // A null event argument gives a null property name, so it is ignored.
            if (e?.PropertyName == "UIConnectionMode")
            {
                UpdateImportButtonVisibility();
            }
        }
    }
}
