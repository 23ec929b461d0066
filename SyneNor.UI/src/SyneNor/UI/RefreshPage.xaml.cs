/*
 * Page that, once loaded, refreshes the license in its LicenseViewModel through LicenseClient and
 * reports the outcome in messagePanel. During the call the page is disabled and the wait cursor is
 * shown. Afterwards the product catalog is reloaded and the owning product's license lists are
 * rebuilt, whether the call succeeded or not.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyneNor.UI
{
    public partial class RefreshPage : UserControl
    {
        public RefreshPage()
        {
            InitializeComponent();
            // The work starts from Loaded, so it runs again each time the page is loaded into the
            // tree.
            Loaded += new RoutedEventHandler(RefreshPage_Loaded);
        }

        internal LicenseViewModel? Target
        {
            get { return DataContext as LicenseViewModel; }
            set { DataContext = value; }
        }

        private async void RefreshPage_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = Target;
            // A null target or one that reports CanDeactivate as false leaves the page without any
            // message.
            if (viewModel != null && viewModel.CanDeactivate)
            {
                var result = await DoDeactivateAsync(viewModel.License);
                // Null means an exception was already reported by DoDeactivateAsync, so nothing
                // more is shown.
                if (result != null)
                {
                    if (result.Level == StatusCode.None)
                    {
                        messagePanel.ShowMessage(StringResources.GetString("Output_RefreshSuccess"), string.Empty, false, MessageIcon.Success);
                    }
                    else
                    {
                        string tips = StringResources.GetString("Output_RefreshFailed");
                        string error = StringResources.GetStatusMessage(result.Level);
                        messagePanel.ShowMessage(tips, error, false, MessageIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Despite its name, this calls RefreshAsync with a LicenseStore built from the account
        /// folder and LicenseKey2. It returns null after an exception, having shown the matching
        /// message itself.
        /// </summary>
        private async Task<ProductState?> DoDeactivateAsync(RenewableLicense request)
        {
            ProductState? result = null;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                IsEnabled = false;
                messagePanel.ShowMessage(StringResources.GetString("Text_Connecting"), string.Empty, true, MessageIcon.None);

                LicenseStore store = new LicenseStore(request.Account.FolderPath, request.LicenseKey2);
                result = await LicenseClient.Instance.RefreshAsync(request.Account, store);
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                string errmsg = ex.Message;
                // An empty exception message falls back to the HTTP status code name, such as
                // "NotFound". With no status code either, the message stays empty.
                if (errmsg.Length == 0)
                {
                    if (ex.StatusCode != null)
                    {
                        errmsg = ex.StatusCode.Value.ToString();
                    }
                }
                string tips = StringResources.GetString("Text_NetworkError", errmsg);
                messagePanel.ShowMessage(tips, StringResources.GetString("Text_NetworkErrorDetail"), false, MessageIcon.Error);
                return null;
            }
            catch
            {
                messagePanel.ShowMessage(StringResources.GetString("Text_NetworkErrorUnknown"), StringResources.GetString("Text_NetworkErrorDetail"), false, MessageIcon.Error);
                return null;
            }
            finally
            {
                // The finally block also runs after the catch blocks return, so the page is always
                // re-enabled and the cursor restored.
                IsEnabled = true;
                Mouse.OverrideCursor = null;
                if (Target != null)
                {
                    // The catalog is reloaded before RefreshLicenses because RefreshLicenses only
                    // reads ProductCatalog.Products as it currently stands.
                    ProductCatalog.LoadProducts();
                    Target.Product.RefreshLicenses();
                }
            }
            return result;
        }
    }
}
