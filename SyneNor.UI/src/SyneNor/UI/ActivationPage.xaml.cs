/*
 * Lets the user type a serial key and activate a product, either online through LicenseClient or
 * by passing an offline request to the main window. Each edit runs ChangeValue, which enables the
 * online button only while the serial key box holds a well-formed key and redraws the hint. The
 * click handler parses the key, finds the product in ProductCatalog, then either resolves an
 * offline request or calls DoActivate. Results go to MainWindow through its routed commands.
 */
#pragma warning disable CS1591, CS0419
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SyneNor.UI
{
    /// <summary>
    /// ActivationPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ActivationPage : UserControl
    {
        /// <summary>
        /// Reads the page's DataContext, which is null whenever the context is not a
        /// ProductCatalog2; every handler below returns early in that case.
        /// </summary>
        internal ProductCatalog2 ViewModel
        {
            get { return DataContext as ProductCatalog2; }
            set { DataContext = value; }
        }

        public ActivationPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ActivationPage_Loaded);
        }

        #region Event handlers

        private void ShowAdvancedPanel()
        {
            passwordPanel.Visibility = Visibility.Visible;
        }

        private void HideAdvancedPanel()
        {
            passwordPanel.Visibility = Visibility.Collapsed;
            if (!string.IsNullOrEmpty(passwordBox.Text))
                passwordBox.Text = null;
        }

        private async void OnlineActivationButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                var text = serialKeyBox.Text;
                string serial;
                // text is passed by ref, so the parser may rewrite it, and the offline and online
                // paths both send that possibly rewritten text rather than the box contents. If
                // parsing fails, the click ends with a warning.
                if (!LicenseClient.TryParseKey(ref text, out serial))
                {
                    var reasonText = StringResources.GetString("Message_InfoSerialKeyDetail");
                    messagePanel.ShowMessage(StringResources.GetString("Message_InfoSerialKeyInvalid"), reasonText, false, MessageIcon.Warning);
                    return;
                }

                // SingleOrDefault yields null when no product has this code, and throws if more
                // than one product does.
                var productInfo = ProductCatalog.Products.SingleOrDefault(x => x.Code == serial);

                // An empty serial skips this check, so productInfo can still be null from here on.
                if (!string.IsNullOrEmpty(serial) && productInfo == null)
                {
                    var reasonText = StringResources.GetString("Message_InfoSerialKeyNoProduct");
                    messagePanel.ShowMessage(StringResources.GetString("Message_InfoSerialKeyInvalid"), reasonText, false, MessageIcon.Warning);
                    return;
                }

                // In offline mode nothing is acquired here: the resolved request goes to
                // MainWindow, whose binding opens the offline request page at Step1 with that
                // value as its DataContext.
                if (ClientSettingsHelper.Current.UIConnectionMode == "offline")
                {
                    var requestJson = await LicenseClient.Instance.ResolveAsync(productInfo, text);
                    MainWindow.OfflineActivateCommand.Execute(requestJson, this);
                    return;
                }

                // A null result means DoActivate has already shown its own error, so nothing more
                // is done.
                var result = await DoActivate(productInfo, text);
                if (result != null)
                {
                    // Level 0 counts as success and opens the result page; any other level is
                    // reported as an activation failure with its status text.
                    if ((int)result.Level == 0)
                    {
                        MainWindow.ShowOperationResultCommand.Execute(result, this);
                    }
                    else
                    {
                        var message1 = StringResources.GetString("Output_ActivateFail");
                        var message2 = StringResources.GetStatusMessage(result.Level);
                        messagePanel.ShowMessage(message1, message2, false, MessageIcon.Error);
                    }
                }
            }
        }

        private async Task<ProductState> DoActivate(InstalledProduct productInfo, string serial)
        {
            // The wait cursor and the disabled page block a second click while the request runs.
            // The finally block undoes both on every exit, including the returns inside the catch
            // blocks.
            Mouse.OverrideCursor = Cursors.Wait;
            IsEnabled = false;
            messagePanel.ShowMessage(StringResources.GetString("Text_Connecting"), string.Empty, true, MessageIcon.None);
            ProductState result = null;
            try
            {
                result = await LicenseClient.Instance.AcquireAsync(productInfo, serial);
            }
            catch (HttpRequestException ex)
            {
                var mes = ex.Message;
                // If the exception message is empty, the HTTP status code name is shown instead;
                // if there is no status code, the text stays empty.
                if (mes.Length == 0)
                {
                    if (ex.StatusCode.HasValue)
                        mes = ex.StatusCode.Value.ToString();
                }
                var message = StringResources.GetString("Text_NetworkError", mes);
                messagePanel.ShowMessage(message, StringResources.GetString("Text_NetworkErrorDetail"), false, MessageIcon.Error);
                return null;
            }
            catch
            {
                messagePanel.ShowMessage(StringResources.GetString("Text_NetworkErrorUnknown"), StringResources.GetString("Text_NetworkErrorDetail"), false, MessageIcon.Error);
                return null;
            }
            finally
            {
                IsEnabled = true;
                Mouse.OverrideCursor = null;
                ViewModel?.Refresh(null);
            }
            return result;
        }

        private void serialKeyBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ChangeValue();
        }

        private void relatedSerialKeyBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ChangeValue();
        }

        private void passwordBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ChangeValue();
        }

        /// <summary>
        /// Only the serial key box decides whether the button is enabled. The related key and
        /// password handlers also call this method, but their text is not read. The normalized copy
        /// is discarded, so the box text is never changed.
        /// </summary>
        private void ChangeValue()
        {
            if (ViewModel == null)
                return;

            var serialKeyCheck = serialKeyBox.Text;
            var serialKeyValid = KeyFormatter.TryNormalizeKey(ref serialKeyCheck, false, false, "");

            onlineBtn.IsEnabled = serialKeyValid;

            // The hint is redrawn on every edit, which replaces any warning or error still shown
            // in the panel.
            ShowSerialHint();
        }

        private void ShowSerialHint()
        {
            if (ViewModel == null)
                return;

            // The hyperlink raises NavigationCommands.GoToPage with the URL string, and
            // MainWindow's binding opens that URL through the shell.
            Inline[] inlines =
            {
                new Run(StringResources.GetString("Message_InfoSerialKeyDetail_1")),
                new Hyperlink(new Run(StringResources.GetString("Message_InfoSerialKeyDetail_Link")))
                {
                    Command = NavigationCommands.GoToPage,
                    CommandParameter = StringResources.GetString("Message_InfoSerialKeyDetail_URL")
                },
                new Run(StringResources.GetString("Message_InfoSerialKeyDetail_2")),
                new Run(StringResources.GetString("Message_InfoSerialKeyDetail_Bold")) { FontWeight = FontWeights.Bold },
                new Run(StringResources.GetString("Message_InfoSerialKeyDetail_3"))
            };

            messagePanel.ShowMessage(StringResources.GetString("Message_InfoSerialKey"), inlines, false, MessageIcon.Information);
        }

        private void ActivationPage_Loaded(object sender, RoutedEventArgs e)
        {
            serialKeyBox.Focus();
            ShowSerialHint();
            // The button stays disabled until an edit lets ChangeValue validate the key, even if
            // the box already holds text.
            onlineBtn.IsEnabled = false;
        }

        #endregion
    }
}
