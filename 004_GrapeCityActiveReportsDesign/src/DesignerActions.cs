/*
 * Connects the designer's inner views to this control and routes designer actions. Input callbacks
 * from `IARDesignerService` are re-raised as this control's own events; move, up and wheel mouse
 * args first pass through `GetMouseArgs` with the sending control. Layout, edit-mode,
 * context-menu, chart and data-source callbacks raise public events and copy the handlers'
 * `Cancel` or `AllowChange` back through `ref` or `out` parameters. `ExecuteAction` handles
 * `FileOpen`, `FileSave` and `NewReport` itself through dialogs and the data binding wizard, and
 * passes every other action to `_impl`. The two wizard paths share the configuration lookup and
 * the `DescribeDataSources` filter, and they clear the resolved credential cache before
 * `ReportBuilder` builds the report.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design
{
    partial class Designer
    {
        /// <summary>See <see cref="IARDesignerService.OnCallMouseMove"/> method description.</summary>
        void IARDesignerService.OnCallMouseMove(object sender, MouseEventArgs e)
        {
            // The sender is cast with `as`, so a sender that is not a `Control` reaches
            // `GetMouseArgs` as null. The args `GetMouseArgs` returns are what gets raised on this
            // control.
            OnMouseMove(GetMouseArgs(sender as Control, e));
        }

        /// <summary>See <see cref="IARDesignerService.OnCallMouseUp"/> method description.</summary>
        void IARDesignerService.OnCallMouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(GetMouseArgs(sender as Control, e));
        }

        /// <summary>See <see cref="IARDesignerService.OnCallMouseLeave"/> method description.</summary>
        void IARDesignerService.OnCallMouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallMouseWheel"/> method description.</summary>
        void IARDesignerService.OnCallMouseWheel(object sender, MouseEventArgs e)
        {
            OnMouseWheel(GetMouseArgs(sender as Control, e));
        }

        /// <summary>See <see cref="IARDesignerService.OnCallMouseEnter"/> method description.</summary>
        void IARDesignerService.OnCallMouseEnter(object sender, EventArgs e)
        {
            OnMouseEnter(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallMouseHover"/> method description.</summary>
        void IARDesignerService.OnCallMouseHover(object sender, EventArgs e)
        {
            OnMouseHover(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallMouseClick"/> method description.</summary>
        void IARDesignerService.OnCallMouseClick(object sender, MouseEventArgs e)
        {
            // Unlike move, up and wheel, click args are raised unchanged, without going through
            // `GetMouseArgs`.
            OnMouseClick(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallMouseCaptureChanged"/> method description.</summary>
        void IARDesignerService.OnCallMouseCaptureChanged(object sender, EventArgs e)
        {
            OnMouseCaptureChanged(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallMouseDoubleClick"/> method description.</summary>
        void IARDesignerService.OnCallMouseDoubleClick(object sender, MouseEventArgs e)
        {
            OnMouseDoubleClick(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallClick"/> method description.</summary>
        void IARDesignerService.OnCallClick(object sender, EventArgs e)
        {
            OnClick(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallDoubleClick"/> method description.</summary>
        void IARDesignerService.OnCallDoubleClick(object sender, EventArgs e)
        {
            OnDoubleClick(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallDragEnter"/> method description.</summary>
        void IARDesignerService.OnCallDragEnter(object sender, DragEventArgs e)
        {
            OnDragEnter(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallDragOver"/> method description.</summary>
        void IARDesignerService.OnCallDragOver(object sender, DragEventArgs e)
        {
            OnDragOver(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallDragLeave"/> method description.</summary>
        void IARDesignerService.OnCallDragLeave(object sender, EventArgs e)
        {
            OnDragLeave(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallDragDrop"/> method description.</summary>
        void IARDesignerService.OnCallDragDrop(object sender, DragEventArgs e)
        {
            OnDragDrop(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallKeyDown"/> method description.</summary>
        void IARDesignerService.OnCallKeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallKeyUp"/> method description.</summary>
        void IARDesignerService.OnCallKeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallKeyPress"/> method description.</summary>
        void IARDesignerService.OnCallKeyPress(object sender, KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallValidating"/> method description.</summary>
        void IARDesignerService.OnCallValidating(object sender, CancelEventArgs e)
        {
            OnValidating(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallSizeChanged"/> method description.</summary>
        void IARDesignerService.OnCallSizeChanged(object sender, EventArgs e)
        {
            OnSizeChanged(e);
        }

        /// <summary>See <see cref="IARDesignerService.OnCallGiveFeedback"/> method description.</summary>
        void IARDesignerService.OnCallGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            OnGiveFeedback(e);
        }

        /// <summary>Returns whether a specified action is checked.</summary>
        /// <param name="action">Member of the <see cref="DesignerAction"/> enum.</param>
        ///	<returns><b>True</b> if the specified action is checked; otherwise, <b>false</b>.</returns>
        [LocalizedDescription("Desc_Designer_QueryActionChecked")]
        public bool QueryActionChecked(DesignerAction action)
        {
            // The checked state comes entirely from the active implementation object in `_impl`.
            return _impl.QueryActionChecked(action);
        }

        /// <summary>Returns whether a specified action is enabled.</summary>
        /// <param name="action">Member of the <see cref="DesignerAction"/> enum.</param>
        ///	<returns><b>True</b> if the specified action is enabled; otherwise, <b>false</b>.</returns>
        [LocalizedDescription("Desc_Designer_QueryActionEnabled")]
        public bool QueryActionEnabled(DesignerAction action)
        {
            // This relies on the declaration order of `DesignerAction`: any action whose value is
            // at or below `ReportSettings`, plus `NewReport`, is reported enabled without asking
            // `_impl`. Reordering the enum changes which actions take this shortcut.
            if (action <= DesignerAction.ReportSettings || action == DesignerAction.NewReport)
                return true;
            return _impl.QueryActionEnabled(action);
        }

        /// <summary>Returns whether a specified action is visible.</summary>
        /// <param name="action">Member of the <see cref="DesignerAction"/> enum.</param>
        /// <returns><b>True</b> if the specified action is visible; otherwise, <b>false</b>.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal bool QueryActionVisible(DesignerAction action)
        {
            return _impl.QueryActionVisible(action);
        }

        /// <summary>
        /// The explicit interface member forwards to the internal overload, so both reach the same
        /// `_impl` query.
        /// </summary>
        object IARDesignerService.QueryActionValue(DesignerAction a)
        {
            return QueryActionValue(a);
        }

        internal object QueryActionValue(DesignerAction a)
        {
            return _impl.QueryActionValue(a);
        }

        void IARDesignerService.UpdateEUDToolBars()
        {
            // Marks the cached command states invalid so that toolbar items re-query enabled and
            // checked state.
            _commandsStatus.InvalidateCommandsState();
        }

        /// <summary>Returns the command ID for a specified action.</summary>
        /// <param name="action">Member of the <see cref=" DesignerAction"/> enum.</param>
        ///	<returns>Command ID (of type <see cref="CommandID"/>) for the specified action.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static CommandID Map(DesignerAction action)
        {
            // `ArReportImpl` is consulted first, and `DdrReportImpl` only when the first returns
            // null. If both map an action, `ArReportImpl`'s command wins. The result is null when
            // neither table knows the action.
            CommandID cmdId = ArReportImpl.Map(action);
            if (cmdId == null)
                cmdId = DdrReportImpl.Map(action);
            return cmdId;
        }

        /// <summary>Returns action for a specified command.</summary>
        /// <param name="commandId">Member of the <see cref=" CommandID "/> enum.</param>
        ///	<returns>Action of type <see cref="DesignerAction "/> for the specified command ID.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected static DesignerAction? ReverseMap(CommandID commandId)
        {
            // Uses the same lookup order as `Map`: `ArReportImpl` first, then `DdrReportImpl`. A
            // null result means neither table knows the command.
            var result = ArReportImpl.ReverseMap(commandId);
            if (result == null)
                result = DdrReportImpl.ReverseMap(commandId);
            return result;
        }

        void IARDesignerService.OnContextMenuOpen(object component, ContextMenuTypes menuType, ref bool cancel)
        {
            // The args are built even with no subscribers; in that case `cancel` keeps the
            // caller's value.
            ContextMenuOpenArgs menuOpenArgs = new ContextMenuOpenArgs(component, menuType);
            if (ContextMenuOpen != null)
            {
                ContextMenuOpen(this, menuOpenArgs);
                // All handlers share one args object, so the caller sees `Cancel` as it stands
                // after the last handler has run.
                cancel = menuOpenArgs.Cancel;
            }
        }

        void IARDesignerService.OnLayoutChanged(LayoutChangeType layoutChangeArgs)
        {
            LayoutChangedArgs changedArgs = new LayoutChangedArgs(layoutChangeArgs);
            // Subscribers are notified for every change type; only the toolbox refresh below is
            // restricted.
            LayoutChanged?.Invoke(this, changedArgs);

            // The toolbox is refreshed only when a toolbox service exists and the change is a
            // report load or clear. Other layout changes leave it untouched.
            if (_toolboxService == null || layoutChangeArgs is not (LayoutChangeType.ReportLoad or LayoutChangeType.ReportClear))
                return;

            // A `BaseToolbox` gets `EnsureCategories` before `Refresh`, so the refresh sees the
            // categories in place.
            if (_toolboxService is Toolbox.BaseToolbox tb)
                tb.EnsureCategories();

            _toolboxService.Refresh();
        }

        void IARDesignerService.OnScriptErrorsChanged(Exception[] errors)
        {
            // The navigation callback acts only when `_impl` is an `ArReportImpl` with a
            // `ReportDesigner`; otherwise selecting an error navigates nowhere.
            HandleScriptErrorsChange(errors, p => (_impl as ArReportImpl)?.ReportDesigner?.NavigateScript(p));
        }

        /// <summary>
        /// Loading and saving from the service go through `ExecuteAction`, so they show the same
        /// file dialogs as the public actions.
        /// </summary>
        void IARDesignerService.LoadLayout() => ExecuteAction(DesignerAction.FileOpen, null);
        void IARDesignerService.SaveLayout() => ExecuteAction(DesignerAction.FileSave, null);
        void IARDesignerService.ExitEditModeImmediately() => _impl.ExitEditModeImmediately();

        void IARDesignerService.OnLayoutChanging(LayoutChangeType args, SelectionType selectionArgs, string propertyName, object oldValue, object newValue, string member, string memberType, ref bool allowChange)
        {
            // The args object is created only when someone subscribes; with no subscribers
            // `allowChange` keeps the caller's value.
            if (LayoutChanging != null)
            {
                LayoutChangingArgs changingArgs = new LayoutChangingArgs(args, selectionArgs, propertyName, oldValue, newValue, member, memberType);
                LayoutChanging(this, changingArgs);
                allowChange = changingArgs.AllowChange;
            }
        }

        void IARDesignerService.OnEditModeEntering(object component, ref bool cancel)
        {
            // With no `EditModeEntering` subscribers, `cancel` is left as passed in.
            if (EditModeEntering != null)
            {
                var entering = new EditModeEnteringEventArgs(component);
                EditModeEntering(this, entering);
                cancel = entering.Cancel;
            }
        }

        void IARDesignerService.OnEditModeExit(object component, ExitType exitType)
        {
            EditModeExit?.Invoke(this, new EditModeExitEventArgs(component, exitType));
        }

        void IARDesignerService.OnChartDataSourceClicked(ChartControl chartControl, out bool cancel)
        {
            // The `out` parameter must be assigned on every path, so it defaults to not cancelled
            // before any handler runs.
            cancel = false;
            if (ChartDataSourceClicked != null)
            {
                var eventArgs = new ChartDataSourceClickedEventArgs(chartControl);
                ChartDataSourceClicked(this, eventArgs);
                cancel = eventArgs.Cancel;
            }
        }

        void IARDesignerService.OnScriptChanged(string oldTypeName, string newTypeName)
        {
            // This event is raised with a null sender, unlike the other events here, which pass
            // `this`.
            ScriptChanged?.Invoke(null, new ScripEditorEventArgs(oldTypeName, newTypeName));
        }

        void IARDesignerService.OnSelectionChanged()
        {
            // `SelectionChanged` is invoked with no arguments; subscribers must query the
            // selection themselves.
            SelectionChanged?.Invoke();
        }

        void IARDesignerService.OnStatusChanged(object sender)
        {
            // The sender given by the caller is passed through, not this control.
            StatusChanged?.Invoke(sender, EventArgs.Empty);
        }

        void IARDesignerService.OnToolboxItemChanged(object sender)
        {
            ToolBoxItemChanged?.Invoke(sender, EventArgs.Empty);
        }

        void IARDesignerService.OnDataSourceIconClick(ref bool cancel)
        {
            // The args are built before the subscriber check; without handlers, `cancel` keeps its
            // incoming value.
            DataSourceIconClickEventArgs eventArgs = new DataSourceIconClickEventArgs();
            if (DataSourceIconClick != null)
            {
                DataSourceIconClick(this, eventArgs);
                cancel = eventArgs.Cancel;
            }
        }

        void IARDesignerService.OnDataSourceIconClicked(DialogResult status)
        {
            DataSourceIconClicked?.Invoke(this, new DataSourceIconClickedEventArgs(status));
        }

        void IARDesignerService.OnDesignerTabChanged(DesignerTabChangedEventArgs e)
        {
            DesignerTabChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Provides the designer tool strips.
        /// </summary>
        /// <param name="strips">New toolbar strips. <see cref="DesignerToolStrips.Standard"/> if omitted.</param>
        /// <returns>
        /// Array of the <see cref="ToolStrip"/> objects. The objects <see cref="ToolStrip.Dock"/> property is set
        /// to <see cref="DockStyle.Top"/>.
        /// </returns>
        public ToolStrip[] CreateToolStrips(params DesignerToolStrips[] strips)
        {
            // An empty `params` array falls back to the `Standard` strip set. For example,
            // `CreateToolStrips()` with no arguments yields the Standard strips.
            return ToolsHandler.CreateToolStrips(strips.Length == 0 ? new[] { DesignerToolStrips.Standard } : strips).ToArray();
        }

        /// <summary>
        /// Executes the specified <see cref="DesignerAction"/>.
        /// </summary>
        /// <param name="action">The <see cref="DesignerAction"/> to execute.</param>
        public void ExecuteAction(DesignerAction action)
        {
            // Equivalent to calling the two-argument overload with a null parameter.
            ExecuteAction(action, null);
        }

        void IARDesignerService.ExecuteAction(DesignerAction a, object b)
        {
            ExecuteAction(a, b);
        }

        /// <summary>
        /// Executes the specified <see cref="DesignerAction"/> with parameters.
        /// </summary>
        /// <param name="action">The <see cref="DesignerAction"/> to execute.</param>
        /// <param name="parameter">The action parameter.</param>
        public void ExecuteAction(DesignerAction action, object parameter)
        {
            // `FileOpen`, `FileSave` and `NewReport` are handled by this control. Their
            // `parameter` argument is ignored, and `_impl` never sees these actions.
            if (action == DesignerAction.FileOpen)
            {
                // Without a `DialogService` on the host, `FileOpen` returns without showing
                // anything.
                if (!(DesignerHost.GetService(typeof(DialogService)) is DialogService uiService))
                    return;
                using (OpenFileDialog dialog = new OpenFileDialog { Filter = GrapeCity.ActiveReports.Design.Resources.CommonResources.OpenReportDialogFilter, FileName = string.Empty, })
                {
                    // `index` is written through the `out` argument inside the lambda. If the
                    // dialog service never invokes the delegate, it stays -1 and the regular load
                    // path is taken.
                    int index = -1;
                    Func<CommonDialog, DialogResult> showDialog = a =>
                        OpenFileDialogExtension.ShowDialog((OpenFileDialog)a, this, new[] { GrapeCity.ActiveReports.Design.Resources.CommonResources.OpenAsLibrary }, out index);

                    if (uiService.ShowDialog(dialog, showDialog) == DialogResult.OK)
                    {
                        // The only extra option passed is `OpenAsLibrary`, which would be index 0.
                        // A 0 routes the file to the reports library service; any other value
                        // loads it into the designer with error redirection.
                        if (index == 0)
                        {
                            var service = DesignerHost.GetService<IReportsLibraryService>();
                            if (service == null)
                                return;
                            // A missing library service makes the open a silent no-op even after
                            // the user confirmed the dialog.
                            service.LoadReport(dialog.FileName);
                        }
                        else
                            ExecuteWithRedirectExceptionsToUiService(DesignerHost, () => LoadReport(new FileInfo(dialog.FileName)));
                    }
                }

            }
            else if (action == DesignerAction.FileSave)
            {
                // As with open, save needs a `DialogService` and otherwise does nothing.
                if (!(DesignerHost.GetService(typeof(DialogService)) is DialogService uiService))
                    return;
                // The filter depends on the report type and on whether the report acts as a
                // master; see `GetSaveFilter` and `GetIsMaster`.
                SaveFileDialog saveDialog = new SaveFileDialog { Filter = GetSaveFilter(ReportType, GetIsMaster()) };
                if (uiService.ShowDialog(saveDialog) == DialogResult.OK)
                    SaveReport(new FileInfo(saveDialog.FileName));
            }
            else if (action == DesignerAction.NewReport)
                CreateNewReport();
            else
                _impl.ExecuteAction(action, parameter);
        }

        private bool SampleReportEnabled(IConfigurationManager configuration)
        {
            // A missing configuration disables the sample report option.
            if (configuration == null) return false;
            bool enableSampleReport;
            // A missing or non-boolean setting makes `TryParse` fail, which leaves
            // `enableSampleReport` false.
            bool.TryParse(configuration.Settings[EnableSampleReportOptionForReportWizardKey], out enableSampleReport);
            // Even when enabled in settings, the option also requires an `ISampleReportsProvider`
            // in the hosting container.
            return enableSampleReport && _hostingServiceContainer?.GetService(typeof(ISampleReportsProvider)) != null;
        }

        private void CreateNewReport()
        {
            // Without an `IUIService` no wizard is shown and no report is created.
            if (!(_hostingServiceContainer.GetService(typeof(IUIService)) is IUIService uiService))
                return;
            // The New flavor is chosen whenever an `IPackageService` is registered; otherwise Old.
            DesignerFlavor flavor = _hostingServiceContainer?.GetService(typeof(IPackageService)) is IPackageService ? DesignerFlavor.New : DesignerFlavor.Old;
            // The design configuration is preferred; the general configuration manager is used
            // only when that is null or not an `IConfigurationManager`.
            var config = GlobalServices.Instance.EnsureDesignConfiguration() as IConfigurationManager ?? GlobalServices.Instance.EnsureConfigurationManager();
            bool sampleReportEnabled = SampleReportEnabled(config);
            // A missing or unparsable setting leaves `allowCustom` false, which hides descriptors
            // that have a factory in the catalog.
            bool.TryParse(config.Settings["LaunchDataSourceWizardWithCustomProviders"], out var allowCustom);

            WizardHost services = new WizardHost(_host, config.DataProviders, checkSelectResult: false);
            WizardManager wizardManager = services.WizardManager;

            // Passing the New flavor as `programmatic` removes report-file and OLE DB descriptors
            // from the wizard's list.
            var dataSources = DescribeDataSources(config.DataProviders, services, allowCustom, flavor == DesignerFlavor.New);

            var viewModel = WizardViewModelFactory.CreateNewReportWizardViewModel(services, dataSources, flavor == DesignerFlavor.New, sampleReportEnabled);

            wizardManager.AddViewModel(viewModel);

            var dialog = new DataBindingWizardForm(wizardManager, new ControlFactory(_hostingServiceContainer))
            { StartPosition = FormStartPosition.CenterParent };

            // A cancelled wizard returns before the credential cache is touched, so nothing
            // changes.
            if (uiService.ShowDialog(dialog) != DialogResult.OK)
                return;

            // The cache is cleared after confirmation and before building, so the build resolves
            // credentials fresh.
            CleanResolvedCredentialCache();

            ReportBuilder.BuildReport(wizardManager, this, services);
        }

        internal void CreateReportItemUsingWizard(WizardType wizardType, ReportItemWizardOptions item)
        {
            // Wizards for report items run only for a `PageReport`; for other report kinds the
            // call does nothing.
            var report = Report as PageReport;
            if (report != null)
                ReportItemWizardLauncher.CreateReportItemUsingWizard(_hostingServiceContainer, report.Report, CleanResolvedCredentialCache, wizardType, item, this.ReportType);
        }

        private DataSourceDescriptor[] DescribeDataSources(DataProviderInfoCollection providers,
            ProviderFactoryCatalog services, bool allowCustom, bool programmatic)
        {
            // Each known descriptor is filtered by the local function below, which captures the
            // method's parameters.
            return DataSourceDescriptor.KnownProviders.Where(IsSupportedDataSource).ToArray();

            bool IsSupportedDataSource(DataSourceDescriptor model)
            {
                // In programmatic mode, report-file category providers and OLE DB providers are
                // excluded.
                if (programmatic && (model.Category == DataProviderCategory.ReportFile || model.IsOledb)) return false;
                // When custom providers are not allowed, any descriptor for which the catalog
                // returns a factory is dropped.
                if (!allowCustom && HasFactory(services, model.Id)) return false;
                // A descriptor must match a configured provider id. The XML descriptor is also
                // accepted when a DataSet or CDM provider is configured.
                return providers.Any(p =>
                    p.Id == model.Id ||
                    model.Id == DataProviderCatalog.XmlGuid && (p.Id == DataProviderCatalog.DataSetGuid || p.Id == DataProviderCatalog.CdmGuid));
            }
        }

        private static bool HasFactory(ProviderFactoryCatalog services, string id)
        {
            try
            {
                // Any exception from `GetFactory` is treated as "no factory" rather than
                // propagated.
                return services.GetFactory(id) != null;
            }
            catch
            {
                return false;
            }
        }

        [Browsable(false)]
        object IARDesignerService.CreateReportviaWizard(string projectType)
        {
            if (!(_hostingServiceContainer.GetService(typeof(IUIService)) is IUIService uiService))
                return null;
            DesignerFlavor flavor = _hostingServiceContainer?.GetService(typeof(IPackageService)) is IPackageService
                ? DesignerFlavor.New
                : DesignerFlavor.Old;
            var config = GlobalServices.Instance.EnsureDesignConfiguration() as IConfigurationManager ??
                         GlobalServices.Instance.EnsureConfigurationManager();
            bool sampleReportEnabled = SampleReportEnabled(config);

            WizardHost services = new WizardHost(_host, config.DataProviders, false);

            // Programmatic mode needs both the New flavor and a non-null project type.
            bool programmatic = flavor == DesignerFlavor.New && projectType != null;
            // Custom providers are always allowed here, and the filter receives the negation of
            // `programmatic`. For example, New flavor with a project type passes false and keeps
            // report-file and OLE DB descriptors. Old flavor, or a null project type, passes true
            // and removes them.
            var dataSources = DescribeDataSources(config.DataProviders, services, true, !programmatic);

            var viewModel = WizardViewModelFactory.CreateNewReportWizardViewModel(services, dataSources, !programmatic, sampleReportEnabled);
            // The project type is stored on the wizard model even when it is null.
            viewModel.Model.ProjectType = projectType;

            WizardManager wizardManager = services.WizardManager;
            wizardManager.AddViewModel(viewModel);
            var dialog = new DataBindingWizardForm(wizardManager, new ControlFactory(_hostingServiceContainer))
            { StartPosition = FormStartPosition.CenterParent };
            if (uiService.ShowDialog(dialog) != DialogResult.OK)
                return null;

            CleanResolvedCredentialCache();

            // Returns the object produced by the builder; callers get null when the UI service is
            // missing or the wizard is cancelled.
            return ReportBuilder.BuildReport(wizardManager, this, services);
        }

        internal void LoadSampleReport(Stream reportStream, string sampleName)
        {
            using (var xmlReader = XmlReader.Create(reportStream))
            {
                // Sample reports are always read as Page reports, and the reader is disposed
                // before any events are raised.
                LoadReport(xmlReader, DesignerReportType.Page, sampleName);
            }

            // The name reported to listeners gets the `.rdlx` extension appended, for example
            // "Invoice" becomes "Invoice.rdlx".
            ReportNameChanged?.Invoke(this, new ReportNameChangedEventArgs(sampleName + ".rdlx"));
            // The loaded sample is marked dirty, so it counts as unsaved changes.
            _impl.IsDirty = true;
        }

        internal void LoadReport(XmlReader xmlReader, DesignerReportType type, string name, bool notify)
        {
            LoadReport(xmlReader, type, name);
            if (notify)
                ReportNameChanged?.Invoke(this, new ReportNameChangedEventArgs(name));
            // The report is marked dirty whether or not the name change was announced.
            _impl.IsDirty = true;
        }

        internal static void ExecuteWithRedirectExceptionsToUiService(IServiceProvider host, Action action)
        {
            // With no `IUIService`, the action runs unguarded and its exceptions reach the caller.
            if (!(host.GetService(typeof(IUIService)) is IUIService uiService))
            {
                action();
                return;
            }

            try
            {
                action();
            }
            catch (ReportException e)
            {
                // `ReportException` must be caught before the general handler. It is shown as is,
                // while other exceptions are wrapped in the `LoadLayoutError` message.
                uiService.ShowError(e);
            }
            catch (Exception e)
            {
                uiService.ShowError(e, string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.LoadLayoutError, e.Message));
            }
        }
        #region saving

        /// <summary>
        /// returns IsMasterFlag. Used for showing correct filter in file save dialog.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool GetIsMaster()
        {
            bool isMasterReport = false;
            // Only `Rdl` and `RdlMultiSection` reports can count as masters; every other type
            // returns false.
            if (ReportType == DesignerReportType.RdlMultiSection || ReportType == DesignerReportType.Rdl)
            {
                // A report without a site, or a site without an `IDesignerHost`, is treated as not
                // a master.
                var site = Report.Site;
                if (site != null)
                {
                    if (site.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost)
                    {
                        var svc = designerHost.GetService(typeof(PageReportModel.IMasterContentService)) as PageReportModel.IMasterContentService;
                        // An absent `IMasterContentService` also yields false.
                        isMasterReport = svc != null && svc.IsMaster;
                    }
                }
            }
            return isMasterReport;
        }

        private static string GetSaveFilter(DesignerReportType reportType, bool isMasterReport)
        {
            // Section reports and any unlisted type both get the RPX filter. The master flag
            // changes the result only for `Rdl` and `RdlMultiSection`, which then share the master
            // filter; `RdlDashboard` ignores it.
            switch (reportType)
            {
                case DesignerReportType.Section:
                    return GrapeCity.ActiveReports.Design.Resources.CommonResources.SaveRpxFilter;
                case DesignerReportType.Page:
                    return GrapeCity.ActiveReports.Design.Resources.CommonResources.SavePageReportFilter;
                case DesignerReportType.RdlMultiSection:
                    return isMasterReport ?
                    GrapeCity.ActiveReports.Design.Resources.CommonResources.SaveRdlReportMasterFilter :
                    GrapeCity.ActiveReports.Design.Resources.CommonResources.SaveRdlMultiSectionReportFilter;
                case DesignerReportType.RdlDashboard:
                    return GrapeCity.ActiveReports.Design.Resources.CommonResources.SaveRdlDashboardReportFilter;
                case DesignerReportType.Rdl:
                    return isMasterReport ?
                          GrapeCity.ActiveReports.Design.Resources.CommonResources.SaveRdlReportMasterFilter :
                        GrapeCity.ActiveReports.Design.Resources.CommonResources.SaveRdlReportFilter;
                default:
                    return GrapeCity.ActiveReports.Design.Resources.CommonResources.SaveRpxFilter;
            }
        }
        #endregion
    }
}
