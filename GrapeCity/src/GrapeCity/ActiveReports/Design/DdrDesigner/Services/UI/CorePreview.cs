/*
 * Shows a live preview of the page report being designed by hosting a report viewer inside a user
 * control. Initialize must run first: it builds the viewer, applies theming, gives the viewer a
 * site that forwards to the designer's services, and subscribes to data-change notifications that
 * mark the preview stale. Reload rebuilds only while stale. LoadReport builds a fresh PageReport
 * from the document's text, sets configuration, resources, fonts and connection strings, and hands
 * it to the viewer inside a PageDocument. The stale flag is cleared only after a successful load.
 * The nested font bridge adapts a custom fonts factory to the report's font-resolver interfaces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.ReportsCore;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Documents.Text;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common.Model;
using FontDecoration=GrapeCity.ActiveReports.Drawing.FontDecoration;
using FontStyle=GrapeCity.ActiveReports.Drawing.FontStyle;
using FontWeight=GrapeCity.ActiveReports.Drawing.FontWeight;
using IFontScope=GrapeCity.ActiveReports.Drawing.Core.IFontScope;
using IGlobalFontsProvider=GrapeCity.ActiveReports.Drawing.Core.IGlobalFontsProvider;
using IFontsFactory = GrapeCity.ActiveReports.Drawing.Core.IFontsFactory;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
    // The report server checks are Win.Internal's ReportServerExtensions.
    using ReportServerHelper = GrapeCity.ActiveReports.Design.Win.Internal.ReportServerExtensions;
    using Action = System.Action;
	internal sealed class CorePreview : UserControl, ICorePreview, ICoreToolWindow, IContextSelector
	{
		private IServiceProvider _serviceProvider;

		private GrapeCity.ActiveReports.Viewer.Win.Viewer _previewControl;

		private PageReport _pageReport;

		private bool outOfSync;

		private DocumentData docData;

		private bool isDisposed;

		private CoreNotificationService notificationService;

		private IThemeManager ThemeManager { get; set; }

		public void Initialize(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
			InitializeComponent();
			_previewControl.RefreshReport += OnRefreshReport;
			// A theme manager registered directly as IThemeManager overrides the one taken from
			// IPackageService.
			ThemeManager = (serviceProvider?.GetService(typeof(IPackageService)) as IPackageService)?.ThemeManager;
			if (serviceProvider?.GetService(typeof(IThemeManager)) is IThemeManager themeManager)
			{
				ThemeManager = themeManager;
			}
			// Without this site, the viewer's own service lookups would not reach the designer's
			// provider; the proxy throws if the provider is null.
			_previewControl.Site = new PreviewSiteProxy(serviceProvider, _previewControl);
			_previewControl.AnnotationDropDownVisible = false;
			_previewControl.TouchModeButtonVisibility = TouchModeButtonVisibility.Hidden;
			// The viewer treats itself as running inside Visual Studio whenever any theme manager
			// was found.
			_previewControl.RunningInsideVisualStudio = ThemeManager != null;
			_previewControl.AutoBackgroundColor = false;
			_previewControl.UITheme = UITheme.Classic;
			ThemeManager?.AddControl(_previewControl);
			// Starting stale makes the first Reload call perform a load.
			outOfSync = true;
			AttachEvents();
			ReportDesignHelpers.UpdateThemeSettings(this);
			if (serviceProvider.GetService(typeof(IARDesignerService)) is IARDesignerService iARDesignerService)
			{
				_previewControl.ScrollingMode = iARDesignerService.ScrollingMode;
			}
		}

		public void Reload()
		{
			// When nothing has changed since the last successful load, Reload does nothing and the
			// viewer keeps its current document.
			if (outOfSync)
			{
				LoadReport(true);
			}
		}

		internal void Cancel()
		{
			_previewControl.CancelRender();
		}

		public event LocateDataSourceEventHandler LocateDataSource;

		public event LocateCredentialsEventHandler LocateCredentials;

		public event Action RefreshReportEvent;

		public Control Control => this;

		public bool TranslateAccelerators(ref System.Windows.Forms.Message msg)
		{
			// Returns false until InitializeComponent has created the viewer; otherwise the viewer
			// decides whether it consumed the key message.
			return _previewControl != null && _previewControl.PreProcessMessage(ref msg);
		}

		public Guid UserContext
		{
			get
			{
				// Prefers the viewer's own UI context and falls back to the fixed preview context
				// when the viewer does not expose one.
				if (!(_previewControl is IContextSelector contextSelector))
				{
					return UIContexts2.PreviewUIContext;
				}
				return contextSelector.UserContext;
			}
		}

		internal GrapeCity.ActiveReports.Viewer.Win.Viewer ReportViewer => _previewControl;

		private void InitializeComponent()
		{
			this._previewControl = new GrapeCity.ActiveReports.Viewer.Win.Viewer();
			base.SuspendLayout();
			this._previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._previewControl.Location = new System.Drawing.Point(0, 0);
			this._previewControl.Name = "_previewControl";
			this._previewControl.Size = new System.Drawing.Size(224, 184);
			this._previewControl.TabIndex = 0;
			base.Controls.Add(this._previewControl);
			base.Name = "CorePreview";
			base.Size = new System.Drawing.Size(224, 184);
			base.ResumeLayout(false);
		}

		private void MarkAsDirty()
		{
			outOfSync = true;
		}

		private DocumentData DocData
		{
			get
			{
				// Only a non-null result is cached, so a missing DocumentData service is looked up
				// again on the next access.
				if (docData == null)
				{
					docData = (_serviceProvider.GetService(typeof(DocumentData)) as DocumentData);
				}
				return docData;
			}
		}

		private ReportDesigner GetReportDesigner()
		{
			ReportDesigner result = null;
			// A designer is returned only when the host's root component is a PageReport;
			// otherwise the result is null.
			if (_serviceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost && designerHost.RootComponent is PageReport pageReport)
			{
				result = (designerHost.GetDesigner(pageReport.Report) as ReportDesigner);
			}
			return result;
		}

		internal void LoadReport(bool force)
		{
			// If the document data is missing or not yet loaded, nothing happens and the stale
			// flag keeps its value.
			if (DocData != null && DocData.IsLoaded)
			{
				if (_pageReport != null)
				{
					// The previous report is disposed before it is replaced, so each load works on
					// a new report object.
					_pageReport.Dispose();
				}
				_pageReport = new PageReport();
				PageReport pageReport = _pageReport;
				try
				{
					IConfigurationProvider configurationProvider = GlobalServices.Instance.GetService(typeof(IConfigurationProvider)) as IConfigurationProvider;
					// A default provider is registered globally when none exists, and the report
					// receives that same provider.
					if (configurationProvider == null)
					{
						IConfigurationProvider configurationProvider2 = new DefaultConfigurationProvider();
						GlobalServices.Instance.AddService(typeof(IConfigurationProvider), configurationProvider2);
						configurationProvider = configurationProvider2;
					}
					if (_serviceProvider.GetService(typeof(ResourceLocator)) is ResourceLocator resourceLocator)
					{
						pageReport.ResourceLocator = resourceLocator;
					}
					// The bridge is used only for a custom fonts factory; with the built-in
					// FontsFactory, the report keeps its own font resolver.
					if (_serviceProvider.GetService(typeof(IFontsFactory)) is IFontsFactory ff && !(ff is GrapeCity.ActiveReports.Drawing.Core.FontsFactory))
					{
						pageReport.FontResolver = new FontResolverBridge(ff);
					}
					pageReport.ConfigurationProvider = configurationProvider;
					if (DocData.TextReader != null)
					{
						// Relative resources resolve against the report's folder. For an existing
						// file, the base URI is its directory plus a trailing separator, because
						// URI resolution replaces the last segment when no trailing separator is
						// present. A path that does not exist on disk is used as the URI directly.
						if (!string.IsNullOrEmpty(DocData.Path))
						{
							FileInfo fileInfo = new FileInfo(DocData.Path);
							pageReport.SetReportFolder(fileInfo.DirectoryName);
							ResourceLocator resourceLocator2 = pageReport.ResourceLocator;
							Uri baseUri;
							if (!fileInfo.Exists)
							{
								baseUri = new Uri(DocData.Path);
							}
							else
							{
								string directoryName = fileInfo.DirectoryName;
								char directorySeparatorChar = Path.DirectorySeparatorChar;
								baseUri = new Uri(directoryName + directorySeparatorChar);
							}
							resourceLocator2.BaseUri = baseUri;
						}
						else
						{
							// With no path, the working directory plus a trailing separator serves
							// as both the report folder and the resource base.
							string currentDirectory = Directory.GetCurrentDirectory();
							string text = currentDirectory;
							char directorySeparatorChar = Path.DirectorySeparatorChar;
							currentDirectory = text + directorySeparatorChar;
							pageReport.SetReportFolder(currentDirectory);
							pageReport.ResourceLocator.BaseUri = new Uri(currentDirectory);
						}
						// Loading happens only after the folder and base URI are set, so
						// references read during the load resolve correctly; with no text reader
						// the report stays empty but is still named and shown.
						pageReport.Load(DocData.TextReader);
					}
					pageReport.Report.Name = DocData.Name;
					// The designer root's site is shared only when the provider itself is a
					// DesignerHost2.
					if (_serviceProvider is DesignerHost2 designerHost && designerHost.RootComponent is PageReport pageReport2)
					{
						pageReport.Site = pageReport2.Site;
					}
					if (_serviceProvider.GetService(typeof(IPackageService)) is IPackageService packageService)
					{
						IList<ConnectionStringSettings> connectionStringSettings = packageService.GetConnectionStringSettings();
						// Each external data source whose connect string equals the name of a
						// configured connection string becomes embedded with that connection
						// string. The first matching entry wins, and unmatched sources stay
						// external.
						EnumerableExtensions3.ForEach(pageReport.Report.DataSources, delegate(DataSource dataSource)
						{
							if (dataSource.ConnectionProperties.ConnectStringType == ConnectStringType.External)
							{
								ConnectionStringSettings connectionStringSettings2 = connectionStringSettings.Where((ConnectionStringSettings it) => (ExpressionInfo)it.Name == dataSource.ConnectionProperties.ConnectString).FirstOrDefault();
								if (connectionStringSettings2 != null)
								{
									dataSource.ConnectionProperties.ConnectStringType = ConnectStringType.Embedded;
									dataSource.ConnectionProperties.ConnectString = (ExpressionInfo)connectionStringSettings2.ConnectionString;
								}
							}
						});
					}
					PageDocument pageDocument = new PageDocument(pageReport);
					pageDocument.LocateDataSource += OnLocateDataSource;
					pageDocument.LocateCredentials += OnLocateCredentials;
					ReportDesigner reportDesigner = GetReportDesigner();
					if (reportDesigner != null)
					{
						// The viewer takes its preview-pages setting from the report designer when
						// one exists.
						_previewControl.PreviewPages = reportDesigner.PreviewPages;
					}
					// The server-report check runs after all setup; the exception it throws is
					// caught below and shown inside the viewer instead of reaching the caller.
					if (ReportServerHelper.IsServerReport(pageReport.Report))
					{
						throw new NotSupportedException(CommonResources.ServerReportNotSupported);
					}
					_previewControl.LoadDocument(pageDocument);
					// Any failure above skips this line, leaving the preview stale so the next
					// Reload tries again.
					outOfSync = false;
				}
				catch (DataBuilderException ex)
				{
					// Data-builder failures are wrapped as a page-document exception before the
					// viewer displays them.
					_previewControl.HandleError(PageDocumentException.DataBuilderException(ex));
				}
				catch (Exception e)
				{
					_previewControl.HandleError(e);
				}
			}
		}

		private void OnRefreshReport(object sender, EventArgs e)
		{
			// The viewer's refresh request is re-raised to outside listeners rather than handled
			// here.
			RefreshReportEvent?.Invoke();
		}

		private void OnLocateCredentials(object sender, LocateCredentialsEventArgs e)
		{
			LocateCredentials?.Invoke(this, e);
		}

		private void OnLocateDataSource(object sender, LocateDataSourceEventArgs e)
		{
			if (LocateDataSource != null)
			{
				LocateDataSource(this, e);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The isDisposed flag makes repeated Dispose calls harmless. The finally block runs
			// base disposal even if cleaning up the viewer or report throws.
			if (!isDisposed)
			{
				try
				{
					if (disposing)
					{
						// Unsubscribing first keeps the notification service from calling back
						// into a disposed control.
						DetachEvents();
						if (ThemeManager != null)
						{
							ThemeManager.RemoveControl(_previewControl);
						}
						if (_previewControl != null)
						{
							_previewControl.Dispose();
						}
						_pageReport?.Dispose();
					}
					isDisposed = true;
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}

		private void AttachEvents()
		{
			if (_serviceProvider != null && _serviceProvider.GetService(typeof(CoreNotificationService)) is CoreNotificationService coreNotificationService)
			{
				notificationService = coreNotificationService;
				notificationService.DataChanged += DataChangedHandler;
			}
		}

		private void DetachEvents()
		{
			if (notificationService != null)
			{
				notificationService.DataChanged -= DataChangedHandler;
			}
		}

		/// <summary>
		/// A designer data change only marks the preview stale; the rebuild waits for the next
		/// Reload.
		/// </summary>
		private void DataChangedHandler(object sender, EventArgs e)
		{
			MarkAsDirty();
		}

		/// <summary>
		/// Gives the viewer a minimal site: no container, never in design mode, a fixed name whose
		/// setter is ignored, and service lookups passed straight to the designer's provider.
		/// </summary>
		private sealed class PreviewSiteProxy : ISite, IServiceProvider
		{
			private readonly IComponent _component;

			private readonly IServiceProvider _serviceProvider;

			public PreviewSiteProxy(IServiceProvider serviceProvider, IComponent component)
			{
				if (serviceProvider == null)
				{
					throw new ArgumentNullException("serviceProvider");
				}
				_serviceProvider = serviceProvider;
				_component = component;
			}

			IComponent ISite.Component => _component;

			IContainer ISite.Container => null;

			bool ISite.DesignMode => false;

			string ISite.Name
			{
				get
				{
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

		/// <summary>
		/// Adapts an IFontsFactory to the font-resolver interfaces the report rendering asks for.
		/// </summary>
		private sealed class FontResolverBridge : IFontResolver, IFontScope, IGlobalFontsProvider
		{
			private readonly IFontsFactory _fontsFactory;

			public FontResolverBridge(IFontsFactory fontsFactory)
			{
				_fontsFactory = fontsFactory;
			}

			FontCollection IFontResolver.GetFonts(string fontFamilyName, bool isBold, bool isItalic)
			{
				// Only family, bold and italic reach this method, so the lookup uses a fixed size
				// of 10 and no decoration.
				return _fontsFactory.GetFonts(new GrapeCity.ActiveReports.Drawing.FontInfo(fontFamilyName, 10f, isItalic ? FontStyle.Italic : FontStyle.Normal, isBold ? FontWeight.Bold : FontWeight.Normal, FontDecoration.None));
			}

			GrapeCity.Documents.Text.FontFallbackScope IFontScope.FontFallbackScope
			{
				get
				{
					IFontScope fontScope = _fontsFactory as IFontScope;
					if (fontScope == null)
					{
						// A factory without IFontScope falls back to local fallback scope, and
						// EUDC stays enabled below.
						return GrapeCity.Documents.Text.FontFallbackScope.Local;
					}
					return fontScope.FontFallbackScope;
				}
			}

			bool IFontScope.WithEudc
			{
				get
				{
					IFontScope fontScope = _fontsFactory as IFontScope;
					if (fontScope == null)
					{
						return true;
					}
					return fontScope.WithEudc;
				}
			}

			FontCollection IGlobalFontsProvider.GetFonts()
			{
				// Returns null when the factory does not provide global fonts.
				return (_fontsFactory as IGlobalFontsProvider)?.GetFonts();
			}
		}
	}
}
