/*
 * Hosts a report viewer that previews a page report built from the designer's current document.
 * Initialize wires up the viewer, theme and services, and subscribes to data-change notifications
 * that set the outOfSync flag. Reload rebuilds the preview only while that flag is set. LoadReport
 * creates a fresh PageReport from the document text, applies resource, font, configuration and
 * connection-string settings, wraps it in a PageDocument and hands it to the viewer, clearing the
 * flag only when nothing threw. Viewer and document events are re-raised through this control's
 * own events, and Dispose detaches notifications and releases the viewer and report.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.ReportsCore;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Documents.Text;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
    using ReportSource = GrapeCity.ActiveReports.Design.Win.Internal.DocumentData;
    using Action = System.Action;
	internal sealed partial class CorePreview: UserControl, ICorePreview, IContextSelector
	{
		#region ICorePreview Members

		/// <summary>
		/// InitializeComponent must run before any use of _previewControl, because it is what
		/// creates the viewer.
		/// </summary>
		public void Initialize(IServiceProvider provider)
		{
			this._serviceProvider = provider;
			InitializeComponent();

			_previewControl.RefreshReport += OnRefreshReport;
			// The package service's theme manager is the fallback; a directly registered
			// IThemeManager replaces it.
			ThemeManager = (provider?.GetService(typeof(IPackageService)) as IPackageService)?.ThemeManager;
			if (provider?.GetService(typeof(IThemeManager)) is IThemeManager tm)
				ThemeManager = tm;

			// The proxy site answers service requests from the viewer by forwarding them to the
			// designer's provider.
			_previewControl.Site = new PreviewSiteProxy(provider, _previewControl);
			_previewControl.AnnotationDropDownVisible = false;
			_previewControl.TouchModeButtonVisibility = TouchModeButtonVisibility.Hidden;
			// This flag is tied to whether a theme manager was found, so hosts without one get the
			// standalone behavior.
			_previewControl.RunningInsideVisualStudio = ThemeManager != null;
			_previewControl.AutoBackgroundColor = false;
			_previewControl.UITheme = UITheme.Light;
			ThemeManager?.AddControl(_previewControl);

			//Pass dirty notification into UI
			outOfSync = true;
			// Marking the control out of sync before attaching means the first Reload always
			// attempts a load.
			AttachEvents();
			DesignerUtilities.UpdateThemeSettings(this);

			// The viewer's scrolling mode is copied from the designer service when that service is
			// registered; otherwise the viewer keeps its default.
			var arDesigner = provider.GetService(typeof(IARDesignerService)) as IARDesignerService;
			if (arDesigner != null)
				_previewControl.ScrollingMode = arDesigner.ScrollingMode;
		}

		/// <summary>
		/// Reload is a no-op while the preview is current. If LoadReport exits early or fails, the
		/// flag stays set, so the next Reload tries again.
		/// </summary>
		public void Reload()
		{
			if (outOfSync)
			{
				LoadReport(true);
			}
		}

		internal void Cancel()
		{
			_previewControl.CancelRender();
		}

		/// <summary>
		/// Provide notification to host for locating data sources on the report
		/// </summary>
		public event LocateDataSourceEventHandler LocateDataSource
		{
			// Lock-free subscribe: the current delegate is combined with the new one, and
			// CompareExchange stores the result only if the field is unchanged since it was read.
			// Otherwise the loop retries with the newer value.
			add
			{
				LocateDataSourceEventHandler locateDataSourceEventHandler = locateDataSourceHandler;
				LocateDataSourceEventHandler locateDataSourceEventHandler2;
				do
				{
					locateDataSourceEventHandler2 = locateDataSourceEventHandler;
					LocateDataSourceEventHandler value2 = (LocateDataSourceEventHandler)Delegate.Combine(locateDataSourceEventHandler2, value);
					locateDataSourceEventHandler = Interlocked.CompareExchange(ref locateDataSourceHandler, value2, locateDataSourceEventHandler2);
				}
				while (locateDataSourceEventHandler != locateDataSourceEventHandler2);
			}
			// Lock-free unsubscribe using the same compare-and-swap retry as add, with
			// Delegate.Remove.
			remove
			{
				LocateDataSourceEventHandler locateDataSourceEventHandler = locateDataSourceHandler;
				while (true)
				{
					LocateDataSourceEventHandler locateDataSourceEventHandler2 = locateDataSourceEventHandler;
					LocateDataSourceEventHandler value2 = (LocateDataSourceEventHandler)Delegate.Remove(locateDataSourceEventHandler2, value);
					locateDataSourceEventHandler = Interlocked.CompareExchange(ref locateDataSourceHandler, value2, locateDataSourceEventHandler2);
					if (locateDataSourceEventHandler == locateDataSourceEventHandler2)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Provide notification to host for supplying credentials for a data sources on the report
		/// </summary>
		public event LocateCredentialsEventHandler LocateCredentials
		{
			// Same compare-and-swap subscription pattern as LocateDataSource, on the credentials
			// handler field.
			add
			{
				LocateCredentialsEventHandler locateCredentialsEventHandler = locateCredentialsHandler;
				LocateCredentialsEventHandler locateCredentialsEventHandler2;
				do
				{
					locateCredentialsEventHandler2 = locateCredentialsEventHandler;
					LocateCredentialsEventHandler value2 = (LocateCredentialsEventHandler)Delegate.Combine(locateCredentialsEventHandler2, value);
					locateCredentialsEventHandler = Interlocked.CompareExchange(ref locateCredentialsHandler, value2, locateCredentialsEventHandler2);
				}
				while (locateCredentialsEventHandler != locateCredentialsEventHandler2);
			}
			remove
			{
				LocateCredentialsEventHandler locateCredentialsEventHandler = locateCredentialsHandler;
				while (true)
				{
					LocateCredentialsEventHandler locateCredentialsEventHandler2 = locateCredentialsEventHandler;
					LocateCredentialsEventHandler value2 = (LocateCredentialsEventHandler)Delegate.Remove(locateCredentialsEventHandler2, value);
					locateCredentialsEventHandler = Interlocked.CompareExchange(ref locateCredentialsHandler, value2, locateCredentialsEventHandler2);
					if (locateCredentialsEventHandler == locateCredentialsEventHandler2)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Provides refresh functionality to whoever wants knowing when refresh event occurs
		/// </summary>
		public event Action RefreshReportEvent
		{
			// Same compare-and-swap subscription pattern, on the parameterless refresh handler.
			add
			{
				Action action = refreshReportHandler;
				Action action2;
				do
				{
					action2 = action;
					Action value2 = (Action)Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange(ref refreshReportHandler, value2, action2);
				}
				while (action != action2);
			}
			remove
			{
				Action action = refreshReportHandler;
				while (true)
				{
					Action action2 = action;
					Action value2 = (Action)Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange(ref refreshReportHandler, value2, action2);
					if (action == action2)
					{
						break;
					}
				}
			}
		}

		public Control Control => this;

		public bool TranslateAccelerators(ref Message msg)
		{
			// Returns false when the viewer has not been created yet.
			return _previewControl != null && _previewControl.PreProcessMessage(ref msg);
		}
		#endregion

		#region IContextSelector implementation
		public Guid UserContext
		{
			get
			{
				// The viewer's own context is preferred when it implements IContextSelector;
				// otherwise the generic preview context is reported.
				var contextSelector = _previewControl as IContextSelector;
				if (contextSelector != null)
				{
					return contextSelector.UserContext;
				}
				return PreviewContexts.PreviewUIContext;
			}
		}
		#endregion IContextSelector implementation

		#region Constructor/Dispose

		internal GrapeCity.ActiveReports.Viewer.Win.Viewer ReportViewer
		{
			get { return _previewControl; }
		}

		#endregion

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			_previewControl = new GrapeCity.ActiveReports.Viewer.Win.Viewer();
			this.SuspendLayout();
			// 
			// _previewControl
			// 
			this._previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._previewControl.Location = new System.Drawing.Point(0, 0);
			this._previewControl.Name = "_previewControl";
			this._previewControl.Size = new System.Drawing.Size(224, 184);
			this._previewControl.TabIndex = 0;
			this.Controls.Add(this._previewControl);
			this.Name = "CorePreview";
			this.Size = new System.Drawing.Size(224, 184);
			this.ResumeLayout(false);
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// rebuild layout
		/// </summary>
		private void MarkAsDirty()
		{
			// Only sets the flag; the rebuild itself waits until Reload or LoadReport runs.
			outOfSync = true;
		}

		#endregion

		#region docData

		/// <summary>
		/// Get the DocData where the designer is defined
		/// </summary>
		private ReportSource DocData
		{
			get
			{
				// Lazily cached. A null lookup is not cached, so the next access asks the provider
				// again.
				if (docData == null)
				{
					docData = this._serviceProvider.GetService(typeof(ReportSource)) as ReportSource;
				}
				return docData;
			}
		}

		#endregion

		#region RefreshReport

		/// <summary>
		/// Get the ReportDesigner that is the parent of this object
		/// </summary>
		/// <returns>The ReportDesigner or null</returns>
		private ReportDesigner GetReportDesigner()
		{
			ReportDesigner retval = null;
			// Resolves the designer for the Report inside the root PageReport. It returns null
			// when there is no host or the root is not a PageReport.
			IDesignerHost designerHost = this._serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (designerHost != null)
			{
				PageReport pr = designerHost.RootComponent as PageReport;
				if (pr != null)
				{
					retval = designerHost.GetDesigner(pr.Report) as ReportDesigner;
				}
			}
			return retval;
		}

		/// <summary>
		/// Force an invalidation and reload of the source document
		/// </summary>
		internal void LoadReport(bool isDebug)
		{
			// Without a loaded document nothing changes, and outOfSync keeps its previous value.
			if (DocData == null || !DocData.IsLoaded)
			{
				return;
			}
			//Create a new page report from the xml.
			if (_pageReport != null)
			{
				// The previous report is disposed before being replaced, so only one PageReport is
				// held at a time.
				_pageReport.Dispose();
				_pageReport = null;
			}
			_pageReport = new PageReport();
			PageReport pageReport = _pageReport;

			try
			{
				// get the configuration provider from global services
				var configProvider = GlobalServices.Instance.GetService(typeof(IConfigurationProvider)) as IConfigurationProvider;
				if (configProvider == null)
				{
					// hostSite does not support the configProvider, we'll create one
					var provider = new DefaultConfigurationProvider();
					// Registers a default provider globally so that later lookups find one.
					GlobalServices.Instance.AddService(typeof(IConfigurationProvider), provider);
				}

				var resourceLocator = _serviceProvider.GetService(typeof(ResourceLocator)) as ResourceLocator;

				if (resourceLocator != null)
				{
					pageReport.ResourceLocator = resourceLocator;
				}

				// if host provides its own font resolver - we'll wrap it used in this renderer.
				var fontsFactory = _serviceProvider.GetService(typeof(IFontsFactory)) as IFontsFactory;
				// A host font factory is wrapped only when it is not the built-in FontsFactory
				// type.
				if (fontsFactory != null && !(fontsFactory is FontsFactory))
				{
					pageReport.FontResolver = new FontResolverBridge(fontsFactory);
				}

				pageReport.ConfigurationProvider = configProvider;

				if (DocData.TextReader != null)
				{
					if (!string.IsNullOrEmpty(DocData.Path))
					{
						var info = new FileInfo(DocData.Path);
						pageReport.SetReportFolder(info.DirectoryName);
						// For an existing file such as dir/report.rdlx, the base becomes dir/ with
						// a trailing separator. For a path that does not exist yet, the path
						// itself is used.
						pageReport.ResourceLocator.BaseUri = new Uri(info.Exists ? info.DirectoryName + Path.DirectorySeparatorChar : DocData.Path);
					}
					else
					{
						// when we are trying to preview an unsaved report file.
						// we should still provide its BaseUri in ResourceLocator, otherwise _resourceLocator will be null
						// results in exagggerated diagnostics in SemanicChecker
						// which we do not need to care about when preview report file.
						var currentUri = Directory.GetCurrentDirectory();
						// The trailing separator makes the Uri act as a directory base, so
						// relative resources resolve inside it.
						currentUri += Path.DirectorySeparatorChar;
						pageReport.SetReportFolder(currentUri);
						pageReport.ResourceLocator.BaseUri = new Uri(currentUri);
					}
					// Loading happens after the folder and BaseUri are set, so references in the
					// report text resolve against them.
					pageReport.Load(DocData.TextReader);
				}

				// The name is applied even when there was no text to load.
				pageReport.Report.Name = DocData.Name;

				var ier = _serviceProvider as DesignerHost2;

				if (ier != null)
				{
					// The new report shares the site of the designer's root PageReport, so it can
					// reach the same site services.
					var pg = ier.RootComponent as PageReport;

					if (pg != null)
						((IComponent)pageReport).Site = ((IComponent)pg).Site;
				}

				var packageService = this._serviceProvider.GetService(typeof(IPackageService)) as IPackageService;

				if (packageService != null) 
				{
					var connectionStringSettings = packageService.GetConnectionStringSettings();

					// A Settings-type connect string names an entry, for example "Sales". A
					// matching entry replaces it with the real connection string and switches the
					// type to Default. Names without a match are left untouched.
					pageReport.Report.DataSources.ForEach(a =>
					{
						if (a.ConnectionProperties.ConnectStringType == ConnectStringType.Settings)
						{
							var connectionStringSetting = connectionStringSettings.FirstOrDefault(b => b.Name == a.ConnectionProperties.ConnectString);
							if (connectionStringSetting != null)
							{
								a.ConnectionProperties.ConnectStringType = ConnectStringType.Default;
								a.ConnectionProperties.ConnectString = connectionStringSetting.ConnectionString;
							}
						}
					});
				}

				PageDocument pageDocument = new PageDocument(pageReport);
				// Document requests are routed through handlers that re-raise them with this
				// control as the sender.
				pageDocument.LocateDataSource += OnLocateDataSource;
				pageDocument.LocateCredentials += OnLocateCredentials;

				var reportDesigner = GetReportDesigner();

				if (reportDesigner != null)
					_previewControl.PreviewPages = reportDesigner.PreviewPages;

				// This check runs inside the try, so a server report reaches the viewer's
				// HandleError instead of propagating to the caller.
				if (ServerReportChecker.IsServerReport(pageReport.Report))
				{
					throw new NotSupportedException(CommonResources.ServerReportNotSupported);
				}

				// The flag is cleared only after the document is handed to the viewer; any earlier
				// exception leaves it set.
				_previewControl.LoadDocument(pageDocument);

				//Regular view reset opion starts from here
				outOfSync = false;
			}
			catch (DataBuilderException ex)
			{
				// Data builder failures are wrapped into a PageDocumentException before the viewer
				// reports them.
				_previewControl.HandleError(PageDocumentException.DataBuilderException(ex));
			}
			catch (Exception ex)
			{
				_previewControl.HandleError(ex);
			}
		}

		#endregion

		#region RefreshReport event handling
		private void OnRefreshReport(object sender, EventArgs e)
		{
			// Forwards the viewer's RefreshReport to subscribers without the sender or arguments.
			if (refreshReportHandler != null)
			{
				refreshReportHandler();
			}
		}
		#endregion

		#region LocateDataSource event handling
		private void OnLocateCredentials(object sender, LocateCredentialsEventArgs args)
		{
			// The handler is copied to a local first, so a concurrent unsubscribe cannot clear it
			// between the check and the call. The sender is replaced with this control.
			var handler = locateCredentialsHandler;

			if (handler != null)
				handler(this, args);
		}

		private void OnLocateDataSource(object sender, LocateDataSourceEventArgs args)
		{
			var locateHandler = locateDataSourceHandler;

			if (locateHandler != null)
				locateHandler(this, args);
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// A second Dispose call returns here without cleanup and without calling base.Dispose
			// again.
			if (isDisposed)
				return;

			try
			{
				if (disposing)
				{
					// Detaching first stops DataChanged from reaching a control that is being torn
					// down.
					DetachEvents();
					IThemeManager themeManager = ThemeManager;
					if (themeManager != null)
						themeManager.RemoveControl(_previewControl);
					_previewControl?.Dispose();
					_pageReport?.Dispose();
				}

				isDisposed = true;
			}
			finally
			{
				// Runs even if the cleanup above throws.
				base.Dispose(disposing);
			}
		}

		#region Connecting and diconnecting events

		private void AttachEvents()
		{
			if (_serviceProvider == null)
				return;

			// The service is kept in a field so DetachEvents can unsubscribe from the same
			// instance.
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

		private void DataChangedHandler(object sender, EventArgs e)
		{
			MarkAsDirty();
		}
		#endregion



		/// <summary>
		/// Provides a proxy ISite for the preview to handle CorePreview disposing whenever the site is changed
		/// (when Document Designer is maximized).
		/// Otherwise the old Viewer (with disposed reference) will stay in a ISite
		/// </summary>
		private sealed partial class PreviewSiteProxy : ISite, IServiceProvider
		{
			/// <summary>
			/// A null provider is rejected; a null component is accepted and returned as-is from
			/// Component.
			/// </summary>
			public PreviewSiteProxy(IServiceProvider serviceProvider, IComponent component)
			{
				if (serviceProvider == null)
				{
					throw new ArgumentNullException("serviceProvider");
				}
				this._serviceProvider = serviceProvider;
				this._component = component;
			}

			#region ISite Implementation
			IComponent ISite.Component
			{
				get { return _component; }
			}
			/// <summary>
			/// The proxy has no container, never reports design mode, and keeps a fixed name whose
			/// setter ignores assignments.
			/// </summary>
			IContainer ISite.Container { get { return null; } }
			bool ISite.DesignMode { get { return false; } }
			string ISite.Name
			{
				get { return "Temp PreviewSiteProxy"; }
				set { }
			}
			#endregion

			#region IServiceProvider
			object IServiceProvider.GetService(Type serviceType)
			{
				// Every service request is delegated to the wrapped provider.
				return _serviceProvider.GetService(serviceType);
			}
			#endregion
		}

		private sealed partial class FontResolverBridge : IFontResolver, IFontScope, IGlobalFontsProvider
		{
			public FontResolverBridge(IFontsFactory fontResolver)
			{
				_fontsFactory = fontResolver;
			}

			FontCollection IFontResolver.GetFonts(string name, bool bold, bool italic)
			{
				// Builds a 10-size FontInfo from the requested name, with bold mapped to weight,
				// italic to style, and decoration Regular.
				return _fontsFactory.GetFonts(new FontInfo(name, 10, italic ? FontStyle.Italic : FontStyle.Regular, bold ? FontWeight.Bold : FontWeight.Regular, FontDecoration.Regular));
			}

			FontFallbackScope IFontScope.FontFallbackScope {
				// Falls back to FontFallbackScope.All when the wrapped factory does not implement
				// IFontScope.
				get => (_fontsFactory as IFontScope)?.FontFallbackScope ?? FontFallbackScope.All;
			}

			bool IFontScope.WithEudc {
				// Falls back to true when the wrapped factory does not implement IFontScope.
				get => (_fontsFactory as IFontScope)?.WithEudc ?? true;
			}

			/// <summary>
			/// Returns null when the wrapped factory does not implement IGlobalFontsProvider.
			/// </summary>
			FontCollection IGlobalFontsProvider.GetFonts() => (_fontsFactory as IGlobalFontsProvider)?.GetFonts();
		}
	}
}
