/*
 * Common base for wizard page view models: it holds the shared main view model and installation
 * model, and decides once, at construction, whether the UAC shield icon is shown.
 */
using GrapeCity.ActiveReports.SetupWizard.Models;
using GrapeCity.ActiveReports.SetupWizard.Tools;
using System.Security.Principal;
using System.Windows;
using System.Windows.Media;

namespace GrapeCity.ActiveReports.SetupWizard.ViewModels
{
    abstract class PageBase : BindableBase
    {
        public MainViewModel MainViewModel { get; private set; }

        public InstallationModel InstallationModel { get; private set; }

        public ImageSource ShieldImage { get; private set; }

        public Visibility UacShieldVisible { get; private set; }

        public PageBase(MainViewModel mainViewModel, InstallationModel installationModel)
        {
            MainViewModel = mainViewModel;
            InstallationModel = installationModel;
            ShieldImage = NativeMethods.GetShieldImage();

            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);

            // The shield is shown only when the process is not running as administrator; Collapsed
            // removes it from layout entirely.
            UacShieldVisible = principal.IsInRole(WindowsBuiltInRole.Administrator) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
