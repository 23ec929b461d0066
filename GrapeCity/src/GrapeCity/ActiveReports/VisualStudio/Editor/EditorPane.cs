/*
 * Hosts a report designer inside a Visual Studio document window and keeps the designed report and
 * the file's text buffer in step in both directions. VS first sites the pane and then asks it to
 * create its window. At that point the pane subscribes to the buffer's change events and parses
 * the buffer text into the designer. From then on each designer report change is serialized back
 * into the buffer after a source-control edit check, and buffer edits made elsewhere reload the
 * designer; two flags, one for loads and one for write-backs, stop each direction from echoing
 * into the other. XML and script errors become entries in one error list shared by every open
 * pane, and VS commands, logical views, toolbox drops and property-browser selection are routed
 * through the implemented shell interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Text;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.VisualStudio.Properties;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Designer = GrapeCity.ActiveReports.Design.Designer;
using EnvDTE;
using MessageBoxIcon = Microsoft.VisualStudio.Shell.Interop.OLEMSGICON;
using STrackSelection = Microsoft.VisualStudio.Shell.Interop.STrackSelection;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

using Microsoft.VisualStudio.ComponentModelHost;
using Task = System.Threading.Tasks.Task;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using GrapeCity.ActiveReports.Design.ArDesigner.Services;
namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
    /// <summary>
    /// This class implements the "document" (as in EnvDTE.Document) of our report designer. Instances of this class are
    /// instantiated on "open designer" and disposed on "designer closing".
    /// Note that there is only one instance of this EditorPane per designer (i.e. per 1 report layout/xml/rdlc).
    /// This Designer also implements the editor interfaces (defined on class signature level) to receive all
    /// neccessary VS events. Furthermore this pane handles all synchronization to ensure that changes in the
    /// visual part are written back to the textbuffer (and vice versa).
    /// </summary>
    public class EditorPane : Designer,
        IColorableControl,
        IObservableColorableControl,
        IOleCommandTarget,
        IVsDeferredDocView,
        IVsMultiViewDocumentView,
        IVsTextLinesEvents,
        IVsToolboxUser,
        IVsWindowPane
    {
        /// <summary>
        /// View-kind identifiers passed to ItemOperations.OpenFile in NavigateDocument. The code
        /// one is chosen for script error tasks and the designer one for any other sender; the code
        /// one also decides whether the task's position handler is invoked afterwards.
        /// </summary>
        private const string ViewKindCode = "{7651A701-06E5-11D1-8EBD-00A0C90F26EA}";
        private const string ViewKindDesigner = "{7651A702-06E5-11D1-8EBD-00A0C90F26EA}";

        // creator/parent ServiceProvider (VS object space, dev level)
        private ServiceProvider _vsServiceProvider;

        // the textbuffer from the associated report file. Must not change.
        private IVsTextLines _textLines;

        // Connection point cookie. We are register IVsTextLinesEvents to track changes in IVsTextLines (i.e.
        // the IVSTextLines).
        private uint _cookie;

        // the hard disk filename as known by VS. The designer always (re)opens this file.
        private string _fileName;

        // used to ignore user-unrelated update callbacks
        private bool _updatingOnUserEdit;

        // used to single thread VS source repository queries (QueryEditFiles). I.e prevent "bursts" of queries
        private bool _gettingCheckoutStatus;

        // needed to "track" changes in the current designer selection
        // by a call to OnSelectChange
        private ITrackSelection _trackSelection;

        // shared provider of the VS error list entries
        private static ErrorListProvider __errorListProvider;

        /// <summary>
        /// Maps each error task to the panes currently showing it. A task stays in the VS error
        /// list only while at least one pane is in its list, which lets panes on the same file
        /// share one XML error entry. Being static, entries outlive a single pane and are pruned in
        /// UnregisterErrorTask.
        /// </summary>
        private static readonly Dictionary<ErrorTask, ArrayList> __errorTasks = new Dictionary<ErrorTask, ArrayList>();
        /// <summary>
        /// Standard command group that QueryStatus and Exec compare against before they check the
        /// package's own command set and then the designer's command map.
        /// </summary>
        private static readonly Guid guidVSStd97 = new Guid(VSConstants.GUID_VSStandardCommandSet97.ToString());

        /// <summary>
        /// Chosen once from the file extension in the constructor. It decides how LoadFromText asks
        /// the designer to parse the text and whether FilterComponents narrows the selectable
        /// components.
        /// </summary>
        private readonly DesignerReportType _reportEngine;
        /// <summary>
        /// Package services used for filtering selectable components and for running toolbox drops
        /// inside a DPI-aware scope.
        /// </summary>
        private readonly IPackageService _packageService;
        private bool _contentChangeLatched; // used to ignore updates cascaded from full content updates of Report (designer internal).
        /// <summary>
        /// Script error tasks this pane published in HandleScriptErrorsChange, kept so that the
        /// next round of script errors can unregister the previous ones first.
        /// </summary>
        readonly List<ErrorTask> _currentTasks = new List<ErrorTask>();

        /// <summary>
        /// The selection container and its handler exist before anything can raise a selection
        /// event, and InitializeComponent hooks designer events last, after the fields they use are
        /// set. The VS service provider is not available yet; it arrives through SetSite, and the
        /// buffer is first read in CreatePaneWindow.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214")]
        public EditorPane(string fileName, IVsTextLines textBuffer, IPackageService package) : base(package)
        {
            _packageService = package;
            SelectionContainer = new SelectionContainer(false, false);
            SelectionContainer.SelectedObjectsChanged += OnSelectedObjectsChanged;
            PrivateInit(fileName, textBuffer);
            _reportEngine = IdentifyReportEngine(fileName);
            this.InitializeComponent();
        }

        /// <summary>
        /// Any extension accepted by IsRdlxReport yields Rdl; everything else, including a file
        /// with no extension, yields Section. For "Invoice.RDLX" the case-insensitive comparison
        /// matches, so the engine is Rdl; "Invoice.rpx" gives Section.
        /// </summary>
        private DesignerReportType IdentifyReportEngine(string fileName)
        {
            if (!IsRdlxReport(fileName))
                return DesignerReportType.Section;

            return DesignerReportType.Rdl;
        }

        private static bool IsRdlxReport(string fileName)
        {
            // Path.GetExtension returns only the last extension with its dot, so "a.rdlx-master"
            // yields ".rdlx-master" and matches, while "a.rdlx.bak" yields ".bak" and does not.
            return new[] { ".rdl", ".rdlx", ".rdlx-master" }.Contains(Path.GetExtension(fileName), StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Exposes two theme hooks for the designer panel: the background colour is applied to
        /// BackColor and the text colour to ForeColor.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            return new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.DesignerPanel,
                    ElementType = ElementType.Background,
                    ApplyColor = color => this.BackColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.DesignerPanel,
                    ElementType = ElementType.Text,
                    ApplyColor = color => this.ForeColor = color
                }
            };
        }

        /// <summary>
        /// The pane reports no colorable children, so theming stops at the two elements returned by
        /// GetElements.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// Assigned OnDesignerColorsChanged in InitializeComponent so that a theme change repaints
        /// the pane; Dispose removes that handler again.
        /// </summary>
        public Action ColorsChanged { get; set; }

        /// <summary>
        /// Exposes the inherited IsLicensed value to other types in the assembly.
        /// </summary>
        internal bool IsLicensedCheck => IsLicensed;

        /// <summary>
        /// Lazy initialization of the VS service implementing designer change tracking to update the property view.
        /// </summary>
        private ITrackSelection TrackSelection => _trackSelection ?? (_trackSelection = GetVSService(typeof(STrackSelection)) as ITrackSelection);

        // Holds the current object selection.
        internal SelectionContainer SelectionContainer { get; private set; }

        /// <summary>
        /// Runs whenever SelectionContainer.SelectedObjects changes, including when
        /// UpdateVSPropertyView assigns it, and copies that selection into the designer host's
        /// selection service. Before the designer host exists, or when it offers no selection
        /// service, nothing happens.
        /// </summary>
        void OnSelectedObjectsChanged(object sender, EventArgs e)
        {
            if (DesignerHost is not IDesignerHost host) return;
            if (host.GetService(typeof(ISelectionService)) is ISelectionService selectionService)
            {
                selectionService.SetSelectedComponents(SelectionContainer.SelectedObjects);
            }
        }

        /// <summary>
        /// Undoes the setup done by InitializeComponent, CreatePaneWindow and error registration:
        /// designer event handlers, the buffer connection point and text manager registration, the
        /// selection container hook, and this pane's links in the shared error-task map. Clearing
        /// _textLines and SelectionContainer makes a second Dispose skip those steps.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SelectionChanged -= this.OnDesignerSelectionChanged;
                LayoutChanged -= this.OnDesignerLayoutChanged;
                ReportChanged -= this.OnReportChanged;
                ColorsChanged -= OnDesignerColorsChanged;
                if (_textLines != null)
                {
                    this.AdviseTextLinesEvents(false);
                    _textLines = null;
                }

                if (SelectionContainer != null)
                {
                    SelectionContainer.SelectedObjectsChanged -= OnSelectedObjectsChanged;
                    SelectionContainer = null;
                }

                // Removes this pane from every shared error task and drops tasks that no pane
                // references any more, so the error list keeps no entries for a closed designer.
                this.UnregisterErrorTask();
            }

            base.Dispose(disposing);
        }

        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        protected override bool ProcessDialogChar(char charCode)
        {
            // In Windows Forms 1.0 and 1.1, when a Windows Forms UserControl
            // is hosted in the <object> tag, the Tab, Enter, and Esc keys
            // were consumed by our browser even if that control was extremely
            // simple. For example, a Windows Forms TextBox on a UserControl
            // could not be closed via pressing Enter, nor could an OK button on
            // a UserControl be activated. This problem was a subtle one -- it
            // was caused by the fact that although all character messages were
            // routed to the UserControl in the form of ProcessDialogChar()
            // calls, the default message handling behavior of the
            // UserControl's ContainerControl was to return true without doing
            // anything.
            //
            // Editor Note: ContainerControl gets special treatment because
            // virtually everything in VS is or is contained in one.
            // DocumentWindow, which hosts DocumentViews of our Editors, is
            // also a ContainerControl, so this override fixes problems with
            // getting keystrokes while our Editor's active on top of
            // fixing problems between the designer and the rest of the
            // ActiveReports package
            //
            // To work around this, we just call ProcessMnemonic ourselves.
            // NOTE: We filter space out of this becaue the designer
            // needs space to enter edit label mode without altering
            // selection.
            if (charCode != ' ' && this.ProcessMnemonic(charCode))
            {
                return true;
            }
            // Since our call to ProcessMnemonic will consume some
            // mnemonics that the parent could have possibly used,
            // we should allow the parent control to call ProcessMnemonic
            // as well.
            return base.ProcessDialogChar(charCode);
        }

        /// <summary>
        /// Switches between the script tab and the report layout tab. ActivateLogicalView passes
        /// true only for the code logical view, so every other view, including unknown ones, lands
        /// on the layout tab.
        /// </summary>
        public void SetScriptTabActive(bool set)
        {
            var action = set ? DesignerAction.ScriptView : DesignerAction.ReportLayoutView;
            ExecuteAction(action);
        }

        /// <summary>
        /// Called only from the constructor, before any event can fire. Both guard flags start
        /// false so the first buffer change and the first source-control query are not ignored.
        /// </summary>
        private void PrivateInit(string fileName, IVsTextLines textBuffer)
        {
            this._updatingOnUserEdit = false;
            this._gettingCheckoutStatus = false;
            this._textLines = textBuffer;
            this._fileName = fileName;
        }

        /// <summary>
        /// Called from SetSite after _vsServiceProvider is assigned; the toolbox service receives
        /// that provider, so calling this earlier would hand it null.
        /// </summary>
        private void InitializeToolBoxService()
        {
            this.Toolbox = new ToolBoxServiceVS(_vsServiceProvider, this);
        }

        /// <summary>
        /// Replaces the current text in the proxy buffer with a new value.
        /// </summary>
        /// <param name="newText">The new text to set.</param>
        /// <remarks>This method is for internal use only. Modifications to the
        /// original source view buffer need to be within an edit transaction, where
        /// that dirty bit is updated.</remarks>
        [SuppressMessage("Microsoft.Globalization", "CA1307", Justification = "VS uses string indexes"),
         SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastWin32ErrorImmediatelyAfterPInvoke", Justification = "VS integration")]
        private void SetText(string newText)
        {
            // GetLastLineIndex gives the position just past the final character, so the span from
            // (0,0) to it covers the whole buffer and ReplaceLines swaps all content for newText
            // in one edit. For a buffer whose last line index is 4 and whose last line holds 12
            // characters, the replaced span is (0,0) to (4,12). A null newText is passed with
            // length 0.
            int line;
            int col;
            ErrorHandler.ThrowOnFailure(this._textLines.GetLastLineIndex(out line, out col));
            var newLength = newText == null ? 0 : newText.Length;
            // ReplaceLines takes a pointer, so the text is copied into unmanaged memory; the
            // finally block frees that copy even when ThrowOnFailure throws.
            var newTextHandle = Marshal.StringToCoTaskMemAuto(newText);
            try
            {
                ErrorHandler.ThrowOnFailure(this._textLines.ReplaceLines(0, 0,
                    line, col, newTextHandle, newLength, null));
            }
            finally
            {
                Marshal.FreeCoTaskMem(newTextHandle);
            }

        }

        /// <summary>
        /// Retrieves the current text in the buffer associated with this document data.
        /// </summary>
        /// <returns>The text in the buffer.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1307", Justification = "VS uses string indexes")]
        private string GetText()
        {
            // Reads from the start of the first line to the end of the last one: with 3 lines and
            // a last line of 8 characters it requests (0,0) to (2,8), which is the whole buffer as
            // one string.
            int line;
            this._textLines.GetLineCount(out line);
            int col;
            this._textLines.GetLengthOfLine(line - 1, out col);
            string text;
            this._textLines.GetLineText(0, 0, line - 1, col, out text);
            return text;
        }

        /// <summary>
        /// The latch is raised for the whole load so that ReportChanged events fired while
        /// LoadReport rebuilds the report do not make OnReportChanged write the same content
        /// straight back into the buffer. The finally block lowers it even when the XML is
        /// malformed and an XmlException escapes to the caller.
        /// </summary>
        private void LoadFromText(string text)
        {
            try
            {
                _contentChangeLatched = true;
                var fi = new FileInfo(_fileName);
                var docDirectory = fi.DirectoryName;
                // The document's folder followed by the separator character becomes the base
                // directory passed to LoadReport, alongside the bare file name.
                var initialDirectory = docDirectory + Path.DirectorySeparatorChar;
                // The reader works on the in-memory string, so the load uses the buffer's current
                // text, including unsaved edits, not the file on disk.
                using (TextReader tr = new StringReader(text))
                using (XmlReader reader = XmlReader.Create(tr))
                {
                    LoadReport(reader, _reportEngine, initialDirectory, Path.GetFileName(_fileName));
                }

                // Clearing undo after a load keeps undo from stepping back into a report that the
                // buffer no longer contains.
                UndoManager.Clear();

                this.UpdateVSPropertyView();
            }
            finally
            {
                _contentChangeLatched = false;
            }
        }

        // Required for split/dock designer
        [SuppressMessage("Microsoft.Reliability", "CA2000", Justification = "No other alternatives")]
        private string GetReportLayoutContent()
        {
            // Serializes the current report to indented UTF-8 XML in memory and returns it as a
            // string for SetText.
            using (Stream stream = new MemoryStream())
            {
                // Saving may change the dirty flag, so it is captured and restored; the restore
                // runs only when SaveReport completes, because an exception goes straight to the
                // finally block.
                bool wasDirty = IsDirty;
                XmlWriterSettings settings = new XmlWriterSettings {Indent = true, Encoding = Encoding.UTF8};
                // Suppressing ReportChanged during the save stops serialization from triggering
                // OnReportChanged, which would call back into this method.
                SupressReportChanged = true;
                try
                {
                    using (XmlWriter writer = XmlWriter.Create(stream, settings))
                    {
                        this.SaveReport(writer);
                    }

                    IsDirty = wasDirty;
                }
                finally
                {
                    SupressReportChanged = false;
                }

                // Disposing the writer has flushed the XML, and the stream now sits at its end;
                // rewinding to 0 is required or ReadToEnd would return an empty string.
                stream.Position = 0;
                using (var sr = new StreamReader(stream, Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Delivers a reference to services offered by the parent (creator) environment (in this case VisualStudio)
        /// </summary>
        /// <param name="serviceType">The type of service to return.</param>
        /// <returns>The requested service or null.</returns>
        private object GetVSService(Type serviceType)
        {
            // Returns null before SetSite assigns the provider and for services VS does not offer,
            // so callers such as TrackSelection, Activate and NavigateDocument must handle null.
            return _vsServiceProvider?.GetService(serviceType);
        }

        /// <summary>
        /// Asks VS for write permissions on VS level (document aka file on disk not the IVsTextLines).
        /// </summary>
        /// <returns>True if possible, false otherwise.</returns>
        /// <remarks>This uses QueryEditFiles from VS shell interfaces. QueryEditFiles typically asks the source
        /// control, if the file is controlled and if this is the case asks it to "checkout" the file.</remarks>
        private bool CanEditFile()
        {
            // A call that arrives while a query is still pending returns false at once instead of
            // starting a second query; the designer change that triggered it is then not written
            // to the buffer.
            if (_gettingCheckoutStatus)
            {
                return false;
            }

            // Off the UI thread the method reruns itself through Invoke and returns that result,
            // so the shell query itself runs only on the UI thread.
            if (this.InvokeRequired)
            {
                return (bool)this.Invoke(new Func<bool>(this.CanEditFile));
            }

            try
            {
                _gettingCheckoutStatus = true;
                // have a look if we can even edit the file
                var queryEdit = (IVsQueryEditQuerySave2)GetVSService(typeof(SVsQueryEditQuerySave));
                string[] pathNames = { _fileName };
                // ReSharper disable RedundantAssignment
                uint summaryResult = 0;
                uint result = 0;
                // ReSharper restore RedundantAssignment
                if (ErrorHandler.Succeeded(queryEdit.QueryEditFiles(
                        0, /* Flags (none) */
                        1, /* Number of elements in the array */
                        pathNames, /* Files to query */
                        null, /* no flags for each file */
                        null, /* no editrequirements parameters */
                        out summaryResult, /* result of the check-out */
                        out result)) /* additional results of the check-out */
                    && summaryResult == (uint)tagVSQueryEditResult.QER_EditOK)
                {
                    return true;
                }
            } catch (AccessViolationException e)
            {
                var shell = (IVsUIShell)GetVSService(typeof(SVsUIShell));
                var clsid = Guid.Empty;
                shell?.ShowMessageBox(0, ref clsid, Resources.InternalError, e.Message,
                    string.Empty, 0, OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST,
                    MessageBoxIcon.OLEMSGICON_WARNING, 0, out _);
            }
            finally
            {
                // Cleared in finally so that an exception or the early return does not leave every
                // later call answering false.
                _gettingCheckoutStatus = false;
            }

            return false;
        }

        /// <summary>
        /// Request being called on changes of IVSTextLines.
        /// </summary>
        /// <param name="subscribe">Subscribe (true) or unsubscribe (false)</param>
        /// <remarks>We register as listener via the connection point of the text buffer and
        /// register this view with the VS text manager.</remarks>
        private void AdviseTextLinesEvents(bool subscribe)
        {
            // Subscribing attaches this pane to the buffer's IVsTextLinesEvents connection point,
            // storing the cookie needed to detach, and registers the pane with the text manager as
            // an independent view of the buffer; unsubscribing reverses both. A zero cookie means
            // the pane was never advised, and then the method returns before reaching the text
            // manager.
            IConnectionPointContainer icpc = (IConnectionPointContainer)this._textLines;

            if (icpc != null)
            {
                // get the ConnectionPoint object that we use to call the
                // event methods, i.e. get the event sink
                IConnectionPoint cp;
                Guid riid = typeof(IVsTextLinesEvents).GUID;
                icpc.FindConnectionPoint(ref riid, out cp);

                if (subscribe)
                {
                    // identify us as listener
                    cp.Advise(this, out _cookie);
                }
                else
                {
                    if (this._cookie == 0)
                        return;
                    // remove us as listener
                    cp.Unadvise(this._cookie);
                    // Resetting the cookie makes a repeated unsubscribe return early.
                    this._cookie = 0;
                }
            }

            // When the text manager service is unavailable the pane still receives buffer events
            // through the connection point but is not registered as a view.
            var textManager = (IVsTextManager)GetVSService(typeof(SVsTextManager));

            if (textManager != null)
            {
                if (subscribe)
                {
                    // let VS know that we are here
                    textManager.RegisterIndependentView(this,
                        this._textLines as IVsTextBuffer);

                }
                else
                {
                    // unregister this editor from listening
                    textManager.UnregisterIndependentView(this,
                        this._textLines as IVsTextBuffer);
                }
            }
        }

        private void ProcessXmlException(XmlException xmlException)
        {
            if (xmlException != null && !string.IsNullOrEmpty(xmlException.Message))
            {
                this.UnregisterErrorTask();

                // reuse error tasks
                ErrorTask xmlErrorTask = null;
                foreach (ErrorTask task in __errorListProvider.Tasks)
                {
                    if (task.Text.Equals(xmlException.Message) && task.Document.Equals(this._fileName))
                    {
                        this.RegisterErrorTask(task);
                        return;
                    }
                }

                xmlErrorTask = new ArErrorTask(TaskType.Xml, xmlException)
                {
                    Document = this._fileName,
                    Line = xmlException.LineNumber - 1,
                    Column = xmlException.LinePosition - 1
                };

                this.RegisterErrorTask(xmlErrorTask);
            }
        }

        private void UnregisterErrorTask()
        {
            // Keys are collected and removed after the loop because removing from a Dictionary
            // while enumerating it throws; inside the loop only the per-task pane lists change.
            var deleteTasks = new List<ErrorTask>();
            foreach (KeyValuePair<ErrorTask, ArrayList> kv in __errorTasks)
            {
                this.UnregisterErrorTask(kv.Key);
                if (__errorTasks[kv.Key] == null || __errorTasks[kv.Key].Count == 0)
                {
                    deleteTasks.Add(kv.Key);
                }
            }

            foreach (ErrorTask task in deleteTasks)
            {
                __errorTasks.Remove(task);
            }
        }

        /// <summary>
        /// Detaches only this pane from the task. The task leaves the VS error list only when no
        /// pane remains in its list, so another pane showing the same error keeps it visible.
        /// Unknown tasks and empty lists are ignored.
        /// </summary>
        private void UnregisterErrorTask(ErrorTask task)
        {
            if (__errorTasks.ContainsKey(task) && __errorTasks[task] != null && __errorTasks[task].Count > 0)
            {
                if (__errorTasks[task].Contains(this))
                {
                    __errorTasks[task].Remove(this);
                }

                if (__errorTasks[task].Count == 0 && __errorListProvider.Tasks.Contains(task))
                {
                    __errorListProvider.Tasks.Remove(task);
                }
            }
        }

        /// <summary>
        /// Ensures the task is in the shared map with this pane among its owners, then adds it to
        /// the VS error list once. The Navigate handler is attached only on that first add, so
        /// activating a shared entry navigates through the pane that first published it. Adding
        /// also turns auto-routing back on and shows the error list window.
        /// </summary>
        private void RegisterErrorTask(ErrorTask task)
        {
            if (!__errorTasks.ContainsKey(task))
            {
                __errorTasks.Add(task, new ArrayList());
                __errorTasks[task].Add(this);
            }

            if (__errorTasks[task] == null)
            {
                __errorTasks[task] = new ArrayList();
            }

            if (!__errorTasks[task].Contains(this))
            {
                __errorTasks[task].Add(this);
            }

            if (!__errorListProvider.Tasks.Contains(task))
            {
                task.Navigate += this.NavigateDocument;
                __errorListProvider.Tasks.Add(task);
                __errorListProvider.DisableAutoRoute = false;
                __errorListProvider.Show();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062")]
        private void NavigateDocument(object sender, EventArgs e)
        {
            string viewKind = ViewKindDesigner;
            ArErrorTask task = sender as ArErrorTask;
            if (task?.Type == TaskType.Script)
            {
                viewKind = ViewKindCode;
            }

            // Tries the _DTE service first and falls back to the DTE service; the same lookup is
            // repeated in Activate and OnDesignerLayoutChanged.
            _DTE dte = GetVSService(typeof(_DTE)) as _DTE ?? GetVSService(typeof(DTE)) as _DTE;
            if (dte == null)
            {
                return;
            }

            dte.ItemOperations.OpenFile(this._fileName, viewKind);
            this.Activate();

            if (viewKind == ViewKindCode)
            {
                Point errorPoint = (Point)task.Exception.Data["pos"];
                task.Handle(errorPoint);
            }
        }

        /// <summary>
        /// Designer-to-buffer direction. A report change is ignored while LoadFromText is loading,
        /// and the buffer is left unchanged when VS refuses edit permission. Otherwise the whole
        /// report is serialized and replaces the buffer text, with _updatingOnUserEdit held so that
        /// the resulting OnChangeLineText callback skips reloading, which would rebuild the report
        /// and clear its undo history. Command state and the property view are refreshed
        /// afterwards.
        /// </summary>
        private void OnReportChanged(object sender, EventArgs e)
        {
            if (_contentChangeLatched)
            {
                return;
            }
            if (!CanEditFile())
            {
                return;
            }

            try
            {
                this._updatingOnUserEdit = true;
                this.SetText(this.GetReportLayoutContent());
            }
            finally
            {
                this._updatingOnUserEdit = false;
            }

            var shell = this.GetService(typeof(SVsUIShell)) as IVsUIShell;
            // A nonzero argument asks the shell to refresh command states immediately rather than
            // at idle time.
            shell?.UpdateCommandUI(1);
            this.UpdateVSPropertyView();
        }

        private void OnDesignerSelectionChanged()
        {
            this.UpdateVSPropertyView();
        }

        [SuppressMessage("Microsoft.Design", "CC0091")]
        private void OnDesignerLayoutChanged(object sender, LayoutChangedArgs e)
        {
            if (e.Type != LayoutChangeType.ReportLoad) return;
            if (!GetIsMaster()) return;
            string ext = Path.GetExtension(_fileName);
            if (!string.IsNullOrEmpty(ext))
            {
                if (ext.ToLowerInvariant() != ".rdl" && ext.ToLowerInvariant() != ".rdlx")
                {
                    return;
                }

                // Ensure file name does not conflict with existing .rdlx-master file
                // if cannot find an unique name, just keep it and let VS to handle it
                var oldFileName = _fileName;
                // Uniquifier example: for Sales.rdlx, if Sales.rdlx-master exists it tries
                // Sales2.rdlx-master, then Sales3.rdlx-master, and so on. The loop stops at
                // ulong.MaxValue and keeps the last candidate, leaving any remaining conflict to
                // VS.
                var baseName = _fileName.Substring(0, _fileName.Length - ext.Length);
                var uniquifier = string.Empty;
                var value = 2UL;

                while (File.Exists(baseName + uniquifier + ".rdlx-master"))
                {
                    if (value == ulong.MaxValue)
                        break;

                    uniquifier = value.ToString(CultureInfo.InvariantCulture);
                    ++value;
                }

                // _fileName changes before the DTE lookups, so even when no DTE, document or
                // project item is found, later saves, navigation and Activate use the new name.
                // The open document is still looked up by its old name.
                _fileName = baseName + uniquifier + ".rdlx-master";

                _DTE dte = GetVSService(typeof(_DTE)) as _DTE ?? GetVSService(typeof(DTE)) as _DTE;
                if (dte == null)
                {
                    return;
                }

                Document doc = dte.Documents.Item(oldFileName);
                if (doc == null) return;

                ProjectItem pi = doc.ProjectItem;
                if (pi == null) return;

                // Setting ProjectItem.Name renames the item in the project; the designer window is
                // then reactivated and the property view refreshed.
                pi.Name = Path.GetFileName(_fileName);
                this.Activate();
                this.UpdateVSPropertyView();
            }
        }

        /// <summary>
        /// FTW_fForceCreate creates the property browser window if it does not exist yet. Without
        /// the shell service wnd stays null and only the property view refresh runs.
        /// </summary>
        protected override void OnProperties(object sender, EventArgs e)
        {
            IVsWindowFrame wnd = null;
            if (GetService(typeof(SVsUIShell)) is IVsUIShell shell)
            {
                var guid = new Guid(ToolWindowGuids80.PropertyBrowser);
                shell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fForceCreate, ref guid, out wnd);
            }

            wnd?.Show();
            this.UpdateVSPropertyView();
        }

        /// <summary>
        /// Repaints the pane so colours applied through the GetElements hooks become visible.
        /// </summary>
        private void OnDesignerColorsChanged()
        {
            this.Refresh();
        }

        /// <summary>
        /// Replaces the script errors this pane published: each task recorded earlier is
        /// unregistered, then each new exception becomes a script task carrying the handler, which
        /// NavigateDocument later calls with the error position. A null array only removes the
        /// previous entries.
        /// </summary>
        protected override void HandleScriptErrorsChange(Exception[] errors, Action<Point> handler)
        {
            foreach (ErrorTask ce in this._currentTasks)
            {
                this.UnregisterErrorTask(ce);
            }

            if (errors == null) return;

            foreach (Exception e in errors)
            {
                var task = new ArErrorTask(TaskType.Script, e, handler);
                this.RegisterErrorTask(task);
                this._currentTasks.Add(task);
            }
        }

        /// <summary>
        /// Section-style reports use every component unchanged, and unknown engine values fall back
        /// to the unfiltered array. Rdl and Rdlc reports are narrowed by the package service, which
        /// is told whether the report is a fixed-page layout.
        /// </summary>
        private IComponent[] FilterComponents(IComponent[] originalComponents)
        {
            switch (_reportEngine)
            {
                case DesignerReportType.Rpx:
                case DesignerReportType.Section:
                    return originalComponents;
                case DesignerReportType.Rdl:
                case DesignerReportType.Rdlc:
                    {
                        bool isFpl = IsFplReport((PageReport)Report);
                        return _packageService.FilterSelectableComponents(originalComponents, isFpl);
                    }
                default:
                    return originalComponents;
            }
        }

        private static bool IsFplReport(PageReport pageReport)
        {
            return pageReport != null && IsFplReport(pageReport.Report);
        }

        private static bool IsFplReport(Report report)
        {
            return GetFixedPageDefinition(report) != null;
        }

        /// <summary>
        /// A report counts as fixed-page only when it has exactly one report section whose body
        /// holds exactly one report item and that item is a FixedPage. Two sections, a body with
        /// two items, a missing body or a null report all give null, and so IsFplReport returns
        /// false.
        /// </summary>
        private static FixedPage GetFixedPageDefinition(Report report)
        {
            ReportItemCollection itemCollection = null;
            if (report?.ReportSections.Count == 1)
            {
                // The null-conditional operators let a section without a body yield null instead
                // of throwing.
                itemCollection = report?.ReportSections[0].Body?.ReportItems;
            }

            if (itemCollection?.Count == 1)
            {
                return itemCollection[0] as FixedPage;
            }

            return null;
        }

        /// <summary>
        /// Invokes OnSelectChange on the current ITrackSelection. Usually called on every selection change
        /// of the designer to update the property view.
        /// </summary>
        /// <remarks>The track selection update is marshalled to the UI thread when needed.</remarks>
        private void UpdateVSPropertyView()
        {
            // Both arrays go through FilterComponents, so the property browser's object list and
            // its current selection hide the same components. The designer host must already exist
            // here.
            SelectionContainer.SelectableObjects = FilterComponents(DesignerHost.Container.Components.Cast<IComponent>().ToArray());
            SelectionContainer.SelectedObjects = FilterComponents(this.Selection.Cast<IComponent>().ToArray());

            // The selection container is updated on the calling thread, but the ITrackSelection
            // notification is posted to the UI thread with BeginInvoke, which returns without
            // waiting.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new System.Windows.Forms.MethodInvoker(this.UpdateTrackSelection));
            }
            else
            {
                this.UpdateTrackSelection();
            }
        }

        // This code must always be called within a UI thread using Control.Invoke for synchronous interaction.
        private void UpdateTrackSelection()
        {
            // The track selection service is fetched once and cached; if VS does not supply it,
            // the notification is skipped.
            var track = this.TrackSelection;
            if (track != null)
            {
                track.OnSelectChange(SelectionContainer);
            }
        }

        /// <summary>
        /// Once sited, every service request goes to VS and the base designer's services are no
        /// longer consulted.
        /// </summary>
        protected override object GetService(Type service)
        {
            return _vsServiceProvider == null ? base.GetService(service) : _vsServiceProvider.GetService(service);
        }

        /// <summary>
        /// Hooks designer events. ReportChanged is hooked in CreatePaneWindow instead, so no
        /// write-back can happen before the pane window exists.
        /// </summary>
        private void InitializeComponent()
        {
            this.SelectionChanged += this.OnDesignerSelectionChanged;
            this.LayoutChanged += this.OnDesignerLayoutChanged;
            // ObservableColorableControl
            ColorsChanged += OnDesignerColorsChanged;
        }

        /// <summary>
        /// Brings forward the window of this document whose caption ends with the designer caption
        /// resource, stopping at the first match. Any failure, such as the document not being open
        /// under _fileName, is swallowed so callers never see an exception.
        /// </summary>
        internal void Activate()
        {
            _DTE dte = GetVSService(typeof(_DTE)) as _DTE ?? GetVSService(typeof(DTE)) as _DTE;
            if (dte == null)
            {
                return;
            }

            // activate the designer window of this document, ignoring any failure
            try
            {
                Windows windows = dte.Documents.Item(this._fileName).Windows;
                if (windows == null) return;
                foreach (Window wnd in windows)
                {
                    if (wnd == null) continue;
                    if (!string.IsNullOrEmpty(wnd.Caption) && wnd.Caption.EndsWith(Resources.EditorCaption))
                    {
                        wnd.Activate();
                        break;
                    }
                }
            }
            catch { }
        }

        #region IOleCommandTarget members
        [SuppressMessage("Microsoft.Design", "CC0091")]
        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            // Only the first entry of prgCmds is examined and answered. Standard formatting
            // commands are reported as not supported, and multi-level undo and redo report status
            // from the designer's undo state.
            if (pguidCmdGroup == guidVSStd97)
            {
                VSConstants.VSStd97CmdID vsId = (VSConstants.VSStd97CmdID)(int)prgCmds[0].cmdID;
                switch (vsId)
                {
                    case VSConstants.VSStd97CmdID.FontName:
                    case VSConstants.VSStd97CmdID.FontSize:
                    case VSConstants.VSStd97CmdID.BackColor:
                    case VSConstants.VSStd97CmdID.Bold:
                    case VSConstants.VSStd97CmdID.ForeColor:
                    case VSConstants.VSStd97CmdID.Italic:
                    case VSConstants.VSStd97CmdID.JustifyCenter:
                    case VSConstants.VSStd97CmdID.JustifyGeneral:
                    case VSConstants.VSStd97CmdID.JustifyLeft:
                    case VSConstants.VSStd97CmdID.JustifyRight:
                    case VSConstants.VSStd97CmdID.Underline:
                        return VSConstants.OLECMDERR_E_NOTSUPPORTED;

                    case VSConstants.VSStd97CmdID.MultiLevelRedo:
                    case VSConstants.VSStd97CmdID.MultiLevelUndo:
                    case VSConstants.VSStd97CmdID.MultiLevelUndoList:
                    case VSConstants.VSStd97CmdID.MultiLevelRedoList:
                        prgCmds[0].cmdf = (uint)this.QueryUndoRedoCommandStatus(vsId);
                        return VSConstants.S_OK;
                }
            }

            // Package commands are answered by QueryCustomCommandStatus; any other result, such as
            // E_NOTIMPL for an unknown id, falls through to the designer command map.
            if (pguidCmdGroup == GuidList.guidARVsPackageCmdSet)
            {
                int sc = this.QueryCustomCommandStatus(prgCmds);
                if (sc == VSConstants.S_OK) return sc;
            }

            // The flags follow OLECMDF values: 1 supported, 2 enabled, 4 latched, 16 invisible. An
            // enabled, unchecked, visible action gives 1|2 = 3; a disabled, hidden one gives 1|16
            // = 17. Commands the designer cannot map are reported as not supported.
            DesignerAction? da = Designer.ReverseMap(new CommandID(pguidCmdGroup, (int)prgCmds[0].cmdID));
            if (!da.HasValue)
            {
                return VSConstants.OLECMDERR_E_NOTSUPPORTED;
            }

            uint cmdf = 1;
            if (this.QueryActionEnabled(da.Value))
            {
                cmdf |= 2;
            }

            if (this.QueryActionChecked(da.Value))
            {
                cmdf |= 4;
            }

            if (!this.QueryActionVisible(da.Value))
            {
                cmdf |= 16;
            }

            prgCmds[0].cmdf = cmdf;
            return VSConstants.S_OK;
        }

        [SuppressMessage("Microsoft.Design", "CC0091")]
        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            // Save commands first make the designer leave any in-place edit mode, then continue to
            // the generic lookup; when ReverseMap has no action for them the result is
            // OLECMDERR_E_NOTSUPPORTED.
            if (pguidCmdGroup == guidVSStd97)
            {
                VSConstants.VSStd97CmdID vsId = (VSConstants.VSStd97CmdID)(int)nCmdID;
                switch (vsId)
                {
                    case VSConstants.VSStd97CmdID.SaveSolution:
                    case VSConstants.VSStd97CmdID.SaveProjectItemAs:
                    case VSConstants.VSStd97CmdID.SaveProjectItem:
                        ((IARDesignerService)this).ExitEditModeImmediately();
                        break;
                    case VSConstants.VSStd97CmdID.Undo:
                    case VSConstants.VSStd97CmdID.Redo:
                    case VSConstants.VSStd97CmdID.MultiLevelUndo:
                    case VSConstants.VSStd97CmdID.MultiLevelRedo:
                        return this.ProcessUndoRedoCommand(vsId, pvaIn, pvaOut);
                    // On the preview tab Find is swallowed by returning success without doing
                    // anything; on other tabs it continues to the generic lookup.
                    case VSConstants.VSStd97CmdID.Find:
                        if (base.ActiveTab == DesignerTab.Preview)
                        {
                            return VSConstants.S_OK;
                        }
                        break;
                }
            }

            if (pguidCmdGroup == GuidList.guidARVsPackageCmdSet)
            {
                int sc = this.ProcessCustomCommand(nCmdID, pvaIn, pvaOut);
                if (sc == VSConstants.S_OK) return sc;
            }

            DesignerAction? da = Designer.ReverseMap(new CommandID(pguidCmdGroup, (int)nCmdID));
            if (!da.HasValue)
            {
                return VSConstants.OLECMDERR_E_NOTSUPPORTED;
            }

            this.ExecuteAction(da.Value);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// cmdf starts as supported. The font and size combos share the font-name action's enabled
        /// state, the style and zoom combos use their own actions, and Save Layout and Load Layout
        /// are enabled only on the report layout tab. Unknown ids return E_NOTIMPL so QueryStatus
        /// keeps looking.
        /// </summary>
        private int QueryCustomCommandStatus(OLECMD[] prgCmds)
        {
            prgCmds[0].cmdf = 1;
            DesignerAction da;
            switch (prgCmds[0].cmdID)
            {
                //Font Name obtain/select
                case PkgCmdIDList.cmdFontCombo:
                case PkgCmdIDList.cmdSizeCombo:
                    da = DesignerAction.FormatFontName;
                    break;
                //Format Style obtain/select
                case PkgCmdIDList.cmdStyleCombo:
                    da = DesignerAction.FormatStyle;
                    break;
                //Zoom obtain/select
                case PkgCmdIDList.cmdZoomCombo:
                    da = DesignerAction.ZoomValue;
                    break;
                //(ActiveReports) Save Layout/Open Layout
                case PkgCmdIDList.cmdReportSaveLayout:
                case PkgCmdIDList.cmdReportLoadLayout:
                    if (this.ActiveTab == DesignerTab.ReportLayout)
                    {
                        prgCmds[0].cmdf |= 2;
                    }

                    return VSConstants.S_OK;
                default:
                    return VSConstants.E_NOTIMPL;
            }

            if (this.QueryActionEnabled(da))
            {
                prgCmds[0].cmdf |= 2;
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Each combo command receives the chosen text in vaIn and a slot for the current text in
        /// vaOut, while its Fill companion receives the list of choices in vaOut. Layout load and
        /// save run directly. The style list is filled only when the designer host offers
        /// IVsPackageIntegration, yet S_OK is returned either way. Unknown ids return E_NOTIMPL,
        /// letting Exec fall back to the designer map.
        /// </summary>
        private int ProcessCustomCommand(uint cmdId, IntPtr vaIn, IntPtr vaOut)
        {
            switch (cmdId)
            {
                case PkgCmdIDList.cmdFontCombo:
                    ProcessInOutCommand(vaIn, vaOut,
                        () => (string)((IARDesignerService)this).QueryActionValue(DesignerAction.FormatFontName), f => this.ExecuteAction(DesignerAction.FormatFontName, f));
                    break;
                case PkgCmdIDList.cmdFontComboFill:
                    ProcessFillCommand(() => ReportDesigner.VsPackageIntegrationService.FontNames, vaOut);
                    break;
                case PkgCmdIDList.cmdSizeCombo:
                    ProcessInOutCommand(vaIn, vaOut,
                        () => (string)((IARDesignerService)this).QueryActionValue(DesignerAction.FormatFontSize),
                        (s) => this.ExecuteAction(DesignerAction.FormatFontSize, s));
                    break;
                case PkgCmdIDList.cmdSizeComboFill:
                    ProcessFillCommand(() => ReportDesigner.VsPackageIntegrationService.FontSizeArray, vaOut);
                    break;
                case PkgCmdIDList.cmdStyleCombo:
                    ProcessInOutCommand(vaIn, vaOut,
                        () => (string)((IARDesignerService)this).QueryActionValue(DesignerAction.FormatStyle),
                        (s) => this.ExecuteAction(DesignerAction.FormatStyle, s));
                    break;
                case PkgCmdIDList.cmdStyleComboFill:
                    var vspi = this.DesignerHost.GetService(typeof(IVsPackageIntegration)) as IVsPackageIntegration;
                    if (vspi != null)
                    {
                        ProcessFillCommand(vspi.GetStyleSheets, vaOut);
                    }
                    break;
                case PkgCmdIDList.cmdZoomCombo:
                    ProcessInOutCommand(vaIn, vaOut,
                        () => (string)((IARDesignerService)this).QueryActionValue(DesignerAction.ZoomValue),
                        (s) => this.ExecuteAction(DesignerAction.ZoomValue, s));
                    break;
                case PkgCmdIDList.cmdZoomComboFill:
                    ProcessFillCommand(() => ReportDesigner.VsPackageIntegrationService.ZoomLevels, vaOut);
                    break;
                //(ActiveReports) Save Layout/Open Layout
                case PkgCmdIDList.cmdReportLoadLayout:
                    ((IARDesignerService)this).LoadLayout();
                    return VSConstants.S_OK;
                case PkgCmdIDList.cmdReportSaveLayout:
                    ((IARDesignerService)this).SaveLayout();
                    return VSConstants.S_OK;
                default:
                    return VSConstants.E_NOTIMPL;
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// The setter runs before the getter, so when both pointers are given the value written
        /// back is the one just applied. An empty input, or one that is not a string, is ignored
        /// and the current value stays.
        /// </summary>
        private static void ProcessInOutCommand(IntPtr vaIn, IntPtr vaOut, Func<string> getter, Action<string> setter)
        {
            if (vaIn != IntPtr.Zero)
            {
                // GetObjectForNativeVariant converts the VARIANT to a managed object; the as-cast
                // turns anything that is not a string into null.
                string arg = Marshal.GetObjectForNativeVariant(vaIn) as string;
                if (!string.IsNullOrEmpty(arg))
                {
                    setter(arg);
                }
            }

            if (vaOut != IntPtr.Zero)
            {
                Marshal.GetNativeVariantForObject(getter(), vaOut);
            }
        }

        /// <summary>
        /// A null list leaves vaOut untouched.
        /// </summary>
        private static void ProcessFillCommand(Func<string[]> getter, IntPtr vaOut)
        {
            string[] arr = getter();
            if (arr != null)
            {
                Marshal.GetNativeVariantForObject(arr, vaOut);
            }
        }

        /// <summary>
        /// Always reports supported; undo and redo add enabled from the designer's undo and redo
        /// actions, and any other id, such as the undo and redo list commands, is simply enabled.
        /// </summary>
        private OLECMDF QueryUndoRedoCommandStatus(VSConstants.VSStd97CmdID id)
        {
            OLECMDF res = OLECMDF.OLECMDF_SUPPORTED;
            switch (id)
            {
                case VSConstants.VSStd97CmdID.Redo:
                case VSConstants.VSStd97CmdID.MultiLevelRedo:
                    if (this.QueryActionEnabled(DesignerAction.EditRedo))
                    {
                        res |= OLECMDF.OLECMDF_ENABLED;
                    }

                    break;
                case VSConstants.VSStd97CmdID.Undo:
                case VSConstants.VSStd97CmdID.MultiLevelUndo:
                    if (this.QueryActionEnabled(DesignerAction.EditUndo))
                    {
                        res |= OLECMDF.OLECMDF_ENABLED;
                    }

                    break;
                default:
                    res |= OLECMDF.OLECMDF_ENABLED;
                    break;
            }

            return res;
        }

        /// <summary>
        /// The list commands copy descriptions by index and reverse them before handing them to VS,
        /// so with three undo steps indices 0, 1, 2 come back as 2, 1, 0. Multi-level undo and redo
        /// repeat the single action as often as vaIn says, defaulting to once: vaIn = 3 runs three
        /// undos, and 0 or a negative count runs none. Every path returns S_OK.
        /// </summary>
        private int ProcessUndoRedoCommand(VSConstants.VSStd97CmdID cmdId, IntPtr vaIn, IntPtr vaOut)
        {
            switch (cmdId)
            {
                case VSConstants.VSStd97CmdID.MultiLevelUndoList:
                    string[] undo = new string[UndoManager.UndoCount];
                    for (int i = 0; i < UndoManager.UndoCount; i++)
                    {
                        undo[i] = UndoManager.UndoDescription(i);
                    }

                    Array.Reverse(undo);
                    Marshal.GetNativeVariantForObject(undo, vaOut);
                    break;
                case VSConstants.VSStd97CmdID.MultiLevelRedoList:
                    string[] redo = new string[UndoManager.RedoCount];
                    for (int i = 0; i < UndoManager.RedoCount; i++)
                    {
                        redo[i] = UndoManager.RedoDescription(i);
                    }

                    Array.Reverse(redo);
                    Marshal.GetNativeVariantForObject(redo, vaOut);
                    break;
                case VSConstants.VSStd97CmdID.Redo:
                    this.ExecuteAction(DesignerAction.EditRedo);
                    break;
                case VSConstants.VSStd97CmdID.Undo:
                    this.ExecuteAction(DesignerAction.EditUndo);
                    break;
                case VSConstants.VSStd97CmdID.MultiLevelRedo:
                case VSConstants.VSStd97CmdID.MultiLevelUndo:
                    int times = 1;
                    if (vaIn != IntPtr.Zero)
                    {
                        times = (int)Marshal.GetObjectForNativeVariant(vaIn);
                    }

                    while (times-- > 0)
                    {
                        this.ExecuteAction((VSConstants.VSStd97CmdID.MultiLevelUndo == cmdId) ? DesignerAction.EditUndo : DesignerAction.EditRedo);
                    }
                    break;
            }

            return VSConstants.S_OK;
        }

        #endregion

        #region IVsDeferredDocView Members
        [SuppressMessage("Microsoft.Interoperability", "CA1404")]
        int IVsDeferredDocView.get_CmdUIGuid(out Guid pGuidCmdId)
        {
            // Reports the editor factory GUID as the command UI GUID of this view.
            pGuidCmdId = GuidList.guidEditorFactory;
            return VSConstants.S_OK;
        }

        [EnvironmentPermissionAttribute(SecurityAction.Demand),
         SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastWin32ErrorImmediatelyAfterPInvoke")]
        int IVsDeferredDocView.get_DocView(out IntPtr ppUnkDocView)
        {
            // The pane is its own document view; GetIUnknownForObject returns a counted reference
            // that the caller owns and must release.
            ppUnkDocView = Marshal.GetIUnknownForObject(this);
            return VSConstants.S_OK;
        }
        #endregion

        #region IVsMultiViewDocumentView members

        /// <summary>
        /// Any logical view other than the code view selects the layout tab.
        /// </summary>
        int IVsMultiViewDocumentView.ActivateLogicalView(ref Guid rguidLogicalView)
        {
            this.SetScriptTabActive(rguidLogicalView == VSConstants.LOGVIEWID_Code);
            return VSConstants.S_OK;
        }

        int IVsMultiViewDocumentView.GetActiveLogicalView(out Guid pguidLogicalView)
        {
            pguidLogicalView = this.IsScriptTabActive ? VSConstants.LOGVIEWID_Code : VSConstants.LOGVIEWID_Designer;
            return VSConstants.S_OK;
        }

        int IVsMultiViewDocumentView.IsLogicalViewActive(ref Guid rguidLogicalView, out int pIsActive)
        {
            // optimize for the logical views we know about
            if (VSConstants.LOGVIEWID_Designer == rguidLogicalView)
            {
                pIsActive = this.IsScriptTabActive ? 0 : 1;
            }
            else if (rguidLogicalView == VSConstants.LOGVIEWID_Code)
            {
                pIsActive = this.IsScriptTabActive ? 1 : 0;
            }
            else
            {
                pIsActive = 1; // unknown logical view, just return ALL true!
            }

            return VSConstants.S_OK;
        }

        private bool IsScriptTabActive => this.ActiveTab == DesignerTab.Script;

        #endregion

        #region IVsTextLinesEvents members

        void IVsTextLinesEvents.OnChangeLineAttributes(int iFirstLine, int iLastLine)
        {
        }

        /// <summary>
        /// Buffer-to-designer direction: every change not made by OnReportChanged reloads the whole
        /// report from the buffer text, which also clears undo. The change details and fLast are
        /// not used. Malformed XML goes to the error list; other exceptions propagate.
        /// </summary>
        void IVsTextLinesEvents.OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
        {
            if (!this._updatingOnUserEdit)
            {
                try
                {
                    var newText = this.GetText();
                    this.LoadFromText(newText);
                }
                catch (XmlException xmlException)
                {
                    this.ProcessXmlException(xmlException);
                }
            }
        }

        #endregion

        #region IVsToolboxUser Members
        /// <summary>
        /// Accepts only data objects carrying a ToolboxItem; S_FALSE tells VS the item cannot be
        /// used here.
        /// </summary>
        int IVsToolboxUser.IsSupported(Microsoft.VisualStudio.OLE.Interop.IDataObject dataObject)
        {
            if (new OleDataObject(dataObject).GetDataPresent(typeof(ToolboxItem)))
            {
                return VSConstants.S_OK;
            }

            return VSConstants.S_FALSE;
        }

        /// <summary>
        /// The picked tool is handed to the root component's designer inside a DPI-aware scope.
        /// Data without a ToolboxItem still returns S_OK without doing anything.
        /// </summary>
        int IVsToolboxUser.ItemPicked(Microsoft.VisualStudio.OLE.Interop.IDataObject dataObject)
        {
            var data = new OleDataObject(dataObject);
            if (data.GetDataPresent(typeof(ToolboxItem)))
            {
                ToolboxItem toolboxItem = data.GetData(typeof(ToolboxItem)) as ToolboxItem;
                if (toolboxItem == null)
                    return VSConstants.S_FALSE;

                // Without an IToolboxUser on the root designer, the drop is refused with S_FALSE.
                var toolboxUser = DesignerHost.GetDesigner(DesignerHost.RootComponent) as IToolboxUser;

                if (toolboxUser == null)
                    return VSConstants.S_FALSE;

                _packageService.RunInSystemAwareDpiScope(() =>
                {
                    toolboxUser.ToolPicked(toolboxItem);
                });
            }

            return VSConstants.S_OK;
        }
        #endregion

        #region IVsWindowPane Members
        /// <summary>
        /// The first pane to be sited creates the static error list provider with its own service
        /// provider, and later panes reuse it. The provider field is set before the toolbox service
        /// is created because that service receives it.
        /// </summary>
        int IVsWindowPane.SetSite(IOleServiceProvider psp)
        {
            _vsServiceProvider = new ServiceProvider(psp);

            if (__errorListProvider == null)
                __errorListProvider = new ErrorListProvider(_vsServiceProvider);

            InitializeToolBoxService();
            InitializeReportResourceProviderService();
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Removes each toolbox tab named in ToolboxCategories, then disposes the pane, which
        /// unhooks buffer events and releases its error tasks.
        /// </summary>
        int IVsWindowPane.ClosePane()
        {
            var toolBox = GetService(typeof(SVsToolbox)) as IVsToolbox;
            if (toolBox != null)
            {
                foreach (string tabName in ArVsPackage18.ToolboxCategories)
                {
                    toolBox.RemoveTab(tabName);
                }
            }

            Dispose(true);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The first message is replayed through WinForms preprocessing; S_OK tells VS the pane
        /// handled it, while S_FALSE lets VS process it.
        /// </summary>
        int IVsWindowPane.TranslateAccelerator(MSG[] lpmsg)
        {
            if (lpmsg == null || lpmsg.Length == 0)
                return VSConstants.S_FALSE;
            Message m = Message.Create(lpmsg[0].hwnd, (int)lpmsg[0].message, lpmsg[0].wParam, lpmsg[0].lParam);
            return this.PreProcessControlMessage(ref m) == PreProcessControlState.MessageProcessed
                ? VSConstants.S_OK
                : VSConstants.S_FALSE;
        }

        /// <summary>
        /// View state is not persisted; both methods report success without touching the stream.
        /// </summary>
        int IVsWindowPane.SaveViewState(IStream pStream)
        {
            return VSConstants.S_OK;
        }

        int IVsWindowPane.LoadViewState(IStream pStream)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Reports the control's current size as the default; an empty array is left as it is.
        /// </summary>
        int IVsWindowPane.GetDefaultSize(SIZE[] pSize)
        {
            if (pSize.Length >= 1)
            {
                pSize[0].cx = this.Size.Width;
                pSize[0].cy = this.Size.Height;
            }
            return VSConstants.S_OK;
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastWin32ErrorImmediatelyAfterPInvoke", Justification = "VS integration")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Nested Try block")]
        int IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd)
        {
            // Buffer events are advised and ReportChanged hooked before the initial load, which
            // runs under the LoadFromText latch and so does not write back. A malformed file still
            // gets a window, with its XML error in the error list.
            this.AdviseTextLinesEvents(true);
            ReportChanged += new EventHandler(this.OnReportChanged);
            try
            {
                var newText = this.GetText();
                this.LoadFromText(newText);
            }
            catch (XmlException xmlException)
            {
                this.ProcessXmlException(xmlException);
            }

            // The control is reparented into the VS window and sized; cx - x and cy - y give width
            // and height, so x=0, y=0, cx=800, cy=600 yields an 800 by 600 pane.
            Win32Methods.SetParent(this.Handle, hwndParent);
            hwnd = this.Handle;
            this.Size = new Size(cx - x, cy - y);
            return VSConstants.S_OK;
        }
        #endregion

        /// <summary>
        /// Error list entry that keeps its kind, the source exception and a callback taking an
        /// error position. A "pos" Point in the exception's Data sets Line from Y and Column from
        /// X, although ProcessXmlException overwrites both from the XmlException. The two-argument
        /// constructor supplies a handler that does nothing.
        /// </summary>
        private sealed class ArErrorTask : ErrorTask
        {
            internal readonly TaskType Type;
            internal readonly Exception Exception;
            internal readonly Action<Point> Handle;

            internal ArErrorTask(TaskType type, Exception e, Action<Point> handler)
                : base(e)
            {
                if (e == null) throw new ArgumentNullException("Task for null exception not allowed");
                if (handler == null) throw new ArgumentNullException("Task with null handler forbidden");
                Type = type;
                Exception = e;
                // A "pos" entry must be a Point, since it is unboxed directly; a missing entry
                // leaves Line and Column at their defaults.
                var pos = e.Data["pos"];
                if (pos != null)
                {
                    var point = (Point)pos;
                    Line = point.Y;
                    Column = point.X;
                }

                Handle = handler;
            }

            internal ArErrorTask(TaskType type, Exception e)
                : this(type, e, by => { })
            {
            }
        }

        /// <summary>
        /// Script tasks open the code view and call their handler on navigation; XML tasks open the
        /// designer view.
        /// </summary>
        private enum TaskType
        {
            Script, Xml
        }

    }
}
