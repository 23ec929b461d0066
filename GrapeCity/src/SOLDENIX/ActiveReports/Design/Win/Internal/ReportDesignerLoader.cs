/*
 * Loads a page report from the document's text into a design surface, keeps the designer and that
 * text in step, and turns report items into text and back for copying. BeginLoad checks the host,
 * adds any missing services, creates the PageReport root component, subscribes to the notification
 * service and calls LoadReport. LoadReport reads the text, upgrades older layouts, picks the
 * design mode and ends the host's load. A three-way sync state, changed by designer edits and by
 * document changes, decides whether Flush writes the report back, and it feeds IsDirty, whose
 * changes raise IsDirtyChanged. SerializedReportItem keeps an item's type name, serialized text
 * and localization resources, and rebuilds and sites the item in a designer host, optionally
 * adding it to a container.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.ComponentModel.Design.Serialization;
  using System.ComponentModel.Design;
  using System.IO;
  using System.Text;
  using System.Windows.Forms;
  using System.Windows.Forms.Design;
  using System.Xml;
  using System.Linq;
  using GrapeCity.ActiveReports;
  using GrapeCity.ActiveReports.Design;
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Design.Resources;
  using GrapeCity.ActiveReports.Rendering;
  using GrapeCity.ActiveReports.Rdl.Tools;
  using GrapeCity.ActiveReports.Rdl.Persistence;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
  using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;
  using TaskProvider = ReportTaskProvider;
  using ITaskListProviderKey = ITaskListService;

  /// <summary>
  /// Subclasses must call Intialize with a provider that holds the DocumentData before the host
  /// calls BeginLoad, which throws without one.
  /// </summary>
  internal abstract class ReportDesignerLoader : DesignerLoader
  {
		/// <summary>
		/// Records which side holds the newer content. InSync means there is nothing to write,
		/// DesignerIsNewerThanDocData makes Flush write the report text, and
		/// DocDataIsNewerThanDesigner lets LoadReport reload from the text.
		/// </summary>
		private enum DesignerDocDataSyncState
		{
			InSync,
			DesignerIsNewerThanDocData,
			DocDataIsNewerThanDesigner
		}

		private GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner _designer;
		private DesignerDocDataSyncState _syncState;
		private IDesignerLoaderHost _host;
		private PageReport _pageReport;
		private IServiceProvider _serviceProvider;
		/// <summary>
		/// While this is true, SetSyncState, UpdateIsDirty and OnDesignerChanged do nothing, so
		/// changes made by loading or by a page switch do not mark the document dirty.
		/// </summary>
		private bool _isLoadingDesigner;
		private TaskListProviderManager _taskListProviderManager;
		private CoreUIService _coreUIService;
		/// <summary>
		/// Set when the loaded report had no sections and held a FixedPage. FlushDesignerToDocData
		/// then writes a downgraded copy of the report.
		/// </summary>
		private bool _downgradeReportBeforeSave;
		/// <summary>
		/// An extra dirty flag, set when the user picks a new master report path during load or
		/// through UpdateIsDirty. IsDirty is true if either this flag or the sync state says so.
		/// </summary>
		private bool _isDirty;
		/// <summary>
		/// True while FlushDesignerToDocData writes, so the data-changed notice caused by that
		/// write does not flip the state to DocDataIsNewerThanDesigner.
		/// </summary>
		private bool _isWritingDocData;
		/// <summary>
		/// Raised with the Report as sender, and only when IsDirty actually changes value.
		/// </summary>
		public EventHandler IsDirtyChanged;
    /// <summary>
    /// Once set, Flush returns without writing.
    /// </summary>
    private bool isDisposed;
    /// <summary>
    /// Cached by InitializeAndProfferCoreServices or the NotificationService getter. DetachEvents
    /// reads this field directly and skips detaching when it is null.
    /// </summary>
    private CoreNotificationService notificationService;

    /// <summary>
    /// Must run before BeginLoad. Starting in sync means nothing is written before a load.
    /// </summary>
    protected void Intialize(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
			_syncState = DesignerDocDataSyncState.InSync;
		}

		public override void BeginLoad(IDesignerLoaderHost host)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}

			_host = host;

			// Added to the host itself, through a cast to IServiceContainer, before the provider
			// check below.
			if (host.GetService(typeof(ITypeResolutionService)) == null)
			{
				((IServiceContainer)host).AddService(typeof(ITypeResolutionService), new TypeResolutionService());
			}

			if (_serviceProvider == null)
			{
				throw new InvalidOperationException("Invalid service provider");
			}

			var containerObject = host.GetService(typeof(IServiceContainer)) as IServiceContainer;

			if (containerObject == null)
			{
				return;
			}

			// Registers the document from the loader's own provider, so the services built below
			// can find it through the container.
			if (containerObject.GetService(typeof(DocumentData)) == null)
			{
				containerObject.AddService(typeof(DocumentData), DocData);
			}

			//We need to create required services before loading misc controls
			if ((host.CreateComponent(typeof(PageReport)) as PageReport) is PageReport instance)
			{
				// Gives the new report the host's resource locator so relative resources resolve
				// the same way.
				var resourceLocator = host.GetService(typeof(ResourceLocator)) as ResourceLocator;
				if (resourceLocator != null)
				{
					instance.ResourceLocator = resourceLocator;
				}

				var behaviorService = _host.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService;
				// Repainting stays off for the whole load and is turned back on in finally, even
				// if the load throws.
				if (behaviorService != null) {
					behaviorService.RepaintingDisabled = true;
				}
				try
				{
					_pageReport = instance;
					InitializeAndProfferCoreServices(containerObject);
					AttachEvents();

          // Forces LoadReport past its in-sync early return, so the first load always reads the
          // document text.
          _syncState = DesignerDocDataSyncState.DocDataIsNewerThanDesigner;
					LoadReport(false);
				}
				finally
				{
					if (behaviorService != null) {
						behaviorService.RepaintingDisabled = false;
					}
				}
			}
		}

		//Called when the document should be saved
		public override void Flush()
		{
			if (isDisposed)
			{
				return;
			}

			// Only the designer-newer state writes text. The doc-newer state just becomes in sync,
			// since the document already holds the newer content; a flush right after an outside
			// edit therefore writes nothing.
			switch (_syncState)
			{
				case DesignerDocDataSyncState.InSync:
					break;
				case DesignerDocDataSyncState.DesignerIsNewerThanDocData:
					FlushDesignerToDocData();
					SetSyncState(DesignerDocDataSyncState.InSync);
					break;
				case DesignerDocDataSyncState.DocDataIsNewerThanDesigner:
					SetSyncState(DesignerDocDataSyncState.InSync);
					break;
			}
		}

		/// <summary>
		/// Paired with OnSelectedPageChanged to mute change tracking during a page switch; changes
		/// made in between are not recorded.
		/// </summary>
		internal void OnSelectedPageChanging()
		{
			_isLoadingDesigner = true;
		}

		internal void OnSelectedPageChanged()
		{
			_isLoadingDesigner = false;
		}

		internal void OnDesignerChanged(object sender, ComponentChangedEventArgs e)
		{
			var reportObject = e.Component as IDesignTimeOnlyComponent;
			if (reportObject != null)
			{
				// Edits to members that the component marks as design-time only leave the document
				// clean.
				if (reportObject.IsDesignTimeOnly(e.Member))
				{
					return;
				}
			}

			if (_isLoadingDesigner)
			{
				return;
			}

			SetSyncState(DesignerDocDataSyncState.DesignerIsNewerThanDocData);
		}

		private void OnDocDataChanged()
		{
			if (_isWritingDocData)
			{
				return;
			}

			SetSyncState(DesignerDocDataSyncState.DocDataIsNewerThanDesigner);
		}

		/// <summary>
		/// Writes the whole report as RDL text to the document writer, or returns without writing
		/// when there is no writer.
		/// </summary>
		protected void FlushDesignerToDocData()
		{
			_isWritingDocData = true;

			try
			{
				if (DocData.TextWriter == null)
				{
					return;
				}
				// The code editor is flushed first so its pending text is part of the report
				// before it is turned into RDL.
				if (_coreUIService != null && _coreUIService.IsCodeEditorCanFocus) {
					if (_coreUIService.GetCodeEditor() is { } codeEditor) {
						codeEditor.Flush();
					}
				}

				var content = _pageReport.ToRdlString();
				// Round-trips the text through a fresh load, downgrades that copy and writes it,
				// while the report in the designer stays upgraded.
				if (_downgradeReportBeforeSave)
				{
					using (var stringReader = new StringReader(content))
					{
						var downgradedReport = PersistenceFilter.Load(stringReader, _pageReport.ResourceLocator, false);
						downgradedReport.Downgrade();
						content = downgradedReport.ToRdlString(_pageReport.ResourceLocator);
					}
				}
				DocData.TextWriter.Write(content);
			}
			finally
			{
				// Cleared in finally, so a failed write does not leave document-change notices
				// muted.
				_isWritingDocData = false;
			}
		}

		public bool IsDirty
		{
			// True when either side is newer or the extra flag is set; both must be clear for the
			// document to count as clean.
			get { return _syncState != DesignerDocDataSyncState.InSync || _isDirty; }
		}

		/// <summary>
		/// Reads the old IsDirty before changing the state so NotifyIsDirtyChanged can compare. For
		/// example, going from InSync to DesignerIsNewerThanDocData with _isDirty false turns false
		/// into true and raises the event, while setting the same state a second time raises
		/// nothing.
		/// </summary>
		private void SetSyncState(DesignerDocDataSyncState syncState)
		{
			if (_isLoadingDesigner)
			{
				return;
			}
			bool isDirty = IsDirty;
			_syncState = syncState;
			NotifyIsDirtyChanged(isDirty);
		}

		/// <summary>
		/// Follows the same pattern as SetSyncState but for the extra flag. While the sync state is
		/// not InSync, changing this flag leaves IsDirty true, so no event fires.
		/// </summary>
		protected void UpdateIsDirty(bool value)
		{
			if (_isLoadingDesigner)
			{
				return;
			}
			bool isDirty = IsDirty;
			_isDirty = value;
			NotifyIsDirtyChanged(isDirty);
		}

		private void NotifyIsDirtyChanged(bool wasDirty)
		{
			if (wasDirty == IsDirty)
			{
				return;
			}
			if (IsDirtyChanged != null)
			{
				IsDirtyChanged(Report, EventArgs.Empty);
			}
		}

		protected Report Report
		{
			get
			{
				return _pageReport.Report;
			}
		}

		/// <summary>
		/// Reads the document text once, then loads it and merges it with its master report,
		/// retrying for as long as the user picks a new master path.
		/// </summary>
		private void LoadDesignerFromDocData()
		{
			try
			{
				// Set inside try so that finally always clears it; the load's own change notices
				// then pass without marking the document dirty.
				_isLoadingDesigner = true;

				if (DocData.TextReader == null)
				{
					return;
				}

				InitializeResourceLocator();

				bool showUI;

				// Kept as a string so the master report prompt can edit the text and it can be
				// loaded again.
				string rdl = DocData.TextReader.ReadToEnd();
				var reader = new StringReader(rdl);

				do
				{
					showUI = false;
					try
					{
						_pageReport.Load(reader);
						_pageReport.Report.Name = DocData.Name;
						_pageReport.MergeWithMaster();
					}
					catch (MasterReportNotFoundException)
					{
						try
						{
							// Any failure in the prompt, malformed XML included, ends the retry
							// loop. The reader is rebuilt from the current text in either case.
							showUI = PromptAndUpdateMasterReportPath(ref rdl);
						}
						catch (Exception)
						{
							showUI = false;
						}
						reader = new StringReader(rdl);
						if (showUI)
						{
							// The document receives the edited text and is marked dirty through
							// the field directly, because SetSyncState and UpdateIsDirty are muted
							// during the load.
							DocData.ReloadContent(rdl);
							_isDirty = true;
						}
					}
				}
				while (showUI);
			}
			catch (Exception)
			{
				// The caller reports the error when the load ends.
				throw;
			}
			finally
			{

				// Initialize runs whether the load succeeded or threw.
				_pageReport.Initialize();
				_isLoadingDesigner = false;
			}
		}

		/// <summary>
		/// Finds the MasterReport custom property's value in the RDL text. If the user picks a
		/// file, its path is written into that value, the updated text comes back through rdl and
		/// the method returns true. It returns false when the property is absent or the dialog is
		/// cancelled.
		/// </summary>
		private bool PromptAndUpdateMasterReportPath(ref string rdl)
		{
			var uiService = _serviceProvider.GetService(typeof(IUIService)) as IUIService;
			var behaviorService = _host.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService;

			var ns = new XmlNamespaceManager(new NameTable());
			// The XPath below only matches documents in this RDL namespace; text in any other
			// namespace yields no node and so no prompt.
			ns.AddNamespace("rdl05", "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition");

			var xdoc = new XmlDocument();
			xdoc.LoadXml(rdl);

			var masterNode = xdoc.SelectSingleNode("//rdl05:Report/rdl05:CustomProperties/rdl05:CustomProperty[rdl05:Name='MasterReport']/rdl05:Value", ns);

			if (masterNode != null)
			{
				string title = CommonResources.MasterReportNotFoundDialogMessage;
				string reportPath = masterNode.InnerText;
				var openFileDialog = new OpenFileDialog {
					Title = title,
					CheckFileExists = true,
					Filter = CommonResources.MasterFilesFilter
				};
				// The stored path seeds the dialog only when it names an existing directory.
				if (Directory.Exists(reportPath))
				{
					openFileDialog.FileName = reportPath;
				}

				if (behaviorService != null)
				{
					behaviorService.RepaintingDisabled = true;
				}
				DialogResult dr;
				try
				{
					// With no UI service, the dialog opens without an owner window.
					dr = openFileDialog.ShowDialog(uiService?.GetDialogOwnerWindow());
				}
				finally
				{
					if (behaviorService != null)
					{
						behaviorService.RepaintingDisabled = false;
					}
				}

				if (dr == DialogResult.OK)
				{
					masterNode.InnerText = openFileDialog.FileName;
					rdl = xdoc.OuterXml;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Points the report's resource base at the document's folder, or at the current directory
		/// when the path is empty. A trailing separator is added so relative paths resolve inside
		/// that folder rather than beside it.
		/// </summary>
		private void InitializeResourceLocator()
		{
			string directoryName;
			if (DocData.Path == String.Empty)
			{
				directoryName = Directory.GetCurrentDirectory();
			}
			else
			{
				var file = new FileInfo(DocData.Path);
				directoryName = file.DirectoryName;
			}
			if (String.IsNullOrEmpty(directoryName))
			{
				return;
			}
			directoryName += Path.DirectorySeparatorChar;
			_pageReport.ResourceLocator.BaseUri = new Uri(directoryName);
		}

		/// <summary>
		/// Does nothing without a host, before the document is loaded, or when already in sync. Any
		/// failure in loading the designer is passed to EndLoad as a failed load.
		/// </summary>
		private void LoadReport(bool isInsiteChange)
		{
			if (_host == null)
			{
				return;
			}

			if (!DocData.IsLoaded)
			{
				return;
			}

			if (_syncState == DesignerDocDataSyncState.InSync && DocData.IsLoaded)
			{
				return;
			}

			ArrayList errors = new ArrayList();
			// EndLoad reports this full type name as the loaded class, on both failure and
			// success.
			var rootComponentClassName = _pageReport.GetType().FullName;

			try
			{
				LoadDesignerFromDocData();
			}
			catch (Exception ex)
			{
				errors.Add(ex);
				_host.EndLoad(rootComponentClassName, false, errors);
				return;
			}

			// Without a report definition designer, nothing below runs, EndLoad included.
			_designer = _host.GetDesigner(_pageReport) as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner;

			if (_designer == null)
			{
				return;
			}

			// Tested before Upgrade, because the choices below depend on the body as it was
			// loaded.
			var isContainsFixedPage = _pageReport.Report.Body.ReportItems.Any(ch => ch.GetType() == typeof(FixedPage));

			// A report with no sections is upgraded in memory. After that it is either flagged for
			// downgrade on save when it holds a fixed page, or its upgraded text is put back into
			// the document when it has no master report or was not merged. Otherwise a separate
			// copy is loaded from the document without merging its master, upgraded and saved to
			// the document writer.
			if (_pageReport.Report.ReportSections.Count == 0)
			{
				_pageReport.Report.Upgrade();
				if (isContainsFixedPage)
				{
					_downgradeReportBeforeSave = true;
				}
				else if (String.IsNullOrEmpty(_pageReport.Report.MasterReport) || !_pageReport.Report.IsMerged)
				{
					DocData.ReloadContent(_pageReport.ToRdlString());
				}
				else
				{
					var cleanedPageReport = new PageReport();
					cleanedPageReport.ResourceLocator = _pageReport.ResourceLocator;
					cleanedPageReport.Load(DocData.TextReader);
					cleanedPageReport.Report.Name = DocData.Name;
					cleanedPageReport.Report.Upgrade();
					using (var xmlWriter = XmlWriter.Create(DocData.TextWriter))
					{
						cleanedPageReport.Save(xmlWriter);
					}
				}
			}

			// The dashboard viewer type wins over a fixed page, and any other report gets the
			// multi-section mode.
			_designer.Mode = GetDesignMode(_pageReport.Report, isContainsFixedPage);

			if (_host.GetService(typeof(IServiceContainer)) is IServiceContainer containerObject)
			{
				// Replaces the style sheet service so it is built for the report as it is now
				// loaded.
				UpdateCoreServices(containerObject);
			}

      NotificationService.OnReportLoaded();

      _host.EndLoad(rootComponentClassName, true, errors);

			// We need to call it last, as the previous call syncs infrastructure with the designer
			//  and as a consequence marks the document as dirty (of some parts)
      _syncState = DesignerDocDataSyncState.InSync;

      SetPreferences();
		}

		/// <summary>
		/// For example, a dashboard report that also holds a fixed page gets Dashboard, because the
		/// viewer type is tested first.
		/// </summary>
		private DesignMode GetDesignMode(Report pageReport, bool isContainsFixedPage)
		{
			var designMode = DesignMode.MultiSection;
			if (pageReport.ViewerType == ViewerType.Dashboard)
			{
				designMode = DesignMode.Dashboard;
			}
			else if (isContainsFixedPage)
			{
				designMode = DesignMode.Standard;
			}

			return designMode;
		}

		/// <summary>
		/// Copies the shared grid, ruler and preview settings onto the report's designer, if it has
		/// one.
		/// </summary>
		private void SetPreferences()
		{
			var designer = _host.GetDesigner(_pageReport.Report) as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
			if (designer == null)
			{
				return;
			}
			designer.DrawGrid = GridSettings2.DrawGrid;
			designer.GridMode = GridSettings2.GridMode;
			designer.SnapToGrid = GridSettings2.SnapGrid;
			designer.DimensionLines = GridSettings2.ShowDimensionLines;
			designer.GridSpacing = GridSettings2.GridSpacing;
			designer.PreviewPages = GridSettings2.PreviewPages;
			designer.RulerUnits = GridSettings2.DesignUnits;
		}


		private void DocData_DataChangedHandler(object sender, EventArgs e)
		{
			OnDocDataChanged();
		}

		/// <summary>
		/// Runs when the document finishes loading. LoadReport reloads only when the sync state is
		/// not InSync, and the style sheet service is rebuilt here even when LoadReport returned
		/// early.
		/// </summary>
		private void DocData_LoadCompleted(object sender, EventArgs e)
		{
			LoadReport(true);

			if (_host == null)
			{
				return;
			}

			if (_host.GetService(typeof(IServiceContainer)) is IServiceContainer containerObject)
			{
				UpdateCoreServices(containerObject);
			}
		}

		/// <summary>
		/// A save can change the document's path, so the resource base is recomputed.
		/// </summary>
		private void DocData_Saved(object sender, EventArgs e)
		{
			InitializeResourceLocator();
		}

		/// <summary>
		/// Each handler added here must be removed in DetachEvents. Reading NotificationService
		/// here can look the service up from the host if it is not cached yet.
		/// </summary>
		private void AttachEvents()
		{
      NotificationService.DataChanged += new EventHandler(DocData_DataChangedHandler);
      NotificationService.LoadCompleted += new EventHandler(DocData_LoadCompleted);
      NotificationService.ComponentsChanged += new ComponentChangedEventHandler(OnDesignerChanged);
      NotificationService.Saved += new EventHandler(DocData_Saved);
		}

		private void DetachEvents()
		{
			if (notificationService == null)
			{
				return;
			}

      notificationService.ComponentsChanged -= new ComponentChangedEventHandler(OnDesignerChanged);
      notificationService.LoadCompleted -= new EventHandler(DocData_LoadCompleted);
      notificationService.DataChanged -= new EventHandler(DocData_DataChangedHandler);
      notificationService.Saved -= new EventHandler(DocData_Saved);
		}

		public override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

    /// <summary>
    /// Disposes the task list manager and unsubscribes only when disposing is true. The disposed
    /// mark is set in either case, so a second call does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
		{
			// if already disposed, there is nothing else to do.
			if (isDisposed)
			{
				return;
			}

			if (disposing)
			{
				if (_taskListProviderManager != null)
				{
					_taskListProviderManager.Dispose();
					_taskListProviderManager = null;
				}

				// Detach the codedocument data event.

				DetachEvents();
			}

			// Now, mark us as disposed so we don't do this again.

			isDisposed = true;
		}

		/// <summary>
		/// Returns false when the id maps to no toolbox item type; otherwise the designer found by
		/// LoadReport adds the item.
		/// </summary>
		public bool AddReportItem(Guid g)
		{
			var type = TypeFromGuid(g);
			if (type == null)
			{
				return false;
			}
			return _designer.AddNewComponent(type);
		}

		/// <summary>
		/// Looks up the behavior service through the loader's own provider, not the host, and does
		/// nothing if it is absent.
		/// </summary>
		public void SetCurrentItem(Guid g)
		{
			var behaviorService = _serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService;
			if (behaviorService != null)
			{
				behaviorService.SetCurrentToolboxItemFromGuid(g);
			}
		}

		public bool IsItemSupported(Guid g)
		{
			var type = TypeFromGuid(g);
			if (type == null)
			{
				return false;
			}
			return ReportDesignHelpers.GetToolSupported(_pageReport, type);
		}

		/// <summary>
		/// Looks the type up through the global toolbox provider, and returns null when that
		/// provider is not registered.
		/// </summary>
		static Type TypeFromGuid(Guid g)
		{
			var glob = GlobalServices.Instance.GetService(typeof(ReportItemToolboxProvider2)) as ReportItemToolboxProvider2;
			if (glob == null)
			{
				return null;
			}
			return glob.GetReportItem(g);
		}


		/// <summary>
		/// Resolved from the provider given to Intialize on every read, not cached.
		/// </summary>
		private DocumentData DocData
		{
			get
			{
				return _serviceProvider.GetService(typeof(DocumentData)) as DocumentData;
			}
		}

    private CoreNotificationService NotificationService
    {
      get
      {
        if (notificationService == null && _host != null)
        {
          notificationService = _host.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
        }
        return notificationService;
      }
    }

    /// <summary>
    /// Removes the service and then adds it, because AddService throws when the type is already
    /// registered.
    /// </summary>
    private void UpdateCoreServices(IServiceContainer containerObject)
    {
      containerObject.RemoveService(typeof(IStyleSheetService));
      containerObject.AddService(typeof(IStyleSheetService), new DesignStyleSheetService(_pageReport, _host));
    }

    /// <summary>
    /// Adds each core service only when the container lacks it, so services the host already
    /// supplies are kept. Order matters where a service is read back: the navigator factory reuses
    /// the navigator instance, and the UI service is kept in _coreUIService for the code editor
    /// flush.
    /// </summary>
    private void InitializeAndProfferCoreServices(IServiceContainer container)
		{
			if (container.GetService(typeof(ICoreUserContexProvider)) == null)
			{
				container.AddService(typeof(ICoreUserContexProvider),
					new HelpContextProvider(container));
			}

			if (container.GetService(typeof(DataObjectNavigatorService2)) == null)
			{
				container.AddService(typeof(DataObjectNavigatorService2),
					new DataObjectNavigatorService());
			}
			// The same service under the other version's name, which the report explorer's drag,
			// the text and image items' field selector and the tablix behaviour ask for.
			if (container.GetService(typeof(IDataObjectNavigatorFactory)) == null)
			{
				// Registers the instance already in the container, so both keys return the same
				// object.
				container.AddService(typeof(IDataObjectNavigatorFactory), container.GetService(typeof(DataObjectNavigatorService2)));
			}
			
			if (container.GetService(typeof(CoreUIService)) is not CoreUIService coreUiService)
			{
				container.AddService(typeof(CoreUIService),
					_coreUIService = new CoreUIService(container));
				
			}
			else
			{
				_coreUIService = coreUiService;
			}

			if (container.GetService(typeof(DdrDesigner.ICommandTarget)) == null)
			{
				container.AddService(typeof(DdrDesigner.ICommandTarget),
					new ReportDesignerCommandHandler(container));
			}

      // Kept in the field so AttachEvents and DetachEvents use the same instance.
      notificationService = container.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
      if (notificationService == null)
      {
        notificationService = new CoreNotificationService(container);
        container.AddService(typeof(CoreNotificationService), notificationService);
      }

      if (container.GetService(typeof(SchemaProvider)) == null)
			{
				container.AddService(typeof(SchemaProvider),
					new DataSourceSchemaRouter(container));
			}

			// The page designer's report explorer and data source manager (077's Win.Internal) ask for the data
			// services under their own names: the report data service, the data sets' schema store, the update notifier.
			if (container.GetService(typeof(IDataSourceService)) == null)
				container.AddService(typeof(IDataSourceService), new ReportDataSourceService(container));
			if (container.GetService(typeof(ISchemaStore)) == null)
				container.AddService(typeof(ISchemaStore), new DataSetSchemaCache(container));
			if (container.GetService(typeof(IUpdateNotifier)) == null)
				container.AddService(typeof(IUpdateNotifier), new SchemaUpdateTracker(container));
			// The data binding wizards (004's DataSetFieldMapper, DataSetFieldsMapProvider) read the data sets' fields
			// through the data services that the designer's other loaders ensure.
			GrapeCity.ActiveReports.Design.Services.DesignerServices.EnsureDataServices(container);

			if (container.GetService(typeof(DataSourceSchemaCache)) == null)
			{
				container.AddService(typeof(DataSourceSchemaCache),
					new ReportSchemaCache(container));
			}

			if (container.GetService(typeof(CredentialsCacheService)) == null)
			{
				container.AddService(typeof(CredentialsCacheService),
					new CredentialStore());
			}

			if (container.GetService(typeof(DataSourceSchemaUpdateService)) == null)
			{
				container.AddService(typeof(DataSourceSchemaUpdateService),
					new DataSourceUpdateNotifier(container));
			}

			if (container.GetService(typeof(IVsPackageIntegration)) == null)
			{
				container.AddService(typeof(IVsPackageIntegration),
					new PackageIntegration(container));
			}

			if (container.GetService(typeof(IStyleSheetService)) == null)
			{
				container.AddService(typeof(IStyleSheetService),
					new DesignStyleSheetService(_pageReport, _host));
			}

			// Created once per loader and disposed in Dispose.
			if (_taskListProviderManager == null)
			{
				_taskListProviderManager = new TaskListProviderManager(container);
			}
    }

		/// <summary>
		/// Owns the task provider for the loader's lifetime. A provider is created only when the
		/// container offers the task list service, and Dispose releases it once.
		/// </summary>
		private sealed class TaskListProviderManager : IDisposable
		{
			private readonly IServiceContainer serviceContainer;
			private TaskProvider provider;
      private bool isDisposed;

			public TaskListProviderManager(IServiceContainer serviceContainer)
			{
				this.serviceContainer = serviceContainer;
				this.provider = null;
				RegisterTaskProviders();
			}

			private void RegisterTaskProviders()
			{
				if (serviceContainer == null)
				{
					return;
				}
				if (serviceContainer.GetService(typeof(ITaskListProviderKey)) is ITaskListProviderKey)
				{
					provider = new TaskProvider(serviceContainer);
				}
			}

			private void UnregisterTaskProviders()
			{
				if (provider != null)
				{
					provider.Dispose();
					provider = null;
				}
			}

			#region IDisposable Members

			public void Dispose()
			{
				if (isDisposed)
				{
					return;
				}

				UnregisterTaskProviders();

				isDisposed = true;
			}

			#endregion
		}
  }

}

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel.Design;
  using System.IO;
  using System.Text;
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Design.ArDesigner;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
  using ReportDesignHelpers = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities;

  /// <summary>
  /// Holds a copy of a report item as its type's assembly-qualified name, its serialized text and
  /// its localization resources, so the copy can be stored and later rebuilt in a designer host.
  /// </summary>
  [Serializable]
  internal sealed class SerializedReportItem
  {
    private readonly string _serializedData;
    private readonly string _objectType;
    private readonly SerializedLocalizationResources _resources;

    /// <summary>
    /// Resolves the stored name on each read, and is null if the type cannot be loaded.
    /// </summary>
    Type ObjectType
    {
      get
      {
        return Type.GetType(_objectType);
      }
    }
    
    private SerializedReportItem()
    {
    }

    /// <summary>
    /// Needs either a sited item or an explicit provider; a given provider is used in place of the
    /// one from the item's site.
    /// </summary>
    internal SerializedReportItem(ReportItem item, IComponentSerializationProvider serializationProvider = null)
    {
      if (item == null)
      {
        throw new ArgumentNullException("item");
      }
      if (item.Site == null && serializationProvider == null)
      {
        throw new ArgumentException("Invalid item", "item");
      }

      _objectType = item.GetType().AssemblyQualifiedName;
      _serializedData = string.Empty;

      var provider = serializationProvider ?? 
                     item.Site.GetService(typeof(IComponentSerializationProvider)) as IComponentSerializationProvider;
      if (provider == null)
      {
        throw new InvalidOperationException("Failed to obtain serialization provider");
      }
      var componentSerializer = provider.GetSerializer(item.GetType()) as IComponentSerializationService;
      if (componentSerializer == null)
      {
        throw new InvalidOperationException("Failed to obtain serialization service");
      } 

      using (var memoryStream = new MemoryStream())
      {
        componentSerializer.Serialize(item, memoryStream);
        // The serializer's bytes are kept as UTF-8 text and turned back into bytes the same way in
        // DeserializeWithoutSiting.
        _serializedData = Encoding.UTF8.GetString(memoryStream.ToArray());
      }

      _resources = ReportDesignHelpers.GetSerializedLocalizationResources(item);
    }

    /// <summary>
    /// Builds the item and maps its localization resources while it is unsited. It then lets the
    /// caller see the unsited item, sites it and applies the resources through that map.
    /// </summary>
    public ReportItem Deserialize(IDesignerHost designerHost, Action<ReportItem> trackItemAction = null)
    {
      var instance = DeserializeWithoutSiting(designerHost);
      var map = ReportDesignHelpers.GetItemsMapForLocalizationResources(_resources, instance);

      if (trackItemAction != null)
      {
        trackItemAction(instance);
      }

      ReportDesignHelpers.SiteReportComponent(designerHost, instance);
      ReportDesignHelpers.ApplyLocalizationResources(_resources, instance, map);

      return instance;
    }

    /// <summary>
    /// Returns null when the host lacks a serialization provider or has no serializer for the
    /// stored type.
    /// </summary>
    public ReportItem DeserializeWithoutSiting(IDesignerHost designerHost)
    {
      var serializationProvider =
        designerHost.GetService(typeof(IComponentSerializationProvider)) as IComponentSerializationProvider;
      if (serializationProvider == null)
      {
        return default(ReportItem);
      }

      var componentSerializer = serializationProvider.GetSerializer(ObjectType) as IComponentSerializationService;
      if (componentSerializer == null)
      {
        return default(ReportItem);
      }

      using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(_serializedData)))
      {
        return ReportDesignHelpers.DeserializeReportComponentWithoutSiting(designerHost, componentSerializer, memoryStream, null) as ReportItem;
      }
    }

    /// <summary>
    /// Finds the host through the container's site, along with the container's composite designer,
    /// which may be null, and then defers to the two-argument overload.
    /// </summary>
    public ReportItem Deserialize(IRdlContainer parentContainer)
    {
      IDesignerHost designerHost;
      if (parentContainer.Site == null ||
          (designerHost = parentContainer.Site.GetService(typeof(IDesignerHost)) as IDesignerHost) == null)
      {
        throw new ArgumentException("Parent container should have valid Site", "parentContainer");
      }
      IReportItemCompositeDesigner compositeDesigner =
        designerHost.GetDesigner(parentContainer) as IReportItemCompositeDesigner;
      return Deserialize(parentContainer, compositeDesigner);
    }

    /// <summary>
    /// Returns null when the text is empty, the item cannot be built, the container's designer
    /// refuses it or any nested item, the layout change is vetoed, or the item's own designer type
    /// is refused; a built item is destroyed on the last two. Otherwise the sited item is added to
    /// the container and the completed layout change is reported.
    /// </summary>
    public ReportItem Deserialize(IRdlContainer parentContainer, IReportItemCompositeDesigner compositeDesigner)
    {
      if (parentContainer == null)
      {
        throw new ArgumentNullException("parentContainer");
      }

      IDesignerHost designerHost;
      if (parentContainer.Site == null ||
          (designerHost = parentContainer.Site.GetService(typeof(IDesignerHost)) as IDesignerHost) == null)
      {
        throw new ArgumentException("Parent container should have valid Site", "parentContainer");
      }
      if (string.IsNullOrEmpty(_serializedData))
      {
        return null;
      }

      var instance = DeserializeWithoutSiting(designerHost);
      if (instance == null)
      {
        return null;
      }

      if(!CheckIfCompositeDdesignerCantAcceptItem(instance, compositeDesigner))
      {
        return null;
      }

      var designerService = designerHost.GetService(typeof(IARDesignerService)) as IARDesignerService;
      var isAllowChange = true;
      if (designerService != null)
      {
        // The designer service may set isAllowChange to false to veto the addition.
        designerService.OnLayoutChanging(LayoutChangeType.ControlAdd, SelectionType.Control, instance.Name, instance,
                                         null, string.Empty, string.Empty, ref isAllowChange);
      }

      //  AR Designer is not allowing to change the layout
      if (!isAllowChange)
      {
        ReportDesignHelpers.DestroyRecursively(designerHost, instance, null, true);
        return null;
      }

      var map = ReportDesignHelpers.GetItemsMapForLocalizationResources(_resources, instance);
      ReportDesignHelpers.SiteReportComponent(designerHost, instance);
      ReportDesignHelpers.ApplyLocalizationResources(_resources, instance, map);

      if (instance == null)
      {
        return null;
      }
      // Checking if we can paste control to fixedpage. Handling ctrlAltV case.
      if (compositeDesigner != null && ReportDesignHelpers.CanAcceptRequiresDesigner(ObjectType))
      {
        // Types whose acceptance depends on their designer are checked here, by the type of the
        // designer that the host gives the sited item.
        var newDesigner =
          designerHost.GetDesigner(instance) as ReportItemDesigner;
        if (newDesigner == null || !compositeDesigner.CanAccept(newDesigner.GetType()))
        {
          ReportDesignHelpers.DestroyRecursively(designerHost, instance, null, true);
          return null;
        }
      }     

      // Only a sited item is added to the container.
      if (instance.Site != null)
      {
        parentContainer.ReportItems.Add(instance);
      }

      if (designerService != null)
      {
        designerService.OnLayoutChanged(LayoutChangeType.ControlAdd);
      }

      return instance;
    }

    /// <summary>
    /// Returns true when the item may go in. Types that need a designer check are skipped here, and
    /// each nested component of a container is checked the same way, recursively. For example, a
    /// container holding one nested item of a type the designer refuses makes this return false.
    /// With no composite designer it always returns true.
    /// </summary>
    private bool CheckIfCompositeDdesignerCantAcceptItem(object instance, IReportItemCompositeDesigner compositeDesigner)
    {
      Type objectType = instance.GetType();
      if (compositeDesigner != null && !ReportDesignHelpers.CanAcceptRequiresDesigner(objectType) && !compositeDesigner.CanAccept(objectType))
      {
        return false;
      }
      if (instance is IReportComponentContainer container)
      {
        foreach (var item in container.Components)
        {
          if (!CheckIfCompositeDdesignerCantAcceptItem(item, compositeDesigner))
          {
            return false;
          }
        }
      }
      return true;
    }
  }

}
