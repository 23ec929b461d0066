/*
 * Backs the welcome page, where the user accepts the agreement before moving on; it can also open
 * the agreement page.
 */
using GrapeCity.ActiveReports.SetupWizard.Models;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.ActiveReports.SetupWizard.ViewModels
{
    class WelcomeViewModel : PageBase
    {
        private bool _isAccepted;
        private RelayCommand _showOptionsPageCommand;
        private RelayCommand _showAgreementCommand;

        public WelcomeViewModel(MainViewModel mainViewModel, InstallationModel installation) : base(mainViewModel, installation)
        {
        }

        public bool IsAccepted
        {
            get { return _isAccepted; }
            set
            {
                _isAccepted = value;
                // Raised so bindings see the new acceptance state.
                OnPropertyChanged(nameof(IsAccepted));
            }
        }
        public RelayCommand ShowOptionsPageCommand
        {
            get
            {
                // The options page can be reached only while IsAccepted is true, since that is the
                // command's can-execute condition.
                return _showOptionsPageCommand
                    ?? (_showOptionsPageCommand = new RelayCommand(arg => MainViewModel.GoToPage(Page.Options),
                                                                   e => IsAccepted));
            }
        }

        public RelayCommand ShowAgreementPageCommand
        {
            get
            {
                return _showAgreementCommand
                    ?? (_showAgreementCommand = new RelayCommand(arg => MainViewModel.GoToPage(Page.Agreement)));
            }
        }
    }
}
