namespace GrapeCity.ActiveReports.Design
{
  using System.Xml.Serialization;
  using System;
  using System.IO;
  using System.ComponentModel;
  using System.Drawing;
  using System.Collections;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using System.ComponentModel.Design;
  using IServiceContainer = System.ComponentModel.Design.IServiceContainer;
  using System.Windows.Forms.Design;
  using System.Drawing.Design;
  using System.Linq;
  using System.Xml;
  using System.Runtime.InteropServices;
  using System.Data;
  using System.Data.Common;
  using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
  using GrapeCity.ActiveReports.Configuration;
  using GrapeCity.ActiveReports.Design.Win.Internal;
  using GrapeCity.ActiveReports.Design.Tools;
  using GrapeCity.ActiveReports.Design.ArDesigner;
  using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
  using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
  using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
  using GrapeCity.ActiveReports.Design.Controls;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
  using GrapeCity.ActiveReports.Design.Resources;
  using GrapeCity.ActiveReports.Design.ReportsLibrary;
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Rdl;
  using GrapeCity.ActiveReports.SectionReportModel;
  using GrapeCity.ActiveReports.Viewer.Win;
  using GrapeCity.ActiveReports.Toolbar;
  using Control = System.Windows.Forms.Control;
  using GrapeCity.ActiveReports.Core.Rendering;
  using GrapeCity.ActiveReports.Core.Rendering.Tools;
  using Action = System.Action;

  /// <summary>
  /// Represents a control for visual editing of Report Object Model.
  /// It could be a section report, rdl(x) page layout or rdl section layout.
  /// </summary>
  public partial class Designer : UserControl, IUIService, IARDesignerService
  {
    void IARDesignerService.ExecuteAction(DesignerAction action, object parameter) => ExecuteAction(action, parameter);
    /// <summary>
    /// Performs a designer action.
    /// </summary>
    /// <param name="action">Action to perform.</param>
    /// <param name="parameter">Parameter of this action.</param>
    public void ExecuteAction(DesignerAction action, object parameter)
    {
      switch (action)
      {
        case DesignerAction.NewReport:
          CreateNewReport();
          return;
        case DesignerAction.FileOpen:
          // Open and Save only run when the host supplies a dialog host; without one the action
          // silently does nothing and still returns without reaching the inner implementation.
          if (DesignerHost.GetService(typeof(IContextMenuDialogHost)) is IContextMenuDialogHost dialogHost)
          {
            var openDialog = new OpenFileDialog()
            {
              Filter = CommonResources.OpenReportDialogFilter,
              FileName = string.Empty
            };
            int chosenIndex = -1;
            // The open dialog gets an extra "open as library" choice; chosenIndex stays -1 when
            // the user confirms with the plain Open button, and becomes 0 when that extra choice
            // was used.
            if (dialogHost.ShowDialog(openDialog, (dialog) => ((OpenFileDialog)dialog).ShowDialog(this, new[] { CommonResources.OpenAsLibrary }, out chosenIndex)) == DialogResult.OK)
            {
              // Index 0 is the single extra choice passed above, so the file goes to the reports
              // library instead of the design surface.
              if (chosenIndex == 0)
              {
                var reportsLibrary = Win.Internal.ServiceProviderExtensions.GetService<IReportsLibraryService>(DesignerHost);
                // Without a library service the library choice does nothing and no error is shown.
                if (reportsLibrary != null)
                {
                  reportsLibrary.LoadReport(openDialog.FileName);
                }
              }
              else
              {
                // Load failures are shown to the user through the UI service rather than thrown
                // out of the menu action.
                ExecuteWithRedirectExceptionsToUiService(DesignerHost, () => LoadReport(new FileInfo(openDialog.FileName)));
              }

            }
          }
          return;
        case DesignerAction.FileSave:
          if (DesignerHost.GetService(typeof(IContextMenuDialogHost)) is IContextMenuDialogHost dialogHost2)
          {
            var saveDialog = new System.Windows.Forms.SaveFileDialog
            {
              Filter = GetSaveFilter(this.ReportType, GetIsMaster())
            };
            if (dialogHost2.ShowDialog(saveDialog) == DialogResult.OK)
            {
              SaveReport(new FileInfo(saveDialog.FileName));
            }
          }
          return;
      }
      // Actions not handled by the switch above fall through to the inner implementation; the
      // handled cases return early so they never reach it.
      this._impl.ExecuteAction(action, parameter);
    }


    private bool SampleReportEnabled(IConfigurationManager configurationManager)
    {
      if(configurationManager == null)
        return false;
      // A missing or non-boolean setting counts as disabled rather than throwing.
      if (!bool.TryParse(configurationManager.Settings[EnableSampleReportOptionForReportWizardKey], out var enableSampleReport))
        return false;

      // The sample report option also needs a sample reports provider in the hosting container, so
      // the setting alone is not enough.
      return enableSampleReport && _hostingServiceContainer?.GetService(typeof(ISampleReportsProvider)) != null;

    }
    private void CreateNewReport()
    {
      // Without a UI service no wizard can be shown, so creating a new report is skipped.
      if (!(_hostingServiceContainer.GetService(typeof(IUIService)) is IUIService uiService))
        return;

      // The kept data binding wizard runs the new report wizard and gives the report it built
      // (null when cancelled, leaving the current report untouched).
      var report = DataBindingWizard.ReportWizard.CreateReport(_hostingServiceContainer, null);
      if (report == null)
        return;

      // Credentials resolved while the wizard ran are dropped before the report is loaded so the
      // new report asks again instead of reusing them.
      CleanResolvedCredentialCache();

      if (report is PageReport pageReport)
      {
        using (var reader = XmlReader.Create(new StringReader(pageReport.ToRdlString())))
          LoadReport(reader, DesignerReportType.Page);
      }
      else
        Report = report;
    }

    internal void CreateReportItemUsingWizard(WizardType wizardType, ItemCreationRequest wizardInfo)
    {
      if (Report is PageReport pageReport)
      {
        DataBindingWizard.Services.ComponentWizards.ReportItemWizardFactory.CreateReportItemUsingWizard(
          _hostingServiceContainer, pageReport.Report, CleanResolvedCredentialCache, wizardType, wizardInfo,
          ReportType);
      }
    }

    [Browsable(false)]
    object IARDesignerService.CreateReportviaWizard(string projectType)
    {
      if (!(_hostingServiceContainer.GetService(typeof(IUIService)) is IUIService))
        return null;
      // The kept data binding wizard decides the report kind from the project type (a page
      // report when a package service is present and a project type is given).
      var report = DataBindingWizard.ReportWizard.CreateReport(_hostingServiceContainer, projectType);
      if (report != null)
        CleanResolvedCredentialCache();
      return report;
    }

    internal void LoadSampleReport(Stream stream, string name)
    {
      using (var reader = XmlReader.Create(stream))
      {
        LoadReport(reader, DesignerReportType.Page, name);
      }
      // The sample report is always loaded as a page report, so its displayed name gets the page
      // report extension.
      ReportNameChanged?.Invoke(this, new ReportNameChangedEventArgs(name + ".rdlx"));
      // A freshly loaded sample is marked dirty so it must be saved under a real file name.
      _impl.IsDirty = true;
    }

    internal void LoadReport(XmlReader xmlReader, DesignerReportType reportType, string reportName, bool raiseEvent)
    {
      LoadReport(xmlReader, reportType, reportName);
      if (raiseEvent)
        ReportNameChanged?.Invoke(this, new ReportNameChangedEventArgs(reportName));
      // The report is marked dirty whether or not the name event is raised.
      _impl.IsDirty = true;
    }

    internal static void ExecuteWithRedirectExceptionsToUiService(IServiceProvider sp, Action action)
    {
      var uiService = sp.GetService(typeof(IUIService)) as IUIService;
      // With no UI service, exceptions propagate to the caller instead of being shown.
      if (uiService == null)
      {
        action.Invoke();
        return;
      }
      try
      {
        action.Invoke();
      }
      catch (ReportException e)
      {
        // Report exceptions are shown with their own message; any other exception is wrapped in
        // the layout load error text.
        uiService.ShowError(e);
      }
      catch (Exception e)
      {
        uiService.ShowError(e, string.Format(CommonResources.LoadLayoutError, e.Message));
      }
    }
    /// <summary>
    /// Gets whether the master content service is in master state.
    /// </summary>
    /// <returns>Is master state.</returns>
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected bool GetIsMaster()
    {
      var isMaster = false;
      // Only dashboard and multi-section reports query the master content service; every other
      // type reports false.
      switch (ReportType)
      {
        case DesignerReportType.RdlDashboard:
        case DesignerReportType.RdlMultiSection:
          // The report is cast to Component here, so it must be one when the type is dashboard or
          // multi-section.
          var site = ((Component)Report).Site;
          if (site != null)
          {
            var host = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host != null)
            {
              var svc = host.GetService(typeof(IMasterContentService)) as IMasterContentService;
              isMaster = svc != null && svc.IsMaster;
            }
          }
          break;
      }
      return isMaster;
    }
    private static string GetSaveFilter(DesignerReportType type, bool isMaster)
    {
      switch (type)
      {
        case DesignerReportType.Page: return CommonResources.SavePageReportFilter;
        case DesignerReportType.RdlMultiSection: return isMaster ? CommonResources.SaveRdlReportMasterFilter : CommonResources.SaveRdlMultiSectionReportFilter;
        case DesignerReportType.RdlDashboard: return CommonResources.SaveRdlDashboardReportFilter;
        case DesignerReportType.Rdl: return isMaster ? CommonResources.SaveRdlReportMasterFilter : CommonResources.SaveRdlReportFilter;
        default: return CommonResources.SaveRpxFilter;
      }
    }


    /// <summary>
    /// Gets whether license state is valid or not.
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    protected bool IsLicensed => _isEditorPane ? global::GrapeCity.ActiveReports.Viewer.Win.Internal.EditorPaneLicenseProvider.IsLicensed(this._license) : global::GrapeCity.ActiveReports.Viewer.Win.Internal.DesignerLicenseProvider.IsLicensed(this._license);

    private void ValidateLicense()
    {
      // The designer licence is stored for the IsLicensed check; the viewer is validated too, and
      // its result is discarded.
      this._license = LicenseManager.Validate(typeof(Designer), this);
      LicenseManager.Validate(typeof(Viewer));
    }

    /// <summary>
    /// Indicates whether code in expressions and bindings should be executed.
    /// </summary>
    [DescriptionResource("Desc_Designer_EnableScripting")]
    [Category("Appearance")]
    [DefaultValue(true)]
    public bool EnableScripting
    {
      get => _enableScripting;
      set
      {
        // Setting the same value is ignored so the inner implementation is not updated needlessly.
        if (value == _enableScripting)
          return;

        _enableScripting = value;
        // The inner implementation may not exist yet; the value is kept in the field either way.
        _impl?.SetEnableScripting(value);
      }
    }

    /// <summary>
    /// Indicates content of the report can be viewed in the preview mode.
    /// </summary>
    [DescriptionResource("Desc_Designer_EnablePreview")]
    [Category("Appearance")]
    [DefaultValue(true)]
    public bool EnablePreview
    {
      get => _enablePreview;
      set
      {
        if (_enablePreview == value)
          return;
        _enablePreview = value;
        _impl?.SetEnablePreview(value);
      }
    }

    /// <summary>
    /// Gets or sets whether report (in the Designer) is changed.
    /// </summary>
    [DescriptionResource("Desc_Designer_IsDirty")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool IsDirty
    {
      get => _impl.IsDirty;
      set => _impl.IsDirty = value;
    }

    /// <summary>
    /// Gets or sets whether report controls locked.
    /// </summary>
    [DescriptionResource("Desc_Designer_LockControls")]
    [Category("Design")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool LockControls
    {
      get => _designerSettings.LockControls;
      set => _designerSettings.LockControls = value;
    }

    /// <summary>
    /// Report object to designer.
    /// </summary>
    SectionReport IARDesignerService.Report => ARReport;

    /// <summary>
    /// Metadata of the selected editor in Toolbox.
    /// </summary>
    [Browsable(false)]
    [DescriptionResource("Desc_Designer_ToolBoxItem")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object ToolBoxItem
    {
      get => _toolBoxItem;
      set
      {
        _toolBoxItem = value;
        (this as IARDesignerService).OnToolboxItemChanged(this);
      }
    }


    IDesignerHost IARDesignerService.DesignerHost => _host;

    /// <summary>
    /// Host for the Designer.
    /// </summary>
    protected internal IDesignerHost DesignerHost => _host;

    /// <summary>
    /// Gets or sets whether OLE Object should be supported..
    /// </summary>
    [DescriptionResource("Desc_Designer_EnableOleObject")]
    [DefaultValue(false)]
    public bool EnableOleObject { get; set;}

    /// <summary>
    /// Cleans resolved credential cache for repeated access.
    /// </summary>
    private void CleanResolvedCredentialCache()
    {
      _resolvedCredentials.Clear();
    }

    /// <summary>
    /// Cleans resolved credential cache for repeated access - call when LocalReport.Refresh is called.
    /// </summary>
    private void OnRefreshReport()
    {
      CleanResolvedCredentialCache();
    }

    /// <summary>
    /// Call the <see cref="LocateDataSource"/> callback event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e"></param>
    private void OnLocateDataSource(object sender, LocateDataSourceEventArgs e)
    {
      LocateDataSource?.Invoke(sender, e);
    }

    /// <summary>
    /// Call the <see cref="LocateCredentials"/> callback event or create a Default Credentials Form
    /// when the callback is not set.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e"></param>
    private void OnLocateCredentials(object sender, LocateCredentialsEventArgs e)
    {
      // A user handler replaces the default credentials form entirely.
      if (LocateCredentials != null)
      {
        LocateCredentials(sender, e);
      }
      else
      {
        var host = _host as System.IServiceProvider;
        var container = host.GetService(typeof(IServiceContainer)) as IServiceContainer;
        var schemaProvider = container.GetService(typeof(Win.Internal.IDataSourceService)) as Win.Internal.IDataSourceService;
        var diContainer = container.GetService(typeof(IDIContainer)) as DIContainer;
        var credentialService = diContainer.GetRequiredService<Win.Internal.CredentialsService>();
        var invokerFactory = diContainer.GetRequiredService<IUIThreadInvokerFactory>();
        // The form is shown through the UI thread invoker, so the request may come from another
        // thread.
        invokerFactory.Create(this).Invoke(() => AskCredentials(e.DataSource?.Name, e.PromptText, (user, password) => { e.UserName = user; e.Password = password; }));
      }
    }

    /// <summary>
    /// Call the <see cref="LocateCredentials"/> callback event or create a Default Credentials Form
    /// when the callback is not set.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e"></param>
    private void OnLocateCredentialsSection(object sender, GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventArgs e)
    {
      // Unlike the page report variant, there is no user callback here; the default credentials
      // form is always shown.
      var host = (_host as System.IServiceProvider);
      var container = host.GetService(typeof(IServiceContainer)) as IServiceContainer;
      var schemaProvider = container.GetService(typeof(Win.Internal.IDataSourceService)) as Win.Internal.IDataSourceService;
      var diContainer = container.GetService(typeof(IDIContainer)) as DIContainer;
      var credentialService = diContainer.GetRequiredService<Win.Internal.CredentialsService>();
      var invokerFactory = diContainer.GetRequiredService<IUIThreadInvokerFactory>();
      invokerFactory.Create(this).Invoke(() => AskCredentials(e.Name, e.PromptText, (user, password) => { e.UserName = user; e.Password = password; }));
    }

    /// <summary>
    /// The default credentials form: the built credentials dialog, named after the data source; the
    /// user name and password go back to the request only when the user confirms.
    /// </summary>
    private void AskCredentials(string dataSourceName, string prompt, Action<string, string> setCredentials)
    {
      using (var dialog = new DdrDesigner.Services.UI.CredentialsDialog(dataSourceName, prompt))
      {
        if (((IUIService)this).ShowDialog(dialog) == DialogResult.OK)
          setCredentials(dialog.UserName, dialog.Password);
      }
    }

    internal Win.Internal.CredentialsService GetCredentialsService()
    {
      return GetDIContainer().GetRequiredService<Win.Internal.CredentialsService>();
    }

    internal Win.Internal.CredentialsCache2 GetCredentialsCacheService()
    {
      return GetDIContainer().GetRequiredService<Win.Internal.CredentialsCache2>();
    }

    internal IUIThreadInvokerFactory GetInvokerFactory()
    {
      return GetDIContainer().GetRequiredService<IUIThreadInvokerFactory>();    
    }  
    
    /// <summary>
    /// Returns null if the service container holds no DI container or one of a different type.
    /// </summary>
    internal IDIContainer GetDIContainer()
    {
      var container = (_host as System.IServiceProvider).GetService(typeof(IServiceContainer)) as IServiceContainer;
      return container.GetService(typeof(IDIContainer)) as DIContainer;
    }  

    #region UIService

    DialogResult IUIService.ShowMessage(string message, string caption, MessageBoxButtons buttons)
    {
      return MessageBox.Show(this, message, caption, buttons);
    }

    void IUIService.ShowMessage(string message, string caption)
    {
      MessageBox.Show(this, message, caption);
    }

    void IUIService.ShowMessage(string message)
    {
      MessageBox.Show(this, message);
    }

    bool IUIService.ShowComponentEditor(object component, IWin32Window parent)
    {
      bool retVal;
      // Unwrapped as in CanShowComponentEditor, so the editor found there is the one shown.
      if (component is ICustomTypeDescriptor ctd)
        component = ctd.GetPropertyOwner(null);
      try
      {
        // Windows Forms editors get the designer as owner window; other editors use their
        // parameterless edit.
        if (System.ComponentModel.TypeDescriptor.GetEditor(component, typeof(ComponentEditor)) is ComponentEditor editor)
        {
          if (editor is WindowsFormsComponentEditor wfEditor)
          {
            return wfEditor.EditComponent(component, ((IUIService)this).GetDialogOwnerWindow());
          }

          return editor.EditComponent(component);
        }
        return false;
      }
      catch (Exception)
      {
        retVal = false;
      }

      return retVal;
    }

    IDictionary IUIService.Styles
    {
      get
      {
        // Styles are built once on first access and the same dictionary is returned after that.
        _styles ??= new Dictionary<string, object>
        {
          {"HighlightColor", SystemColors.ControlLight},
          {"DialogFont", Font},
          {"ColorTheme", ColorTheme.Normal},
        };
        return _styles;
      }
    }

    DialogResult IUIService.ShowDialog(Form form)
    {
      var wasTopMost = false;
      // A dialog shown over a topmost parent window would fall behind it, so it is made topmost
      // for as long as it is open.
      if (!form.TopMost && TopLevelControl is Form f && f.TopMost)
      {
        wasTopMost = form.TopMost = true;
      }

      var result = form.ShowDialog(this);

      // Afterwards the dialog's flag is cleared and the parent's topmost state is set again.
      if (wasTopMost)
      {
        form.TopMost = false;
        (TopLevelControl as Form).TopMost = true;
      }

      return result;
    }

    bool IUIService.ShowToolWindow(Guid toolWindow)
    {
      return false;
    }

    IWin32Window IUIService.GetDialogOwnerWindow()
    {
      return this;
    }

    bool IUIService.CanShowComponentEditor(object component)
    {
      bool retVal = false;
      // A custom type descriptor is unwrapped to its owner so the editor lookup uses the real
      // component.
      if (component is ICustomTypeDescriptor ctd)
        component = ctd.GetPropertyOwner(null);

      try
      {
        if (System.ComponentModel.TypeDescriptor.GetEditor(component, typeof(ComponentEditor)) != null)
          retVal = true;
      }
      catch
      {
      }

      return retVal;
    }

    void IUIService.ShowError(Exception ex, string message)
    {
      // An empty message falls back to the full exception text, including the stack trace.
      if (string.IsNullOrEmpty(message))
        message = ex.ToString();
      MessageBox.Show(this, message, null, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
    }

    void IUIService.ShowError(Exception ex)
    {
      (this as IUIService).ShowError(ex, ex.Message);
    }

    void IUIService.ShowError(string message)
    {
      MessageBox.Show(this, message, null, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
    }

    void IUIService.SetUIDirty()
    {
      this._impl.IsDirty = true;
    }

    #endregion

    /// <summary>
    /// Gets or sets a value indicating whether the designer should try to destroy the current section of the report and asks for confirmation before removing the shown section
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("This method is for internal use only. It is not intended to be called by your code, and may be removed in a future version.")]
    bool IARDesignerService.DestroySection
    {
      get => _destroySection;
      set => _destroySection = value;
    }
     
    /// <summary>
    /// Converts the specified screen coordinates into ReportDefinition surface coordinates.
    /// </summary>
    /// <param name="section"> </param>
    /// <param name="point"> </param>
    /// <returns><see cref="T:System.Drawing.Point"/> that represents the converted <see cref="T:System.Drawing.Point"/>, <paramref name="point"/>, from screen coordinates to control coordinates.</returns>
    public Point PointToSection(object section, Point point)
    {
      if(section == null)
        throw new NullReferenceException("object 'section' can't be null");

      // Every type other than Section is handled as a page report.
      return ReportType == DesignerReportType.Section ? GetPointForSectionReport(section, point) :  GetPointForPageReport(section, point);
    }

    private Point GetPointForSectionReport(object section, Point point)
    {
      // Section reports only accept a Section object; anything else throws.
      if (section is not Section)
        throw new InvalidOperationException("Expected Section object");

      var view = GetReportDesignerView();
      if (view == null) 
        return Point.Empty;

      // The screen point is turned into view coordinates and then into design-surface
      // coordinates, so the result is relative to the section's top-left corner.
      var pointOnDesignSurface = view.DesignSurfaceView.ScreenToDesigner(view.PointToClient(point));
      var bounds = GetSectionBounds(section as Section);
      pointOnDesignSurface.X -= bounds.X;
      pointOnDesignSurface.Y -= bounds.Y;
      // Points above the section are clamped to its top edge; X is not clamped and may be
      // negative.
      if (pointOnDesignSurface.Y < 0)
        pointOnDesignSurface.Y = 0;
      return pointOnDesignSurface;
    }

    private Point GetPointForPageReport(object section, Point point)
    {
      var designHost = _host.GetDesigner(_host.RootComponent) as ReportDefinitionDesigner;
      if (designHost == null)
        return Point.Empty;

      // Fixed page layout reports have no sections to map to, so Point.Empty is returned.
      return Win.Internal.DesignerUtilities.IsFplReport(designHost.PageReport) ? Point.Empty : designHost.PointToSection(point, section);
    }

    /// <summary>
    /// Returns the section contains a specified screen coordinate.
    /// </summary>
    /// <param name="point">A point.</param>
    /// <returns>A section contains a specified screen coordinate</returns>
    public object SectionAt(Point point)
    {
      return ReportType == DesignerReportType.Section ? SectionByPoint(point) : PageSectionAt(point);
    }

    private Section SectionByPoint(Point point)
    {
      var view = GetReportDesignerView();
      if (view == null)
        return null;

      var designerView = view.DesignSurfaceView;
      // The point is treated as screen coordinates; the first surface item containing it gives the
      // section, or null when none does.
      var designPoint = designerView.ScreenToDesigner(designerView.PointToClient(point));
      return designerView.Items.OfType<SurfaceItemBase>().Where(item => item.Bounds.Contains(designPoint)).Select(item => item.Section).FirstOrDefault();
    }

  }
}
