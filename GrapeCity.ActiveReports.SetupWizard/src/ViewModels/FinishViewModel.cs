/*
 * Backs the final wizard page, turning the installation model's plan, state and error message into
 * messages, icon visibilities and an SDK download hint. It listens for the model's state changes:
 * a finished install or uninstall opens a web page, and a failure gathers bootstrapper log paths
 * into the log viewer. The exit command passes the user's license manager choice on to the main
 * view model.
 */
using GrapeCity.ActiveReports.SetupWizard.Controls;
using GrapeCity.ActiveReports.SetupWizard.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace GrapeCity.ActiveReports.SetupWizard.ViewModels
{
    class FinishViewModel : PageBase
    {
        /// <summary>
        /// Backing field for NeedLaunchLicenseManager; false until set.
        /// </summary>
        private bool _needLaunchLicenseManager;

        private RelayCommand _exitCommand;

        /// <summary>
        /// Receives the log file paths collected when the installation fails.
        /// </summary>
        public LogViewerViewModel LogViewerViewModel { get; set; } = new LogViewerViewModel();


        public FinishViewModel(MainViewModel mainViewModel, InstallationModel installationModel)
            : base(mainViewModel, installationModel)
        {
            // The handler reacts only to InstallationState changes; other model property changes
            // are ignored.
            InstallationModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(InstallationModel.InstallationState))
                {
                    if (InstallationModel.InstallationState == InstallationState.Finished)
                    {
                        // Only the Install and Uninstall plans open a follow-up page; a finished
                        // Repair opens nothing.
                        if (InstallationModel.InstallationPlan == InstallationPlan.Install)
                        {
                            Process.Start(Resources.PostInstallURL);
                        }

                        if (InstallationModel.InstallationPlan == InstallationPlan.Uninstall)
                        {
                            Process.Start(Resources.PostUninstallURL);
                        }
                    }

                    if (InstallationModel.InstallationState == InstallationState.Failed)
                    {
                        // Names of bootstrapper string variables that may hold log file paths, in
                        // the order the logs are added to the viewer.
                        var logVariables = new List<string> { "WixBundleLog", "WixBundleLog_ActiveReportsPackageId", "VS2022LOG", "VS2019LOG" };
                        var stringVariables = installationModel.Bootstrapper.Engine.StringVariables;

                        // Variables the engine does not define are skipped, so the list can hold
                        // fewer than four paths or none; e.g. if only WixBundleLog and VS2022LOG
                        // exist, two paths are passed, in that order.
                        List<string> logs = logVariables.Where(logVariable => stringVariables.Contains(logVariable)).Select(logVariable => stringVariables[logVariable]).ToList();

                        LogViewerViewModel.AddLogs(logs);
                    }
                }
            };
        }


        /// <summary>
        /// The log button appears only after a failure; Hidden, unlike Collapsed, keeps the
        /// button's layout space.
        /// </summary>
        public Visibility LogButtonVisibility
        {
            get
            {
                if (InstallationModel.InstallationState == InstallationState.Failed)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// At most one of the three icons is visible, for Failed, Canceled or Finished
        /// respectively; in any other state all three are hidden.
        /// </summary>
        public Visibility ErrorIconVisibility
        {
            get
            {
                if (InstallationModel.InstallationState == InstallationState.Failed)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }

        public Visibility WarningIconVisibility
        {
            get
            {
                if (InstallationModel.InstallationState == InstallationState.Canceled)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }

        public Visibility SuccessIconVisibility
        {
            get
            {
                if (InstallationModel.InstallationState == InstallationState.Finished)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }

        public string ErrorMessage
        {
            get
            {
                // NoSdkToken in ErrorMessage marks the missing .NET SDK case, which is shown
                // through the Sdk properties instead, so the plain error text is null then.
                if (InstallationModel.ErrorMessage == InstallationModel.NoSdkToken)
                {
                    return null;
                }

                return InstallationModel.ErrorMessage;
            }
        }

        public string SdkMessagePart1
        {
            get
            {
                // The four Sdk properties mirror ErrorMessage: they return text only when the
                // token is present and null otherwise, so the SDK block and the plain error never
                // both have content.
                if (InstallationModel.ErrorMessage != InstallationModel.NoSdkToken)
                {
                    return null;
                }

                // Built from the major part of InstallationModel.Version, e.g. version 6.0 passes
                // 6.
                return Resources.NetSdkNotFoundMessagePart1(InstallationModel.Version.Major);
            }
        }

        public string SdkMessagePart2
        {
            get
            {
                if (InstallationModel.ErrorMessage != InstallationModel.NoSdkToken)
                {
                    return null;
                }

                return Resources.NetSdkNotFoundMessagePart2;
            }
        }

        public string SdkDownloadUrl
        {
            get
            {
                if (InstallationModel.ErrorMessage != InstallationModel.NoSdkToken)
                {
                    return null;
                }

                return Resources.NetSdkLink;
            }
        }

        public string SdkDownloadText
        {
            get
            {
                if (InstallationModel.ErrorMessage != InstallationModel.NoSdkToken)
                {
                    return null;
                }

                return Resources.NetSdkLinkText;
            }
        }

        public string FinishMessage
        {
            get
            {
                // Picks the text from plan and state; any state other than Canceled or Failed,
                // Finished included, yields the Completed text, e.g. Repair with state Failed
                // gives RepairProcessFailed.
                switch (InstallationModel.InstallationPlan)
                {
                    case InstallationPlan.Install:
                        if (InstallationModel.InstallationState == InstallationState.Canceled)
                        {
                            return Resources.InstallationProcessCancelled;
                        }

                        if (InstallationModel.InstallationState == InstallationState.Failed)
                        {
                            return Resources.InstallationProcessFailed;
                        }

                        return Resources.InstallationProcessCompleted;

                    case InstallationPlan.Uninstall:
                        if (InstallationModel.InstallationState == InstallationState.Canceled)
                        {
                            return Resources.UninstallationProcessCancelled;
                        }

                        if (InstallationModel.InstallationState == InstallationState.Failed)
                        {
                            return Resources.UninstallationProcessFailed;
                        }

                        return Resources.UninstallationProcessCompleted;

                    case InstallationPlan.Repair:
                        if (InstallationModel.InstallationState == InstallationState.Canceled)
                        {
                            return Resources.RepairProcessCancelled;
                        }

                        if (InstallationModel.InstallationState == InstallationState.Failed)
                        {
                            return Resources.RepairProcessFailed;
                        }

                        return Resources.RepairProcessCompleted;

                    // Plans other than the three handled ones show an empty message.
                    default:
                        return String.Empty;
                }
            }
        }

        public Visibility LaunchLicenseManagesVisibility
        {
            get
            {
                // The license manager option is offered only after a successful install;
                // uninstall, repair, cancellation or failure hide it.
                if (InstallationModel.InstallationPlan != InstallationPlan.Install || InstallationModel.InstallationState != InstallationState.Finished)
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        public bool NeedLaunchLicenseManager
        {
            get { return _needLaunchLicenseManager; }
            set
            {
                _needLaunchLicenseManager = value;
                // Raised so bindings reflect the new value.
                OnPropertyChanged(nameof(NeedLaunchLicenseManager));
            }
        }

        /// <summary>
        /// The NeedLaunchLicenseManager value is read when the command runs, not when it is
        /// created.
        /// </summary>
        public RelayCommand ExitCommand => 
            _exitCommand ?? (_exitCommand = new RelayCommand(o => MainViewModel.ExitExecute(NeedLaunchLicenseManager)));
    }
}
