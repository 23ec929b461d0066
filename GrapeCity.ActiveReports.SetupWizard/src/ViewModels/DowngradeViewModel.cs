/*
 * Backs the downgrade page with only the shared page state from PageBase; it adds no commands or
 * properties.
 */
using GrapeCity.ActiveReports.SetupWizard.Models;

namespace GrapeCity.ActiveReports.SetupWizard.ViewModels
{
    class DowngradeViewModel : PageBase
    {
        public DowngradeViewModel(MainViewModel mainViewModel, InstallationModel installationModel) 
            : base(mainViewModel, installationModel)
        {
        }
    }
}
