/*
 * Backs the license agreement page, whose only action returns the wizard to the welcome page.
 */
using GrapeCity.ActiveReports.SetupWizard.Models;

namespace GrapeCity.ActiveReports.SetupWizard.ViewModels
{
    class AgreementViewModel : PageBase
    {
        private RelayCommand _showWelcomePageCommand;

        public AgreementViewModel(MainViewModel mainViewModel, InstallationModel installationModel) 
            : base(mainViewModel, installationModel)
        {
        }

        public RelayCommand ShowWelcomePageCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding receives the
                // same instance.
                return _showWelcomePageCommand
                    ?? (_showWelcomePageCommand = new RelayCommand(arg => MainViewModel.GoToPage(Page.Welcome)));
            }
        }
    }
}
