/*
 * Hosts the report designer control and connects its inner implementation to the public events and
 * actions of the control. Callbacks on IARDesignerService are passed on to the matching events,
 * and each sends only when subscribers exist. ExecuteAction handles file open, file save and new
 * report here and sends every other action to _impl. The new-report wizard works in order: it
 * lists data providers from configuration, shows DataBindingWizardForm through IUIService, clears
 * _resolvedCredentials, creates the report and applies the wizard's settings. For JSON or XML
 * sources it then builds the nested data sets. _host, _impl and _hostingServiceContainer are
 * shared by all of these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Tools;
using IDesignerHost = System.ComponentModel.Design.IDesignerHost;
using Microsoft.Win32;
using GrapeCity.ActiveReports.Configuration;
using DrdlReport = GrapeCity.ActiveReports.PageReport;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.ReportsLibrary;

namespace GrapeCity.ActiveReports.Design
{
  [ToolboxItem(true)]
  [ToolboxBitmap(typeof(Resources.CommonResources), "CommonResources.Designer.bmp")]
  [LocalizedDescription("Desc_Designer")]
  [LicenseProvider(typeof(ActiveReportsLicenseProvider))]
  public partial class Designer : UserControl, IUIService, IARDesignerService
  {
    #region events
    /// <summary>
    /// Calls _impl directly, so the open dialog handled in this class's own ExecuteAction FileOpen
    /// case is not used on this path.
    /// </summary>
    void IARDesignerService.LoadLayout()
    {
      _impl.ExecuteAction(DesignerAction.FileOpen, null);
    }

    void IARDesignerService.SaveLayout()
    {
      _impl.ExecuteAction(DesignerAction.FileSave, null);
    }

    void IARDesignerService.ExitEditModeImmediately()
    {
      _impl.ExitEditModeImmediately();
    }

    /// <summary>
    /// Handlers share one args object, so the AllowChange value left by the last handler is what
    /// gets written back; with no subscribers, allowChange keeps the caller's value.
    /// </summary>
    void IARDesignerService.OnLayoutChanging(LayoutChangeType changeType, SelectionType selectionType, string name, object oldValue, object newValue, string parentName, string collectionName, ref bool allowChange)
    {

      if (this.LayoutChanging != null)
      {
        LayoutChangingArgs args = new LayoutChangingArgs(changeType, selectionType, name, oldValue, newValue, parentName, collectionName);
        this.LayoutChanging(this, args);
        allowChange = args.AllowChange;
      }
    }

    /// <summary>
    /// With no subscribers, allowed is left as the caller passed it; otherwise it takes the Cancel
    /// value from the event args.
    /// </summary>
    void IARDesignerService.OnEditModeEntering(object control, ref bool allowed)
    {
      if (EditModeEntering != null)
      {
        EditModeEnteringEventArgs e = new EditModeEnteringEventArgs(control);
        EditModeEntering(this, e);
        allowed = e.Cancel;
      }
    }

    void IARDesignerService.OnEditModeExit(object editedControl, ExitType exitType)
    {
      if (this.EditModeExit != null)
        this.EditModeExit(this, new EditModeExitEventArgs(editedControl, exitType));
    }

    /// <summary>
    /// allowProceed starts false, so with no subscribers the caller is told not to proceed;
    /// otherwise it takes the args' Cancel value.
    /// </summary>
    void IARDesignerService.OnChartDataSourceClicked(SectionReportModel.ChartControl chart, out bool allowProceed)
    {
      allowProceed = false;
      if (ChartDataSourceClicked != null)
      {
        ChartDataSourceClickedEventArgs args =
          new ChartDataSourceClickedEventArgs(chart);
        ChartDataSourceClicked(this, args);
        allowProceed = args.Cancel;
      }
    }

    /// <summary>
    /// The event is raised with a null sender, not this control.
    /// </summary>
    void IARDesignerService.OnScriptChanged(string oldValue, string newValue)
    {
      if (ScriptChanged != null)
      {
        ScriptChanged(null, new ScripEditorEventArgs(oldValue, newValue));
      }
    }

    void IARDesignerService.OnSelectionChanged()
    {
      if (SelectionChanged != null)
      {
        SelectionChanged();
      }
    }

    void IARDesignerService.OnStatusChanged(object sender)
    {
      if (StatusChanged != null)
      {
        StatusChanged(sender, EventArgs.Empty);
      }
    }

    void IARDesignerService.OnToolboxItemChanged(object sender)
    {
      if (ToolboxItemChanged != null)
      {
        ToolboxItemChanged(sender, EventArgs.Empty);
      }
    }

    /// <summary>
    /// The args are created even when no handler is attached; cancel is then left unchanged.
    /// </summary>
    void IARDesignerService.OnDataSourceIconClick(ref bool cancel)
    {
      DataSourceIconClickEventArgs args = new DataSourceIconClickEventArgs();
      if (DataSourceIconClick != null)
      {
        DataSourceIconClick(this, args);
        cancel = args.Cancel;
      }
    }

    void IARDesignerService.OnDataSourceIconClicked(DialogResult dialogResult)
    {
      // Copying the delegate to a local first means an unsubscribe between the null check and the
      // call cannot leave a null to invoke.
      DataSourceIconClickedEventHandler handler = DataSourceIconClicked;

      if (handler != null)
        handler(this, new DataSourceIconClickedEventArgs(dialogResult));
    }

    void IARDesignerService.OnDesignerTabChanged(DesignerTabChangedEventArgs e)
    {
      if (DesignerTabChanged != null)
      {
        DesignerTabChanged(this, e);
      }
    }

    /// <summary>
    /// Public method to scale <paramref name="size"/> to current DPI settings. Width and Height limited to Int32.MaxValue
    /// </summary>
    /// <param name="size">Size in 96 DPI coordinates</param>
    /// <returns>The Size with Width and Height scaled to current DPI, or the original size, 
    /// if current settings are either 96 or invalid.</returns>
    public Size ScaleSizeToDpi(Size size)
    {
      return DpiScaler.ScaleToCurrentDpi(size);
    }

    /// <summary>
    /// Creates ready to use toolstrips.
    /// </summary>
    public ToolStrip[] CreateToolStrips(params DesignerToolStrips[] strips)
    {
      // An empty argument list means every toolstrip, so CreateToolStrips() is the same as
      // CreateToolStrips(DesignerToolStrips.All).
      IList<DesignerToolStrips> used = strips.Length == 0 ? new DesignerToolStrips[] { DesignerToolStrips.All } : strips;
      return new List<ToolStrip>(ToolsHandler.CreateToolStrips(used)).ToArray();
    }
    #endregion events

    #region IUIService implementation
    /// <summary>
    /// Performs the specified action.
    /// </summary>
    /// <param name="action">Action to perform</param>
    public void ExecuteAction(DesignerAction action)
    {
      // Same path as the two-argument overload with no parameter, so FileOpen, FileSave and
      // NewReport still get local handling.
      ExecuteAction(action, null);
    }

    void IARDesignerService.ExecuteAction(DesignerAction a, object b)
    {
      ExecuteAction(a, b);
    }

    /// <summary>
    /// Performs the specified action.
    /// </summary>
    /// <param name="action">Action to perform</param>
    /// <param name="parameter">Parameter of the action, can be null</param>
    public void ExecuteAction(DesignerAction action, object parameter)
    {

      // The three cases below return before reaching the delegation at the end; any other action
      // goes straight to _impl with its parameter.
      switch (action)
      {
        case DesignerAction.FileOpen:
          {
            // Without the serialization host service the action does nothing; that service is what
            // shows the dialog, so hosting code can change how dialogs are shown.
            if (!(DesignerHost.GetService(typeof(DesignerSerializationHostService)) is DesignerSerializationHostService dialogFactoryService)) return;
            var openDialog = new OpenFileDialog { Filter = Resources.CommonResources.OpenReportDialogFilter, FileName = string.Empty };
            int selectedIndex = -1;
            Func<CommonDialog, DialogResult> getDialogResult = null;
            // Anything but OK, such as a cancelled dialog, leaves the current report untouched.
            if (dialogFactoryService.ShowDialog(openDialog, getDialogResult) != DialogResult.OK) return;
            if (selectedIndex != 0)
            {
              // Open runs inside the exception redirect, so a bad file is reported through
              // IUIService when one is registered instead of being thrown to the caller.
              ExecuteWithRedirectExceptionsToUiService(DesignerHost, () => Open(openDialog.FileName));
              return;
            }

            var service = GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceProviderExtension.GetService<IReportsLibraryService>(DesignerHost);
            if (service != null)
            {
              service.LoadReport(openDialog.FileName);
              return;
            }
            return;
          }
        case DesignerAction.FileSave:
          {
            // Same service requirement as FileOpen; without it, saving does nothing.
            if (!(DesignerHost.GetService(typeof(DesignerSerializationHostService)) is DesignerSerializationHostService dialogFactoryService)) return;
            // The filter depends on the report type and on whether the page report is a master, as
            // worked out in GetSaveFilter.
            var saveDialog = new SaveFileDialog { Filter = GetSaveFilter(ReportType, GetIsMaster()) };
            if (dialogFactoryService.ShowDialog(saveDialog) != DialogResult.OK) return;
            SaveReport(new FileInfo(saveDialog.FileName));
            return;
          }
        case DesignerAction.NewReport:
          {
            CreateNewReport();
            return;
          }
      }
      _impl.ExecuteAction(action, parameter);
    }

    /// <summary>
    /// Starts wizard for creation of a new report.
    /// </summary>
    private void CreateNewReport()
    {
      // The wizard runs only if the hosting container supplies IUIService; otherwise the method
      // returns without creating anything.
      var service = _hostingServiceContainer.GetService(typeof(IUIService)) as IUIService;
      if (service != null)
      {
        // True when a package service is registered. It is used both as the two WizardModel flags
        // and as the programmatic flag when listing providers.
        var pkgService = _hostingServiceContainer?.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)) != null;
        // Prefers the design configuration and falls back to the general configuration manager
        // when the first is missing or is not an IConfigurationManager.
        var manager = GlobalServices.Instance.EnsureDesignConfiguration(null) as IConfigurationManager
          ?? GlobalServices.Instance.EnsureConfigurationManager(null);
        // TryParse leaves false when the setting is missing or unparseable, so custom providers
        // stay off unless the setting reads true.
        bool.TryParse(manager.Settings["LaunchDataSourceWizardWithCustomProviders"], out var allowCustomDataSource);
        var services = new DataSourceWizardContext(_hostingServiceContainer, manager.DataProviders);
        var descriptors = DescribeDataSources(manager.DataProviders, services, allowCustomDataSource, pkgService);
        var context = new DataBindingWizardViewModel(services, new WizardModel(pkgService, pkgService, descriptors, GetReportTypes()), null);
        var dialog = new DataBindingWizardForm(context, new BindingContext { ServiceProvider = _hostingServiceContainer });      
        dialog.StartPosition = FormStartPosition.CenterParent;
        // Only an OK result changes the designer; a cancel leaves the current report as it was.
        if (service.ShowDialog(dialog) == System.Windows.Forms.DialogResult.OK)
        {
          // Cleared before the new report exists, so credentials resolved for the previous report
          // are not reused for the wizard's data sources.
          CleanResolvedCredentialCache();
          // NewReport replaces Report, and the steps below read the new one.
          NewReport(ReportTypeMapper.GetDesignerReportType(context.Model.ReportType), this);
          // The second data wizard runs only for a section report whose wizard ended in the
          // SectionNext finish state.
          if (context.Model.ReportType == GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.SectionReport && context.CurrentFinishState == DataBindingWizardViewModel.FinishState.SectionNext)
          {
            _impl.RunDataWizard();
          }
          if (Report is DrdlReport page)
          {
            ReportSettingsApplier.ApplyToReport(context.Model, page.Report, true);
            // Only the first data source is checked; a JSON or XML provider there triggers
            // creation of the nested data sets.
            if ((page.Report.DataSources.FirstOrDefault()?.ConnectionProperties.DataProvider == "JSON") ||
              (page.Report.DataSources.FirstOrDefault()?.ConnectionProperties.DataProvider == "XML"))
            {
              InitializeNestedDatasets(page);
            }
          }
        }
      }

    }

    /// <summary>
    /// Gets DataSetCollection of the Report then checks for nested datasets
    /// </summary>
    /// <param name = "report">Drdl report.</param>
    private void InitializeNestedDatasets(DrdlReport report)
    {
      // Looping over a snapshot lets CreateChildDataSets change report.Report.DataSets without
      // disturbing this loop.
      foreach (var dset in report.Report.DataSets.ToArray())
      {
        // A fresh evaluator is built for each data set from the report's current parameters.
        var context = Core.Rendering.ReportEval.MakeEvaluator(new ExpressionContext(report.Report.ReportParameters.ToArray()));
        // The schema is always read against the first data source with default credentials; a null
        // schema falls back to an empty field list below.
        var schema = new DataSetSchemaProvider(new SchemaServiceContext(_hostingServiceContainer, context)).GetSchema(report.Report.DataSources.FirstOrDefault(), dset, default(CredentialsResult));
        var fields = DataSetUtils.GetFieldsFromSchema(schema?.Fields ?? Enumerable.Empty<DataField>());
        // The child data sets are added inside a ComponentUpdate scope on the report, tied to the
        // data sets descriptor.
        using (new ComponentUpdate(report.Report, DataWizardRunner.DataSetsDescriptor))
        {
          DataSetUtils.CreateChildDataSets(report.Report.DataSets, dset, schema?.Fields ?? Enumerable.Empty<DataField>(), fields);
        }
      }
    }

    private IEnumerable<GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes> GetReportTypes()
    {
      return new ReportTypeProvider(null).GetReportTypes();
    }

    private DataSourceProvider[] DescribeDataSources(DataProviderInfoCollection providers, DataSourceFactories services, bool allowCustom, bool programmatic)
    {
      // A provider is offered if it has a factory, or if custom sources are off and configuration
      // lists it, or if programmatic is set and its name matches one of the given names. For
      // example, with allowCustom true and programmatic false, only providers that have a factory
      // are kept.
      return DataSourceProvider.KnownProviders.Where(
        d => HasFactory(services, d.Provider) || !allowCustom && providers.Contains(d.Provider) || programmatic && MatchName(d.Provider, new[] { "Package", "Шаблон пакета", "Πακέτο" })).ToArray();
    }

    private static bool HasFactory(DataSourceFactories services, string name)
    {
      // Any exception from the lookup counts as no factory, so one failing provider is dropped
      // instead of stopping the whole wizard.
      try { return services.GetFactory(name) != null; }
      catch { return false; }
    }
    #endregion

    [Browsable(false)]
    object IARDesignerService.CreateReportviaWizard(NameValueCollection settings)
    {
      var service = _hostingServiceContainer.GetService(typeof(IUIService)) as IUIService;
      if (service != null)
      {
        var pkgService = _hostingServiceContainer?.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)) != null;
        var manager = GlobalServices.Instance.EnsureDesignConfiguration(null) as IConfigurationManager
          ?? GlobalServices.Instance.EnsureConfigurationManager(null);
        bool allowCustomSource = true;
        var services = new DataSourceWizardContext(_hostingServiceContainer, manager.DataProviders);
        var projectType = settings == null ? null : settings["$projecttype$"];
        var hideProvider = pkgService && projectType != null;
        var descriptors = DescribeDataSources(manager.DataProviders, services, allowCustomSource, !hideProvider);
        var context = new DataBindingWizardViewModel(services, new WizardModel(!hideProvider, pkgService, descriptors, GetReportTypes()), null);
        context.Model.ProjectType = projectType;
        var dialog = new DataBindingWizardForm(context, new BindingContext { ServiceProvider = _hostingServiceContainer }); 
        dialog.StartPosition = FormStartPosition.CenterParent;
        if (service.ShowDialog(dialog) == System.Windows.Forms.DialogResult.OK)
        {
          CleanResolvedCredentialCache();
          // A section report is built here and not loaded into the designer: cross-platform
          // compatibility, one detail section, then page header and footer.
          if (context.Model.ReportType == GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.SectionReport)
          {
            var report = new SectionReport { CompatibilityMode = Document.CompatibilityModes.CrossPlatform };
            report.Sections.Add(new GrapeCity.ActiveReports.SectionReportModel.Detail { Name = Resources.CommonResources.DefaultSectionReportDetailName });
            report.Sections.InsertPageHF();
            return report;
          }
          else
          {
            // Returns null before creating anything when no DesignerCultureService is registered
            // globally.
            if (!(GlobalServices.Instance.GetService(typeof(DesignerCultureService)) is DesignerCultureService)) return null;
            NewReport(ReportTypeMapper.GetDesignerReportType(context.Model.ReportType), this);
            if (Report is DrdlReport page)
            {
              ReportSettingsApplier.ApplyToReport(context.Model, page.Report, true);
              if ((page.Report.DataSources.FirstOrDefault()?.ConnectionProperties.DataProvider == "JSON") ||
                (page.Report.DataSources.FirstOrDefault()?.ConnectionProperties.DataProvider == "XML"))
              {
                InitializeNestedDatasets(page);
              }
            }
            // Returns the designer's current Report, which NewReport has just replaced.
            return Report;
          }
        }
      }
      // Reached when IUIService is missing or the wizard dialog was not confirmed with OK.
      return null;
    }

    /// <summary>
    /// With no IUIService, exceptions reach the caller. With one, a ReportException is shown as it
    /// is and any other exception is shown with the load-layout message; the specific catch must
    /// come first, or the general one would take it.
    /// </summary>
    internal static void ExecuteWithRedirectExceptionsToUiService(IServiceProvider serviceProvider, Action action)
    {
      var uiService = serviceProvider.GetService(typeof(IUIService)) as IUIService;
      if (uiService == null)
      {
        action();
      }
      else
      {
        try { action(); }
        catch (GrapeCity.ActiveReports.ReportException e) { uiService.ShowError(e); }
        catch (Exception e) { uiService.ShowError(e, string.Format(Resources.CommonResources.LoadLayoutError, e.Message)); }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool GetIsMaster()
    {
      bool isMaster = false;
      switch (ReportType)
      {
        case DesignerReportType.RdlMultiSection:
        case DesignerReportType.Rdl:
          var site = Report.Site;
          if (site != null)
          {
            if (site.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost)
            {
              isMaster = (designerHost.GetService(typeof(PageReportModel.IMasterContentService)) as PageReportModel.IMasterContentService)?.IsMaster == true;
            }
            
          }
          break;
      }
      return isMaster;
    }

    /// <summary>
    /// For example, Rdl with isMaster true gives the master filter, which is the same one a master
    /// RdlMultiSection gets; any type not listed falls back to the rpx filter.
    /// </summary>
    private static string GetSaveFilter(DesignerReportType reportType, bool isMaster)
    {
      string filter;
      switch (reportType)
      {
        case DesignerReportType.Section:
          filter = Resources.CommonResources.SaveRpxFilter;
          break;
        case DesignerReportType.Page:
          filter = Resources.CommonResources.SavePageReportFilter;
          break;
        case DesignerReportType.RdlMultiSection:
          filter = isMaster ? Resources.CommonResources.SaveRdlReportMasterFilter : Resources.CommonResources.SaveRdlMultiSectionReportFilter;
          break;
        case DesignerReportType.RdlDashboard:
          filter = Resources.CommonResources.SaveRdlDashboardReportFilter;
          break;
        case DesignerReportType.Rdl:
          filter = isMaster ? Resources.CommonResources.SaveRdlReportMasterFilter : Resources.CommonResources.SaveRdlReportFilter;
          break;
        default:
          filter = Resources.CommonResources.SaveRpxFilter;
          break;
      }

      return filter;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is licensed.
    /// </summary>
    /// <value><c>true</c> if this instance is licensed; otherwise, <c>false</c>.</value>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    protected bool IsLicensed
    {
      // The editor pane checks the stored license with a different checker from the standalone
      // control.
      get
      {
        if (!_isEditorPane)
          return ActiveReportsLicenseProvider.IsLicensed(_license);
        else
          return EditorLicenseChecker.IsLicensed(_license);
      }
    }

    private void ValidateLicense()
    {
      // LicenseManager.Validate throws a LicenseException when no valid license is granted. Only
      // the Designer license is kept in _license; the Viewer check is made but its result is not
      // stored.
      _license = LicenseManager.Validate(typeof(Designer), this);
      LicenseManager.Validate(typeof(GrapeCity.ActiveReports.Viewer.Win.Viewer));
    }

    #region Public properties

    [LocalizedDescription("Desc_Designer_EnableScripting")]
    [Category("Appearance")]
    [DefaultValue(true)]
    public bool EnableScripting
    {
      get { return _enableScripting; }
      set
      {
        // Equal values return early, so _impl is not told again; while _impl is null the value is
        // only stored in the field.
        if (value == _enableScripting) return;

        _enableScripting = value;

        if (_impl != null)
          _impl.SetEnableScripting(value);
      }
    }

    [LocalizedDescription("Desc_Designer_EnablePreview")]
    [Category("Appearance")]
    [DefaultValue(true)]
    public bool EnablePreview
    {
      get { return _enablePreview; }
      set
      {
        if (_enablePreview == value) return;

        _enablePreview = value;

        if (_impl != null)
          _impl.SetEnablePreview(value);
      }
    }

    [LocalizedDescription("Desc_Designer_IsDirty")]
    public bool IsDirty
    {
      // Reads and writes go straight to _impl with no null check, so _impl must already exist.
      get { return _impl.IsDirty; }
      set { _impl.IsDirty = value; }
    }

    [LocalizedDescription("Desc_Designer_LockControls")]
    [Category("Design")]
    public bool LockControls
    {
      // Stored in the designer settings object and not in a field of this control.
      get { return _designerSettings.LockControls; }
      set { _designerSettings.LockControls = value; }
    }

    SectionReport IARDesignerService.Report
    {
      get { return this.ARReport; }
    }

    [Browsable(false)]
    [LocalizedDescription("Desc_Designer_ToolBoxItem")]
    public object ToolBoxItem
    {
      get { return _toolBoxItem; }
      set
      {
        // ToolboxItemChanged is raised on every set, even when the new value equals the old one.
        _toolBoxItem = value;
        ((IARDesignerService)this).OnToolboxItemChanged(this);
      }
    }

    IDesignerHost IARDesignerService.DesignerHost
    {
      get
      {
        return _host;
      }
    }

    /// <summary>
    /// Returns the same _host as the IARDesignerService.DesignerHost property; ExecuteAction uses
    /// it to find the dialog service.
    /// </summary>
    protected internal IDesignerHost DesignerHost
    {
      get
      {
        return _host;
      }
    }

    [DefaultValue(false)]
    [LocalizedDescription("Desc_Designer_EnableOleObject")]
    public bool EnableOleObject { get; set; }

    #endregion Public properties


    private void CleanResolvedCredentialCache()
    {
      // Empties the credential cache, so data sources must resolve their credentials again.
      _resolvedCredentials.Clear();
    }

    /// <summary>
    /// A report refresh clears the cached credentials.
    /// </summary>
    private void OnRefreshReport()
    {
      CleanResolvedCredentialCache();
    }

    private void OnLocateDataSource(object sender, LocateDataSourceEventArgs e)
    {
      // Passes on the original sender, not this control, so handlers see where the request came
      // from.
      if (this.LocateDataSource != null)
      {
        this.LocateDataSource(sender, e);
      }
    }
  }
}
