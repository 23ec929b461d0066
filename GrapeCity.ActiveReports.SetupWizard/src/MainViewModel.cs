/*
 * Decides which wizard page is shown. One view model per page is built up front and kept in a map
 * keyed by Page, and the current page starts at the initialize page. Pages switch it by calling
 * GoToPage, and it also changes in response to the installation model. A detection state change
 * picks the uninstall, welcome, manual-uninstall or downgrade page, and installation state moves
 * to progress and then finish. It also exposes version text for the view and an exit command that
 * stays disabled while the progress page is showing.
 */
using GrapeCity.ActiveReports.SetupWizard.Models;
using GrapeCity.ActiveReports.SetupWizard.Tools;
using GrapeCity.ActiveReports.SetupWizard.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;

namespace GrapeCity.ActiveReports.SetupWizard
{
    internal class MainViewModel : BindableBase
    {
        private readonly InstallationModel _installationModel;
        private Dictionary<Page, PageBase> _pages;
        private PageBase _currentPage;

        /// <summary>
        /// Builds only a welcome page with no installation model; no page map is created.
        /// </summary>
        public MainViewModel()
        {
            _currentPage = new WelcomeViewModel(this, null);
        }

        public MainViewModel(InstallationModel installationModel)
        {
            _installationModel = installationModel;
            // The handler reads _pages, which InitializePages fills immediately after; both run
            // before Run shows the window and starts detection.
            SubscribeToModelChanges();
            InitializePages();
        }

        public PageBase CurrentPage
        {
            get => _currentPage;
            private set
            {
                // Reassigning the same page raises no change notification.
                if (value == _currentPage)
                {
                    return;
                }
                _currentPage = value;
                OnPropertyChanged();
            }
        }

        public string Version
        {
            get
            {
                // Null when there is no model or the model has no version.
                return _installationModel?.Version?.ToString();
            }
        }

        public string ProductName
        {
            get
            {
                // For version 17.2.0 this gives "ActiveReports 17"; with no version the major part
                // is empty, leaving a trailing space.
                return $"{CommonConstants.ProductName} {_installationModel?.Version?.Major}";
            }
        }

        public void GoToPage(Page page)
        {
            // A key missing from the map throws KeyNotFoundException.
            CurrentPage = _pages[page];
        }

        private void SubscribeToModelChanges()
        {
            _installationModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_installationModel.DetectionState))
                {
                    switch (_installationModel.DetectionState)
                    {
                        case DetectionState.Present:
                            CurrentPage = _pages[Page.Uninstall];
                            break;
                        case DetectionState.Absent:
                            CurrentPage = _pages[Page.Welcome];
                            break;
                        case DetectionState.Never:
                            // In this state the model's flag chooses between the manual-uninstall
                            // page and the downgrade page.
                            CurrentPage = _installationModel.ManualUninstallRequired ? _pages[Page.ManualUninstall] : _pages[Page.Downgrade];
                            break;
                    }
                }

                // InProgress shows the progress page and each of the three end states shows the
                // finish page; any other state leaves the page unchanged.
                if (e.PropertyName == nameof(_installationModel.InstallationState))
                {
                    switch (_installationModel.InstallationState)
                    {
                        case InstallationState.InProgress:
                            CurrentPage = _pages[Page.Progress];
                            break;
                        case InstallationState.Succeeded:
                        case InstallationState.Failed:
                        case InstallationState.Cancelled:
                            CurrentPage = _pages[Page.Finish];
                            break;
                    }
                }
            };
        }

        private void InitializePages()
        {
            _pages = new Dictionary<Page, PageBase>()
            {
                { Page.Agreement, new AgreementViewModel(this, _installationModel) },
                { Page.Downgrade, new DowngradeViewModel(this, _installationModel) },
                { Page.ManualUninstall, new ManualUninstallViewModel(this, _installationModel) },
                { Page.Finish, new FinishViewModel(this, _installationModel) },
                { Page.Initialize, new InitializeViewModel(this, _installationModel) },
                { Page.Options, new OptionsViewModel(this, _installationModel) },
                { Page.Progress, new ProgressViewModel(this, _installationModel) },
                { Page.Uninstall, new UninstallViewModel(this, _installationModel) },
                { Page.Welcome, new WelcomeViewModel(this,_installationModel) }
            };
            // Assigns the field, not the property, so no change notification is raised while the
            // object is still being constructed.
            _currentPage = _pages[Page.Initialize];
        }

        public void ExitExecute(bool lanchLicenseManager = false)
        {
            // Stops the UI loop so Run can go on to Engine.Quit; the license manager is launched
            // afterwards only when requested.
            ArBootstrapperApplication.BootstrapperDispatcher.InvokeShutdown();
            if (lanchLicenseManager)
            {
                GrapeCityLicenseManager.Launch();
            }
        }

        private RelayCommand _exitCommand;
        /// <summary>
        /// Exit command
        /// </summary>
        public RelayCommand ExitCommand
        {
            get
            {
                if (_exitCommand == null)
                {
                    _exitCommand = new RelayCommand(o =>
                    {
                        ExitExecute();
                    }, arg =>
                    {
                        // Exit is unavailable while the progress page is current, so the window
                        // cannot be closed through this command during install or uninstall.
                        return !(_currentPage is ProgressViewModel);
                    });
                }

                return _exitCommand;
            }
        }
    }
}
