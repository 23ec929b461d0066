/*
 * Shows the page report being edited in an embedded viewer that acts as a designer tool window.
 * Initialize must be called before anything else: it creates the viewer, applies theming and the
 * site proxy, subscribes to data-change notifications and marks the preview out of sync. Data
 * changes only set that flag. Reload then calls LoadReport, which builds a fresh PageReport from
 * the text document, sets fonts, folders and connection strings, and hands a PageDocument to the
 * viewer. Load errors are shown by the viewer rather than thrown, and the data-source and
 * credential requests from the document are re-raised with this control as sender.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Diagnostics.CodeAnalysis;
	using GrapeCity.ActiveReports.Configuration;
	using GrapeCity.ActiveReports.Design.ArDesigner;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
	using GrapeCity.ActiveReports.Document;
	using GrapeCity.ActiveReports.Drawing.Core;
	using GrapeCity.ActiveReports.Rendering;
	using GrapeCity.ActiveReports.ReportsCore;
	using System.Linq;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Viewer.Win;
	using GrapeCity.Documents.Text;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
	using GrapeCity.ActiveReports.Design.Properties;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Viewer.Win.Theming;

	/// <summary>
	/// Represents the Preview tool window in the Designer.
	/// </summary>
	internal sealed class CorePreview : UserControl, ICorePreview, ICoreToolWindow, Win.Internal.IUserContextProvider
	{
		#region Fields (7) 

		///<summary>
		/// Represents the service provider reference
		///</summary>
		private IServiceProvider _serviceProvider;
		///<summary>
		/// Represents the viewer control
		///</summary>
		private Viewer _previewControl;
		///<summary>
		/// Represents the page report reference
		///</summary>
		private PageReport _pageReport;
		///<summary>
		/// true to indicate the report needs to be updated
		///</summary>
		private bool outOfSync;

		/// <summary>
		/// Cached text document of the report being edited. It is filled lazily by DocData, so it
		/// stays null until the first load.
		/// </summary>
		private GrapeCity.ActiveReports.Design.Win.Internal.ITextDocument docData;

		/// <summary>
		/// Represents if this object is disposed
		/// </summary>
		private bool isDisposed;

		/// <summary>
		/// Caches the notification service
		/// </summary>
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.CoreNotificationService notificationService;
		#endregion Fields 

		/// <summary>
		/// Provides the theming of the preview control
		/// </summary>
		private IThemeManager ThemeManager { get; set; }


		#region Methods (5) 


		// Public Methods (2) 

		/// <summary>
		/// Initializes the toolwindow
		/// </summary>
		/// <param name="serviceProvider">Service provider</param>
		public void Initialize(IServiceProvider serviceProvider)
		{
			// The provider is stored first because AttachEvents reads it later.
			// InitializeComponent must run before the viewer's event can be subscribed, since it
			// is what creates _previewControl.
			_serviceProvider = serviceProvider;
			InitializeComponent();
			_previewControl.RefreshReport += this.OnRefreshReport;
			// The theme manager is taken from the package service first. A directly registered
			// IThemeManager, when present, replaces it.
			this.ThemeManager = (serviceProvider?.GetService(typeof(Design.ArDesigner.IPackageService)) as Design.ArDesigner.IPackageService)?.ThemeManager;
			if (serviceProvider?.GetService(typeof(IThemeManager)) is IThemeManager themeManager)
			{
				this.ThemeManager = themeManager;
			}

			_previewControl.Site = new PreviewSiteProxy(serviceProvider, _previewControl);
			_previewControl.AnnotationDropDownVisible = false;
			_previewControl.TouchModeButtonVisibility = GrapeCity.Viewer.Common.Model.TouchModeButtonVisibility.Hidden;
			// The viewer is told it runs inside Visual Studio whenever any theme manager was
			// found.
			_previewControl.RunningInsideVisualStudio = ThemeManager is not null;
			_previewControl.AutoBackgroundColor = false;
			// Set the theme
			_previewControl.UITheme = GrapeCity.Viewer.Common.Model.UITheme.Classic;
			ThemeManager?.AddControl(_previewControl);

			// Starting out of sync makes the first Reload actually load the report.
			outOfSync = true;
			this.AttachEvents();
			DesignerHelpers.UpdateThemeSettings(this);
			// The scrolling mode is copied only when the designer service is registered; otherwise
			// the viewer keeps its default.
			var designerService = serviceProvider.GetService(typeof(IARDesignerService)) as IARDesignerService;
			if (designerService != null)
			{
				_previewControl.ScrollingMode = designerService.ScrollingMode;
			}
		}

		/// <summary>
		/// Reloads the control
		/// </summary>
		public void Reload()
		{
			// Reload does nothing unless a data change or Initialize set the flag. LoadReport
			// clears the flag only after a successful load, so a failed load is retried on the
			// next Reload.
			if (outOfSync)
				LoadReport(true);
		}

		// Public Events (3) 

		/// <summary>
		/// Occurs when a user interface (UI) element requires data.
		/// </summary>
		public event LocateDataSourceEventHandler LocateDataSource;

		/// <summary>
		/// Occurs when a user interface (UI) element requires credentials.
		/// </summary>
		public event LocateCredentialsEventHandler LocateCredentials;

		/// <summary>
		/// Occurs when a user interface (UI) element requires refresh.
		/// </summary>
		public event System.Action RefreshReportEvent;
		#endregion Methods 

		#region ICoreToolWindow Interface Members (1) 

		/// <summary>
		/// Gets a Control object associated with this core tool window.
		/// </summary>
		public Control Control => this;
		#endregion ICoreToolWindow Interface Members 

		/// <summary>
		/// Passes window messages to the viewer so its own keyboard shortcuts run. Returns false
		/// until the viewer exists.
		/// </summary>
		public bool TranslateAccelerators(ref Message windowMessage)
		{
			return _previewControl != null && _previewControl.PreProcessMessage(ref windowMessage);
		}

		/// <summary>
		/// Reports the viewer's own UI context when it provides one, and the generic preview
		/// context otherwise.
		/// </summary>
		public Guid UserContext
		{
			get
			{
				var ip = _previewControl as Win.Internal.IUserContextProvider;
				return ip?.UserContext ?? Win.Internal.UIContexts2.PreviewUIContext;
			}
		}

		internal GrapeCity.ActiveReports.Viewer.Win.Viewer ReportViewer => _previewControl;

		#region Windows Forms Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._previewControl = new Viewer();
			this.SuspendLayout();
			// 
			// _previewControl
			//
			this._previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._previewControl.Location = new System.Drawing.Point(0, 0);
			this._previewControl.Name = "_previewControl";
			this._previewControl.Size = new System.Drawing.Size(224, 184);
			this._previewControl.TabIndex = 0;
			// 
			// CorePreview
			// 
			this.Controls.Add(_previewControl);
			this.Name = "CorePreview";
			this.Size = new System.Drawing.Size(224, 184);
			this.ResumeLayout(false);
		}

		#endregion
		/// <summary>
		/// Marks the previewer as out of sync with the report definition
		/// </summary>
		private void MarkAsDirty()
		{
			outOfSync = true;
		}

		/// <summary>
		/// Resolves the text document on first use and caches it. A null lookup is not cached, so
		/// it is retried on every access.
		/// </summary>
		private GrapeCity.ActiveReports.Design.Win.Internal.ITextDocument DocData => this.docData ?? (this.docData = this._serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ITextDocument)) as GrapeCity.ActiveReports.Design.Win.Internal.ITextDocument);

		/// <summary>
		/// Returns null when there is no designer host, when the root component is not a
		/// PageReport, or when its designer is not a ReportDesigner.
		/// </summary>
		private ReportDesigner GetReportDesigner()
		{
			ReportDesigner reportDesigner = null;
			if (this._serviceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost)
			{
				PageReport pageReport = designerHost.RootComponent as PageReport;
				if (pageReport != null)
					reportDesigner = designerHost.GetDesigner(pageReport.Report) as ReportDesigner;
			}
			return reportDesigner;
		}

		/// <summary>
		/// Returns early while the document is missing or not loaded; in that case the previous
		/// report stays in place and the flag stays set.
		/// </summary>
		internal void LoadReport(bool pagingEnabled)
		{
			if (DocData == null || !DocData.IsLoaded)
				return;

			// Clear the old report
			if (this._pageReport != null)
				this._pageReport.Dispose();

			// Each load builds a new PageReport. The field keeps it so the next load or Dispose
			// can release it.
			this._pageReport = new PageReport();
			var pageReport = this._pageReport;

			try
			{
				// When no configuration provider is registered globally, a default one is
				// registered for later lookups.
				IConfigurationProvider configurationProvider = GlobalServices.Instance.GetService(typeof(IConfigurationProvider)) as IConfigurationProvider;
				if (configurationProvider == null)
				{
					IConfigurationProvider defaultProvider = new DefaultConfigurationProvider();
					GlobalServices.Instance.AddService(typeof(IConfigurationProvider), defaultProvider);
				}
				if (this._serviceProvider.GetService(typeof(ResourceLocator)) is ResourceLocator resourceLocator)
					pageReport.ResourceLocator = resourceLocator;

				var fontsFactory = this._serviceProvider.GetService(typeof(IFontsFactory)) as IFontsFactory;
				// The bridge is installed only for a custom font factory. The built-in
				// FontsFactory type is left to the report's own font handling.
				if (fontsFactory != null && !(fontsFactory is FontsFactory))
				{
					pageReport.FontResolver = new FontResolverBridge(fontsFactory);
				}

				pageReport.ConfigurationProvider = configurationProvider;
				if (DocData.TextReader != null)
				{
					if (!string.IsNullOrEmpty(DocData.Path))
					{
						// For a saved file, the report folder is the file's directory. The base
						// URI is that directory plus a trailing separator when the file exists, or
						// the raw path otherwise. For an existing C:\r\a.rdlx the base is C:\r\,
						// and the trailing separator makes relative resources resolve inside that
						// folder.
						FileInfo fileInfo = new FileInfo(DocData.Path);
						pageReport.SetReportFolder(fileInfo.DirectoryName);
						pageReport.ResourceLocator.BaseUri = new Uri(!fileInfo.Exists ? DocData.Path : fileInfo.DirectoryName + Path.DirectorySeparatorChar);
					}
					else
					{
						// An unsaved document resolves relative resources against the process's
						// current directory.
						var directory = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar;
						pageReport.SetReportFolder(directory);
						pageReport.ResourceLocator.BaseUri = new Uri(directory);
					}
					pageReport.Load(DocData.TextReader);
				}
				// The name is set even when there is no text to load.
				pageReport.Report.Name = DocData.Name;
				// Borrowing the site of the designer's root PageReport lets the preview report
				// resolve services through the designer.
				var pageReportProvider = _serviceProvider as Win.Internal.DefaultServiceProvider;
				if (pageReportProvider != null)
				{
					var pr = pageReportProvider.RootComponent as PageReport;
					if (pr != null)
					{
						pageReport.Site = pr.Site;
					}
				}

				var service = _serviceProvider.GetService(typeof(IPackageService)) as IPackageService;
				if (service != null)
				{
					// Each data source whose connect string is External is looked up by name among
					// the package's settings. On a match, it is rewritten as an Embedded literal:
					// for example, an External source named Sales becomes Embedded with Sales's
					// connection string. Unmatched names stay External.
					var settings = service.GetConnectionStringSettings();
					CollectionHelper.ForEach(pageReport.Report.DataSources, x =>
					{
						if (x.ConnectionProperties.ConnectStringType == ConnectStringType.External)
						{
							var setting = settings.Where(b => b.Name == x.ConnectionProperties.ConnectString).FirstOrDefault();
							if (setting != null)
							{
								x.ConnectionProperties.ConnectStringType = ConnectStringType.Embedded;
								x.ConnectionProperties.ConnectString = setting.ConnectionString;
							}
						}
					});
				}

				var pageDocument = new PageDocument(pageReport);
				pageDocument.LocateDataSource += OnLocateDataSource;
				pageDocument.LocateCredentials += OnLocateCredentials;

				// The preview-pages setting is copied from the designer when one is found.
				ReportDesigner designer = GetReportDesigner();
				if (designer != null)
				{
					_previewControl.PreviewPages = designer.PreviewPages;
				}

				// Server reports are rejected here; the exception falls into the generic catch and
				// is shown by the viewer.
				if (ServerReportChecker.IsServerReport(pageReport.Report))
				{
					throw new NotSupportedException(CommonResources.ServerReportNotSupported);
				}
				_previewControl.LoadDocument(pageDocument);

				// This line is reached only when the viewer accepted the document.
				outOfSync = false;
			}
			catch (DataBuilderException dataBuilderException)
			{
				// Data-building failures are wrapped in a PageDocumentException before being
				// shown.
				this._previewControl.HandleError(ReportsCore.PageDocumentException.DataBuilderException(dataBuilderException));
			}
			catch (Exception ex)
			{
				this._previewControl.HandleError(ex);
			}
		}


		/// <summary>
		/// Stops a render that is in progress in the viewer.
		/// </summary>
		internal void Cancel()
		{
			_previewControl.CancelRender();
		}

		/// <summary>
		/// Re-raises the viewer's refresh request to this control's subscribers.
		/// </summary>
		private void OnRefreshReport(object sender, EventArgs e)
		{
			if (RefreshReportEvent != null)
				RefreshReportEvent();
		}

		/// <summary>
		/// Forwards the document's request with this control as sender; it does nothing when nobody
		/// subscribed.
		/// </summary>
		private void OnLocateCredentials(object sender, LocateCredentialsEventArgs e)
		{
			if (LocateCredentials == null)
				return;
			this.LocateCredentials(this, e);
		}

		/// <summary>
		/// Forwards the document's request with this control as sender; it does nothing when nobody
		/// subscribed.
		/// </summary>
		private void OnLocateDataSource(object sender, LocateDataSourceEventArgs e)
		{
			if (LocateDataSource == null)
				return;
			this.LocateDataSource(this, e);
		}
		#region Overrides (1) 

		/// <summary>
		/// Gets called to dispose of the derived object's resources.
		/// </summary>
		/// <remarks>
		/// Disposes of this object's resources, and optionally disposes of
		/// managed resources.
		/// </remarks>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// Repeated Dispose calls are ignored after the first one completes.
			if (isDisposed)
				return;

			try
			{
				if (disposing)
				{
					// Unsubscribing first stops data-change notifications from reaching a control
					// that is being torn down.
					DetachEvents();
					IThemeManager themeManagerInternal = ThemeManager;
					themeManagerInternal?.RemoveControl(_previewControl);
					_previewControl?.Dispose();
					_pageReport?.Dispose();
				}

				isDisposed = true;
			}
			finally
			{
				// The base class is disposed even if releasing the viewer or report throws.
				base.Dispose(disposing);
			}
		}

		#endregion Overrides 

		/// <summary>
		/// The resolved service is kept in a field so DetachEvents unsubscribes from the same
		/// instance. Nothing is attached when the provider or the service is missing.
		/// </summary>
		private void AttachEvents()
		{
			if (_serviceProvider == null)
				return;

			notificationService = _serviceProvider.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
			if (notificationService == null)
				return;
			notificationService.DataChanged += DataChangedHandler;
		}
		private void DetachEvents()
		{
			if (notificationService == null)
				return;
			notificationService.DataChanged -= DataChangedHandler;
		}
		/// <summary>
		/// Only marks the preview dirty; the reload itself waits for Reload.
		/// </summary>
		private void DataChangedHandler(object sender, EventArgs e)
		{
			MarkAsDirty();
		}

		/// <summary>
		/// Allows the previewer to access the components assigned to the root component
		/// </summary>
		private sealed class PreviewSiteProxy : ISite, IServiceProvider
		{
			/// <summary>
			/// The viewer that this site belongs to.
			/// </summary>
			private readonly IComponent _component;
			private readonly IServiceProvider _serviceProvider;

			/// <summary>
			/// Throws for a null provider; the component is stored as given.
			/// </summary>
			public PreviewSiteProxy(IServiceProvider serviceProvider, IComponent component)
			{
				if (serviceProvider == null)
				{
					throw new ArgumentNullException(nameof(serviceProvider));
				}
				this._serviceProvider = serviceProvider;
				this._component = component;
			}

			/// <summary>
			/// Presents the viewer as sited outside design mode with no container. Service lookups
			/// are passed through to the designer's provider.
			/// </summary>
			IComponent ISite.Component => this._component;

			IContainer ISite.Container => null;

			bool ISite.DesignMode => false;

			string ISite.Name
			{
				get { return "Temp PreviewSiteProxy"; }
				// The site name is fixed, and assignments are ignored.
				set { /*Never used*/ }
			}

			object IServiceProvider.GetService(Type serviceType)
			{
				return this._serviceProvider.GetService(serviceType);
			}
		}

		/// <summary>
		/// Adapts the designer's IFontsFactory to the report's font resolver and global-font
		/// interfaces.
		/// </summary>
		private sealed class FontResolverBridge : IFontResolver, IFontScope, IGlobalFontsProvider
		{
			private readonly IFontsFactory _fontsFactory;

			public FontResolverBridge(IFontsFactory fontsFactory)
			{
				_fontsFactory = fontsFactory;
			}

			FontCollection IFontResolver.GetFonts(string family, bool bold, bool italic)
			{
				// Maps the two flags to style and weight at a fixed 10-point size. For example,
				// bold=true and italic=false give Normal style with Bold weight.
				var fontStyle = italic ? Drawing.FontStyle.Italic : Drawing.FontStyle.Normal;
				var fontWeight = bold ? Drawing.FontWeight.Bold : Drawing.FontWeight.Normal;
				var fontInfo = new Drawing.FontInfo(family, 10f, fontStyle, fontWeight, Drawing.FontDecoration.None);
				return _fontsFactory.GetFonts(fontInfo);
			}

			/// <summary>
			/// When the factory does not implement IFontScope, fallback scope defaults to All.
			/// </summary>
			FontFallbackScope IFontScope.FontFallbackScope => (_fontsFactory as IFontScope)?.FontFallbackScope ?? FontFallbackScope.All;

			/// <summary>
			/// When the factory does not implement IFontScope, EUDC use defaults to true.
			/// </summary>
			bool IFontScope.WithEudc => (_fontsFactory as IFontScope)?.WithEudc ?? true;

			/// <summary>
			/// Yields null when the factory does not implement IGlobalFontsProvider.
			/// </summary>
			FontCollection IGlobalFontsProvider.GetFonts() => (_fontsFactory as IGlobalFontsProvider)?.GetFonts();
		}
	}
}
