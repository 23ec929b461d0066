/*
 * Backs the progress page by subscribing to the bootstrapper's progress, MSI message and
 * package-begin events and turning them into a percentage and a status detail line. The status
 * headline follows the plan and switches to a canceling text when the model enters Canceling;
 * while in that state, each progress event answers Cancel to the engine. Cancellation itself is
 * requested through the model's Cancel method.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.ActiveReports.SetupWizard.Controls;
using GrapeCity.ActiveReports.SetupWizard.Models;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GrapeCity.ActiveReports.SetupWizard.ViewModels
{
    class ProgressViewModel : PageBase
    {
        private int _installationProgress;
        private string _progressMessage;
        private RelayCommand _cancelCommand;

        public ProgressViewModel(MainViewModel mainViewModel, InstallationModel installationModel)
            : base(mainViewModel, installationModel)
        {
            var engine = InstallationModel.Bootstrapper;
            engine.Progress += OnProgress;
            engine.ExecuteMsiMessage += OnExecuteMsiMessage;
            engine.ExecutePackageBegin += OnExecutePackageBegin;

            // InstallationStatusMessage has no setter, so a notification is raised by hand when
            // the state becomes Canceling to make bindings reread it.
            InstallationModel.PropertyChanged += (s, e) => {
                if (e.PropertyName == nameof(InstallationModel.InstallationState))
                {
                    if (InstallationModel.InstallationState == InstallationState.Canceling)
                    {
                        OnPropertyChanged(nameof(InstallationStatusMessage));
                    }
                }
            };

            FileInUseDialog = new FileInUseDialogViewModel(InstallationModel);
        }

        public int InstallationProgress
        {
            get { return _installationProgress; }
            set
            {
                _installationProgress = value;
                OnPropertyChanged(nameof(InstallationProgress));
            }
        }

        public string InstallationStatusDetails
        {
            get { return _progressMessage; }
            set
            {
                _progressMessage = value;
                OnPropertyChanged(nameof(InstallationStatusDetails));
            }
        }

        public string InstallationStatusMessage
        {
            get
            {
                if (InstallationModel.InstallationState == InstallationState.Canceling)
                {
                    return Resources.CancelingProcessStatus;
                }

                switch (InstallationModel.InstallationPlan)
                {
                    case InstallationPlan.Install:
                        return Resources.InstallProcessStatus;

                    case InstallationPlan.Uninstall:
                        return Resources.UninstallProcessStatus;

                    case InstallationPlan.Repair:
                        return Resources.RepairProcessStatus;

                    default:
                        return String.Empty;
                }
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                // The cancel action is disabled once the state is Canceling, so repeated clicks do
                // not call Cancel again.
                return _cancelCommand
                    ?? (_cancelCommand = new RelayCommand(o => InstallationModel.Cancel(), o => InstallationModel.InstallationState != InstallationState.Canceling));
            }
        }

        void OnExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            // The engine handlers lock on this instance so the status and progress properties are
            // not updated by two events at once.
            lock (this)
            {
                if (e.MessageType == InstallMessage.ActionStart)
                {
                    var message = e.Message?.Trim();
                    // Only ActionStart messages with a dot that is not the last character are
                    // used; the text after the last dot becomes the detail, e.g. "Action 1:
                    // InstallFiles. Copying new files" gives "Copying new files".
                    if (!string.IsNullOrEmpty(message) && !message.EndsWith(".") && message.Contains("."))
                    {
                        InstallationStatusDetails = message.Substring(message.LastIndexOf('.') + 1).Trim();
                    }
                }
            }
        }

        void OnExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            lock (this)
            {
                // Visual Studio packages are matched by fixed package ids; any other package
                // leaves the current detail text unchanged.
                if (e.PackageId == "VS2019" || e.PackageId == "VS2022")
                {
                    InstallationStatusDetails = Resources.UpdatingVSMessage;
                }

                if (e.PackageId == "VS2019Loader" || e.PackageId == "VS2022Loader")
                {
                    InstallationStatusDetails = Resources.LoadingVSMessage;
                }
            }

        }

        void OnProgress(object sender, ProgressEventArgs e)
        {
            lock (this)
            {
                InstallationProgress = e.OverallPercentage;
                if (InstallationModel.InstallationState == InstallationState.Canceling)
                {
                    // Answering Cancel from a progress callback asks the engine to stop, so
                    // cancellation takes effect at the first progress event after the state
                    // becomes Canceling.
                    e.Result = Result.Cancel;
                }
            }
        }

        public FileInUseDialogViewModel FileInUseDialog { get; set; }
    }
}
