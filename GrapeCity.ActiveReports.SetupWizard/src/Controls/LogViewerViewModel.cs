/*
 * Holds the list of log files shown by the log viewer, the selected file and the viewer's
 * visibility, with commands to show, hide and open a log. AddLogs replaces the whole collection
 * and raises the change notification itself, because LogFiles is an auto-property with no
 * notification of its own. Opening a log hands the file path to the shell, so the program
 * associated with the file type opens it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace GrapeCity.ActiveReports.SetupWizard.Controls
{
    /// <summary>
    /// Contains information about log file instance
    /// </summary>
    public class LogFileInfo 
    {
        public string FullPath { get; set; }
        /// <summary>
        /// Derived from FullPath on each read; for example, a path ending in \logs\setup.log gives
        /// setup.log.
        /// </summary>
        public string Name { get { return Path.GetFileName(FullPath); } }
    }

    /// <summary>
    /// View model for <see cref="LogViewerControl"/>
    /// </summary>
    public class LogViewerViewModel : BindableBase
    {
        /// <summary>
        /// AddLogs replaces this collection wholesale rather than editing it in place.
        /// </summary>
        public ObservableCollection<LogFileInfo> LogFiles { get; set; } = new ObservableCollection<LogFileInfo>();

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

        private LogFileInfo _selectedLogFile = null;
        public LogFileInfo SelectedLogFile
        {
            get { return _selectedLogFile; }
            set
            {
                _selectedLogFile = value;
                OnPropertyChanged("SelectedLogFile");
            }
        }

        private RelayCommand _openLogCommand;
        public ICommand OpenLogCommand
        {
            get
            {
                if (_openLogCommand == null)
                {
                    // The command parameter, not SelectedLogFile, decides which file opens.
                    _openLogCommand = new RelayCommand(OpenLog);
                }
                return _openLogCommand;
            }
        }

        private RelayCommand _closeCommand;
        public RelayCommand CloseCommand {
            get {
                if (_closeCommand == null) {
                    _closeCommand = new RelayCommand(o => { Visibility = Visibility.Hidden; });
                }
                return _closeCommand;
            }
        }

        private RelayCommand _showCommand;
        public RelayCommand ShowCommand
        {
            get
            {
                if (_showCommand == null)
                {
                    _showCommand = new RelayCommand(o => { Visibility = Visibility.Visible; });
                }
                return _showCommand;
            }
        }
        
        public void AddLogs(List<string> logPaths)
        {
            // Paths that don't exist at call time are filtered out, so three paths with one
            // missing yield two entries; a null list throws when the query is enumerated.
            LogFiles = new ObservableCollection<LogFileInfo>(from x in logPaths
                                                             where File.Exists(x)
                                                             select new LogFileInfo { FullPath = x });
            OnPropertyChanged("LogFiles");
        }

        /// <summary>
        /// Ignores parameters that are not a LogFileInfo; UseShellExecute lets the OS choose the
        /// program for the file, and any failure to start it is discarded.
        /// </summary>
        private void OpenLog(object obj)
        {
            if(obj is LogFileInfo file)
            {

                try
                {
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = file.FullPath,
                        UseShellExecute = true
                    });
                }
                catch (Exception) { }
            }
        }
    }
}
