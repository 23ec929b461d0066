/*
 * Drives the report conversion dialog. It shows the convertible items as a checklist, and when OK
 * runs it swaps to a progress panel and has IConversionRunner convert the checked items, then
 * update packages. Progress arrives through the public Handle* event handlers and the UiLogger
 * callbacks. These update the label and progress-bar properties, append to one LogText string, and
 * set _hasErrors on any failure. After the run Close is enabled again, and on success a completion
 * box is shown and the log is saved to UpgradeLog.txt in the solution folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace GrapeCity.ActiveReports.VisualStudio.Dialogs
{
    /// <summary>
    /// ViewModel for the ARConverter WPF window.
    /// Encapsulates item selection list, all progress state,
    /// and commands for OK and Close.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    internal sealed class RpxViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// RunConversionAsync's result decides whether UpdatePackagesAsync runs at all.
        /// </summary>
        private readonly IConversionRunner _runner;
        private readonly _DTE _dte;
        /// <summary>
        /// Receives the solution folder passed to the constructor; UpgradeLog.txt is written here
        /// after a successful run.
        /// </summary>
        private readonly string _logDir;
        /// <summary>
        /// Supplied by the window and invoked by CloseCommand.
        /// </summary>
        private readonly Action _closeWindow;
        /// <summary>
        /// Set by every failure callback and never cleared; it selects the "completed with errors"
        /// text at the end.
        /// </summary>
        private bool _hasErrors;
        /// <summary>
        /// Captured in the constructor, so the view model must be created on the UI thread whose
        /// dispatcher InvokeOnDispatcher pumps.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// Their can-execute delegates read _isOkEnabled and _isCloseEnabled, so change those flags
        /// only through SetOkEnabled and SetCloseEnabled, which also refresh the bound buttons.
        /// </summary>
        private readonly AsyncRelayCommand _okCommand;
        private readonly AsyncRelayCommand _closeCommand;

        private Visibility _selectionPanelVisibility = Visibility.Visible;
        private Visibility _progressPanelVisibility = Visibility.Collapsed;
        private Visibility _headerLabelVisibility = Visibility.Visible;

        private bool _isOkEnabled = true;
        private bool _isCloseEnabled = true;

        private string _itemUpdateLabel = string.Empty;
        private double _itemProgressValue;
        /// <summary>
        /// Placeholder maximum until the first item event, with index 1, replaces it with the real
        /// count; the NuGet maximum below works the same way.
        /// </summary>
        private double _itemProgressMaximum = 100;

        private string _nugetLabel = string.Empty;
        private double _nugetProgressValue;
        private double _nugetProgressMaximum = 100;

        private string _logText = string.Empty;

        public RpxViewModel(
            IList<IConvertableProjectItem> items,
            IConversionRunner runner,
            string solutionFolder,
            _DTE dte,
            Action closeWindow)
        {
            _runner = runner;
            _logDir = solutionFolder;
            _dte = dte;
            _closeWindow = closeWindow;

            // Items flagged CanBeSkipped are dropped here, so they can never be checked or
            // converted; each remaining item is wrapped in a CheckableItem for the checklist.
            Items = items.Where(item => !item.CanBeSkipped).Select(item => new CheckableItem(item)).ToList();
            // Routes reference events into the Log* methods below; ExecuteOkAsync also reports
            // unexpected exceptions through it.
            Logger = new UiLogger(this);
            WindowTitle = string.Format(Resources.ARCONVERTER, AssemblyInfo.MajorVersion);
            _dispatcher = Dispatcher.CurrentDispatcher;

            _okCommand = new AsyncRelayCommand(ExecuteOkAsync, () => _isOkEnabled);
            _closeCommand = new AsyncRelayCommand(CloseDialogAsync, () => _isCloseEnabled);
        }

        public IList<CheckableItem> Items { get; }

        public string WindowTitle { get; }

        public IReferencesLogger Logger { get; }

        public ICommand OkCommand => _okCommand;

        public ICommand CloseCommand => _closeCommand;

        public Visibility SelectionPanelVisibility
        {
            get => _selectionPanelVisibility;
            private set { _selectionPanelVisibility = value; OnPropertyChanged(); }
        }

        public Visibility ProgressPanelVisibility
        {
            get => _progressPanelVisibility;
            private set { _progressPanelVisibility = value; OnPropertyChanged(); }
        }

        public Visibility HeaderLabelVisibility
        {
            get => _headerLabelVisibility;
            private set { _headerLabelVisibility = value; OnPropertyChanged(); }
        }

        public string ItemUpdateLabel
        {
            get => _itemUpdateLabel;
            private set { _itemUpdateLabel = value; OnPropertyChanged(); }
        }

        public double ItemProgressValue
        {
            get => _itemProgressValue;
            private set { _itemProgressValue = value; OnPropertyChanged(); }
        }

        public double ItemProgressMaximum
        {
            get => _itemProgressMaximum;
            private set { _itemProgressMaximum = value; OnPropertyChanged(); }
        }

        public string NugetLabel
        {
            get => _nugetLabel;
            private set { _nugetLabel = value; OnPropertyChanged(); }
        }

        public double NugetProgressValue
        {
            get => _nugetProgressValue;
            private set { _nugetProgressValue = value; OnPropertyChanged(); }
        }

        public double NugetProgressMaximum
        {
            get => _nugetProgressMaximum;
            private set { _nugetProgressMaximum = value; OnPropertyChanged(); }
        }

        public string LogText
        {
            get => _logText;
            private set { _logText = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Index is 1-based. On index 1 the bar is reset with Total as its maximum, and each event
        /// then advances it by one, capped at the maximum. Example: Total 3 gives values 1, 2 and 3
        /// over three events.
        /// </summary>
        public void HandleNugetInstalling(object sender, PackageManagerEventArgs e) =>
            InvokeOnDispatcher(() =>
            {
                if (e.Index == 1)
                {
                    NugetProgressMaximum = e.Total;
                    NugetProgressValue = 0;
                }

                NugetLabel = string.Format(Resources.InstallingPackagesProgressLabel, e.ProjectName, e.Index, e.Total);
                NugetProgressValue = Math.Min(NugetProgressValue + 1, NugetProgressMaximum);
                // The resource strings hold line breaks as a literal backslash-r backslash-n
                // sequence; Replace turns that into a real CRLF before formatting.
                AppendLog(string.Format(
                    Resources.InstallingPackagesLogEntry.Replace("\\r\\n", "\r\n"),
                    e.PackageName,
                    e.PackageVersion,
                    e.ProjectName));
            });

        /// <summary>
        /// Unlike installing, the label and bar are left alone when Total is 0, so an empty
        /// uninstall batch only writes its log entry.
        /// </summary>
        public void HandleNugetUninstalling(object sender, PackageManagerEventArgs e) =>
            InvokeOnDispatcher(() =>
            {
                if (e.Index == 1)
                {
                    NugetProgressValue = 0;
                    NugetProgressMaximum = e.Total;
                }

                if (e.Total != 0)
                {
                    NugetLabel = string.Format(Resources.UninstallingPackagesProgressLabel, e.ProjectName, e.Index, e.Total);
                    NugetProgressValue = Math.Min(NugetProgressValue + 1, NugetProgressMaximum);
                }

                AppendLog(string.Format(
                    Resources.UninstallingPackagesLogEntry.Replace("\\r\\n", "\r\n"),
                    e.PackageName,
                    e.ProjectName));
            });

        /// <summary>
        /// Marks the run as having errors so the final message says so; the log entry uses the
        /// event's own error text.
        /// </summary>
        public void HandleNugetFailure(object sender, PackageManagerEventArgs e) =>
            InvokeOnDispatcher(() =>
            {
                _hasErrors = true;
                AppendLog(string.Format(Resources.ErrorLogEntry.Replace("\\r\\n", "\r\n"), e.GetErrorMessage()));
            });

        public void HandleNugetInstallSuccess(object sender, PackageManagerEventArgs e) =>
            InvokeOnDispatcher(() =>
                AppendLog(string.Format(
                    Resources.PackageInstalledSuccessfullyLogEntry.Replace("\\r\\n", "\r\n"),
                    e.PackageName,
                    e.PackageVersion)));

        public void HandleNugetUninstallSuccess(object sender, PackageManagerEventArgs e) =>
            InvokeOnDispatcher(() =>
                AppendLog(string.Format(
                    Resources.PackageUninstalledSuccessfullyLogEntry.Replace("\\r\\n", "\r\n"),
                    e.PackageName,
                    e.PackageVersion)));

        /// <summary>
        /// Only the maximum is set on item 1; the value then rises by one per item, capped at the
        /// maximum. Example: 4 items move the bar through 1, 2, 3 and 4 of 4.
        /// </summary>
        public void HandleItemConverting(object sender, ReportConverterEventArgs e) =>
            InvokeOnDispatcher(() =>
            {
                if (e.ItemIndex == 1)
                {
                    ItemProgressMaximum = e.ItemsCount;
                }

                AppendLog(string.Format(Resources.ItemUpdatingLogEntry.Replace("\\r\\n", "\r\n"), e.ItemName));
                ItemUpdateLabel = string.Format(Resources.ItemUpdatingProgressLabel, e.ItemIndex, e.ItemsCount);
                ItemProgressValue = Math.Min(ItemProgressValue + 1, ItemProgressMaximum);
            });

        public void HandleItemConverted(object sender, ReportConverterEventArgs e) =>
            InvokeOnDispatcher(() =>
                AppendLog(string.Format(Resources.ItemUpdatedSuccessfully.Replace("\\r\\n", "\r\n"), e.ItemName)));

        public void HandleItemFail(object sender, ReportConverterEventArgs e) =>
            InvokeOnDispatcher(() =>
            {
                _hasErrors = true;
                AppendLog(string.Format(Resources.ErrorLogEntry.Replace("\\r\\n", "\r\n"), e.Error.Message));
            });

        /// <summary>
        /// Uses the project name only; nothing marks the run as failed.
        /// </summary>
        public void HandleProjectSkipped(object sender, ReportConverterEventArgs e) =>
            InvokeOnDispatcher(() =>
                AppendLog(string.Format(Resources.CONVERTERNOFILES, e.ProjectName)));

        public void HandleTargetFrameworkUpdated(object sender, TargetFrameworkUpdatedEventArgs e) =>
            InvokeOnDispatcher(() =>
                AppendLog(string.Format(
                    Resources.TargetFrameworkUpdatedLogEntry.Replace("\\r\\n", "\r\n"),
                    e.ProjectName,
                    e.TargetFramework)));

        /// <summary>
        /// The project argument is not written to the log, and the second format argument is an
        /// empty string.
        /// </summary>
        internal void LogReferenceAdded(string project, string reference) =>
            InvokeOnDispatcher(() =>
                AppendLog(string.Format(
                    Resources.PackageReferenceAddedSuccessfullyLogEntry.Replace("\\r\\n", "\r\n"),
                    reference,
                    string.Empty)));

        /// <summary>
        /// Reuses the uninstall-success text, with an empty string in the version position.
        /// </summary>
        internal void LogReferenceRemoved(string project, string reference) =>
            InvokeOnDispatcher(() =>
                AppendLog(string.Format(
                    Resources.PackageUninstalledSuccessfullyLogEntry.Replace("\\r\\n", "\r\n"),
                    reference,
                    string.Empty)));

        internal void LogReferenceFailure(string project, Exception ex) =>
            InvokeOnDispatcher(() =>
            {
                _hasErrors = true;
                AppendLog(string.Format(Resources.ErrorLogEntry.Replace("\\r\\n", "\r\n"), ex.Message));
            });

        /// <summary>
        /// Set from outside; whatever it holds when OK runs, null included, is passed unchanged to
        /// UpdatePackagesAsync.
        /// </summary>
        internal IConversionUI ConversionUI { get; set; }

        /// <summary>
        /// Reassigning the whole string raises PropertyChanged for LogText on every entry, and the
        /// window uses that to scroll the log.
        /// </summary>
        private void AppendLog(string text) => LogText += text;

        /// <summary>
        /// The action runs directly on the calling thread and is not marshalled. The synchronous
        /// Invoke of an empty action at Background priority then lets the dispatcher handle
        /// higher-priority work, such as binding updates and rendering, before returning. This lets
        /// the dialog repaint while the UI thread is busy with the run.
        /// </summary>
        private void InvokeOnDispatcher(Action action)
        {
            action();
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }

        private void SetOkEnabled(bool value)
        {
            _isOkEnabled = value;
            _okCommand.RaiseCanExecuteChanged();
        }

        private void SetCloseEnabled(bool value)
        {
            _isCloseEnabled = value;
            _closeCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Disables both buttons before the run so the dialog can be neither closed nor restarted
        /// mid-run; afterwards only Close is enabled again, so OK stays disabled.
        /// </summary>
        private void SwitchToProgressMode()
        {
            SelectionPanelVisibility = Visibility.Collapsed;
            ProgressPanelVisibility = Visibility.Visible;
            HeaderLabelVisibility = Visibility.Collapsed;
            SetOkEnabled(false);
            SetCloseEnabled(false);
        }

        /// <summary>
        /// Any exception is caught and sent to Logger.Error with the class name in the project
        /// position, which logs it and sets _hasErrors instead of letting it leave the command.
        /// </summary>
        private async Task ExecuteOkAsync()
        {
            try
            {
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

                var checkedItems = GetValidatedCheckedItems();
                if (checkedItems == null)
                {
                    return;
                }

                // Only project-level tasks contribute a MainFile; the list goes to
                // UpdatePackagesAsync as its filter.
                var filter = checkedItems
                    .OfType<IProjectConversionTask>()
                    .Select(x => x.MainFile)
                    .ToList();

                SwitchToProgressMode();

                var succeeded = await RunConversionPipelineAsync(checkedItems, filter);

                // The runner may resume on another thread, so control returns to the main thread
                // before any UI work.
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                await OnConversionCompletedAsync(succeeded);
            }
            catch (Exception ex)
            {
                Logger?.Error(nameof(RpxViewModel), ex);
            }
        }

        private Task CloseDialogAsync()
        {
            _closeWindow();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Must run on the UI thread, which ThrowIfNotOnUIThread enforces. When nothing is checked
        /// it shows a warning and returns null, which ExecuteOkAsync treats as a signal to stop
        /// before switching to progress mode.
        /// </summary>
        private IList<IConvertableProjectItem> GetValidatedCheckedItems()
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetValidatedCheckedItems));
            var checkedItems = Items
                .Where(i => i.IsChecked)
                .Select(i => i.Item)
                .ToList();

            if (checkedItems.Count == 0)
            {
                VsShellUtilities.ShowMessageBox(
                    ServiceProvider.GlobalProvider,
                    Resources.NoFilesSelected,
                    null,
                    OLEMSGICON.OLEMSGICON_WARNING,
                    OLEMSGBUTTON.OLEMSGBUTTON_OK,
                    OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
                return null;
            }

            return checkedItems;
        }

        /// <summary>
        /// The package update runs only after a conversion that returned true, and that same flag
        /// decides whether the completion message appears.
        /// </summary>
        private async Task<bool> RunConversionPipelineAsync(IList<IConvertableProjectItem> checkedItems, IList<string> filter)
        {
            var runConversion = await _runner.RunConversionAsync(checkedItems);

            if (runConversion)
            {
                await _runner.UpdatePackagesAsync(filter, ConversionUI);
            }

            return runConversion;
        }

        /// <summary>
        /// Close is enabled again in every case; after a failed run the method stops there, with no
        /// message box and no log file.
        /// </summary>
        private async Task OnConversionCompletedAsync(bool succeeded)
        {
            SetCloseEnabled(true);

            if (!succeeded)
            {
                return;
            }

            // Gives queued UI work a turn before the modal message box takes over the thread.
            await Task.Yield();
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            var messageText = _hasErrors
                ? Resources.UpdateCompletedWithErrors
                : Resources.UpdateCompletedSuccessfully;

            VsShellUtilities.ShowMessageBox(
                ServiceProvider.GlobalProvider,
                messageText,
                Resources.UpdateCompletedCaption,
                OLEMSGICON.OLEMSGICON_INFO,
                OLEMSGBUTTON.OLEMSGBUTTON_OK,
                OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);

            // Overwrites any earlier UpgradeLog.txt with the full log; an I/O error here is caught
            // and logged by ExecuteOkAsync.
            File.WriteAllText(Path.Combine(_logDir, "UpgradeLog.txt"), LogText);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Adapts IReferencesLogger to the view model: each call goes to the matching Log* method,
    /// which appends to LogText, and Error also marks the run as having errors.
    /// </summary>
    internal class UiLogger : IReferencesLogger
    {
        private readonly RpxViewModel _viewModel;

        public UiLogger(RpxViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public void ReferenceAdded(string project, string reference)
            => _viewModel.LogReferenceAdded(project, reference);

        public void ReferenceRemoved(string project, string reference)
            => _viewModel.LogReferenceRemoved(project, reference);

        public void Error(string project, Exception ex)
            => _viewModel.LogReferenceFailure(project, ex);
    }
}
