/*
 * A settings page that shows the client settings and writes them back. On Loaded it copies the
 * connection mode, legacy mode and auto-update flags from ClientSettingsHelper.Current into its
 * radio buttons and check boxes. Each click writes its value straight back and calls SaveSettings.
 * Logging is the exception: LicenseStorage turns it on and off. Every link and folder request is
 * sent as a NavigationCommands.GoToPage command from this control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;

namespace SyneNor.UI
{
    /// <summary>
    /// AppSettingsPage.xaml 的交互逻辑
    /// </summary>
    public partial class AppSettingsPage : UserControl
    {
        public AppSettingsPage()
        {
            this.InitializeComponent();
            // Enable keyboard navigation
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);
            KeyboardNavigation.SetControlTabNavigation(this, KeyboardNavigationMode.Cycle);
            // Cycle lets Tab and Ctrl+Tab wrap around inside the page. Contained keeps arrow-key
            // focus from leaving the page edges.
            KeyboardNavigation.SetDirectionalNavigation(this, KeyboardNavigationMode.Contained);
            // For GC_CN the site and help links are collapsed, which hides them and frees their
            // layout space.
            if (StringResources.Language == SRLanguage.GC_CN)
            {
                this.sitelink.Visibility = Visibility.Collapsed;
                this.helptxt.Visibility = Visibility.Collapsed;
                this.helplink.Visibility = Visibility.Collapsed;
            }
            // The values are read on Loaded, not in the constructor, so each load of the page
            // shows the values current at that time.
            this.Loaded += AppSettingsPage_Loaded;
        }

        void AppSettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.backBtn.Focus();
            // Any mode other than "offline", including null, is shown as online.
            if (ClientSettingsHelper.Current.UIConnectionMode == "offline")
            {
                offlineBtn.IsChecked = true;
            }
            else
            {
                onlineBtn.IsChecked = true;
            }
            legacyCheckBox.IsChecked = ClientSettingsHelper.Current.UILegacyMode;
            autoUpdateCheckBox.IsChecked = ClientSettingsHelper.Current.AutoUpdate;
            // Logging counts as on when LicenseStorage gives a non-empty log directory. It is not
            // stored in the client settings.
            logCheckBox.IsChecked = !string.IsNullOrEmpty(LicenseStorage.GetLogDirectory());
        }

        /// <summary>
        /// Both radio buttons share this handler. If neither is checked, the mode is left unchanged
        /// but the settings are still saved.
        /// </summary>
        private void ConnectionModeButton_Click(object sender, RoutedEventArgs e)
        {
            if (onlineBtn.IsChecked == true)
            {
                ClientSettingsHelper.Current.UIConnectionMode = "online";
            }
            else if (offlineBtn.IsChecked == true)
            {
                ClientSettingsHelper.Current.UIConnectionMode = "offline";
            }
            ClientSettingsHelper.SaveSettings();
        }

        private void Hyperlink_RequestNavigate(object sender, RoutedEventArgs e)
        {
            // The product id is passed as the GoToPage parameter. Whatever handles the command
            // decides what opens.
            NavigationCommands.GoToPage.Execute(LicenseClient.Instance.ProductId, this);
        }

        private void LegacyCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so comparing with true turns an indeterminate (null) state
            // into false.
            ClientSettingsHelper.Current.UILegacyMode = (legacyCheckBox.IsChecked == true);
            ClientSettingsHelper.SaveSettings();
        }

        private void LogCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (logCheckBox.IsChecked == true)
            {
                // No SaveSettings call here. The logging state stays with LicenseStorage, and
                // Loaded reads it back through GetLogDirectory.
                LicenseStorage.EnableLogging();
            }
            else
            {
                LicenseStorage.DisableLogging();
            }
        }

        private void OpenLogFolder(object sender, RoutedEventArgs e)
        {
            // The folder path is built from DataRoot and LogsFolderName, not from GetLogDirectory.
            var logPath = Path.Combine(LicenseStorage.DataRoot, LicenseStorage.LogsFolderName);
            // If the folder does not exist, nothing happens and no message is shown.
            if (!Directory.Exists(logPath))
            {
                return;
            }
            NavigationCommands.GoToPage.Execute(logPath, this);
        }

        private void AutoUpdateCheckBox_Click(object sender, RoutedEventArgs e)
        {
            ClientSettingsHelper.Current.AutoUpdate = (autoUpdateCheckBox.IsChecked == true);
            ClientSettingsHelper.SaveSettings();
        }

        private void Link_RequestNavigate(object sender, RoutedEventArgs e)
        {
            // The package page depends on the language: GC_CN gets one address and every other
            // language gets the other.
            if (StringResources.Language == SRLanguage.GC_CN)
            {
                NavigationCommands.GoToPage.Execute("https://www.nuget.org/packages/gclm3", this);
            }
            else
            {
                NavigationCommands.GoToPage.Execute("https://www.nuget.org/packages/synenor", this);
            }
        }


        private void MesLink_RequestNavigate(object sender, RoutedEventArgs e)
        {
            // Languages other than MES_EN and MES_JP navigate nowhere.
            switch (StringResources.Language)
            {
                case SRLanguage.MES_EN:
                    NavigationCommands.GoToPage.Execute("https://developer.vendor.example/licensing", this);
                    break;
                case SRLanguage.MES_JP:
                    NavigationCommands.GoToPage.Execute("https://developer-jp.vendor.example/support/license", this);
                    break;
            }
        }
    }
}
