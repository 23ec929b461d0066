/*
 * Backs the public designer control API by routing report creation, loading, saving, zoom and
 * action queries to the engine object held in _impl. That object is one of two kinds:
 * ActionCommandHandler for section reports or DesignerController for page and RDL reports.
 * SwitchImpl picks the kind before any load or new-report step. The usual order is to switch the
 * engine, load or create the report, refresh the toolbox, then raise OnLayoutChanged, which
 * refreshes toolbox categories again for load and clear. Input events from inner controls are
 * re-raised through the base UserControl handlers, and property grid and toolbox services are
 * registered in the shared service container.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Viewer.Common.Model;
using SectionReport = GrapeCity.ActiveReports.SectionReport;
using Path = System.IO.Path;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// ActiveReports Visual Studio Report Designer IDE.
	/// </summary>
	[LicenseProvider(typeof(ActiveReportsLicenseProvider))]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.Designer.bmp")]
	[LocalizedDescription("Desc_Designer")]
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		#region Properties

		/// <summary>
		/// Raises PageReportDesignerAllowedActionsChanged only when the new value differs, so
		/// assigning the same flags twice notifies listeners once.
		/// </summary>
		private void SetPageReportDesignerActions(PageReportDesignerActions a)
		{
			if (_pageReportDesignerAllowedActions != a)
			{
				_pageReportDesignerAllowedActions = a;
				OnPageReportDesignerAllowedActionsChanged(this);
			}
		}

		/// <summary>
		/// The mode is always stored in the field, even when no viewer is ready to take it yet.
		/// </summary>
		private void SetScrollingMode(ScrollingMode a)
		{
			_scrollingMode = a;
			// The root designer is checked against both the section designer and the page report
			// designer types, and the mode is pushed only into a viewer that is already
			// initialized.
			var designer = _host.GetDesigner(_host.RootComponent);
			if (designer is ReportDesigner ard &&
				ard.IsReportViewerInitialized)
			{
				ard.ReportViewer.ScrollingMode = a;
			}
			if (designer is ReportDefinitionDesigner ddr)
			{
				if (ddr.IsReportViewerInitialized)
					ddr.ReportViewer.ScrollingMode = a;
			}
		}

		#endregion

		#region Ctor, Dtor, Init

		internal event EventHandler ToolPanelChanged;
		/// <summary>
		/// Raises ToolPanelChanged with empty arguments; the sender is passed through unchanged.
		/// </summary>
		private void OnToolPanelChanged(object sender)
		{
			ToolPanelChanged?.Invoke(sender, EventArgs.Empty);
		}

		internal event EventHandler PageReportDesignerAllowedActionsChanged;
		private void OnPageReportDesignerAllowedActionsChanged(object sender)
		{
			PageReportDesignerAllowedActionsChanged?.Invoke(sender, EventArgs.Empty);
		}
		#endregion Ctor, Dtor

		#region Public methods

		[Browsable(false), DefaultValue(1.0f), LocalizedDescription("Desc_Designer_Zoom")]
		public float Zoom
		{
			get
			{
				// The engine reports zoom as a percent string; if ZoomLevels cannot parse it, the
				// getter falls back to 1, meaning 100%.
				if (
					!ZoomLevels.PercentToFloat(
						(string)QueryActionValue(DesignerAction.ZoomValue),
						out float zoom)
				) return 1;
				return zoom;
			}
			set
			{
				// The value is checked by ZoomLevels.Validate before it is converted to a percent
				// string and executed as the ZoomValue action on the current engine.
				ZoomLevels.Validate(value, "Zoom");
				ExecuteAction(
					DesignerAction.ZoomValue,
					ZoomLevels.FloatToPercent(value));
			}
		}

		/// <summary>
		/// The setting is saved before the early returns, so it is kept even when there is no
		/// section design view or Detail title item to update.
		/// </summary>
		private void SetDataSourceIconVisibility(bool a)
		{
			if (_designerSettings.ShowDataSourceIcon == a)
				return;
			_designerSettings.ShowDataSourceIcon = a;

			var rd = GetReportDesignerView();
			if (rd == null)
				return;
			DesignSurfaceView dsv = rd.DesignSurfaceView;
			// Only the title item of the Detail section carries the data source icon; other
			// section titles are left untouched.
			var detItem = dsv.Items.OfType<SectionTitleSurface>().FirstOrDefault(e => e.Section is Detail);
			if (detItem == null)
				return;
			detItem.DisplayDataSourceIcon = a;

			// Invalidating the layout repaints the title item with or without the icon, and the
			// property grid is refreshed so the shown setting matches.
			dsv.InvalidateLayout();
			PropertyGrid?.Refresh();
		}

		/// <summary>
		/// Gets or sets a value indicating whether tabs are visible in design mode.
		/// </summary>
		[LocalizedDescription("Desc_Designer_ReportTabsVisible")]
		[Category("Appearance")]
		public bool ReportTabsVisible
		{
			get
			{
				return _areReportTabsVisible;
			}
			set
			{
				// With no host the assignment is dropped entirely, including the field, so the
				// getter keeps returning the old value.
				if (_host == null)
					return;
				if (value == _areReportTabsVisible)
					return;

				_areReportTabsVisible = value;
				_impl.SetReportTabsVisible(value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the tab panel is visible in design mode.
		/// </summary>
		[LocalizedDescription("Desc_Designer_ReportTabsPanelVisible")]
		public bool ReportTabsPanelVisible
		{
			get
			{
				return _areReportTabsPanelVisible;
			}
			set
			{
				// Unlike ReportTabsVisible there is no equality check, so the engine is told about
				// every assignment.
				_areReportTabsPanelVisible = value;
				_impl.SetReportTabsPanelVisible(value);
			}
		}

		/// <summary>
		/// Gets or sets the property that determines how many pages to show while rendering the report.
		/// </summary>
		[LocalizedDescription("Desc_Designer_PreviewPages")]
		public int PreviewPages
		{
			get { return DesignSettings.PreviewPages; }
			set
			{
				// The accepted range is 0 through 10000 inclusive; for example 10000 is stored,
				// while 10001 or -1 throws.
				if (value < 0 || value > 10000)
					throw new ArgumentOutOfRangeException("value", value,
						CommonResources.PreviewPagesOutOfRangeMessage);
				DesignSettings.PreviewPages = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that determinate if alert message will be show, when saving a report
		/// </summary>
		[LocalizedDescription("Desc_Designer_PromptUser")]
		public bool PromptUser
		{
			get
			{
				return DesignSettings.PromptUser;
			}
			set
			{
				DesignSettings.PromptUser = value;
			}
		}

		private ReportDesignerMain ReportDesignerMain
		{
			get
			{
				// Null whenever the current engine is the page report controller rather than the
				// section handler.
				return (_impl as Designer.ActionCommandHandler)?.ReportDesignerMain;
			}
		}

		public void DestroyComponent(IComponent component)
		{
			// Does nothing when no host exists; the root component can never be destroyed this way
			// and throws instead.
			if (_host != null)
			{
				if (component == _host.RootComponent)
				{
					throw new Exception(CommonResources.REMOVEROOTCOMPONENTERROR);
				}
				_host.DestroyComponent(component);
			}
		}

		/// <summary>
		/// Set report to new instance
		/// </summary>
		public void NewReport()
		{
			NewReport(DesignerReportType.Section);
		}

		/// <summary>
		/// The optional control b has its drawing suspended while the engine switches and the
		/// report is rebuilt; the finally block resumes drawing even if a step throws.
		/// </summary>
		internal void NewReport(DesignerReportType a, Control b)
		{
			try
			{
				b?.SuspendDrawing();
				SwitchImpl(
					GetDesignerEngine(a));
				_impl.NewReport(a);
				// After the new report is created, the mouse mode is reset to selection and the
				// toolbox is refreshed for the new engine.
				ExecuteAction(DesignerAction.MouseModeSelect, null);
				_impl.UpdateToolbox();
				// Goes through the Zoom setter, which runs ZoomValue on _impl, so it has to come
				// after SwitchImpl has installed the new engine.
				Zoom = 1;
				((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportClear);
			}
			finally
			{
				b?.ResumeDrawing();
			}
		}

		/// <summary>
		/// Set report to new instance
		/// </summary>
		/// <param name="type">Type of the new report</param>
		public void NewReport(DesignerReportType type)
		{
			NewReport(type, null);
		}

		/// <summary>
		/// Set report to a new instance and launch the data source wizard if requested.
		/// </summary>
		/// <param name="type">Type of the new report</param>
		/// <param name="launchDataSourceWizard">
		/// True to launch the data source wizard; otherwise, false
		/// </param>
		public void NewReport(DesignerReportType type, bool launchDataSourceWizard)
		{
			// The wizard runs only after the new report exists, so the data sources it creates are
			// attached to that report.
			NewReport(type, null);
			if (launchDataSourceWizard)
				RunDataWizard();
		}

		/// <summary>
		/// Gets or sets a value indicating whether to launch the Toolbox Data Wizard while
		/// loading a report.
		/// </summary>
		[Obsolete]
		[Browsable(false)]
		public bool LaunchDataSourceWizard
		{
			get
			{
				return false;
			}
			set
			{
				_launchDataSourceWizard = value;
			}
		}

		private static DesignerEngine GetDesignerEngine(DesignerReportType a)
		{
			// Section maps to the Ar engine; every other report type maps to Ddr.
			return
				a == DesignerReportType.Section ?
					DesignerEngine.Ar : DesignerEngine.Ddr;
		}

		/// <summary>
		/// A new engine is built only when the current one is of the other kind, so repeated
		/// requests for the same kind keep the existing _impl and its report.
		/// </summary>
		private void SwitchImpl(DesignerEngine a)
		{
			DesignerHostBase b = null;
			switch (a)
			{
				case DesignerEngine.Ar:
					if (!(_impl is Designer.ActionCommandHandler))
						b = new Designer.ActionCommandHandler(this, _designerSettings);
					break;
				case DesignerEngine.Ddr:
					if (!(_impl is Designer.DesignerController))
					{
						// Reloads raised by the page report controller clear the resolved
						// credential cache.
						b = new Designer.DesignerController(this, _designerSettings);
						((Designer.DesignerController)b).ReloadReportEvent +=
							new Action(
								CleanResolvedCredentialCache);
					}
					break;
			}
			if (b != null)
			{
				// After the old host is destroyed, a blocking full collection, pending finalizers
				// and queued window messages all run before the new engine is installed on the
				// Designer tab.
				DestroyHost();

				GC.Collect();
				GC.WaitForPendingFinalizers();
				Application.DoEvents();

				b.ActiveTab = DesignerTab.Designer;
				_impl = b;
			}
			// Raised on every call, including when the engine kind did not change.
			reportTypeChangedHandler?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// Attaches an existing section report object directly: null throws, the report is marked
		/// as not a master report, and undo history and the dirty flag are cleared so it starts out
		/// unmodified.
		/// </summary>
		private void NewReport(SectionReport a)
		{
			if (a == null)
				throw new ArgumentException("Report is null");
			SwitchImpl(DesignerEngine.Ar);
			CreateDesignerHost(new EndUserDesignerLoader(a));
			a.MasterReport = false;
			UndoManager.Clear();
			IsDirty = false;
			((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportClear);
		}

		/// <summary>
		/// Load a report from filesystem.
		/// </summary>
		/// <param name="fileInfo">FileInfo object that contains file path.</param>
		public void LoadReport(FileInfo fileInfo)
		{
			// The engine is chosen from the file extension alone; for example a.RDLX gives
			// ".RDLX", which matches case-insensitively and selects Ddr, while ".rpx" selects Ar.
			SwitchImpl(
				IsRdlxReport(fileInfo.Extension) ? DesignerEngine.Ddr : DesignerEngine.Ar);
			_impl.Load(fileInfo.FullName);
			_impl.UpdateToolbox();
			((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportLoad);
			// The credential cache is cleared after every file load so credentials resolved for
			// the previous report are not reused.
			CleanResolvedCredentialCache();
		}

		private static bool IsRdlxReport(string a)
		{
			// Path.GetExtension is applied to an extension string, which returns it unchanged, for
			// example ".rdlx-master" stays ".rdlx-master".
			return new[] { ".rdl", ".rdlx", ".rdlx-master" }.Contains(Path.GetExtension(a), StringComparer.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Load a report from a stream.
		/// </summary>
		/// <param name="stream">Stream to load the report from</param>
		[Obsolete("This method has been deprecated. Please, use LoadReport(XmlReader,DesignerReportType) method instead")]
		public void LoadReport(Stream stream)
		{
			Stream str = stream;
			bool isSeekableStreamCreated = false;

			// GetReportType reads ahead and then rewinds Position, so a stream that cannot seek is
			// first copied into memory.
			if (!stream.CanSeek)
			{
				str = GetSeekableStream(stream);
				isSeekableStreamCreated = true;
			}

			DesignerEngine reportType = GetReportType(str);
			SwitchImpl(reportType);
			_impl.Load(str);
			_impl.UpdateToolbox();
			// Only the in-memory copy is disposed here; the caller's stream stays open.
			if (isSeekableStreamCreated)
				str.Dispose();

			((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportLoad);
		}

		/// <summary>
		/// Copies everything from the current position in 10 KB chunks until Read returns 0, then
		/// rewinds the copy so loading starts at its first byte.
		/// </summary>
		private static Stream GetSeekableStream(Stream a)
		{
			var output = new MemoryStream();
			var bytes = new byte[10240];
			int numRead;
			while ((numRead = a.Read(bytes, 0, bytes.Length)) > 0)
			{
				output.Write(bytes, 0, numRead);
			}
			output.Position = 0;
			return output;
		}

		/// <summary>
		/// Sniffs only the first element: "Report" selects Ddr, "ActiveReportsLayout" selects Ar,
		/// and any other name, or no element at all, throws.
		/// </summary>
		private static DesignerEngine GetReportType(Stream a)
		{
			var p = a.Position;
			var r = XmlReader.Create(a);
			while (r.Read())
			{
				if (r.NodeType == XmlNodeType.Element)
				{
					// Position is restored before returning or throwing, so the engine's Load
					// reads the whole document rather than continuing after the reader's buffered
					// data.
					a.Position = p;
					if (r.Name == "Report")
						return DesignerEngine.Ddr;
					if (r.Name == "ActiveReportsLayout")
						return DesignerEngine.Ar;
					throw new InvalidOperationException("Load failure: unknown report format");
				}
			}
			a.Position = p;
			throw new InvalidOperationException("Load failure: unknown report format");
		}

		/// <summary>
		/// Loads the XML report definition from the specified stream.
		/// </summary>
		/// <param name="reader">XmlReader to load the report from.</param>
		/// <param name="type">
		/// Type of the report defined in XML. Should be either PageReport or Section
		/// </param>
		public void LoadReport(XmlReader reader, DesignerReportType type)
		{
			LoadReport(reader, type, null);
		}

		/// <summary>
		/// Loads the report definition from the specified XmlReader and report name
		/// </summary>
		/// <param name="reportName">The name of the report to be loaded from multi report</param>
		public void LoadReport(XmlReader reader, DesignerReportType type, string reportName)
		{
			string docPath = string.Empty;
			if (reader.BaseURI.StartsWith("file:///"))
			{
				docPath = reader.BaseURI.Substring("file:///".Length);
			}
			LoadReport(reader, type, docPath, reportName);
		}

		// This method is left to save the api compatibility
		protected void LoadReport(XmlReader reader, DesignerReportType type, string docPath, string reportName = null)
		{
			LoadReport(reader, GetDesignerEngine(type), docPath, reportName);
		}

		internal void LoadReport(
			XmlReader a,
			DesignerEngine b, string c, string d = null)
		{
			// A null reader is ignored before any engine switch, so the current report stays
			// loaded.
			if (a == null)
				return;
			SwitchImpl(b);
			_impl.Load(a, c, d);
			_impl.UpdateToolbox();
			((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportLoad);
		}

		/// <summary>
		/// Saves a report to the filesystem.
		/// </summary>
		/// <param name="file">FileInfo of the report file.</param>
		public void SaveReport(FileInfo file)
		{
			try
			{
				// The loader is flushed before the engine writes the file. A missing master report
				// is shown as an error through the UI service instead of propagating, while other
				// exceptions still reach the caller.
				_loader.Flush();
				_impl.SaveReport(file.FullName);
			}
			catch (MasterReportNotFoundException)
			{
				(_hostingServiceContainer.GetService(typeof(IUIService)) as IUIService).ShowError(CommonResources.UnableToLoadMasterReportException);
			}
		}

		/// <summary>
		/// Run the Data Source Wizard to create the report's data sources.
		/// </summary>
		public void RunDataWizard()
		{
			_impl.RunDataWizard();
		}

		/// <summary>
		/// Saves the XML report definition to the specified stream.
		/// </summary>
		/// <param name="stream">XmlWriter to save the report to.</param>
		[Obsolete("This method has been deprecated. Please, use SaveReport(XmlWriter) method instead")]
		public void SaveReport(Stream stream)
		{
			_impl.SaveReport(stream);
		}

		/// <summary>
		/// Saves the XML report definition to the specified stream.
		/// </summary>
		/// <param name="writer">XmlWriter to save the report to.</param>
		public void SaveReport(XmlWriter writer)
		{
			// A null writer is ignored silently.
			if (writer == null)
				return;
			_impl.SaveReport(writer);
		}
		#endregion Public methods

		private void SetPropertyGrid(PropertyGrid a)
		{
			// Reference comparison skips reassigning the same grid; a null grid is stored but
			// nothing else is done with it.
			if (_propertyGrid == a)
				return;

			_propertyGrid = a;

			if (_propertyGrid != null)
			{
				if (!DesignMode)
				{
					// The grid is registered as a service and filled with the current selection
					// only at run time, not inside a design host.
					_hostingServiceContainer.AddService(typeof(PropertyGrid), _propertyGrid);
				}
				_propertyGrid.ToolbarVisible = true;

				if (!DesignMode)
				{
					OnProperties(this, EventArgs.Empty);
				}
			}
		}

		protected virtual void OnProperties(object sender, EventArgs e)
		{
			// _host itself must already exist, since it is dereferenced before any other check.
			if (_host.RootComponent == null || _propertyGrid is null || DesignMode)
				return;

			var selectionService = _host.RootComponent.Site.GetService(typeof(ISelectionService)) as ISelectionService;
			if (selectionService == null)
				return;
			var selectedComponents = selectionService.GetSelectedComponents();
			// Copies the selection service's components into the grid so it edits exactly what is
			// selected on the design surface.
			_propertyGrid.SelectedObjects = selectedComponents.Cast<object>().ToArray();
			_propertyGrid.Focus();
		}

		/// <summary>
		/// Handle Script Errors changes event
		/// </summary>
		/// <param name="errors">Script errors list</param>
		/// <param name="action">Action when user select error</param>
		protected virtual void HandleScriptErrorsChange(Exception[] errors, Action<Point> action)
		{
		}

		#region Toolbox service
		private void SetToolbox(IToolboxService a)
		{
			if (_toolboxService == a)
				return;

			// Null selects the shared default toolbox instance. The service is removed before
			// being added again because the container rejects a second registration for the same
			// type.
			_toolboxService = a == null ? ToolboxServiceInstance.Instance : a;
			_hostingServiceContainer.RemoveService(typeof(IToolboxService));
			_hostingServiceContainer.AddService(typeof(IToolboxService), _toolboxService);

			// Only a BaseToolbox is filled from the root designer and handed the host; other
			// toolbox services are just registered.
			if (_toolboxService is BaseToolbox bt)
			{
				InitToolbox();
				bt.DesignerHost = _host;
			}
		}

		internal virtual void InitToolbox()
		{
			// Dispatches on the root designer type; the section designer is also told whether OLE
			// objects are enabled.
			var v = _host.GetDesigner(_host.RootComponent);
			if (v is ReportDesigner)
				(v as ReportDesigner).InitializeToolbox(EnableOleObject);
			else
				if (v is ReportDefinitionDesigner)
					(v as ReportDefinitionDesigner).InitToolbox();
		}
		void IARDesignerService.InitToolbox()
		{
			InitToolbox();
		}
		#endregion

		#region Dynamic sender mouse events
		/// <summary>
		/// Translates the mouse point from the child control's client coordinates to this control's
		/// through screen coordinates; for example a child placed at (100,50) inside the designer
		/// turns (10,10) into (110,60).
		/// </summary>
		private MouseEventArgs GetMouseArgs(Control control, MouseEventArgs e)
		{
			Point localLocation = control.PointToScreen(new Point(e.X, e.Y));
			localLocation = PointToClient(localLocation);

			return new MouseEventArgs(e.Button, e.Clicks, localLocation.X, localLocation.Y, e.Delta);
		}
		void IARDesignerService.OnCallMouseDown(object sender, MouseEventArgs e)
		{
			// The inner-control handlers below re-raise input on the Designer itself, so
			// subscribers to its own mouse, key and drag events also see input from inner
			// controls.
			base.OnMouseDown(GetMouseArgs(sender as Control, e));
		}

		void IARDesignerService.OnCallMouseMove(object sender, MouseEventArgs e)
		{
			base.OnMouseMove(GetMouseArgs(sender as Control, e));
		}

		void IARDesignerService.OnCallMouseUp(object sender, MouseEventArgs e)
		{
			base.OnMouseUp(GetMouseArgs(sender as Control, e));
		}

		void IARDesignerService.OnCallMouseLeave(object sender, EventArgs e)
		{
			base.OnMouseLeave(e);
		}

		void IARDesignerService.OnCallMouseWheel(object sender, MouseEventArgs e)
		{
			base.OnMouseWheel(GetMouseArgs(sender as Control, e));
		}

		void IARDesignerService.OnCallMouseEnter(object sender, EventArgs e)
		{
			base.OnMouseEnter(e);
		}

		void IARDesignerService.OnCallMouseHover(object sender, EventArgs e)
		{
			base.OnMouseHover(e);
		}

		void IARDesignerService.OnCallMouseClick(object sender, MouseEventArgs e)
		{
			base.OnMouseClick(e);
		}

		void IARDesignerService.OnCallMouseCaptureChanged(object sender, EventArgs e)
		{
			base.OnMouseCaptureChanged(e);
		}

		void IARDesignerService.OnCallMouseDoubleClick(object sender, MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
		}

		void IARDesignerService.OnCallClick(object sender, EventArgs e)
		{
			base.OnClick(e);
		}

		void IARDesignerService.OnCallDoubleClick(object sender, EventArgs e)
		{
			base.OnDoubleClick(e);
		}

		void IARDesignerService.OnCallDragEnter(object sender, DragEventArgs e)
		{
			base.OnDragEnter(e);
		}

		void IARDesignerService.OnCallDragOver(object sender, DragEventArgs e)
		{
			base.OnDragOver(e);
		}

		void IARDesignerService.OnCallDragLeave(object sender, EventArgs e)
		{
			base.OnDragLeave(e);
		}

		void IARDesignerService.OnCallDragDrop(object sender, DragEventArgs e)
		{
			base.OnDragDrop(e);
		}

		void IARDesignerService.OnCallKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}

		void IARDesignerService.OnCallKeyUp(object sender, KeyEventArgs e)
		{
			base.OnKeyUp(e);
		}

		void IARDesignerService.OnCallKeyPress(object sender, KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
		}

		void IARDesignerService.OnCallValidating(object sender, CancelEventArgs e)
		{
			base.OnValidating(e);
		}

		void IARDesignerService.OnCallSizeChanged(object sender, EventArgs e)
		{
			base.OnSizeChanged(e);
		}

		void IARDesignerService.OnCallGiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			base.OnGiveFeedback(e);
		}
		#endregion

		#region verbs
		[LocalizedDescription("Desc_Designer_QueryActionChecked")]
		public bool QueryActionChecked(DesignerAction action)
		{
			return _impl.QueryActionChecked(action);
		}

		[LocalizedDescription("Desc_Designer_QueryActionEnabled")]
		public bool QueryActionEnabled(DesignerAction action)
		{
			// Unknown, NoAction and NewReport are reported enabled without asking the engine, so
			// creating a new report is available in any engine state.
			if (action == DesignerAction.Unknown ||
				action == DesignerAction.NoAction ||
				action == DesignerAction.NewReport
			) return true;
			return _impl.QueryActionEnabled(action);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal bool QueryActionVisible(DesignerAction action)
		{
			return _impl.QueryActionVisible(action);
		}

		object IARDesignerService.QueryActionValue(DesignerAction a)
		{
			return QueryActionValue(a);
		}

		internal object QueryActionValue(DesignerAction a)
		{
			return _impl.QueryActionValue(a);
		}
		#endregion

		void IARDesignerService.UpdateEUDToolBars()
		{
			_commandsStatus.InvalidateCommandsState();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static CommandID Map(DesignerAction action)
		{
			// The section handler's mapping is tried first; the page controller's mapping is used
			// only when the first returns null.
			return ActionCommandHandler.Map(action) ?? DesignerController.Map(action);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected static DesignerAction? ReverseMap(CommandID commandId)
		{
			return ActionCommandHandler.ReverseMap(commandId) ?? DesignerController.ReverseMap(commandId);
		}

		#region IDesignerService
		void IARDesignerService.OnContextMenuOpen(object sender, ContextMenuTypes contextMenuType, ref bool cancel)
		{
			var args = new ContextMenuOpenArgs(sender, contextMenuType);
			// cancel is changed only when someone subscribes; otherwise the caller's value stays
			// as it was.
			if (ContextMenuOpen != null)
			{
				ContextMenuOpen(this, args);
				cancel = args.Cancel;
			}
		}

		void IARDesignerService.OnLayoutChanged(LayoutChangeType layoutType)
		{
			var args = new LayoutChangedArgs(layoutType);
			// Subscribers are notified first; then, only for report load and clear, the toolbox
			// categories are ensured and the toolbox refreshed.
			LayoutChanged?.Invoke(this, args);
			if (_toolboxService != null && (
				layoutType == LayoutChangeType.ReportLoad ||
				layoutType == LayoutChangeType.ReportClear))
			{
				(_toolboxService as BaseToolbox)?.EnsureCategories();
				_toolboxService.Refresh();
			}
		}

		void IARDesignerService.OnScriptErrorsChanged(Exception[] exceptions)
		{
			// The navigation callback reaches the script editor only under the section engine;
			// under the page controller it does nothing.
			HandleScriptErrorsChange(exceptions, point => (_impl as Designer.ActionCommandHandler)?.ReportDesigner?.NavigateScript(point));
		}

		#endregion
	}
}
