/*
 * Loads a page report from a text document into a Windows Forms designer host and writes designer
 * changes back to that document. BeginLoad creates a PageReport component, registers the shared
 * designer services, subscribes to CoreNotificationService events and loads the document text. A
 * three-state sync flag records which side is newer: component changes mark the designer newer,
 * document text changes mark the document newer, and Flush writes the report back as RDL. IsDirty
 * combines that flag with a separate _isDirty flag, and IsDirtyChanged fires only when the
 * combined value flips. _isLoadingDesigner suppresses all state changes while loading or switching
 * pages. Derived classes must call Intialize with a service provider before BeginLoad.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GrapeCity.ActiveReports.PageReportModel;
    using BehaviorService = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService;
    using PersistenceFilter = GrapeCity.ActiveReports.Rdl.Persistence.PersistenceFilter;

    internal abstract class ReportDesignerLoader : DesignerLoader
    {
        /// <summary>
        /// Root designer, fetched from the host after a successful load; AddReportItem relies on it
        /// being set.
        /// </summary>
        private ReportDefinitionDesigner _designer;

        //cache all the info about the changes from dirty to clean, so that when
        //we are asked to save, we can just save without synchronization etc..
        private enum DesignerDocDataSyncState
        {
            /// <summary>
            /// Neither side has changes the other lacks.
            /// </summary>
            InSync,
            /// <summary>
            /// The designer has edits that have not been written to the document.
            /// </summary>
            DesignerIsNewerThanDocData,
            /// <summary>
            /// The document text changed after the designer was loaded.
            /// </summary>
            DocDataIsNewerThanDesigner
        }

        /// <summary>
        /// Together with _isDirty it determines IsDirty.
        /// </summary>
        private DesignerDocDataSyncState _syncState;

        /// <summary>
        /// DesignerLoader host.
        /// </summary>
        private IDesignerLoaderHost _host;

        /// <summary>
        /// Page report
        /// </summary>
        private PageReport _pageReport;

        private IServiceProvider _serviceProvider;

        /// <summary>
        /// Indicates if page report is being loaded
        /// </summary>
        private bool _isLoadingDesigner;

        private CoreUIService _coreUIService;

        private bool isDisposed;

        private CoreNotificationService notificationService;

        /// <summary>
        /// Supplies the provider that DocData and the UI lookups use and resets the sync state.
        /// BeginLoad throws when this has not been called.
        /// </summary>
        protected void Intialize(IServiceProvider serviceProvider)
        {
            this._serviceProvider = serviceProvider;
            this._syncState = DesignerDocDataSyncState.InSync;
        }

        /// <summary>
        /// Inherited from DesignerLoader
        /// </summary>
        /// <param name="host"></param>
        public override void BeginLoad(IDesignerLoaderHost host)
        {
            if (host == null)
            {
                throw new System.ArgumentNullException("host");
            }

            this._host = host;
            if (host.GetService(typeof(ITypeResolutionService)) == null)
            {
                // A TypeResolutionService is supplied only when the host lacks one. This happens
                // before the service-provider check below, so it is registered even when BeginLoad
                // then throws.
                host.AddService(typeof(ITypeResolutionService), new TypeResolutionService());
            }

            if (this._serviceProvider == null)
            {
                throw new System.InvalidOperationException("Invalid service provider");
            }

            IServiceContainer sc = host.GetService(typeof(IServiceContainer)) as IServiceContainer;
            if (sc == null)
            {
                // Cannot do much without the service container 
                return;
            }

            // Add the DocData service to the service container so that is is available for all the processes 
            if (sc.GetService(typeof(ITextDocument)) == null)
            {
                // DocData is read from the loader's own provider; registering it with the host
                // container makes the same document reachable through the host.
                sc.AddService(typeof(ITextDocument), this.DocData);
            }

            // Created through the host, so the report component is sited in the design container.
            PageReport pageReport = host.CreateComponent(typeof(PageReport)) as PageReport;
            if (pageReport == null)
            {
                return;
            }

            ResourceLocator rl = host.GetService(typeof(ResourceLocator)) as ResourceLocator;
            if (rl != null)
            {
                pageReport.ResourceLocator = rl;
            }

            BehaviorService bs = this._host.GetService(typeof(BehaviorService)) as BehaviorService;
            if (bs != null)
            {
                // Repainting stays off for the whole load; the finally block turns it back on even
                // if loading throws.
                bs.RepaintingDisabled = true;
            }

            try
            {
                this._pageReport = pageReport;
                this.InitializeAndProfferCoreServices(sc);
                this.AttachEvents();

                // LoadReport returns early when the state is InSync. Marking the document as newer
                // makes this first load read the text.
                this._syncState = DesignerDocDataSyncState.DocDataIsNewerThanDesigner;
                LoadReport(false);
            }
            finally
            {
                if (bs != null)
                {
                    bs.RepaintingDisabled = false;
                }
            }
        }

        /// <summary>
        /// Inherited from DesignerLoader
        /// </summary>
        public override void Flush()
        {
            if (this.isDisposed)
            {
                return;
            }

            // InSync does nothing. DesignerIsNewerThanDocData writes RDL to the document and then
            // marks the two as in sync. DocDataIsNewerThanDesigner only marks them in sync; the
            // designer is not reloaded here. While _isLoadingDesigner is set, SetSyncState ignores
            // the change, so a flush during a page switch writes the text but the state stays
            // unchanged.
            switch (this._syncState)
            {
                case DesignerDocDataSyncState.InSync:
                    // do nothing, we are already in sync
                    break;
                default:
                    return;
                case DesignerDocDataSyncState.DesignerIsNewerThanDocData:
                    this.FlushDesignerToDocData();
                    this.SetSyncState(DesignerDocDataSyncState.InSync);
                    return;
                case DesignerDocDataSyncState.DocDataIsNewerThanDesigner:
                    this.SetSyncState(DesignerDocDataSyncState.InSync);
                    break;
            }
        }

        /// <summary>
        /// Set the loading flag to true
        /// </summary>
        internal void OnSelectedPageChanging()
        {
            // Paired with OnSelectedPageChanged. Between the two calls, component changes and
            // sync-state updates are ignored.
            this._isLoadingDesigner = true;
        }

        /// <summary>
        /// Set the loading flag to false
        /// </summary>
        internal void OnSelectedPageChanged()
        {
            this._isLoadingDesigner = false;
        }

        /// <summary>
        /// Handles the component changed notification.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ccEvent"></param>
        internal void OnDesignerChanged(object sender, ComponentChangedEventArgs ccEvent)
        {
            // Changes to members that the component reports as design-time only do not make the
            // document stale.
            var rc = ccEvent.Component as IDesignTimeFilter;
            if (rc != null)
            {
                if (rc.IsDesignTimeOnly(ccEvent.Member))
                {
                    return;
                }
            }

            if (this._isLoadingDesigner)
            {
                return;
            }

            this.SetSyncState(DesignerDocDataSyncState.DesignerIsNewerThanDocData);
        }

        /// <summary>
        /// OnDocDataChanged handler for DocData event notification.
        /// </summary>
        private void OnDocDataChanged()
        {
            // Set while FlushDesignerToDocData writes, so a DataChanged raised by the loader's own
            // write does not mark the document as newer.
            if (this._isWritingDocData)
            {
                return;
            }

            this.SetSyncState(DesignerDocDataSyncState.DocDataIsNewerThanDesigner);
        }

        /// <summary>
        /// Flush the designer cache to the DocData
        /// </summary>
        protected void FlushDesignerToDocData()
        {
            // The flag is raised before the null check, so the finally block clears it on every
            // path.
            _isWritingDocData = true;
            try
            {
                if (DocData.TextWriter == null)
                {
                    return;
                }

                // The code editor is flushed only when it can take focus, and before the report is
                // turned into RDL.
                if (this._coreUIService != null && this._coreUIService.IsCodeEditorCanFocus)
                {
                    ICodeEditor codeEditor = this._coreUIService.GetCodeEditor();
                    if (codeEditor != null)
                    {
                        codeEditor.Flush();
                    }
                }
                string rdl = _pageReport.ToRdlString();
                // Set by LoadReport for reports whose body held a FixedPage when they were
                // upgraded. The RDL is parsed again through PersistenceFilter and downgraded, so
                // the document receives the older layout.
                if (_downgradeReportBeforeSave)
                {
                    using (var reader = new StringReader(rdl))
                    {
                        var loadedReport = PersistenceFilter.Load(reader, _pageReport.ResourceLocator);
                        loadedReport.Downgrade();
                        rdl = loadedReport.ToRdlString(_pageReport.ResourceLocator);
                    }
                }
                DocData.TextWriter.Write(rdl);
            }
            finally
            {
                _isWritingDocData = false;
            }
        }

        /// <summary>
        /// Gets whether the designer has changes that are not saved.
        /// </summary>
        public bool IsDirty
        {
            // True while either side is out of sync or the separate _isDirty flag is set; for
            // example InSync with _isDirty true is still dirty.
            get { return (this._syncState != DesignerDocDataSyncState.InSync) || _isDirty; }
        }

        private void SetSyncState(DesignerDocDataSyncState newState)
        {
            if (this._isLoadingDesigner)
            {
                return;
            }

            // Compares IsDirty before and after the change. For example, going from
            // DesignerIsNewerThanDocData to DocDataIsNewerThanDesigner keeps IsDirty true, so no
            // event is raised.
            var prevValue = IsDirty;
            this._syncState = newState;
            NotifyIsDirtyChanged(prevValue);
        }

        /// <summary>
        /// Sets the separate dirty flag. Like SetSyncState, it does nothing during loading or a
        /// page switch.
        /// </summary>
        protected void UpdateIsDirty(bool newValue)
        {
            if (this._isLoadingDesigner)
            {
                return;
            }

            var prevValue = IsDirty;
            this._isDirty = newValue;
            this.NotifyIsDirtyChanged(prevValue);
        }

        bool _downgradeReportBeforeSave;

        bool _isDirty;

        bool _isWritingDocData;

        /// <summary>
        /// Raised with the Report as sender, and only when IsDirty actually changes value.
        /// </summary>
        public EventHandler IsDirtyChanged;

        private void NotifyIsDirtyChanged(bool prevValue)
        {
            if (prevValue == IsDirty)
            {
                return;
            }

            if (this.IsDirtyChanged != null)
            {
                this.IsDirtyChanged(this.Report, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Report definition this loader points to.
        /// </summary>
        protected PageReportModel.Report Report
        {
            get
            {
                return _pageReport.Report;
            }
        }

        /// <summary>
        /// Load designer with contents from the document
        /// </summary>
        private void LoadDesignerFromDocData()
        {
            // Reads the whole document, loads it into the existing PageReport and merges it with
            // its master report. A missing master makes the user pick a file; the path is then
            // rewritten and loading is retried. The loop stops when loading succeeds, when the
            // user cancels, or when the prompt itself throws. In the last two cases the method
            // returns normally with whatever _pageReport already holds.
            try
            {
                this._isLoadingDesigner = true;
                if (this.DocData.TextReader == null)
                {
                    return;
                }

                // Sets the resource base URI from the document path before loading, so references
                // are resolved against the document's folder.
                this.InitializeResourceLocator();
                string xml = this.DocData.TextReader.ReadToEnd();
                var reader = new StringReader(xml);
                bool processingMasterReportFailed;
                do
                {
                    processingMasterReportFailed = false;
                    try
                    {
                        _pageReport.Load(reader);
                        // The report's name is taken from the document's name, not from the RDL
                        // text.
                        _pageReport.Report.Name = DocData.Name;
                        _pageReport.MergeWithMaster();
                    }
                    catch (MasterReportNotFoundException)
                    {
                        try
                        {
                            processingMasterReportFailed = PromptAndUpdateMasterReportPath(ref xml);
                        }
                        catch (Exception)
                        {
                            processingMasterReportFailed = false;
                        }
                        reader = new StringReader(xml);
                        if (processingMasterReportFailed)
                        {
                            // The document text is replaced with the corrected master path.
                            // _isDirty is set directly, so no IsDirtyChanged event is raised
                            // during the load.
                            DocData.ReloadContent(xml);
                            this._isDirty = true;
                        }
                    }
                } while (processingMasterReportFailed);
            }
            catch (Exception)
            {
                // The caller reports the error when the load ends.
                throw;
            }
            finally
            {
                // Runs even when loading throws, so the report is always initialized and the
                // loading flag is always cleared.
                _pageReport.Initialize();
                this._isLoadingDesigner = false;
            }
        }

        /// <summary>
        /// Returns true only when the RDL has a MasterReport custom property and the user chose a
        /// file; xml then holds the rewritten document. Returns false when there is no such
        /// property or the dialog is cancelled.
        /// </summary>
        private bool PromptAndUpdateMasterReportPath(ref string xml)
        {
            bool isOk;

            var uiService = this._serviceProvider.GetService(typeof(IUIService)) as IUIService;
            var behService = this._host.GetService(typeof(BehaviorService)) as BehaviorService;

            XmlNamespaceManager nsManager = new XmlNamespaceManager(new NameTable());
            // The XPath query matches elements only in the namespace bound to the rdl05 prefix.
            nsManager.AddNamespace("rdl05", "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition");
            XmlDocument doc = new XmlDocument();
            // LoadXml throws on malformed text. The caller catches that and treats it like a
            // cancel.
            doc.LoadXml(xml);
            XmlNode masterReportPathNode = doc.SelectSingleNode("//rdl05:Report/" +
                "rdl05:CustomProperties/" +
                "rdl05:CustomProperty[rdl05:Name='MasterReport']/" +
                "rdl05:Value", nsManager);
            if (masterReportPathNode != null)
            {
                string message = CommonResources.MasterReportNotFoundDialogMessage;
                string invalidPath = masterReportPathNode.InnerText;
                OpenFileDialog dialog = new OpenFileDialog()
                {
                    Title = message,
                    CheckFileExists = true,
                    Filter = CommonResources.MasterFilesFilter
                };
                // The old value pre-fills the dialog only when it names an existing directory.
                if (Directory.Exists(invalidPath))
                {
                    dialog.FileName = invalidPath;
                }
                if (behService != null)
                {
                    // Repainting is paused while the modal dialog is open and resumed in the
                    // finally block.
                    behService.RepaintingDisabled = true;
                }
                DialogResult result;
                try
                {
                    result = dialog.ShowDialog(uiService?.GetDialogOwnerWindow());
                }
                finally
                {
                    if (behService != null)
                    {
                        behService.RepaintingDisabled = false;
                    }
                }
                if (result == DialogResult.OK)
                {
                    masterReportPathNode.InnerText = dialog.FileName;
                    xml = doc.OuterXml;
                    isOk = true;
                }
                else
                {
                    isOk = false;
                }
            }
            else
            {
                isOk = false;
            }
            return isOk;
        }

        /// <summary>
        /// The base directory is the document's folder, or the current working directory when the
        /// document has no path.
        /// </summary>
        private void InitializeResourceLocator()
        {
            string basePath;
            if (DocData.Path == string.Empty)
            {
                basePath = Directory.GetCurrentDirectory();
            }
            else
            {
                FileInfo fi = new FileInfo(this.DocData.Path);
                basePath = fi.DirectoryName;
            }
            // FileInfo.DirectoryName can be null, for example for a root path; the base URI is
            // then left unchanged.
            if (string.IsNullOrEmpty(basePath))
            {
                return;
            }
            // The trailing separator makes the URI name a directory. With "C:\r\" as base, "a.png"
            // resolves to C:\r\a.png; without it, it would resolve against C:\.
            basePath += Path.DirectorySeparatorChar;
            _pageReport.ResourceLocator.BaseUri = new Uri(basePath);
        }

        /// <summary>
        /// Load Report
        /// </summary>
        /// <param name="firstLoad">First Load</param>
        private void LoadReport(bool firstLoad)
        {
            // LoadReport returns without doing anything when there is no host, when the document
            // has not finished loading, or when nothing is out of sync.
            if (this._host == null)
            {
                // Cannot do much without a report : <
                return;
            }

            // If DocData still not loaded, skip loading.
            if (!DocData.IsLoaded) return;

            // If no changes in reports, skip loading.
            if (this._syncState == DesignerDocDataSyncState.InSync && DocData.IsLoaded)
                return;

            // boolean says load ignored, wheather to rollback transcation to begining
            ArrayList errors = new ArrayList();
            string compName = this._pageReport.GetType().FullName;
            try
            {
                this.LoadDesignerFromDocData();
            }
            catch (Exception ex)
            {
                errors.Add(ex);
                this._host.EndLoad(compName, false, errors);
                return;
            }

            this._designer = _host.GetDesigner(_pageReport) as ReportDefinitionDesigner;
            if (this._designer == null)
            {
                return;
            }

            // Checked on the body as loaded, before Upgrade runs.
            bool needsDowngrade = _pageReport.Report.Body.ReportItems.Any(h => h.GetType() == typeof(FixedPage));
            // A report without sections is upgraded. With a FixedPage in the body, the document
            // text is kept and saves are downgraded. Otherwise the document is rewritten with the
            // upgraded RDL.
            if (_pageReport.Report.ReportSections.Count == 0)
            {
                _pageReport.Report.Upgrade();
                if (needsDowngrade)
                {
                    _downgradeReportBeforeSave = true;
                }
                else
                {
                    if (!_pageReport.Report.IsMerged || string.IsNullOrEmpty(_pageReport.Report.MasterReport))
                    {
                        DocData.ReloadContent(_pageReport.ToRdlString());
                    }
                    else
                    {
                        // A merged report is rewritten from a separate PageReport loaded from the
                        // document. That copy never calls MergeWithMaster, so the text written
                        // back holds only this report's own definition.
                        var pageRep = new PageReport { ResourceLocator = this._pageReport.ResourceLocator };
                        pageRep.Load(this.DocData.TextReader);
                        pageRep.Report.Name = DocData.Name;
                        pageRep.Report.Upgrade();
                        using (XmlWriter writer = XmlWriter.Create(this.DocData.TextWriter))
                        {
                            pageRep.Save(writer);
                        }
                    }
                }
            }

            // The mode follows GetDesignMode, which also sees needsDowngrade for reports that
            // already had sections.
            this._designer.Mode = GetDesignMode(_pageReport.Report, needsDowngrade);

            var sc = this._host.GetService(typeof(IServiceContainer)) as IServiceContainer;
            if (sc != null)
            {
                this.UpdateCoreServices(sc);
            }

            // Listeners are notified before the host's EndLoad is called.
            this.NotificationService.OnReportLoaded();

            this._host.EndLoad(compName, true, errors);

            // A report converted from the legacy format is left marked designer-newer and dirty,
            // so IsDirty reports it as unsaved until it is written as RDL. Both fields are set
            // directly, without raising IsDirtyChanged.
            if (!this._pageReport.IsConvertedFromLegacyReport)
            {
                this._syncState = DesignerDocDataSyncState.InSync;
            }
            else
            {
                this._syncState = DesignerDocDataSyncState.DesignerIsNewerThanDocData;
                this._isDirty = true; //Report needs to be saved to rdl
            }

            this.SetPreferences();
        }

        /// <summary>
        /// Dashboard viewer type takes precedence. Otherwise a body with a FixedPage gives Standard
        /// mode, and every other report gives MultiSection.
        /// </summary>
        private DesignMode GetDesignMode(PageReportModel.Report report, bool needsDowngrade)
        {
            var designMode = DesignMode.MultiSection;
            if (report.ViewerType == ViewerType.Dashboard)
            {
                designMode = DesignMode.Dashboard;
            }
            else if (needsDowngrade)
            {
                designMode = DesignMode.Standard;
            }
            return designMode;
        }

        /// <summary>
        /// Looks up the designer of the Report, not of the PageReport, and copies the grid, ruler
        /// and preview settings from DesignSettings onto it. It does nothing when that designer is
        /// missing.
        /// </summary>
        private void SetPreferences()
        {
            var designer = this._host.GetDesigner(this._pageReport.Report) as ReportDesigner;

            if (designer == null)
            {
                return;
            }

            designer.DrawGrid = DesignSettings.DrawGrid;
            designer.GridMode = DesignSettings.GridMode;
            designer.SnapToGrid = DesignSettings.SnapGrid;
            designer.DimensionLines = DesignSettings.ShowDimensionLines;
            designer.GridSpacing = DesignSettings.GridSpacing;
            designer.PreviewPages = DesignSettings.PreviewPages;
            designer.RulerUnits = DesignSettings.DesignUnits;
        }

        /// <summary>
        /// Event handler for handling the DataChanged event of DocData.
        /// This method is called when the user manually modified the text content
        /// of the DocData.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="ea">Event Argument. Contains event specific data</param>
        private void DocData_DataChangedHandler(object sender, System.EventArgs ea)
        {
            this.OnDocDataChanged();
        }

        /// <summary>
        /// Reloads once the document finishes loading, then replaces the style sheet service so it
        /// is bound to the reloaded report.
        /// </summary>
        private void DocData_LoadCompleted(object sender, System.EventArgs ea)
        {
            LoadReport(true);

            var serviceContainer = _host?.GetService(typeof(IServiceContainer)) as IServiceContainer;
            if (serviceContainer == null)
            {
                return;
            }
            UpdateCoreServices(serviceContainer);
        }

        private void DocData_Saved(object sender, EventArgs e)
        {
            // The resource base is recomputed after every save from the document's current path.
            this.InitializeResourceLocator();
        }

        /// <summary>
        /// Attach the DesignerLoader to the events that are being monitored.
        /// </summary>
        private void AttachEvents()
        {
            // Goes through the NotificationService property, which falls back to the host when the
            // field is still null.
            this.NotificationService.DataChanged += this.DocData_DataChangedHandler;
            this.NotificationService.LoadCompleted += this.DocData_LoadCompleted;
            this.NotificationService.ComponentsChanged += this.OnDesignerChanged;
            this.NotificationService.Saved += this.DocData_Saved;
        }

        /// <summary>
        /// Detach the DesignerLoader from the events it is attached to.
        /// </summary>
        private void DetachEvents()
        {
            // Uses the field directly, so detaching never triggers a service lookup; with no field
            // there is nothing to detach.
            if (this.notificationService != null)
            {
                this.notificationService.ComponentsChanged -= this.OnDesignerChanged;
                this.notificationService.LoadCompleted -= this.DocData_LoadCompleted;
                this.notificationService.DataChanged -= this.DocData_DataChangedHandler;
                this.notificationService.Saved -= this.DocData_Saved;
            }
        }

        /// <summary>
        /// Inherited from DesignerLoader
        /// </summary>
        public override void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This is where we actually do our dispose.
        /// </summary>
        /// <param name="disposing">release the managed resources if true.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls are ignored, and Flush also returns early once this flag is set.
            if (this.isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Release the managed resources
                if (this._taskListProviderManager != null)
                {
                    this._taskListProviderManager.Dispose();
                    this._taskListProviderManager = null;
                }

                // Detach from the events we are monitoring
                this.DetachEvents();
            }

            this.isDisposed = true;
        }

        /// <summary>
        /// Adds report item to the designer surface
        /// </summary>
        /// <param name="guid">Item guid</param>
        /// <returns>True if the item was added to the designer surface, false otherwise.</returns>
        public bool AddReportItem(Guid guid)
        {
            // Returns false when the GUID maps to no type; otherwise the root designer decides
            // whether the item is added.
            Type itemInformationType = TypeFromGuid(guid);
            if (itemInformationType == null)
            {
                return false;
            }

            return _designer.AddNewComponent(itemInformationType);
        }

        /// <summary>
        /// Sets the section as current in the toolbox service
        /// </summary>
        /// <param name="guid">Item guid</param>
        public void SetCurrentItem(Guid guid)
        {
            // The behavior service is looked up through the loader's own provider, not the host.
            // Nothing happens when that provider has none.
            if (this._serviceProvider.GetService(typeof(BehaviorService)) is BehaviorService behaviorService)
            {
                behaviorService.SetCurrentToolboxItemFromGuid(guid);
            }
        }

        /// <summary>
        /// Determines if report item supports current DataRegion
        /// </summary>
        /// <param name="guid">Item guid</param>
        /// <returns>true if current DataRegion supports the item, false otherwise</returns>
        public bool IsItemSupported(Guid guid)
        {
            Type itemInformationType = TypeFromGuid(guid);

            // An unknown GUID is reported as unsupported.
            return itemInformationType == null ? false : DesignerHelpers.GetToolSupported(_pageReport, itemInformationType);
        }

        /// <summary>
        /// Detects ReportDefinition type for the guid and gets its Type
        /// </summary>
        /// <param name="guid">Item guid</param>
        /// <returns>Report definition type</returns>
        private static Type TypeFromGuid(Guid guid)
        {
            // Maps the GUID through the global ActiveReportsServiceKey service and returns null
            // when that service is absent.
            if (!(GlobalServices.Instance.GetService(typeof(ActiveReportsServiceKey)) is ActiveReportsServiceKey toolsService))
            {
                return null;
            }

            return toolsService.GetReportItem(guid);
        }

        /// <summary>
        /// Resolved again on every access, so it always reflects the provider's current
        /// ITextDocument.
        /// </summary>
        private ITextDocument DocData => _serviceProvider.GetService(typeof(ITextDocument)) as ITextDocument;

        /// <summary>
        /// Lazily fetched from the host when BeginLoad did not already set it. In debug builds, an
        /// assert fires when it is still null.
        /// </summary>
        private CoreNotificationService NotificationService
        {
            get
            {
                if (this.notificationService == null)
                {
                    if (this._host != null)
                    {
                        this.notificationService = this._host.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
                    }
                }

                Debug.Assert(this.notificationService != null, "NotificationService is NULL: " + this.DocData.Path);

                return this.notificationService;
            }
        }

        /// <summary>
        /// Removing first avoids a second registration for the same service type. The new instance
        /// is bound to the current PageReport.
        /// </summary>
        private void UpdateCoreServices(IServiceContainer sc)
        {
            //remove any exisitng graphic service
            sc.RemoveService(typeof(IStyleSheetService));
            sc.AddService(typeof(IStyleSheetService), new ReportStyleSheetService(this._pageReport, _host));
        }

        /// <summary>
        /// Each service is added only when the container lacks it, so services already offered by
        /// the host are kept. CoreUIService and CoreNotificationService are stored in fields
        /// whether they were found or created; AttachEvents then reads the notification service
        /// through that field.
        /// </summary>
        private void InitializeAndProfferCoreServices(IServiceContainer sc)
        {
            if (sc.GetService(typeof(IContextProvider)) == null)
            {
                sc.AddService(typeof(IContextProvider), new HelpContextService(sc));
            }

            if (sc.GetService(typeof(IDataObjectNavigatorFactory)) == null)
            {
                sc.AddService(typeof(IDataObjectNavigatorFactory), new DesignerOptionsService());
            }

            this._coreUIService = sc.GetService(typeof(CoreUIService)) as CoreUIService;
            if (this._coreUIService == null)
            {
                this._coreUIService = new CoreUIService(sc);
                sc.AddService(typeof(CoreUIService), this._coreUIService);
            }

            if (sc.GetService(typeof(ICommandHandler)) == null)
            {
                sc.AddService(typeof(ICommandHandler), new ReportCommandHandler(sc));
            }

            this.notificationService = sc.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
            if (this.notificationService == null)
            {
                this.notificationService = new CoreNotificationService(sc);
                sc.AddService(typeof(CoreNotificationService), this.notificationService);
            }

            if (sc.GetService(typeof(IDataSourceService)) == null)
            {
                sc.AddService(typeof(IDataSourceService), new DataSourceSchemaRouter(sc));
            }

            if (sc.GetService(typeof(ISchemaStore)) == null)
            {
                sc.AddService(typeof(ISchemaStore), new DataSetSchemaCache(sc));
            }

            if (sc.GetService(typeof(IUpdateNotifier)) == null)
            {
                sc.AddService(typeof(IUpdateNotifier), new SchemaUpdateTracker(sc));
            }

            if (sc.GetService(typeof(IVsPackageIntegration)) == null)
            {
                sc.AddService(typeof(IVsPackageIntegration), new PackageIntegrationService(sc));
            }

            if (sc.GetService(typeof(IStyleSheetService)) == null)
            {
                sc.AddService(typeof(IStyleSheetService), new ReportStyleSheetService(this._pageReport, _host));
            }

            // Created once per loader and disposed in Dispose(bool).
            if (this._taskListProviderManager == null)
            {
                this._taskListProviderManager = new TaskListProviderManager(sc);
            }
        }

        private TaskListProviderManager _taskListProviderManager;

        /// <summary>
        /// Manages the task list provider
        /// </summary>
        private sealed class TaskListProviderManager : IDisposable
        {
            private readonly IServiceContainer serviceContainer;

            private ReportTaskProvider provider;

            private bool isDisposed;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="sc">Service providers</param>
            public TaskListProviderManager(IServiceContainer sc)
            {
                this.serviceContainer = sc;
                this.provider = null;
                this.RegisterTaskProviders();
            }

            /// <summary>
            /// Registers the task provider
            /// </summary>
            private void RegisterTaskProviders()
            {
                if (this.serviceContainer == null)
                {
                    return;
                }

                if (this.serviceContainer.GetService(typeof(ITaskListService)) is ITaskListService)
                {
                    this.provider = new ReportTaskProvider(this.serviceContainer);
                }
            }

            /// <summary>
            /// Removes the task provider
            /// </summary>
            private void UnregisterTaskProviders()
            {
                if (this.provider != null)
                {
                    this.provider.Dispose();
                    this.provider = null;
                }
            }

            /// <summary>
            /// Inherited from IDisposable
            /// </summary>
            public void Dispose()
            {
                // Later calls are ignored once the provider has been released.
                if (this.isDisposed)
                {
                    return;
                }
                this.UnregisterTaskProviders();
                this.isDisposed = true;
            }
        }
    }
}
