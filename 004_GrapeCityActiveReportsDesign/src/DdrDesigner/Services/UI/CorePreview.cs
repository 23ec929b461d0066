/*
 * Hosts a viewer control that previews the designer's current page report. It rebuilds a fresh
 * page report from the document text whenever the design has changed, then hands it to the viewer.
 * Initialize must run first: it creates the viewer, sites it through a proxy over the designer's
 * services, applies theming, and subscribes to data-change notifications that set the outOfSync
 * flag. Reload rebuilds only while that flag is set. LoadReport clears the flag only after a
 * successful load, so a failed load is retried on the next Reload. Locate requests from the
 * rendered document and refresh requests from the viewer are re-raised through this control's
 * events.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
  internal sealed partial class CorePreview : UserControl, ICorePreview, IActivatablePage
  {

    #region Public interface

    /// <summary>
    /// The parameterless constructor does no setup, so the viewer does not exist until
    /// InitializeComponent runs here.
    /// </summary>
    public void Initialize(IServiceProvider serviceProvider)
    {
      _serviceProvider = serviceProvider;
      InitializeComponent();
      _previewControl.RefreshReport += OnRefreshReport;
      // The package service's theme manager is taken first, and a directly registered
      // IThemeManager overrides it.
      ThemeManager = (_serviceProvider?.GetService(typeof(IPackageService)) as IPackageService)?.ThemeManager;
      if (_serviceProvider?.GetService(typeof(IThemeManager)) is IThemeManager themeManager)
      {
        ThemeManager = themeManager;
      }
      // The proxy forwards every service lookup to the designer's provider, so the viewer can
      // resolve designer services through its site.
      _previewControl.Site = new PreviewSiteProxy(_serviceProvider, _previewControl); // Should be before LoadReport;
      _previewControl.AnnotationDropDownVisible = false;
      _previewControl.TouchModeButtonVisibility = GrapeCity.Viewer.Common.Model.TouchModeButtonVisibility.Hidden;
      // The presence of a theme manager is what marks the viewer as running inside Visual Studio.
      _previewControl.RunningInsideVisualStudio = ThemeManager != null;
      _previewControl.AutoBackgroundColor = false;
      _previewControl.UITheme = GrapeCity.Viewer.Common.Model.UITheme.Light;
      ThemeManager?.AddControl(_previewControl);
      // Starting dirty makes the first Reload build the report.
      outOfSync = true;
      AttachEvents();
      DesignerHelper.UpdateThemeSettings(this);
      var svc = serviceProvider.GetService(typeof(IARDesignerService)) as IARDesignerService;
      if (svc != null)
      {
        _previewControl.ScrollingMode = svc.ScrollingMode;
      }
    }

    public void Reload()
    {
      // This does nothing when no data change has arrived since the last successful load.
      if (outOfSync) LoadReport(true);
    }

    internal void Cancel() => _previewControl.CancelRender();

    public event LocateDataSourceEventHandler LocateDataSource;

    public event LocateCredentialsEventHandler LocateCredentials;

    public event Action RefreshReportEvent;

    public Control Control
    {
      get { return this; }
    }

    public bool TranslateAccelerators(ref Message m)
    {
      // Lets the viewer handle keyboard shortcuts before the host does; it returns false while no
      // viewer exists.
      return _previewControl != null && _previewControl.PreProcessMessage(ref m);
    }

    /// <summary>
    /// The viewer's own context is used when it is an activatable page; otherwise the fixed preview
    /// context is used.
    /// </summary>
    public Guid UserContext => _previewControl is IActivatablePage previewControl
      ? previewControl.UserContext
      : PreviewContexts.PreviewUIContext;

    internal GrapeCity.ActiveReports.Viewer.Win.Viewer ReportViewer => _previewControl;

    #endregion

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this._previewControl = new GrapeCity.ActiveReports.Viewer.Win.Viewer();
      this.SuspendLayout();
      this._previewControl.Dock = DockStyle.Fill;
      this._previewControl.Location = new Point(0, 0);
      this._previewControl.Name = "_previewControl";
      this._previewControl.Size = new Size(224, 184);
      this._previewControl.TabIndex = 0;
      this.Controls.Add(this._previewControl);
      this.Name = "CorePreview";
      this.Size = new Size(224, 184);
      this.ResumeLayout(false);
    }

    #endregion

    #region Private

    private void MarkAsDirty()
    {
      outOfSync = true;
    }

    /// <summary>
    /// The document data is cached after the first non-null lookup; a null result is looked up
    /// again on each access.
    /// </summary>
    private IDocumentData DocData
    {
      get
      {
        if (docData == null)
        {
          docData = _serviceProvider.GetService(typeof(IDocumentData)) as IDocumentData;
        }
        return docData;
      }
    }

    /// <summary>
    /// Returns null when there is no host, when the root is not a PageReport, or when the designer
    /// of its Report is not a ReportDesigner.
    /// </summary>
    private ReportDesigner GetReportDesigner()
    {
      var reportDesigner = default(ReportDesigner);
      var host = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
      if (host != null)
      {
        if (host.RootComponent is PageReport pageReport)
        {
          reportDesigner = host.GetDesigner(pageReport.Report) as ReportDesigner;
        }
      }
      return reportDesigner;
    }

    /// <summary>
    /// Returns without change while the document data is absent or not loaded, leaving outOfSync
    /// untouched. Otherwise it disposes the previous report and builds a new one.
    /// </summary>
    internal void LoadReport(bool forceLoad)
    {
      if (DocData == null || !DocData.IsLoaded)
      {
        return;
      }
      _pageReport?.Dispose();
      _pageReport = new PageReport();
      var page = _pageReport;
      try
      {
        var configuration = GlobalServices.Instance.GetService(typeof(IConfigurationProvider)) as IConfigurationProvider;
        if (configuration == null)
        {
          var defaultConfiguration = new DefaultConfigurationProvider();
          GlobalServices.Instance.AddService(typeof(IConfigurationProvider), defaultConfiguration);
        }
        if (_serviceProvider.GetService(typeof(ResourceLocator)) is ResourceLocator locator)
        {
          page.ResourceLocator = locator;
        }
        if (_serviceProvider.GetService(typeof(IFontsFactory)) is IFontsFactory fontsFactory)
        {
          // The stock FontsFactory is left as is; any other factory is adapted through
          // FontResolverBridge.
          if (!(fontsFactory is FontsFactory))
          {
            page.FontResolver = new FontResolverBridge(fontsFactory);
          }
        }
        page.ConfigurationProvider = configuration;
        if (DocData.TextReader != null)
        {
          // The trailing separator matters because relative URIs resolve against the base's last
          // segment. For example, a base of C:\r\ plus img.png gives C:\r\img.png, while a base of
          // C:\r would give C:\img.png. When the file does not exist, the path itself becomes the
          // base.
          if (!string.IsNullOrEmpty(DocData.Path))
          {
            var fi = new FileInfo(DocData.Path);
            page.SetReportFolder(fi.DirectoryName);
            page.ResourceLocator.BaseUri = new Uri(fi.Exists ? fi.DirectoryName + Path.DirectorySeparatorChar : DocData.Path);
          }
          else
          {
            // An unsaved document resolves resources against the process's current directory.
            var currentDirectory = Directory.GetCurrentDirectory();
            currentDirectory += Path.DirectorySeparatorChar;
            page.SetReportFolder(currentDirectory);
            page.ResourceLocator.BaseUri = new Uri(currentDirectory);
          }
          page.Load(DocData.TextReader);
        }
        // The name is set even when there is no text to load.
        page.Report.Name = DocData.Name;
        if (_serviceProvider is DesignServiceProvider serviceContainer)
        {
          if (serviceContainer.RootComponent is PageReport pageReport)
          {
            // The new report shares the site of the designer's root page report.
            page.Site = pageReport.Site;
          }
        }
        var packageService = _serviceProvider.GetService(typeof(IPackageService)) as IPackageService;
        if (packageService != null)
        {
          var settings = packageService.GetConnectionStringSettings();

          // A data source whose connect string is an RdlConnection name gets the matching named
          // setting's connection string and is switched to CustomData. For example, ConnectString
          // "Sales" with a setting named Sales is replaced by that setting's string. Names with no
          // matching setting are left unchanged.
          void AddConnectionString(DataSource dataSource)
          {
            var ds = dataSource;
            if (ds.ConnectionProperties.ConnectStringType == GrapeCity.ActiveReports.PageReportModel.ConnectStringType.RdlConnection)
            {
              // Names must match exactly, and when names repeat, the first match wins.
              var c = settings.Where(b => b.Name == ds.ConnectionProperties.ConnectString).FirstOrDefault();
              if (c != null)
              {
                ds.ConnectionProperties.ConnectStringType = GrapeCity.ActiveReports.PageReportModel.ConnectStringType.CustomData;
                ds.ConnectionProperties.ConnectString = c.ConnectionString;
              }
            }
          }
          CollectionHelper.ForEach(page.Report.DataSources, AddConnectionString);
        }
        var doc = new GrapeCity.ActiveReports.Document.PageDocument(page);
        doc.LocateDataSource += OnLocateDataSource;
        doc.LocateCredentials += OnLocateCredentials;
        var reportDesigner = GetReportDesigner();
        if (reportDesigner is not null)
        {
          _previewControl.PreviewPages = reportDesigner.PreviewPages;
        }
        // A server report is rejected before it reaches the viewer; the exception lands in the
        // general catch and is shown by the viewer.
        if (ServerReportChecker.IsServerReport(page.Report))
        {
          throw new System.NotSupportedException(CommonResources.ServerReportNotSupported);
        }
        _previewControl.LoadDocument(doc);
        // Clearing the flag only here keeps the preview dirty after any exception.
        outOfSync = false;
      }
      catch (GrapeCity.ActiveReports.Rendering.DataBuilderException ex)
      {
        // A data builder failure is wrapped as a page document exception before the viewer
        // displays it.
        _previewControl.HandleError(GrapeCity.ActiveReports.ReportsCore.PageDocumentException.DataBuilderException(ex));
      }
      catch (Exception ex)
      {
        _previewControl.HandleError(ex);
      }
    }

    void OnRefreshReport(object? sender, EventArgs e)
    {
      RefreshReportEvent?.Invoke();
    }

    void OnLocateCredentials(object sender, LocateCredentialsEventArgs e)
    {
      // With no subscribers the request is dropped; subscribers receive this control as the
      // sender, not the document.
      if (LocateCredentials == null) return;
      LocateCredentials(this, e);
    }

    void OnLocateDataSource(object sender, LocateDataSourceEventArgs e)
    {
      if (LocateDataSource == null) return;
      // Same forwarding rule as for credentials.
      LocateDataSource(this, e);
    }

    protected override void Dispose(bool disposing)
    {
      // Repeated calls are no-ops; base.Dispose still runs in the finally block if cleanup throws.
      if (isDisposed)
        return;

      try
      {
        if (disposing)
        {
          DetachEvents();
          // The viewer is unregistered from theming before it is disposed.
          ThemeManager?.RemoveControl(_previewControl);
          _previewControl?.Dispose();
          _pageReport?.Dispose();
        }

        isDisposed = true;
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    private void AttachEvents()
    {
      // Without a provider or a CoreNotificationService nothing subscribes, so after the initial
      // load the preview is never marked dirty again.
      if (_serviceProvider == null) return;
      notificationService = _serviceProvider.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
      if (notificationService == null) return;
      notificationService.DataChanged += DataChangedHandler;
    }

    private void DetachEvents()
    {
      if (notificationService == null) return;
      notificationService.DataChanged -= DataChangedHandler;
    }

    private void DataChangedHandler(object sender, EventArgs e)
    {
      MarkAsDirty();
    }

    private sealed partial class FontResolverBridge : IFontResolver, IFontScope, IGlobalFontsProvider
    {
      /// <summary>
      /// Adapts a fonts factory to the resolver interfaces the page report expects.
      /// </summary>
      public FontResolverBridge(IFontsFactory fontsFactory)
      {
        _fontsFactory = fontsFactory;
      }

      /// <summary>
      /// Size is fixed at 10, and the booleans map to style and weight. For example, ("Arial",
      /// true, false) gives Arial, size 10, style 0, BOLD, no decoration.
      /// </summary>
      FontCollection IFontResolver.GetFonts(string familyName, bool bold, bool italic)
      => _fontsFactory.GetFonts(new ActiveReports.Drawing.FontInfo(familyName, 10, italic ? ActiveReports.Drawing.FontStyle.Italic : 0, bold ? ActiveReports.Drawing.FontWeight.BOLD : ActiveReports.Drawing.FontWeight.NORMAL, ActiveReports.Drawing.FontDecoration.None));

      /// <summary>
      /// A factory without IFontScope gets the application fallback scope, and EUDC stays enabled.
      /// </summary>
      FontFallbackScope IFontScope.FontFallbackScope => (_fontsFactory as IFontScope)?.FontFallbackScope ?? FontFallbackScope.Application;

      bool IFontScope.WithEudc => (_fontsFactory as IFontScope)?.WithEudc ?? true;

      /// <summary>
      /// Returns null when the factory does not provide global fonts.
      /// </summary>
      FontCollection IGlobalFontsProvider.GetFonts() => (_fontsFactory as IGlobalFontsProvider)?.GetFonts();
    }

    public CorePreview() { }

    private sealed partial class PreviewSiteProxy : ISite, IServiceProvider
    {
      /// <summary>
      /// A null provider is rejected, while the component is stored as given.
      /// </summary>
      public PreviewSiteProxy(IServiceProvider serviceProvider, IComponent component)
      {
        if (serviceProvider == null)
          throw new ArgumentNullException("serviceProvider");
        _serviceProvider = serviceProvider;
        _component = component;
      }

      IComponent ISite.Component
      {
        get { return _component; }
      }

      IContainer ISite.Container
      {
        // The site has no container.
        get { return null; }
      }

      bool ISite.DesignMode
      {
        // Reporting false makes the viewer behave as at runtime rather than in design mode.
        get { return false; }
      }
      string ISite.Name
      {
        get
        {
          // The name is fixed, and assignments are discarded.
          return "Temp PreviewSiteProxy";
        }
        set
        {
        }
      }
      object IServiceProvider.GetService(Type serviceType)
      {
        return _serviceProvider.GetService(serviceType);
      }
    }
    #endregion

  }
}
