/*
 * Loads a page report definition from the shared document data into a design-surface host, and
 * writes the edited report back, tracking whether the designer or the document holds the newer
 * copy. BeginLoad registers services, creates the PageReport component, subscribes to notification
 * events and forces a load. LoadReport then parses the text, prompting for a missing master
 * report, upgrades reports that have no sections, picks a design mode and ends the host load.
 * Component changes mark the designer as newer, document changes mark the document as newer, and
 * Flush writes back only in the first case. IsDirty combines that sync state with a separate dirty
 * flag and raises IsDirtyChanged only when the combined value flips.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Collections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Subclasses must call Intialize before the host calls BeginLoad, because BeginLoad throws
	/// when no service provider has been stored.
	/// </summary>
	internal abstract class ReportDesignerLoader : DesignerLoader
	{
		#region Fields

		/// <summary>
		/// Set by LoadReport from the host's designer for _pageReport; AddReportItem relies on it
		/// being set.
		/// </summary>
		ReportDefinitionDesigner _designer;
		/// <summary>
		/// Records which side holds newer content; LoadReport returns early unless this differs
		/// from InSync.
		/// </summary>
		DesignerDocDataSyncState _syncState;
		IDesignerLoaderHost _host;
		PageReport _pageReport;
		IServiceProvider _serviceProvider;
		/// <summary>
		/// While true, SetSyncState and UpdateIsDirty do nothing, so loading or page switching
		/// never changes the dirty state.
		/// </summary>
		bool _isLoadingDesigner;
		TaskListProviderManager _taskListProviderManager;
		CoreUIService _coreUIService;
		/// <summary>
		/// Set when a report without sections has a FixedPage in its body; FlushDesignerToDocData
		/// then saves a downgraded copy instead of the live model.
		/// </summary>
		bool _downgradeReportBeforeSave;

		/// <summary>
		/// Dirty state kept apart from the sync state, set when a master report path is corrected
		/// or a legacy report is converted.
		/// </summary>
		bool _isDirty;
		bool _isWritingDocData;

		/// <summary>
		/// Raised with the Report as sender, and only when IsDirty actually changes value.
		/// </summary>
		public EventHandler IsDirtyChanged;

		#endregion

		#region Constructor/Destructor

		protected void Intialize(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
			_syncState = DesignerDocDataSyncState.InSync;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// The host argument is checked before the service provider, and the type resolution
		/// service is registered before either service container lookup.
		/// </summary>
		public override void BeginLoad(IDesignerLoaderHost host)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}

			_host = host;

			// register the type resolution service
			if (host.GetService(typeof(ITypeResolutionService)) == null)
			{
				((IServiceContainer)host).AddService(typeof(ITypeResolutionService), new AssemblyTypeResolver());
			}

			if (_serviceProvider == null)
			{
				throw new InvalidOperationException("Invalid service provider");
			}

			// Without a service container nothing is loaded and no exception is raised.
			var serviceContainer = host.GetService(typeof(IServiceContainer)) as IServiceContainer;
			if (serviceContainer == null)
			{
				return;
			}

			// Makes the document data, which is resolved through _serviceProvider, available to
			// services that query the host container.
			if (serviceContainer.GetService(typeof(ReportDocData)) == null)
			{
				serviceContainer.AddService(typeof(ReportDocData), DocData);
			}

			var pageReport = host.CreateComponent(typeof(PageReport)) as PageReport;
			if (pageReport == null)
			{
				return;
			}

			// host does not provide the component creation notification, 
			//       therefore, it is required for us to initialize the object here...
			var locator = host.GetService(typeof(ResourceLocator)) as ResourceLocator;
			if (locator != null)
			{
				pageReport.ResourceLocator = locator;
			}

			// Repainting stays off for the whole load and is restored in the finally block even if
			// loading throws.
			var behaviorService = _host.GetService(typeof(BehaviorService)) as BehaviorService;
			if (behaviorService != null)
			{
				behaviorService.RepaintingDisabled = true;
			}

			try
			{
				// Assigned before the services are proffered because DesignerStyleSheetService is
				// constructed with this report.
				_pageReport = pageReport;
				InitializeAndProfferCoreServices(serviceContainer);
				AttachEvents();

				// Forcing this state is what lets LoadReport proceed, since it returns immediately
				// when the state is InSync.
				_syncState = DesignerDocDataSyncState.DocDataIsNewerThanDesigner;

				// load the report file
				LoadReport(false);
			}
			finally
			{
				if (behaviorService != null)
				{
					behaviorService.RepaintingDisabled = false;
				}
			}
		}

		/// <summary>
		/// Only the DesignerIsNewerThanDocData state writes anything; the other states at most
		/// reset the state to InSync, which SetSyncState ignores while the designer is loading.
		/// </summary>
		public override void Flush()
		{
			if (isDisposed) return;

			switch (_syncState)
			{
				case DesignerDocDataSyncState.DesignerIsNewerThanDocData:
					{
						FlushDesignerToDocData();
						SetSyncState(DesignerDocDataSyncState.InSync);
						break;
					}
				case DesignerDocDataSyncState.DocDataIsNewerThanDesigner:
					{
						// designer does not need to be updated
						SetSyncState(DesignerDocDataSyncState.InSync);
						break;
					}

				case DesignerDocDataSyncState.InSync:
					{
						break;
					}
			}
		}

		internal void OnSelectedPageChanging()
		{
			_isLoadingDesigner = true;
		}

		internal void OnSelectedPageChanged()
		{
			_isLoadingDesigner = false;
		}

		/// <summary>
		/// Changes to members that a style sheet context reports as design-time only are ignored,
		/// as are all changes made while loading.
		/// </summary>
		internal void OnDesignerChanged(object sender, ComponentChangedEventArgs e)
		{
			// no design change to track.
			var context = e.Component as IStyleSheetDesignerContext;
			if (context != null)
			{
				if (context.IsDesignTimeOnly(e.Member)) return;
			}

			if (_isLoadingDesigner) return;

			SetSyncState(DesignerDocDataSyncState.DesignerIsNewerThanDocData);
		}


		/// <summary>
		/// Changes caused by the loader's own write in FlushDesignerToDocData are ignored, so
		/// saving does not mark the document as newer.
		/// </summary>
		void OnDocDataChanged()
		{
			if (_isWritingDocData)
				return;

			SetSyncState(DesignerDocDataSyncState.DocDataIsNewerThanDesigner);
		}

		/// <summary>
		/// Returns early when the document data has no TextWriter; the finally block still clears
		/// the writing flag.
		/// </summary>
		protected void FlushDesignerToDocData()
		{
            _isWritingDocData = true;
            try
            {
                if (DocData.TextWriter == null) return;

                // Flushing the code editor first lets pending script edits reach the model before
                // it is serialized.
                if (_coreUIService != null && _coreUIService.IsCodeEditorCanFocus)
                {
                    var codeEditor = _coreUIService.GetCodeEditor();
                    if (codeEditor != null) codeEditor.Flush();
                }

                PageReport report = _pageReport;
                // A deep copy is downgraded so the live model keeps its upgraded form in the
                // designer.
                if (_downgradeReportBeforeSave)
                {
                    report = DeepCopyPageReport(_pageReport);
                    report.Report.Downgrade();
                }

                var xtw = new System.Xml.XmlTextWriter(DocData.TextWriter);
                ReportConverter.SetXmlSettings(xtw);
                xtw.WriteProcessingInstruction("xml", @"version=""1.0"" encoding=""utf-8""");
                report.Save(xtw);
            }
            finally
            {
                _isWritingDocData = false;
            }
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Copies a report by saving it to XML in memory and loading that into a new PageReport.
		/// The configuration provider, resource locator and font resolver are not part of the XML,
		/// so they are assigned by reference.
		/// </summary>
		internal static PageReport DeepCopyPageReport(PageReport source)
		{
			using (var docDataStream = new MemoryStream())
			{
				var settings = new System.Xml.XmlWriterSettings();
				settings.Encoding = System.Text.Encoding.UTF8;
				// Keeps the memory stream open when the XML writer is disposed, because it is read
				// back below.
				settings.CloseOutput = false;

				using (var xmlWriter = System.Xml.XmlWriter.Create(docDataStream, settings))
				{
					source.Save(xmlWriter);
				}

				// Rewinds the stream so the reader starts at the beginning of what was just
				// written.
				docDataStream.Position = 0;
				var report = new PageReport();
				report.ConfigurationProvider = source.ConfigurationProvider;
				report.ResourceLocator = source.ResourceLocator;
				report.FontResolver = source.FontResolver;
				using (var reader = new StreamReader(docDataStream))
				{
					report.Load(reader);
				}

				return report;
			}
		}

		protected enum DesignerDocDataSyncState
		{
			InSync,
			DesignerIsNewerThanDocData,
			DocDataIsNewerThanDesigner
		}

		/// <summary>
		/// True when either side is newer or the separate flag is set; for example InSync with
		/// _isDirty false gives false, while InSync with _isDirty true gives true.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return _syncState != DesignerDocDataSyncState.InSync || _isDirty;
			}
		}

		void SetSyncState(DesignerDocDataSyncState syncState)
		{
			if (_isLoadingDesigner)
				return;

			// The old value is captured before the change so NotifyIsDirtyChanged can compare it
			// with the new one.
			bool isDirtyOld = IsDirty;
			_syncState = syncState;
			NotifyIsDirtyChanged(isDirtyOld);
		}

		protected void UpdateIsDirty(bool isDirty)
		{
			if (_isLoadingDesigner)
				return;

			bool isDirtyOld = IsDirty;
			_isDirty = isDirty;
			NotifyIsDirtyChanged(isDirtyOld);
		}

		void NotifyIsDirtyChanged(bool isDirtyOld)
		{
			if (isDirtyOld == IsDirty)
				return;
			if (IsDirtyChanged != null)
			{
				IsDirtyChanged(Report, System.EventArgs.Empty);
			}
		}

		protected Report Report
		{
			get { return _pageReport.Report; }
		}

		/// <summary>
		/// Reads the whole document text into a string once, so a retry after the master path is
		/// corrected can parse it again. The outer do/while(false) lets break skip straight to the
		/// finally block.
		/// </summary>
		void LoadDesignerFromDocData()
		{
			_isLoadingDesigner = true;
			try
			{
				do
				{
					if (DocData.TextReader == null) break;

					InitializeResourceLocator();
					var rdlContent = DocData.TextReader.ReadToEnd();
					var rdlReader = new StringReader(rdlContent);
					bool reload = false;
					do
					{
						reload = false;
						try
						{
							// Load and name setting are repeated on each retry, then
							// MergeWithMaster throws MasterReportNotFoundException when the master
							// cannot be found.
							_pageReport.Load(rdlReader);
							_pageReport.Report.Name = DocData.Name;

							_pageReport.MergeWithMaster();
						}
						catch (MasterReportNotFoundException)
						{
							try
							{
								reload = PromptAndUpdateMasterReportPath(ref rdlContent);
							}
							catch (System.Exception)
							{
								//Note :There may be a chance that we could not correct the master report path,
								//but the content of the designer has been download already, 
								//We cannot proceed with the designer then. We will show the error message to the user.
								reload = false;
							}
							// A new reader is needed because the previous one was consumed, and
							// rdlContent may now hold the corrected path.
							rdlReader = new StringReader(rdlContent);
							if (reload)
							{
								// The document data receives the corrected content; _isDirty is
								// set directly because the update methods would ignore the change
								// while loading.
								DocData.ReloadContent(rdlContent);
								_isDirty = true;
							}
						}
					} while (reload);

				} while (false);
			}
			catch (ReportException ex) when (ex.InnerException is MasterReportNotFoundException)
			{
				return;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				// Runs on every exit path, including after exceptions, so the report is
				// initialized and the loading flag is cleared.
				_pageReport.Initialize();
				_isLoadingDesigner = false;
			}
		}

		/// <summary>
		/// Parses the content with DTD processing prohibited and no resolver, then looks up the
		/// MasterReport custom property value. It returns false if the property is missing or the
		/// dialog is cancelled. On OK it writes the chosen file into that node and replaces
		/// rdlContent with the serialized document.
		/// </summary>
		bool PromptAndUpdateMasterReportPath(ref string rdlContent)
		{
			bool retVal;
			var uiService = _serviceProvider.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
			var behaviorService = _host.GetService(typeof(BehaviorService)) as BehaviorService;

			var nsmgr = new System.Xml.XmlNamespaceManager(new System.Xml.NameTable());
			nsmgr.AddNamespace("rdl05", "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition");

			var doc = new System.Xml.XmlDocument();
			var settings = new System.Xml.XmlReaderSettings
			{
				DtdProcessing = System.Xml.DtdProcessing.Prohibit,
				XmlResolver = null
			};
			using (var reader = System.Xml.XmlReader.Create(new StringReader(rdlContent), settings))
			{
				doc.Load(reader);
			}
			var n = doc.SelectSingleNode("//rdl05:Report/rdl05:CustomProperties/rdl05:CustomProperty[rdl05:Name='MasterReport']/rdl05:Value", nsmgr);
			if (n != null)
			{
				string reportMessage = GrapeCity.ActiveReports.Design.Resources.CommonResources.MasterReportNotFoundDialogMessage;
				string masterReportPath = n.InnerText;

				var dlg = new System.Windows.Forms.OpenFileDialog
				{
					Title = reportMessage,
					CheckFileExists = true,
					Filter = GrapeCity.ActiveReports.Design.Resources.CommonResources.MasterFilesFilter
				};

				// The dialog is prefilled only when the stored value names an existing directory.
				if (System.IO.Directory.Exists(masterReportPath))
				{
					dlg.FileName = masterReportPath;
				}

				try
				{
					if (behaviorService != null)
					{
						behaviorService.RepaintingDisabled = true;
					}

					// Uses the owner window from IUIService when that service exists, otherwise
					// shows the dialog unowned.
					var result = dlg.ShowDialog(uiService != null ? uiService.GetDialogOwnerWindow() : null);
					if (result == System.Windows.Forms.DialogResult.OK)
					{
						n.InnerText = dlg.FileName;
						rdlContent = doc.OuterXml;
						retVal = true;
					}
					else
					{
						retVal = false;
					}
				}
				finally
				{
					if (behaviorService != null)
					{
						behaviorService.RepaintingDisabled = false;
					}
				}
			}
			else
			{
				retVal = false;
			}

			return retVal;
		}


		/// <summary>
		/// Points the resource locator at the document's directory so relative resources resolve
		/// beside the file; for example C:\Reports\Sales.rdlx gives base C:\Reports\. Unsaved
		/// documents, which have an empty path, use the current directory instead.
		/// </summary>
		void InitializeResourceLocator()
		{
			string dir;
			if (DocData.Path == string.Empty)
			{
				dir = System.IO.Directory.GetCurrentDirectory();
			}
			else
			{
				var fi = new FileInfo(DocData.Path);
				dir = fi.DirectoryName;
			}
			// DirectoryName can be null, for example for a drive root, in which case the base URI
			// is left unchanged.
			if (string.IsNullOrEmpty(dir)) return;
			// The trailing separator makes Uri treat the last segment as a folder when relative
			// references are resolved against it.
			dir += System.IO.Path.DirectorySeparatorChar;
			_pageReport.ResourceLocator.BaseUri = new System.Uri(dir);
		}

		/// <summary>
		/// Returns without work when there is no host, the document is not loaded, or both sides
		/// are in sync. Exceptions from loading are collected and passed to EndLoad rather than
		/// thrown.
		/// </summary>
		void LoadReport(bool assertReady)
		{
			// make sure that the host is available
			if (_host == null) return;

			// make sure that the document has been loaded
			if (!DocData.IsLoaded) return;

			if (_syncState != DesignerDocDataSyncState.InSync || !DocData.IsLoaded)
			{
				// designer and document are out of sync, so we need to reload the designer
			}
			else
			{
				return;
			}

			var errors = new ArrayList();
			var loaderName = _pageReport.GetType().FullName;
			var success = true;

			try
			{
				LoadDesignerFromDocData();
			}
			catch (Exception ex)
			{
				success = false;
				errors.Add(ex);
			}

			// get the designer for the report
			_designer = _host.GetDesigner(_pageReport) as ReportDefinitionDesigner;
			if (_designer == null) return;

			bool isBodyFpl = _pageReport.Report.Body.ReportItems.Any(x => x.GetType() == typeof(FixedPage));

			//document model for rdlx-pgr can not be empty, upgrade to add report elements
			if (_pageReport.Report.ReportSections.Count == 0)
			{
				// Upgrading adds report sections; a body with a FixedPage is saved downgraded
				// later, otherwise the upgraded model is written back now.
				_pageReport.Report.Upgrade();
				if (isBodyFpl)
				{
					_downgradeReportBeforeSave = true;
				}
				else
				{
					// When no master report is merged, the model matches the document and can be
					// serialized directly.
					if (string.IsNullOrEmpty(_pageReport.Report.MasterReport) || !_pageReport.Report.IsMerged)
					{
						DocData.ReloadContent(_pageReport.ToRdlString());
					}
					else
					{
						//the document model is corrupted by merge master report, the model will have master report content,
						//so we could not save non-master report and others using the model, we need load the source rdlx-pgr document into 
						//new one without master report merged, upgrade it and serialize it to saved document
						var pageReport = new PageReport();
						pageReport.ResourceLocator = _pageReport.ResourceLocator;
						// Reads the document text again through TextReader, this time without
						// merging the master.
						pageReport.Load(DocData.TextReader);
						pageReport.Report.Name = DocData.Name;
						pageReport.Report.Upgrade();
						using (var writer = System.Xml.XmlWriter.Create(DocData.TextWriter))
						{
							pageReport.Save(writer);
						}
					}
				}
			}
			// The FixedPage check was made before Upgrade so it reflects the body as loaded.
			_designer.Mode = GetDesignMode(_pageReport.Report, isBodyFpl);

			// notify host that component is loaded

			var serviceContainer = _host.GetService(typeof(IServiceContainer)) as IServiceContainer;
			if (serviceContainer != null)
			{
				UpdateCoreServices(serviceContainer);
			}

			NotificationService.OnReportLoaded();

			// Reports whether loading succeeded, together with any collected exceptions.
			_host.EndLoad(loaderName, success, errors);

            // A report converted from a legacy format is marked newer in the designer and dirty,
            // so the next Flush writes the converted form.
            if (!_pageReport.IsConvertedFromLegacyReport)
            {
                _syncState = DesignerDocDataSyncState.InSync;
            }
            else
            {
                _syncState = DesignerDocDataSyncState.DesignerIsNewerThanDocData;
                _isDirty = true;
            }

            SetPreferences();
        }

		/// <summary>
		/// Dashboard takes precedence over fixed page; for example a dashboard whose body holds a
		/// FixedPage still gets Dashboard, and anything else gets MultiSection.
		/// </summary>
		DesignMode GetDesignMode(Report report, bool isFpl)
		{
			DesignMode retVal = DesignMode.MultiSection;

			if (report.ViewerType == ViewerType.Dashboard)
			{
				retVal = DesignMode.Dashboard;
			}
			else if (isFpl)
			{
				retVal = DesignMode.Standard;
			}
			return retVal;
		}

		/// <summary>
		/// Copies global grid, ruler and preview preferences onto the designer of the inner Report,
		/// not the PageReport; it does nothing if that designer is missing.
		/// </summary>
		void SetPreferences()
		{
			ReportDesigner designer = _host.GetDesigner(_pageReport.Report) as ReportDesigner;
			if (designer == null) return;
			designer.DrawGrid = CalroRenamics.Globalization.Globals.DrawGrid;
			designer.GridMode = CalroRenamics.Globalization.Globals.GridMode;
			designer.SnapToGrid = CalroRenamics.Globalization.Globals.SnapGrid;
			designer.DimensionLines = CalroRenamics.Globalization.Globals.ShowDimensionLines;
			designer.GridSpacing = CalroRenamics.Globalization.Globals.GridSpacing;
			designer.PreviewPages = CalroRenamics.Globalization.Globals.PreviewPages;
			designer.RulerUnits = CalroRenamics.Globalization.Globals.DesignUnits;
		}

		#endregion

		#region Events

		void DocData_DataChangedHandler(object sender, EventArgs e)
		{
			OnDocDataChanged();
		}

		/// <summary>
		/// After a reload, the style sheet service is replaced again so it is bound to the freshly
		/// loaded report.
		/// </summary>
		void DocData_LoadCompleted(object sender, EventArgs e)
		{
			LoadReport(true);

			if (_host == null) return;
			var serviceContainer = _host.GetService(typeof(IServiceContainer)) as IServiceContainer;
			if (serviceContainer == null) return;
			UpdateCoreServices(serviceContainer);
		}

		/// <summary>
		/// Saving may change the document path, so the resource base URI is recomputed.
		/// </summary>
		void DocData_Saved(object sender, EventArgs e)
		{
			InitializeResourceLocator();
		}
		#endregion

		#region Handle Events

		/// <summary>
		/// Subscribes through the NotificationService property, which
		/// InitializeAndProfferCoreServices has already filled.
		/// </summary>
		void AttachEvents()
		{
			NotificationService.DataChanged += new EventHandler(DocData_DataChangedHandler);
			NotificationService.LoadCompleted += new EventHandler(DocData_LoadCompleted);
			NotificationService.ComponentsChanged += new ComponentChangedEventHandler(OnDesignerChanged);
			NotificationService.Saved += new EventHandler(DocData_Saved);
		}

		/// <summary>
		/// Uses the field directly so disposal never queries the host; nothing happens if the
		/// service was never resolved.
		/// </summary>
		void DetachEvents()
		{
			if (notificationService == null) return;

			notificationService.ComponentsChanged -= new ComponentChangedEventHandler(OnDesignerChanged);
			notificationService.LoadCompleted -= new EventHandler(DocData_LoadCompleted);
			notificationService.DataChanged -= new EventHandler(DocData_DataChangedHandler);
			notificationService.Saved -= new EventHandler(DocData_Saved);
		}
		#endregion

		#region [dispose pattern]

		public override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		bool isDisposed;

		/// <summary>
		/// Disposes the task list manager and detaches events once; later calls and Flush after
		/// disposal return immediately.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (isDisposed) return;

			if (isDisposing)
			{
				if (_taskListProviderManager != null)
				{
					_taskListProviderManager.Dispose();
					_taskListProviderManager = null;
				}
				DetachEvents();
			}
			isDisposed = true;
		}

		#endregion

		#region IReportDocument impl

		/// <summary>
		/// Returns false for a GUID the toolbox provider does not map to a type; otherwise
		/// _designer must already have been set by LoadReport.
		/// </summary>
		public bool AddReportItem(Guid guid)
		{
			var type = TypeFromGuid(guid);
			if (type == null) return false;

			return _designer.AddNewComponent(type);
		}

		/// <summary>
		/// Resolves BehaviorService from the stored service provider rather than from the host.
		/// </summary>
		public void SetCurrentItem(Guid currentItem)
		{
			var behaviorService = _serviceProvider.GetService(typeof(BehaviorService)) as BehaviorService;
			if (behaviorService != null)
			{
				behaviorService.SetCurrentToolboxItemFromGuid(currentItem);
			}
		}

		public bool IsItemSupported(Guid guid)
		{
			var type = TypeFromGuid(guid);
			if (type == null) return false;
			return DesignerUtilities.GetToolSupported(_pageReport, type);
		}

		/// <summary>
		/// Returns null when the global services offer no ToolboxItemProvider.
		/// </summary>
		static Type TypeFromGuid(Guid guid)
		{
			var ris = GlobalServices.Instance.GetService(typeof(ToolboxItemProvider)) as ToolboxItemProvider;
			if (ris == null) return null;

			return ris.GetReportItem(guid);
		}

		#endregion


		/// <summary>
		/// Looked up on every access rather than cached.
		/// </summary>
		ReportDocData DocData
		{
			get { return _serviceProvider.GetService(typeof(ReportDocData)) as ReportDocData; }
		}

		CoreNotificationService notificationService;

		/// <summary>
		/// Resolved lazily from the host on first use and then cached in the field.
		/// </summary>
		CoreNotificationService NotificationService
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
		/// Removing first lets a new DesignerStyleSheetService bound to the current _pageReport
		/// replace any instance already registered.
		/// </summary>
		void UpdateCoreServices(IServiceContainer serviceContainer)
		{
			// Change current StyleSheetService
			serviceContainer.RemoveService(typeof(IStyleSheetService));
			serviceContainer.AddService(typeof(IStyleSheetService), new DesignerStyleSheetService(_pageReport, _host));
		}

		/// <summary>
		/// Each service is added only when the container lacks it, so instances already offered are
		/// kept.
		/// </summary>
		void InitializeAndProfferCoreServices(IServiceContainer serviceContainer)
		{
			if (serviceContainer.GetService(typeof(HelpContextProvider)) == null)
			{
				serviceContainer.AddService(typeof(HelpContextProvider), new DesignerContextService(serviceContainer));
			}

			if (serviceContainer.GetService(typeof(ClipboardDataService)) == null)
			{
				serviceContainer.AddService(typeof(ClipboardDataService), new DataTransferService());
			}

			var coreUIService = (CoreUIService)serviceContainer.GetService(typeof(CoreUIService));
			// Takes the CoreUIService already in the container or creates one, and registers it
			// only in the second case.
			_coreUIService = coreUIService ?? (_coreUIService = new CoreUIService(serviceContainer));

			if (coreUIService == null)
			{
				serviceContainer.AddService(typeof(CoreUIService), _coreUIService);
			}

			if (serviceContainer.GetService(typeof(CommandTarget)) == null)
			{
				serviceContainer.AddService(typeof(CommandTarget), new CommandParameterConverter(serviceContainer));
			}

			// Storing the notification service here is what makes it available to AttachEvents,
			// which runs next in BeginLoad.
			notificationService = serviceContainer.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
			if (notificationService == null)
			{
				notificationService = new CoreNotificationService(serviceContainer);
				serviceContainer.AddService(typeof(CoreNotificationService), notificationService);
			}
			GrapeCity.ActiveReports.Design.Services.DesignerServices.EnsureConfigServices(serviceContainer);
			GrapeCity.ActiveReports.Design.Services.DesignerServices.EnsureDataServices(serviceContainer);

			if (serviceContainer.GetService(typeof(DataSourceSchemaCache)) == null)
			{
				serviceContainer.AddService(typeof(DataSourceSchemaCache), new SchemaViewCache(serviceContainer));
			}

			if (serviceContainer.GetService(typeof(DataSourceSchemaUpdateService)) == null)
			{
				serviceContainer.AddService(typeof(DataSourceSchemaUpdateService), new DataSourceUpdateMonitor(serviceContainer));
			}

			if (serviceContainer.GetService(typeof(IVsPackageIntegration)) == null)
			{
				serviceContainer.AddService(typeof(IVsPackageIntegration), new VsPackageIntegration(serviceContainer));
			}

			if (serviceContainer.GetService(typeof(IStyleSheetService)) == null)
			{
				serviceContainer.AddService(typeof(IStyleSheetService), new DesignerStyleSheetService(_pageReport, _host));
			}

			// Created once per loader and disposed in Dispose.
			if (_taskListProviderManager == null)
			{
				_taskListProviderManager = new TaskListProviderManager(serviceContainer);
			}
		}

		/// <summary>
		/// Creates a PageReportTaskProvider only when the container offers
		/// ITaskListProviderService; Dispose releases that provider and ignores later calls.
		/// </summary>
		sealed class TaskListProviderManager : IDisposable
		{
			readonly IServiceContainer serviceContainer;

			PageReportTaskProvider provider;

			bool isDisposed;

			public TaskListProviderManager(IServiceContainer serviceContainer)
			{
				this.serviceContainer = serviceContainer;
				this.provider = null;

				RegisterTaskProviders();
			}

			void RegisterTaskProviders()
			{
				if (serviceContainer == null) return;

				if (serviceContainer.GetService(typeof(ITaskListProviderService)) is ITaskListProviderService)
				{
					this.provider = new PageReportTaskProvider(serviceContainer);
				}
			}

			void UnregisterTaskProviders()
			{
				if (provider != null)
				{
					provider.Dispose();
					provider = null;
				}
			}

			#region [dispose pattern]
			public void Dispose()
			{
				if (isDisposed) return;
				UnregisterTaskProviders();
				isDisposed = true;
			}
			#endregion
		}
	}
}
