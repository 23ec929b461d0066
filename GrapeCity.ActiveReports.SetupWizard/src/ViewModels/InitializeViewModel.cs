/*
 * Backs the initialization page; it adds nothing to PageBase beyond passing the shared view model
 * and installation model through.
 */
using System.Windows;
using System.Windows.Controls;
using GrapeCity.ActiveReports.SetupWizard.Models;

namespace GrapeCity.ActiveReports.SetupWizard.ViewModels
{
    class InitializeViewModel : PageBase
    {
        public InitializeViewModel(MainViewModel mainViewModel, InstallationModel installationModel)
            : base(mainViewModel, installationModel)
        {         
        }
    }
}
