/*
 * Sets the license data directory, message language and settings-driven modes on shared static
 * helpers before the main window exists, and keeps the legacy flags in step with later settings
 * changes.
 */
#pragma warning disable CS1591, CS0419
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;

namespace SyneNor.UI
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            LicenseClient.DataDirectory = "1F";
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja")
                StringResources.Language = SRLanguage.MES_JP;
            else
                StringResources.Language = SRLanguage.MES_EN;

            // Settings must be loaded before Current is read here and before MainWindow is built,
            // because its constructor also reads DevMode.
            ClientSettingsHelper.LoadSettings();
            // The default directory assigned above is replaced only when developer mode is on.
            if (ClientSettingsHelper.Current.DevMode)
                LicenseClient.DataDirectory = "PZ";
            if (ClientSettingsHelper.Current.UILegacyMode)
            {
                LicenseClient.Instance.LegacyEnabled = true;
                LegacyLicenseHelper.Enabled = true;
            }
            // The handler copies UILegacyMode into both LicenseClient.Instance and
            // LegacyLicenseHelper, so the two flags stay equal after any later change.
            ClientSettingsHelper.Current.PropertyChanged += (s, args) =>
            {
                if (args.PropertyName == "UILegacyMode")
                {
                    if (ClientSettingsHelper.Current.UILegacyMode)
                    {
                        LicenseClient.Instance.LegacyEnabled = true;
                        LegacyLicenseHelper.Enabled = true;
                    }
                    else
                    {
                        LicenseClient.Instance.LegacyEnabled = false;
                        LegacyLicenseHelper.Enabled = false;
                    }
                }
            };

            // Start normally.
            var wnd = new MainWindow();
            wnd.Show();
        }
    }
}
