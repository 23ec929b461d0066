/*
 * Hosts a report designer as a Visual Studio document editor pane and keeps the designer and the
 * document text in step in both directions. CreatePaneWindow subscribes to provider text changes
 * and to the designer's ReportChanged, then loads the report XML. Later text edits reload the
 * report through LoadFromText, and designer edits are written back through SaveReportToProvider.
 * The _updatingOnUserEdit and _contentChangeLatched flags stop each direction from triggering the
 * other. XML and script errors become Error List tasks in a static table shared by all panes, and
 * a task leaves the list only when no pane still holds it. SetSite has to run first, because the
 * shell service provider, the error list, the toolbox and the resource services all come from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using OLECMDF = Microsoft.VisualStudio.OLE.Interop.OLECMDF;
using OLECMD = Microsoft.VisualStudio.OLE.Interop.OLECMD;
using System.Xml.Linq;
using Action = System.Action;
using SelectionContainer = Microsoft.VisualStudio.Shell.SelectionContainer;
using ReportDesigner = GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;

namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
	[Obfuscation(Feature = "renaming", Exclude = true)]
	public class EditorPane : Designer, IVsWindowPane, IObservableColorableControl,
		IOleCommandTarget, IVsDeferredDocView, IVsMultiViewDocumentView, IVsToolboxUser
	{
		/// <summary>
		/// Set in SetSite. While it is null, GetVSService returns null and GetService falls back to
		/// the base designer's services.
		/// </summary>
		private ServiceProvider _vsServiceProvider;
		/// <summary>
		/// Source of the report XML and target for saves; its OnReportCodeChanged event drives
		/// reloads. Dispose disposes it and sets it to null.
		/// </summary>
		private IReportProvider _reportProvider;
		private string _fileName;
		/// <summary>
		/// True while a designer edit is being written to the provider, so the code-changed
		/// notification caused by that write does not reload the report over itself.
		/// </summary>
		private bool _updatingOnUserEdit;
		/// <summary>
		/// Reentrancy guard for CanEditFile: while a query-edit call is in progress, any nested
		/// call returns false instead of querying again.
		/// </summary>
		private bool _gettingCheckoutStatus;
		/// <summary>
		/// Fixed at construction from the file extension; it chooses the load format and the
		/// component filtering.
		/// </summary>
		private readonly DesignerReportType _reportType;
		private readonly IPackageService _packageService;
		/// <summary>
		/// True for the whole of LoadFromText, so a ReportChanged raised by the load is not saved
		/// back to the provider.
		/// </summary>
		private bool _contentChangeLatched;

		/// <summary>
		/// Shared by every pane: maps each error task to the panes that registered it. A task is
		/// removed from the Error List only when its pane list becomes empty.
		/// </summary>
		private static readonly Dictionary<ErrorTask, ArrayList> __errorTasks = new Dictionary<ErrorTask, ArrayList>();
		/// <summary>
		/// Script error tasks this pane registered; HandleScriptErrorsChange releases them before
		/// it adds a new batch.
		/// </summary>
		private readonly List<ErrorTask> _currentTasks = new List<ErrorTask>();
		private ITrackSelection _trackSelection;
		/// <summary>
		/// Created by the first pane that receives SetSite, then reused by all later panes.
		/// </summary>
		private static ErrorListProvider __errorListProvider;
		/// <summary>
		/// Command group that QueryStatus and Exec compare against to pick out the standard
		/// commands handled specially here.
		/// </summary>
		private static readonly Guid guidVSStd97 = new Guid("{5efc7975-14bc-11cf-9b2b-00aa00573819}");

		/// <summary>
		/// Only sets up selection, designer events and the report type. The provider arrives later
		/// through Initialize, and loading waits for CreatePaneWindow.
		/// </summary>
		internal EditorPane(string fileName, IPackageService package) : base(package)
		{
			_packageService = package;
			_fileName = fileName;

			// Its SelectedObjectsChanged handler pushes a selection made in the Properties window
			// back into the designer's ISelectionService.
			SelectionContainer = new SelectionContainer(false, false);
			SelectionContainer.SelectedObjectsChanged += OnSelectedObjectsChanged;

			// For example, "Invoice.rdlx" gives Rdl, and "Invoice.rpx" or a name with no extension
			// gives Section.
			_reportType = DetectReportType(fileName);

			InitializeComponent();

			// Replace standard design-time serialization service with a domain aware one
			HostingServiceContainer.AddService(typeof(ComponentSerializationService), new DomainComponentSerializationService(DesignerHost));
		}

		/// <summary>
		/// Must run before CreatePaneWindow, because loading and saving both go through the
		/// provider. Passing true to AddService also promotes the assembly loader service to any
		/// parent service container.
		/// </summary>
		internal void Initialize(IReportProvider reportProvider)
		{
			_updatingOnUserEdit = false;
			_gettingCheckoutStatus = false;
			_reportProvider = reportProvider;
			DesignerHost.AddService(typeof(IAssemblyLoaderProvider), new VsAssemblyLoaderProvider(), true);
		}

		/// <summary>
		/// Runs when the provider's text changes. It is skipped while this pane is writing its own
		/// edit. Malformed XML becomes an Error List task; any other exception propagates to the
		/// caller.
		/// </summary>
		private void ReportProviderOnOnReportCodeChanged()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (!_updatingOnUserEdit)
			{
				try
				{
					LoadFromText();
				}
				catch (XmlException xmlException)
				{
					ProcessXmlException(xmlException);
				}
			}
		}

		private DesignerReportType DetectReportType(string fileName)
		{
			// Returns only Section or Rdl; this method never produces Page.
			return !IsRdlxReport(fileName) ? DesignerReportType.Section : DesignerReportType.Rdl;
		}

		private static bool IsRdlxReport(string fileName)
		{
			// The comparison ignores case, so "A.RDLX" matches. Path.GetExtension returns
			// ".rdlx-master" for "a.rdlx-master", and an empty string for a name with no
			// extension, which matches nothing.
			return (new[] { ".rdl", ".rdlx", ".rdlx-master" }).Contains(Path.GetExtension(fileName),
				StringComparer.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Two theme entries for the designer panel, which apply the theme colors to BackColor and
		/// ForeColor.
		/// </summary>
		public IEnumerable<ColorableElement> GetElements()
		{
			return new ColorableElement[]
			{
				new ColorableElement
				{
					ControlType = ControlType.DesignerPanel,
					ElementType = ElementType.Background,
					ApplyColor = color => BackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.DesignerPanel,
					ElementType = ElementType.Foreground,
					ApplyColor = color => ForeColor = color
				}
			};
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		public Action<IColorableControl> ReApplyColors { get; set; }
		public Action ColorsChanged { get; set; }

		internal bool IsLicensedCheck => IsLicensed;

		private ITrackSelection TrackSelection
		{
			get
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				// Fetched on first use and cached. If the service is unavailable, the null result
				// is stored, so the next call asks again.
				return _trackSelection ?? (_trackSelection = GetVSService(typeof(STrackSelection)) as ITrackSelection);
			}
		}

		internal SelectionContainer SelectionContainer { get; private set; }

		/// <summary>
		/// Copies the Properties window selection into the designer. Nothing happens if the host or
		/// its selection service is missing.
		/// </summary>
		private void OnSelectedObjectsChanged(object sender, EventArgs e)
		{
			IDesignerHost host = DesignerHost;
			var fSel = host?.GetService(typeof(ISelectionService)) as ISelectionService;
			fSel?.SetSelectedComponents(SelectionContainer.SelectedObjects);
		}

		/// <summary>
		/// Detaches the designer events, disposes the report provider and releases this pane's hold
		/// on every shared error task before the base disposal runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				SelectionChanged -= OnDesignerSelectionChanged;
				LayoutChanged -= OnDesignerLayoutChanged;
				ReportChanged -= OnReportChanged;
				ColorsChanged -= OnDesignerColorsChanged;
				if (_reportProvider != null)
				{
					_reportProvider.Dispose();
					_reportProvider = null;
				}
				if (SelectionContainer != null)
				{
					SelectionContainer.SelectedObjectsChanged -= OnSelectedObjectsChanged;
					SelectionContainer = null;
				}
				UnregisterErrorTask();
			}
			base.Dispose(disposing);
		}

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		protected override bool ProcessDialogChar(char charCode)
		{
			// A space never goes through mnemonic processing; it goes straight to the base
			// handling.
			if (charCode != ' ' && ProcessMnemonic(charCode))
				return true;
			return base.ProcessDialogChar(charCode);
		}

		/// <summary>
		/// true switches the designer to the script tab and false to the designer tab, both through
		/// designer actions.
		/// </summary>
		public void SetScriptTabActive(bool set)
		{
			var action = set ? DesignerAction.EditScript : DesignerAction.EditDesigner;
			ExecuteAction(action);
		}

		private void InitializeToolBoxService()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			// The toolbox service is built on the shell provider, so this can only work after
			// SetSite. Its callback brings this pane's window forward.
			Toolbox = new ToolBoxServiceVS(_vsServiceProvider,
				() => {
					ThreadHelper.ThrowIfNotOnUIThread();
					Activate();
				}
			);
		}

		/// <summary>
		/// Error List task that carries its kind, the source exception and a callback that moves
		/// the caret. A Point stored under "pos" in the exception's Data sets Line from Y and
		/// Column from X.
		/// </summary>
		private sealed class ArErrorTask : ErrorTask
		{
			public readonly TaskType Type;
			public readonly Exception Exception;
			public readonly Action<Point> Handle;

			public ArErrorTask(TaskType type, Exception e, Action<Point> handler) : base(e)
			{
				if (e == null)
					throw new ArgumentNullException($"Task for null exception not allowed");
				if (handler == null)
					throw new ArgumentNullException($"Task with null handler forbidden");

				Type = type;
				Exception = e;
				// A missing "pos" key reads as null, which leaves Line and Column at their
				// defaults.
				var pos = (Point?) e.Data["pos"];
				if (pos != null)
				{
					var p = (Point) pos;
					Line = p.Y;
					Column = p.X;
				}
				Handle = handler;
			}

			/// <summary>
			/// Used for XML errors, which need no caret callback.
			/// </summary>
			public ArErrorTask(TaskType type, Exception e) : this(type, e, a => { })
			{
			}
		}

		private enum TaskType
		{
			Script,
			Xml
		}

		/// <summary>
		/// Reads the report XML from the provider and loads it. The loader gets the directory with
		/// a trailing separator plus the bare file name; for example, "C:\r\a.rdlx" gives "C:\r\"
		/// and "a.rdlx". The finally block clears the latch even when the load throws.
		/// </summary>
		private void LoadFromText()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				_contentChangeLatched = true;
				var fileInfo = new FileInfo(_fileName);
				var directoryPath = fileInfo.DirectoryName;
				directoryPath += Path.DirectorySeparatorChar;
				using (XmlReader reader = _reportProvider.Read())
				{
					LoadReport(reader, _reportType, directoryPath, Path.GetFileName(_fileName));
				}
				//Clear undo/redo after loading the report.
				UndoManager.Clear();
				// Refreshes the Properties window for the newly loaded components.
				UpdateVSPropertyView();
			}
			finally
			{
				_contentChangeLatched = false;
			}
		}

		/// <summary>
		/// Writes the current report into the provider with ReportChanged suppressed. The dirty
		/// flag is put back to its earlier value, so writing to the text does not change the
		/// designer's dirty state.
		/// </summary>
		private void SaveReportToProvider()
		{
			bool dirty = IsDirty;
			SupressReportChanged = true;
			try
			{
				_reportProvider.Write(writer => { SaveReport(writer); });
				IsDirty = dirty;
			}
			finally
			{
				SupressReportChanged = false;
			}
		}

		private object GetVSService(Type serviceType)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_vsServiceProvider == null)
				return null;
			return _vsServiceProvider.GetService(serviceType);
		}

		/// <summary>
		/// Asks the shell whether the file may be edited, and marshals to the UI thread if needed.
		/// It returns true only when QueryEditFiles succeeds with a QER_EditOK verdict. Any other
		/// verdict, or a failed call, returns false. An AccessViolationException shows a warning
		/// box and also returns false.
		/// </summary>
		private bool CanEditFile()
		{
			if (_gettingCheckoutStatus)
				return false;

			if (InvokeRequired)
				return (bool) Invoke(new Func<bool>(CanEditFile));

			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				_gettingCheckoutStatus = true;
				var queryEditQuerySave = (IVsQueryEditQuerySave2) GetVSService(typeof(SVsQueryEditQuerySave));
				string[] cFileNames = {_fileName};
				if (ErrorHandler.Succeeded(queryEditQuerySave.QueryEditFiles(0, 1,
					cFileNames, null, null, out uint editVerdict, out _))
					&& editVerdict == (uint) tagVSQueryEditResult.QER_EditOK
				)
				{
					return true;
				}
			}
			catch (AccessViolationException e)
			{
				var uiShell = (IVsUIShell) GetVSService(typeof(SVsUIShell));
				if (uiShell != null)
				{
					var guid = Guid.Empty;
					uiShell.ShowMessageBox(0u, ref guid, Resources.InternalError,
						e.Message, string.Empty, 0u, OLEMSGBUTTON.OLEMSGBUTTON_OK,
						OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST, OLEMSGICON.OLEMSGICON_WARNING,
						0, out _);
				}
			}
			finally
			{
				// Cleared on every path, so later calls query again.
				_gettingCheckoutStatus = false;
			}

			return false;
		}

		/// <summary>
		/// true attaches the reload handler to the provider and false detaches it.
		/// </summary>
		private void AdviseTextLinesEvents(bool subscribe)
		{
			if (subscribe)
				_reportProvider.OnReportCodeChanged += ReportProviderOnOnReportCodeChanged;
			else
				_reportProvider.OnReportCodeChanged -= ReportProviderOnOnReportCodeChanged;
		}

		private void ProcessXmlException(XmlException xmlException)
		{
			// A null exception, or one with no message, clears nothing and registers nothing.
			if (xmlException == null || string.IsNullOrEmpty(xmlException.Message))
			{
				return;
			}

			// Releases every task this pane holds, script errors included.
			UnregisterErrorTask();
			foreach (ErrorTask taskIterator in __errorListProvider.Tasks)
			{
				if (taskIterator.Text.Equals(xmlException.Message)
				    && taskIterator.Document.Equals(_fileName))
				{
					RegisterErrorTask(taskIterator);
					return;
				}
			}

			ErrorTask errorTask = new ArErrorTask(TaskType.Xml, xmlException)
			{
				Document = _fileName,
				Line = xmlException.LineNumber - 1,
				Column = xmlException.LinePosition - 1
			};
			RegisterErrorTask(errorTask);
		}

		/// <summary>
		/// Removes this pane from each shared task's holder list, then removes the dictionary
		/// entries whose lists are now empty. Those keys are collected first because the dictionary
		/// cannot change while it is being enumerated.
		/// </summary>
		private void UnregisterErrorTask()
		{
			var tasks = new List<ErrorTask>();

			foreach (KeyValuePair<ErrorTask, ArrayList> pair in __errorTasks)
			{
				UnregisterErrorTask(pair.Key);
				if (__errorTasks[pair.Key] == null || __errorTasks[pair.Key].Count == 0)
				{
					tasks.Add(pair.Key);
				}
			}

			foreach (ErrorTask task in tasks)
			{
				__errorTasks.Remove(task);
			}
		}

		/// <summary>
		/// The task leaves the Error List only when this pane was its last holder; holds from other
		/// panes keep it visible.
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
		/// Adds this pane to the task's holder list and creates the list if needed. Navigate is
		/// hooked to this pane's NavigateDocument only when the task goes into the Error List, and
		/// the list is shown at that point.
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
				task.Navigate += NavigateDocument;
				__errorListProvider.Tasks.Add(task);
				__errorListProvider.DisableAutoRoute = false;
				__errorListProvider.Show();
			}
		}

		/// <summary>
		/// Opens the file in the designer view, or in the code view for script errors, and brings
		/// this pane forward. For script tasks it passes the stored position to the task's handler
		/// to place the caret.
		/// </summary>
		private void NavigateDocument(object sender, EventArgs e)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			string view = EnvDTE.Constants.vsViewKindDesigner;
			var task = sender as ArErrorTask;
			if (task != null && task.Type == TaskType.Script)
			{
				view = EnvDTE.Constants.vsViewKindCode;
			}

			// Asks for the _DTE service first, then DTE; without either, navigation does nothing.
			var dte = GetVSService(typeof(_DTE)) as _DTE ??
					  GetVSService(typeof(DTE)) as _DTE;
			if (dte == null)
				return;
			dte.ItemOperations.OpenFile(_fileName, view);
			Activate();
			if (view == EnvDTE.Constants.vsViewKindCode)
			{
				// This runs only for script tasks, and those are built with a handler. The caret
				// is moved only when the exception carries a "pos" entry.
				var pos = (Point?) task.Exception.Data["pos"];
				if (pos != null)
					task.Handle(pos.Value);
			}
		}

		/// <summary>
		/// Writes a designer edit back to the document text. This is skipped during a load, and
		/// also when the shell refuses the edit, in which case the text is left as it was.
		/// UpdateCommandUI(1) asks for an immediate refresh of command states.
		/// </summary>
		private void OnReportChanged(object sender, EventArgs e)
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			if (_contentChangeLatched)
			{ return; }
			if (!CanEditFile())
				return;

			// Update the document, but keep the _updatingOnUserEdit flag set, so the
			// report code change notification is ignored for the updates.

			try
			{
				_updatingOnUserEdit = true;
				SaveReportToProvider();
			}
			finally
			{
				_updatingOnUserEdit = false;
			}
			if (GetService(typeof(SVsUIShell)) is IVsUIShell vsUIShell)
				vsUIShell.UpdateCommandUI(1);

			UpdateVSPropertyView();
		}

		private void OnDesignerSelectionChanged()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			UpdateVSPropertyView();
		}

		/// <summary>
		/// After a report load, a master report still named .rdl or .rdlx has its project item
		/// renamed to a free .rdlx-master name. "Main.rdlx" becomes "Main.rdlx-master"; if that
		/// file exists, "Main2.rdlx-master" is tried, then "Main3.rdlx-master", and so on. Nothing
		/// happens unless GetIsMaster returns true.
		/// </summary>
		private void OnDesignerLayoutChanged(object sender, LayoutChangedArgs e)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (e.Type != LayoutChangeType.ReportLoad)
				return;
			// Rename master report document
			// Master report file changed
			if (!GetIsMaster())
				return;
			var extension = Path.GetExtension(_fileName);
			if (string.IsNullOrEmpty(extension))
				return;
			// The extension is compared in lower case, so ".RDLX" also qualifies.
			if (!string.Equals(extension.ToLowerInvariant(), ".rdl", StringComparison.Ordinal) &&
				!string.Equals(extension.ToLowerInvariant(), ".rdlx", StringComparison.Ordinal))
				return;
			var oldName = _fileName;
			var fileNameWithoutExtension = _fileName.Substring(0, _fileName.Length - extension.Length);
			var index = string.Empty;
			var tempUInt64 = 2UL;
			// The counter stops at UInt64.MaxValue, and the last name tried is kept.
			while (File.Exists(fileNameWithoutExtension + index + ".rdlx-master"))
				if (tempUInt64 != UInt64.MaxValue)
				{
					index = tempUInt64.ToString(CultureInfo.InvariantCulture);
					tempUInt64++;
				}
				else
					break;
			_fileName = fileNameWithoutExtension + index + ".rdlx-master";
			var dte = GetVSService(typeof(_DTE)) as _DTE ??
					  GetVSService(typeof(DTE)) as _DTE;
			if (dte == null)
				return;
			// The open document is looked up by its old name, because the project item has not
			// been renamed yet.
			var document = dte.Documents.Item(oldName);
			if (document == null)
				return;
			var projectItem = document.ProjectItem;
			if (projectItem == null)
				return;
			projectItem.Name = Path.GetFileName(_fileName);
			Activate();
			UpdateVSPropertyView();
		}

		/// <summary>
		/// Shows the Properties tool window found through the shell, then refreshes its contents.
		/// If the window is not found, only the refresh runs.
		/// </summary>
		protected override void OnProperties(object sender, EventArgs e)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			IVsWindowFrame vsWindowFrame = null;
			if (GetService(typeof(SVsUIShell)) is IVsUIShell vsUIShell)
			{
				var CLSID_Properties = new Guid("{EEFA5220-E298-11D0-8F78-00A0C9110057}");
				vsUIShell.FindToolWindow(524288u /*2^19*/, ref CLSID_Properties, out vsWindowFrame);

			}
			vsWindowFrame?.Show();
			UpdateVSPropertyView();
		}

		private void OnDesignerColorsChanged()
		{
			Refresh();
		}

		/// <summary>
		/// Releases this pane's earlier script tasks, then registers one task per error, each with
		/// the caret handler. A null array only clears.
		/// </summary>
		protected override void HandleScriptErrorsChange(Exception[] errors, Action<Point> handler)
		{
			foreach (var task in _currentTasks)
			{
				UnregisterErrorTask(task);
			}

			if (errors == null)
				return;

			foreach (var e in errors)
			{
				var task = new ArErrorTask(TaskType.Script, e, handler);
				RegisterErrorTask(task);
				_currentTasks.Add(task);
			}
		}

		/// <summary>
		/// Section reports pass every component through unchanged. Page and RDL reports are
		/// filtered by the package service, which is told whether the report uses a fixed-page
		/// layout.
		/// </summary>
		private IComponent[] FilterComponents(IComponent[] originalComponents)
		{
			switch (_reportType)
			{
				case DesignerReportType.Section:
					return originalComponents;
				case DesignerReportType.Page:
				case DesignerReportType.Rdl:
					var isFpl = IsFplReport((PageReport) Report);
					return _packageService.FilterSelectableComponents(originalComponents, isFpl);
				default:
					return originalComponents;
			}
		}

		private static bool IsFplReport(PageReport pageReport) => pageReport != null && IsFplReport(pageReport.Report);

		private static bool IsFplReport(Report report) => GetFixedPageDefinition(report) != null;

		/// <summary>
		/// A report counts as fixed-page only when it has exactly one section whose body holds
		/// exactly one item, and that item is a FixedPage. A null report, any other section count,
		/// a missing body or any other item count gives null.
		/// </summary>
		private static FixedPage GetFixedPageDefinition(Report report)
		{
			ReportItemCollection reportItems = null;
			if (report?.ReportSections.Count == 1)
			{
				reportItems = report?.ReportSections[0].Body?.ReportItems;
			}
			if (reportItems?.Count != 1)
			{
				return null;
			}
			return reportItems[0] as FixedPage;
		}

		/// <summary>
		/// Publishes every host component as selectable and the designer's current selection as
		/// selected, both filtered, then notifies the shell's selection tracking on the UI thread.
		/// </summary>
		private void UpdateVSPropertyView()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			SelectionContainer.SelectableObjects = FilterComponents(DesignerHost.Container.Components.Cast<IComponent>().ToArray());
			SelectionContainer.SelectedObjects = FilterComponents(Selection.Cast<IComponent>().ToArray());
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(UpdateTrackSelection));
			else
				UpdateTrackSelection();
		}

		private void UpdateTrackSelection()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			var tracker = TrackSelection;
			tracker?.OnSelectChange(SelectionContainer);
		}

		/// <summary>
		/// Once the pane is sited, only the shell provider is asked; before SetSite, the base
		/// designer's services answer.
		/// </summary>
		protected override object GetService(Type service)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_vsServiceProvider == null)
				return base.GetService(service);
			return _vsServiceProvider.GetService(service);
		}

		/// <summary>
		/// ReportChanged is not attached here; CreatePaneWindow attaches it.
		/// </summary>
		private void InitializeComponent()
		{
			SelectionChanged += OnDesignerSelectionChanged;
			LayoutChanged += OnDesignerLayoutChanged;
			ColorsChanged += OnDesignerColorsChanged;
		}

		/// <summary>
		/// Activates the first window of this document whose caption ends with the editor caption
		/// resource. Any exception is ignored, for example when the file is not among the open
		/// documents.
		/// </summary>
		internal void Activate()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			var dte = GetVSService(typeof(_DTE)) as _DTE ??
					  GetVSService(typeof(DTE)) as _DTE;
			if (dte == null)
				return;
			try
			{
				var windows = dte.Documents.Item(_fileName).Windows;
				if (windows == null) return;
				foreach (Window window in windows)
				{
					if (window != null)
					{
						if (!string.IsNullOrEmpty(window.Caption) && window.Caption.EndsWith(Resources.EditorCaption))
						{
							window.Activate();
							break;
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Only prgCmds[0] is examined. Standard formatting commands are reported as unsupported,
		/// and multi-level undo and redo take their status from the undo manager. Custom commands
		/// return when handled; anything else is mapped to a designer action. For example, an
		/// enabled, checked action gives SUPPORTED, ENABLED and LATCHED.
		/// </summary>
		int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			if (pguidCmdGroup == guidVSStd97)
			{
				// Standard commands not listed below drop through to the action mapping.
				var cmd = (VSConstants.VSStd97CmdID) (int) prgCmds[0].cmdID;
				switch (cmd)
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
						return (int) Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;

					case VSConstants.VSStd97CmdID.MultiLevelRedo:
					case VSConstants.VSStd97CmdID.MultiLevelUndo:
					case VSConstants.VSStd97CmdID.MultiLevelUndoList:
					case VSConstants.VSStd97CmdID.MultiLevelRedoList:
						{
							// QueryUndoRedoCommandStatus always enables the two list commands.
							prgCmds[0].cmdf = (uint) QueryUndoRedoCommandStatus(cmd);
							return VSConstants.S_OK;
						}
				}
			}
			else if (pguidCmdGroup == Guids.guidARCmdSet)
			{
				// E_NOTIMPL means the ID is not a custom combo or layout command, so the general
				// mapping is tried.
				var qres = QueryCustomCommandStatus(prgCmds);
				if (qres == VSConstants.S_OK)
					return qres;
			}

			var action = ReverseMap(new CommandID(pguidCmdGroup, (int) prgCmds[0].cmdID));

			if (action == null)
				return (int) Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
			uint cmdf = (uint) OLECMDF.OLECMDF_SUPPORTED;
			if (QueryActionEnabled(action.Value))
				cmdf |= (uint) OLECMDF.OLECMDF_ENABLED;
			if (QueryActionChecked(action.Value))
				cmdf |= (uint) OLECMDF.OLECMDF_LATCHED;
			if (!QueryActionVisible(action.Value))
				cmdf |= (uint) OLECMDF.OLECMDF_INVISIBLE;
			prgCmds[0].cmdf = cmdf;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Save commands first end any in-place edit, then continue to the action mapping like
		/// unlisted commands. Find does nothing on the Preview tab. Undo and redo commands go to
		/// ProcessUndoRedoCommand.
		/// </summary>
		int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			if (pguidCmdGroup == guidVSStd97)
			{
				var cmd = (VSConstants.VSStd97CmdID) (int) nCmdID;
				switch (cmd)
				{
					case VSConstants.VSStd97CmdID.SaveSolution:
					case VSConstants.VSStd97CmdID.SaveProjectItemAs:
					case VSConstants.VSStd97CmdID.SaveProjectItem:
						{
							((IARDesignerService) this).ExitEditModeImmediately();
							break;
						}

					case VSConstants.VSStd97CmdID.Find:
						{
							if (ActiveTab == DesignerTab.Preview)
							{
								return VSConstants.S_OK;
							}

							break;
						}

					case VSConstants.VSStd97CmdID.Redo:
					case VSConstants.VSStd97CmdID.MultiLevelRedo:
					case VSConstants.VSStd97CmdID.Undo:
					case VSConstants.VSStd97CmdID.MultiLevelUndo:
					case VSConstants.VSStd97CmdID.MultiLevelUndoList:
					case VSConstants.VSStd97CmdID.MultiLevelRedoList:
					{
						return ProcessUndoRedoCommand(cmd, pvaIn, pvaOut);
					}
				}
			}

			if (pguidCmdGroup == Guids.guidARCmdSet)
			{
				var qres = ProcessCustomCommand(nCmdID, pvaIn, pvaOut);
				if (qres == VSConstants.S_OK)
					return qres;
			}

			var action = ReverseMap(new CommandID(pguidCmdGroup, (int) nCmdID));
			if (action == null)
				return (int) Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;

			ExecuteAction(action.Value);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Starts from SUPPORTED. Font name and font size share the enabled state of
		/// FormatFontName, and the layout commands are enabled only on the designer tab. Unknown
		/// IDs return E_NOTIMPL so the caller can fall back.
		/// </summary>
		private int QueryCustomCommandStatus(OLECMD[] prgCmds)
		{
			prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
			DesignerAction action;

			switch (prgCmds[0].cmdID)
			{
				case (int) ArReportCommands.CmdIdFontName:
				case (int) ArReportCommands.CmdIdFontSize:
					action = DesignerAction.FormatFontName;
					break;
				case (int) ArReportCommands.CmdIdStyle:
					action = DesignerAction.FormatStyle;
					break;
				case (int) ArReportCommands.CmdIdZoom:
					action = DesignerAction.ZoomValue;
					break;
				case (int) ArReportCommands.CmdIdSaveLayout:
				case (int) ArReportCommands.CmdIdLoadLayout:
				{
					if (ActiveTab == DesignerTab.Designer)
						prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
					return VSConstants.S_OK;
				}
				default:
					return VSConstants.E_NOTIMPL;
			}

			if (QueryActionEnabled(action))
				prgCmds[0].cmdf |= (uint) OLECMDF.OLECMDF_ENABLED;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Each combo ID sets or reads its current value through ProcessInOutCommand, and its
		/// matching Get ID fills the drop-down list through ProcessFillCommand. The style list is
		/// filled only when the host offers IVsPackageIntegration; otherwise S_OK is returned with
		/// no output.
		/// </summary>
		private int ProcessCustomCommand(uint cmdId, IntPtr vaIn, IntPtr vaOut)
		{
			switch (cmdId)
			{
				case (int) ArReportCommands.CmdIdFontName:
					ProcessInOutCommand(vaIn, vaOut,
						() => (string)((IARDesignerService)this).QueryActionValue(DesignerAction.FormatFontName),
						s => ExecuteAction(DesignerAction.FormatFontName, s));
					break;
				case (int) ArReportCommands.CmdIdFontNameGet:
					ProcessFillCommand(() => ReportDesigner.VsPackageIntegrationService.FontNames, vaOut);
					break;
				case (int) ArReportCommands.CmdIdFontSize:
					ProcessInOutCommand(vaIn, vaOut, () =>
						(string)((IARDesignerService)this).QueryActionValue(DesignerAction.FormatFontSize),
						s => ExecuteAction(DesignerAction.FormatFontSize, s));
					break;
				case (int) ArReportCommands.CmdIdFontSizeGet:
					ProcessFillCommand(() => ReportDesigner.VsPackageIntegrationService.FontSizeArray, vaOut);
					break;
				case (int) ArReportCommands.CmdIdStyle:
					ProcessInOutCommand(
						vaIn,
						vaOut,
						() =>
							(string)((IARDesignerService)this).QueryActionValue(DesignerAction.FormatStyle),
						s => ExecuteAction(DesignerAction.FormatStyle, s));
					break;
				case (int) ArReportCommands.CmdIdStyleGet:
					if (DesignerHost.GetService(typeof(IVsPackageIntegration)) is IVsPackageIntegration vsPackageIntegration)
						ProcessFillCommand(vsPackageIntegration.GetStyleSheets, vaOut);
					break;
				case (int) ArReportCommands.CmdIdZoom:
					ProcessInOutCommand(vaIn, vaOut, () =>
						(string)((IARDesignerService)this).QueryActionValue(DesignerAction.ZoomValue),
						s => ExecuteAction(DesignerAction.ZoomValue, s));
					break;
				case (int) ArReportCommands.CmdIdZoomGet:
					ProcessFillCommand(() => ReportDesigner.VsPackageIntegrationService.ZoomLevels, vaOut);
					break;
				case (int) ArReportCommands.CmdIdLoadLayout:
					((IARDesignerService)this).LoadLayout();
					return VSConstants.S_OK;
				case (int) ArReportCommands.CmdIdSaveLayout:
					((IARDesignerService)this).SaveLayout();
					return VSConstants.S_OK;
				default:
					return VSConstants.E_NOTIMPL;
			}

			return VSConstants.S_OK;
		}

		/// <summary>
		/// A non-empty string input is applied first, then the current value is written to the
		/// output, so a single call can set a value and report it back. For example, "12" for font
		/// size is applied, then read back.
		/// </summary>
		private static void ProcessInOutCommand(IntPtr vaIn, IntPtr vaOut, Func<string> getter, Action<string> setter)
		{
			if (vaIn != IntPtr.Zero)
			{
				if (Marshal.GetObjectForNativeVariant(vaIn) is string str)
					if (!string.IsNullOrEmpty(str))
						setter(str);
			}

			if (vaOut != IntPtr.Zero)
				Marshal.GetNativeVariantForObject(getter(), vaOut);
		}

		/// <summary>
		/// A null list leaves vaOut untouched.
		/// </summary>
		private static void ProcessFillCommand(Func<string[]> getter, IntPtr vaOut)
		{
			var strArray = getter();
			if (strArray != null)
				Marshal.GetNativeVariantForObject(strArray, vaOut);
		}

		/// <summary>
		/// Redo and undo follow their designer actions' enabled state; every other ID passed in is
		/// always enabled.
		/// </summary>
		private OLECMDF QueryUndoRedoCommandStatus(VSConstants.VSStd97CmdID id)
		{
			var cmdF = (OLECMDF) OLECMDF.OLECMDF_SUPPORTED;
			switch (id)
			{
				case VSConstants.VSStd97CmdID.Redo:
				case VSConstants.VSStd97CmdID.MultiLevelRedo:
					if (QueryActionEnabled(DesignerAction.EditRedo))
						cmdF |= (OLECMDF) OLECMDF.OLECMDF_ENABLED;
					break;
				case VSConstants.VSStd97CmdID.Undo:
				case VSConstants.VSStd97CmdID.MultiLevelUndo:
					if (QueryActionEnabled(DesignerAction.EditUndo))
						cmdF |= (OLECMDF) OLECMDF.OLECMDF_ENABLED;
					break;
				default:
					cmdF |= (OLECMDF) OLECMDF.OLECMDF_ENABLED;
					break;
			}

			return cmdF;
		}

		/// <summary>
		/// The names are read at indexes 0 to count-1, then reversed before marshaling; for three
		/// entries, [n0, n1, n2] goes out as [n2, n1, n0]. Multi-level undo and redo repeat the
		/// action the number of times given in vaIn, default 1; zero or a negative count runs
		/// nothing.
		/// </summary>
		private int ProcessUndoRedoCommand(VSConstants.VSStd97CmdID cmdId, IntPtr vaIn, IntPtr vaOut)
		{
			switch (cmdId)
			{
				case VSConstants.VSStd97CmdID.MultiLevelUndoList:
					var undos = new string[UndoManager.UndoCount];
					for (int i = 0; i < UndoManager.UndoCount; ++i)
					{
						undos[i] = UndoManager.GetUndoName(i);
					}

					Array.Reverse(undos);
					Marshal.GetNativeVariantForObject(undos, vaOut);
					break;

				case VSConstants.VSStd97CmdID.MultiLevelRedoList:
					var redos = new string[UndoManager.RedoCount];
					for (int i = 0; i < UndoManager.RedoCount; ++i)
					{
						redos[i] = UndoManager.GetRedoName(i);
					}

					Array.Reverse(redos);
					Marshal.GetNativeVariantForObject(redos, vaOut);
					break;

				case VSConstants.VSStd97CmdID.Redo:
					ExecuteAction(DesignerAction.EditRedo);
					break;

				case VSConstants.VSStd97CmdID.Undo:
					ExecuteAction(DesignerAction.EditUndo);
					break;

				case VSConstants.VSStd97CmdID.MultiLevelRedo:
				case VSConstants.VSStd97CmdID.MultiLevelUndo:
					{
						int nTimes = 1;
						if (vaIn != IntPtr.Zero)
							nTimes = (int) Marshal.GetObjectForNativeVariant(vaIn);
						while (nTimes-- > 0)
						{
							ExecuteAction((cmdId == VSConstants.VSStd97CmdID.MultiLevelUndo)
								? DesignerAction.EditUndo
								: DesignerAction.EditRedo);
						}

						// success
						break;
					}
			}

			return VSConstants.S_OK;
		}

		int IVsDeferredDocView.get_CmdUIGuid(out Guid pGuidCmdId)
		{
			pGuidCmdId = GuidList.guidEditorFactory;
			return VSConstants.S_OK;
		}

		[EnvironmentPermission(SecurityAction.Demand)]
		int IVsDeferredDocView.get_DocView(out IntPtr ppUnkDocView)
		{
			// Marshal.GetIUnknownForObject adds a reference, which the caller owns.
			ppUnkDocView = Marshal.GetIUnknownForObject(this);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The code view selects the script tab, and any other GUID selects the designer tab.
		/// </summary>
		int IVsMultiViewDocumentView.ActivateLogicalView(ref Guid rguidLogicalView)
		{
			SetScriptTabActive(rguidLogicalView == VSConstants.LOGVIEWID_Code);

			return VSConstants.S_OK;
		}

		int IVsMultiViewDocumentView.GetActiveLogicalView(out Guid pguidLogicalView)
		{
			pguidLogicalView = IsScriptTabActive ? VSConstants.LOGVIEWID_Code : VSConstants.LOGVIEWID_Designer;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The designer view is active unless the script tab is showing; an unrecognized view GUID
		/// is reported as active.
		/// </summary>
		int IVsMultiViewDocumentView.IsLogicalViewActive(ref Guid rguidLogicalView, out int pIsActive)
		{
			if (VSConstants.LOGVIEWID_Designer == rguidLogicalView)
				pIsActive = IsScriptTabActive ? 0 : 1;
			else if (rguidLogicalView == VSConstants.LOGVIEWID_Code)
				pIsActive = IsScriptTabActive ? 1 : 0;
			else
				pIsActive = 1;
			return VSConstants.S_OK;
		}

		private bool IsScriptTabActive => ActiveTab == DesignerTab.Script;

		/// <summary>
		/// Returns 0 (S_OK) when the data object carries a ToolboxItem, and 1 (S_FALSE) otherwise.
		/// </summary>
		int IVsToolboxUser.IsSupported(Microsoft.VisualStudio.OLE.Interop.IDataObject dataObject)
		{
			return new OleDataObject(dataObject).GetDataPresent(typeof(ToolboxItem))
				? 0
				: 1;
		}

		/// <summary>
		/// Passes the item to the root designer's IToolboxUser inside a system-aware DPI scope.
		/// Returns 1 when the item cannot be extracted or the root designer is not a toolbox user,
		/// and 0 when no toolbox item is present at all.
		/// </summary>
		int IVsToolboxUser.ItemPicked(Microsoft.VisualStudio.OLE.Interop.IDataObject dataObject)
		{
			var oleDataObject = new OleDataObject(dataObject);
			if (oleDataObject.GetDataPresent(typeof(ToolboxItem)))
			{
				if (!(oleDataObject.GetData(typeof(ToolboxItem)) is ToolboxItem toolboxItem))
					return 1;
				
				if(!(DesignerHost.GetDesigner(DesignerHost.RootComponent) is IToolboxUser toolboxUser))
					return 1;

				((ICodeDomPackageService)_packageService)
					.RunInSystemAwareDpiScope(() => toolboxUser.ToolPicked(toolboxItem));
			}

			return 0;
		}

		int IVsWindowPane.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			_vsServiceProvider = new ServiceProvider(psp);
			// The shared error list provider is built on the provider of the first pane sited.
			if (__errorListProvider == null)
				__errorListProvider = new ErrorListProvider(_vsServiceProvider);
			InitializeToolBoxService();
			InitializeReportResourceProviderService();
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Removes the toolbox tabs, ignoring failures for each tab, pumps pending messages, then
		/// disposes. An ObjectDisposedException is ignored, so closing still reports S_OK.
		/// </summary>
		int IVsWindowPane.ClosePane()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			// Clear the tabs added to the toolbox
			if (GetService(typeof(SVsToolbox)) is IVsToolbox vsToolbox)
			{
				foreach (string tab in ArVsPackage20.ToolboxCategories)
				{
					try
					{
						vsToolbox.RemoveTab(tab);
					}
					catch
					{
					}
				}
			}

			try
			{
				Application.DoEvents();
			}
			catch
			{
			}

			try
			{
				Dispose(true);
			}
			catch (ObjectDisposedException)
			{
			}
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Runs WinForms preprocessing on the first message. S_OK means it was consumed, and 1
		/// (S_FALSE) leaves it for the shell; a null or empty array returns 1 at once.
		/// </summary>
		int IVsWindowPane.TranslateAccelerator(MSG[] lpmsg)
		{
			if (lpmsg == null || lpmsg.Length == 0)
				return 1;
			var msg = Message.Create(lpmsg[0].hwnd, (int)lpmsg[0].message, lpmsg[0].wParam, lpmsg[0].lParam);
			return PreProcessControlMessage(ref msg) == PreProcessControlState.MessageProcessed
				? VSConstants.S_OK
				: 1;
		}

		/// <summary>
		/// View state is neither saved nor restored.
		/// </summary>
		int IVsWindowPane.SaveViewState(IStream pStream) => VSConstants.S_OK;

		int IVsWindowPane.LoadViewState(IStream pStream) => VSConstants.S_OK;

		/// <summary>
		/// Reports the control's current size; an empty array is left unchanged.
		/// </summary>
		int IVsWindowPane.GetDefaultSize(Microsoft.VisualStudio.OLE.Interop.SIZE[] pSize)
		{
			if (pSize.Length >= 1)
			{
				pSize[0].cx = Size.Width;
				pSize[0].cy = Size.Height;
			}

			return VSConstants.S_OK;
		}


		/// <summary>
		/// Loads the report and parents the control into the shell window. An XML error becomes an
		/// Error List task, and the pane is still created. The size is cx - x by cy - y; for
		/// example, x=10, cx=800 gives a width of 790.
		/// </summary>
		int IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			// The change subscription and OnReportChanged are attached before loading, so a file
			// fixed in the text view after a failed load still gets designer edits written back.
			AdviseTextLinesEvents(true);
			ReportChanged += OnReportChanged;
			try
			{
				LoadFromText();
			}
			catch (XmlException xmlException)
			{
				ProcessXmlException(xmlException);
			}

			Win32Methods.SetParent(Handle, hwndParent);
			hwnd = Handle;
			Size = new Size(cx - x, cy - y);
			return VSConstants.S_OK;
		}
	}
}
