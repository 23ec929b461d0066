/*
 * Backs a dialog that the bootstrapper's files-in-use event waits on. The handler resolves the
 * reported entries to running processes, publishes their distinct names in ApplicationsInUse, then
 * shows the dialog and pumps messages until Cancel or Confirm sets a result. On confirm with
 * CloseAppsOption, the listed processes are closed and setup continues; with only
 * RebootRequiredOption set, the files are ignored. On cancel, the model is marked Canceling and
 * the engine is told to cancel. Visibility and the private dialog result are the state shared
 * between the commands and the waiting handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using GrapeCity.ActiveReports.SetupWizard.Models;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GrapeCity.ActiveReports.SetupWizard.Controls
{
    internal class FileInUseDialogViewModel : BindableBase
    {
        public InstallationModel InstallationModel { get; private set; }

        /// <summary>
        /// Subscribes to ExecuteFilesInUse on the model's bootstrapper, so the dialog is driven by
        /// that engine event during execution.
        /// </summary>
        public FileInUseDialogViewModel(InstallationModel installationModel)
        {
            InstallationModel = installationModel;
            installationModel.Bootstrapper.ExecuteFilesInUse += OnExecuteFileInUse;
        }

        #region Properties

        private Visibility _visibility = Visibility.Hidden;
        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                OnPropertyChanged("Visibility");
            }
        }

        private ObservableCollection<string> _applicationsInUse = new ObservableCollection<string>();
        public ObservableCollection<string> ApplicationsInUse
        {
            get { return _applicationsInUse; }
            set
            {
                _applicationsInUse = value;
                OnPropertyChanged("ApplicationsInUse");
            }
        }

        /// <summary>
        /// Defaults to true, so confirming without changing any option closes the listed
        /// applications.
        /// </summary>
        private bool _closeAppsOption = true;
        public bool CloseAppsOption
        {
            get { return _closeAppsOption; }
            set
            {
                _closeAppsOption = value;
                OnPropertyChanged("CloseAppsOption");
            }
        }

        /// <summary>
        /// Read only when CloseAppsOption is false; if both flags are false, a confirm leaves
        /// e.Result as the engine passed it.
        /// </summary>
        private bool _rebootRequiredOption = false;
        public bool RebootRequiredOption
        {
            get { return _rebootRequiredOption; }
            set
            {
                _rebootRequiredOption = value;
                OnPropertyChanged("RebootRequiredOption");
            }
        }

        #endregion

        private RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    // Marks the installation as Canceling and sets the result to false, which ends
                    // ShowDialog's wait loop so the handler reports Result.Cancel. The command is
                    // disabled once the model is already Canceling, so a second click cannot
                    // repeat it.
                    _cancelCommand = new RelayCommand(o =>
                    {
                        InstallationModel.Cancel();
                        Visibility = Visibility.Hidden;
                        _dialogResult = false;
                    }, 
                    o => InstallationModel.InstallationState != InstallationState.Canceling);
                }
                return _cancelCommand;
            }
        }

        private RelayCommand _confirmCommand;
        public RelayCommand ConfirmCommand
        {
            get
            {
                if (_confirmCommand == null)
                {
                    // Sets a true result, which releases ShowDialog; the action that follows
                    // depends on the two option flags read afterwards.
                    _confirmCommand = new RelayCommand(o =>
                    {
                        Visibility = Visibility.Hidden;
                        _dialogResult = true;
                    });
                }
                return _confirmCommand;
            }
        }

        #region Dialog
        /// <summary>
        /// Null while the dialog is waiting; the commands set it to true or false to end
        /// ShowDialog's loop.
        /// </summary>
        private bool? _dialogResult;

        /// <summary>
        /// Blocks the calling handler like a modal dialog: it resets the result, shows the view and
        /// keeps processing pending window messages with DoEvents so the bound commands can still
        /// run, returning once a command has set the result.
        /// </summary>
        private bool? ShowDialog()
        {
            _dialogResult = null;
            Visibility = Visibility.Visible;
            while (_dialogResult == null)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            Visibility = Visibility.Hidden;
            return _dialogResult;
        }
        #endregion

        #region Execute Events

        private void OnExecuteFileInUse(object sender, ExecuteFilesInUseEventArgs e)
        {
            // The lock makes a second files-in-use callback on this instance wait until the first
            // has finished with the shared dialog result.
            lock (this)
            {
                var applicationIds = GetApplicationIds(e.Files);
                // Several entries can resolve to processes with the same name; for example, two
                // instances of one program give two ids but one listed name.
                var installApplNames = applicationIds.Select(p => p.ProcessName).Distinct();
                ApplicationsInUse = new ObservableCollection<string>(installApplNames);

                // The ?? false sends a missing result to the cancel branch.
                if (ShowDialog() ?? false)
                {
                    if (CloseAppsOption)
                    {
                        // Closes every resolved process, including instances that appear only once
                        // in the displayed list because they share a name.
                        foreach (var id in applicationIds)
                        {
                            CloseProcess(id);
                        }
                        e.Result = Result.Continue;
                    }
                    else if (RebootRequiredOption)
                    {
                        e.Result = Result.Ignore;
                    }
                }
                else
                {
                    e.Result = Result.Cancel;
                }
            }
        }

        /// <summary>
        /// Each reported entry is tried first as a numeric process id and otherwise as a process
        /// name; unresolved entries are dropped, and the id-keyed dictionary removes duplicates.
        /// Example: for entries "1234" and "app", where process 1234 has exited, "1234" is retried
        /// as a process name, and "app" maps to the first running process with that name.
        /// </summary>
        private List<Process> GetApplicationIds(IList<string> files)
        {
            var processes = new Dictionary<int, Process>();
            foreach (var file in files)
            {
                int pid;
                if (int.TryParse(file, out pid))
                {
                    Process process;
                    try
                    {
                        // GetProcessById throws ArgumentException when no process has that id;
                        // catching it lets the entry fall back to a name lookup.
                        process = Process.GetProcessById(pid);
                    }
                    catch (ArgumentException)
                    {
                        process = null;
                    }
                    if (process != null)
                    {
                        processes[process.Id] = process;
                    }
                    else
                    {
                        // When several processes share the name, only the first one returned is
                        // taken.
                        process = Process.GetProcessesByName(file).FirstOrDefault();
                        if (process != null)
                        {
                            processes[process.Id] = process;
                        }
                    }
                }
                else
                {
                    var process = Process.GetProcessesByName(file).FirstOrDefault();
                    if (process != null)
                    {
                        processes[process.Id] = process;
                    }
                }
            }
            return processes.Values.ToList();
        }

        /// <summary>
        /// Asks the process to close its main window, waits up to 5000 ms, then kills it if it is
        /// still running; any exception from these steps ends the attempt without reaching the
        /// handler.
        /// </summary>
        private void CloseProcess(Process process)
        {
            try
            {
                process.CloseMainWindow();
                process.WaitForExit(5000);
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
            catch(Exception) { }
        }

        #endregion
    }
}
