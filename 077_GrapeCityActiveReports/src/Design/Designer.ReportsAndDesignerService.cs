/*
 * Hosts the report designer's public surface and switches between two designer engines. Section
 * reports use an ArReportImpl and every other report type uses a DdrReportImpl, chosen from the
 * DesignerReportType, the file extension or the root XML element. The active engine is held in
 * _impl, and most actions, loads and saves go through it. SwitchImpl must run before any load or
 * new report, because it rebuilds the IDIContainer and may tear down the current host. The
 * IARDesignerService members let the inner designers re-raise their mouse, keyboard and drag input
 * on this control, and turn layout, edit-mode and data-source notifications into this control's
 * public events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design
{
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		internal event EventHandler PageReportDesignerAllowedActionsChanged
		{
			add
			{
				// Lock-free subscribe: the new delegate list is built from a snapshot and swapped
				// in only if no other thread changed the field in between; otherwise the loop
				// retries with the value CompareExchange returned.
				var num = pageReportDesignerAllowedActionsChangedHandler;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = num;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					num = Interlocked.CompareExchange(ref pageReportDesignerAllowedActionsChangedHandler, value2, eventHandler2);
				}
				while (num != eventHandler2);
			}
			remove
			{
				// Same compare-and-swap retry loop as add, using Delegate.Remove so concurrent
				// subscribe and unsubscribe calls are not lost.
				var num = pageReportDesignerAllowedActionsChangedHandler;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = num;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					num = Interlocked.CompareExchange(ref pageReportDesignerAllowedActionsChangedHandler, value2, eventHandler2);
				}
				while (num != eventHandler2);
			}
		}

		private void OnPageReportDesignerAllowedActionsChanged(object a)
		{
			// Copied to a local so a handler removed on another thread after the null check cannot
			// cause a null invocation.
			var val = pageReportDesignerAllowedActionsChangedHandler;
			if (val == null)
			{
				return;
			}
			val(a, EventArgs.Empty);
		}

		[Browsable(false)]
		[DefaultValue(1f)]
		[DescriptionResource("Desc_Designer_Zoom")]
		public float Zoom
		{
			get
			{
				// The engine reports zoom as a percent string; if it cannot be parsed (for
				// example, no value yet), the property falls back to 100% (1f).
				if (!ZoomLevels.PercentToFloat((string)QueryActionValue(DesignerAction.ZoomValue), out var val))
				{
					return 1f;
				}
				return val;
			}
			set
			{
				// Validation runs before the action, so an invalid value throws and leaves the
				// current zoom unchanged.
				ZoomLevels.Validate(value, "Zoom");
				ExecuteAction(DesignerAction.ZoomValue, ZoomLevels.FloatToPercent(value));
			}
		}

		/// <summary>
		/// Raises PageReportDesignerAllowedActionsChanged only when the value actually differs.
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
		/// The mode is always stored; only a viewer that is already initialized is updated.
		/// </summary>
		private void SetScrollingMode(GrapeCity.Viewer.Common.Model.ScrollingMode a)
		{
			_scrollingMode = a;
			// The root designer may be of either engine type, and each exposes its own viewer, so
			// both type checks are made.
			var designer = _host.GetDesigner(_host.RootComponent);
			if (designer is ArDesigner.ReportDesigner.ReportDesigner ard && ard.IsReportViewerInitialized)
			{
				ard.ReportViewer.ScrollingMode = a;
			}
			if (designer is ReportDefinitionDesigner ddr && ddr.IsReportViewerInitialized)
			{
				ddr.ReportViewer.ScrollingMode = a;
			}
		}

		private void SetDataSourceIconVisibility(bool a)
		{
			// No-op when unchanged, which also skips the layout invalidation and property grid
			// refresh.
			if (_designerSettings.ShowDataSourceIcon == a)
			{
				return;
			}
			// The setting is stored before the view checks, so it still takes effect for a view
			// created later even when no view or Detail title exists now.
			_designerSettings.ShowDataSourceIcon = a;
			var val = GetReportDesignerView();
			if (val == null)
			{
				return;
			}
			var designSurfaceView = val.DesignSurfaceView;
			// Only the title surface of the first Detail section gets the icon flag; other section
			// titles are left alone.
			var val2 = (from e in designSurfaceView.Items.OfType<SectionTitleSurface>()
						where e.Section is Detail
						select e).FirstOrDefault();
			if (val2 == null)
			{
				return;
			}
			val2.DisplayDataSourceIcon = a;
			// Relayout is needed because showing or hiding the icon changes the title surface's
			// content.
			designSurfaceView.InvalidateLayout();
			if (PropertyGrid != null)
			{
				PropertyGrid.Refresh();
			}
		}

		[DescriptionResource("Desc_Designer_ReportTabsVisible")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool ReportTabsVisible
		{
			get
			{
				return _areReportTabsVisible;
			}
			set
			{
				// Before a host exists the assignment is ignored and the value is not stored, so
				// the property keeps its previous value.
				if (_host == null || value == _areReportTabsVisible)
				{
					return;
				}
				_areReportTabsVisible = value;
				_impl.SetReportTabsVisible(value);
			}
		}

		[DescriptionResource("Desc_Designer_ReportTabsPanelVisible")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool ReportTabsPanelVisible
		{
			get
			{
				return _areReportTabsPanelVisible;
			}
			set
			{
				_areReportTabsPanelVisible = value;
				_impl.SetReportTabsPanelVisible(value);
			}
		}

		[DescriptionResource("Desc_Designer_PreviewPages")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int PreviewPages
		{
			get
			{
				return DesignSettings.PreviewPages;
			}
			set
			{
				const int maxPreviewPages = 10000;
				// Accepts 0 through 10000 inclusive; for example 10000 is stored, while -1 or
				// 10001 throws.
				if (value is < 0 or > maxPreviewPages)
				{
					throw new ArgumentOutOfRangeException("value", value, CommonResources.PreviewPagesOutOfRangeMessage);
				}
				DesignSettings.PreviewPages = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DescriptionResource("Desc_Designer_PromptUser")]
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
				// Null when the Ddr engine is active.
				return (_impl as ArReportImpl)?.ReportDesignerMain;
			}
		}

		public void DestroyComponent(IComponent component)
		{
			if (_host != null)
			{
				// The root component cannot be destroyed through this path; all other components
				// go to the host.
				if (component == _host.RootComponent)
				{
					throw new Exception(CommonResources.REMOVEROOTCOMPONENTERROR);
				}
				_host.DestroyComponent(component);
			}
		}

		public void NewReport()
		{
			NewReport(DesignerReportType.Section);
		}

		internal void NewReport(DesignerReportType a, Control b)
		{
			try
			{
				if (b != null)
				{
					// Repainting of the supplied control is paused during the engine switch and
					// rebuild, and the finally block resumes it even if any step throws.
					DrawingHelper.SuspendDrawing(b);
				}
				// Must precede _impl.NewReport, since SwitchImpl may replace _impl with the other
				// engine.
				SwitchImpl(GetDesignerEngine(a));
				_impl.NewReport(a);
				ExecuteAction(DesignerAction.MouseModeSelect);
				_impl.UpdateToolbox();
				// Goes through the Zoom setter, so the new report starts at 100% via the ZoomValue
				// action.
				Zoom = 1f;
				((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportClear);
			}
			finally
			{
				if (b != null)
				{
					DrawingHelper.ResumeDrawing(b);
				}
			}
		}

		public void NewReport(DesignerReportType type)
		{
			NewReport(type, null);
		}

		public void NewReport(DesignerReportType type, bool launchDataSourceWizard)
		{
			NewReport(type, null);
			// The wizard runs only after the blank report and toolbox are in place.
			if (launchDataSourceWizard)
			{
				RunDataWizard();
			}
		}

		[Obsolete]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
			// Any type other than Section, including values added later, maps to the Ddr engine.
			if (a != DesignerReportType.Section)
			{
				return DesignerEngine.Ddr;
			}
			return DesignerEngine.Ar;
		}

		private void SwitchImpl(DesignerEngine a)
		{
			// A fresh IDIContainer is registered on every switch, even when the engine type stays
			// the same.
			if (_hostingServiceContainer.GetService(typeof(IDIContainer)) != null)
			{
				_hostingServiceContainer.RemoveService(typeof(IDIContainer));
				_hostingServiceContainer.AddService(typeof(IDIContainer), new DIContainer(null));
			}
			else
			{
				_hostingServiceContainer.AddService(typeof(IDIContainer), new DIContainer(null));
			}
			IReportDesignerView val = null;
			switch (a)
			{
			case DesignerEngine.Ar:
				// A new implementation is built only when the engine type changes; reloading
				// within the same engine reuses the existing _impl.
				if (!(_impl is ArReportImpl))
				{
					val = new ArReportImpl(this, _designerSettings);
				}
				break;
			case DesignerEngine.Ddr:
				if (!(_impl is DdrReportImpl))
				{
					// Reload events from the Ddr engine clear the resolved credential cache, as
					// LoadReport does after a file load.
					val = new DdrReportImpl(this, _designerSettings);
					((DdrReportImpl)val).ReloadReportEvent += CleanResolvedCredentialCache;
				}
				break;
			}
			if (val != null)
			{
				// The old host is torn down, a full collection runs, finalizers are awaited and
				// pending window messages are pumped, all before the new implementation is
				// installed and shown on its Designer tab.
				DestroyHost();
				GC.Collect();
				GC.WaitForPendingFinalizers();
				Application.DoEvents();
				val.ActiveTab = DesignerTab.Designer;
				_impl = val;
			}
			// Raised on every call, whether or not the engine actually changed.
			reportTypeChangedHandler?.Invoke(this, new EventArgs());
		}

		/// <exception cref="ArgumentException">The report is null.</exception>
		private void NewReport(SectionReport a)
		{
			if (a == null)
			{
				throw new ArgumentException("Report is null");
			}
			SwitchImpl(DesignerEngine.Ar);
			// The loader wraps the supplied report instance directly, and the report is then
			// marked as not being a master report.
			CreateDesignerHost(new EndUserDesignerLoader(a));
			a.MasterReport = false;
			// Undo history and the dirty flag are reset, so the loaded report starts as an
			// unmodified document.
			UndoManager.Clear();
			IsDirty = false;
			((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportClear);
		}

		public void LoadReport(FileInfo fileInfo)
		{
			// fileInfo.Extension is passed as-is; Path.GetExtension of ".rdlx" returns ".rdlx", so
			// the check still works on a bare extension.
			SwitchImpl(IsRdlxReport(fileInfo.Extension) ? DesignerEngine.Ddr : DesignerEngine.Ar);
			_impl.Load(fileInfo.FullName);
			_impl.UpdateToolbox();
			(_impl as ArReportImpl)?.ResolveControlsCredentials();
			((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportLoad);
			CleanResolvedCredentialCache();
		}

		private static bool IsRdlxReport(string a)
		{
			// Case-insensitive match, so "REPORT.RDLX" counts as a Ddr report; every other
			// extension, including none, uses the Ar engine.
			return new string[3] { ".rdl", ".rdlx", ".rdlx-master" }.Contains(Path.GetExtension(a), StringComparer.InvariantCultureIgnoreCase);
		}

		/// <param name="stream">Stream containing the data to load it into the report.</param>
		[Obsolete("This method has been deprecated. Please, use LoadReport(XmlReader,DesignerReportType) method instead")]
		public void LoadReport(Stream stream)
		{
			var stream2 = stream;
			var flag = false;
			// GetReportType reads ahead and then rewinds the stream, so a non-seekable stream is
			// first copied into memory.
			if (!stream.CanSeek)
			{
				stream2 = GetSeekableStream(stream);
				flag = true;
			}
			DesignerEngine reportType = GetReportType(stream2);
			SwitchImpl(reportType);
			_impl.Load(stream2);
			_impl.UpdateToolbox();
			// Only the copy this method made is disposed; the caller's stream stays open.
			if (flag)
			{
				stream2.Dispose();
			}
			((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportLoad);
		}

		private static Stream GetSeekableStream(Stream a)
		{
			var val = new MemoryStream();
			// Copies in 10240-byte chunks until Read returns 0; for example a 25000-byte source
			// arrives as 10240 + 10240 + 4520 if each read fills the buffer.
			var array = new byte[10240];
			int count;
			while ((count = a.Read(array, 0, array.Length)) > 0)
			{
				val.Write(array, 0, count);
			}
			// Rewound so the caller reads from the first byte.
			val.Position = 0L;
			return val;
		}

		private static DesignerEngine GetReportType(Stream a)
		{
			// The start position is saved so the engine can reparse the whole document after only
			// the root element is inspected.
			var position = a.Position;
			var val = XmlReader.Create(a);
			while (val.Read())
			{
				if (val.NodeType == XmlNodeType.Element)
				{
					// XmlReader may buffer past the root element, so the position is restored
					// explicitly before returning or throwing.
					a.Position = position;
					// Decided only by the first element: "Report" selects Ddr,
					// "ActiveReportsLayout" selects Ar, any other name throws.
					if (val.Name == "Report")
					{
						return DesignerEngine.Ddr;
					}
					if (val.Name == "ActiveReportsLayout")
					{
						return DesignerEngine.Ar;
					}
					throw new InvalidOperationException("Load failure: unknown report format");
				}
			}
			// Reached when the stream has no element at all (for example, empty or only a
			// declaration); the position is restored before throwing.
			a.Position = position;
			throw new InvalidOperationException("Load failure: unknown report format");
		}

		/// <summary>
		/// Loads a report defintion from a xml-reader with specific type of designer report
		/// </summary>
		/// <param name="reader">The reader instance to load a report from.</param>
		/// <param name="type">The type of current report to load</param>
		public void LoadReport(XmlReader reader, DesignerReportType type)
		{
			LoadReport(reader, type, null);
		}

		/// <summary>
		/// Loads a report defintion from a xml-reader with specific type of designer report
		/// </summary>
		/// <param name="reader">The reader instance to load a report from.</param>
		/// <param name="type">The type of current report to load</param>
		/// <param name="reportName">Report name</param>
		public void LoadReport(XmlReader reader, DesignerReportType type, string reportName)
		{
			var text = string.Empty;
			if (reader.BaseURI.StartsWith("file:///"))
			{
				text = reader.BaseURI.Substring("file:///".Length);
			}
			LoadReport(reader, type, text, reportName);
		}

		/// <summary>
		/// Loads a report defintion from a xml-reader with specific type of designer report
		/// </summary>
		/// <param name="reader">The reader instance to load a report from.</param>
		/// <param name="type">The type of current report to load</param>
		/// <param name="docPath">The name and path of the srx document</param>
		/// <param name="reportName">Report name</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected void LoadReport(XmlReader reader, DesignerReportType type, string docPath, string reportName = null)
		{
			LoadReport(reader, GetDesignerEngine(type), docPath, reportName);
		}

		internal void LoadReport(XmlReader a, DesignerEngine b, string c, string d = null)
		{
			// A null reader is ignored silently, leaving the current engine and report in place.
			if (a == null)
			{
				return;
			}
			SwitchImpl(b);
			_impl.Load(a, c, d);
			_impl.UpdateToolbox();
			((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportLoad);
		}

		public void SaveReport(FileInfo file)
		{
			try
			{
				// Pending designer changes are flushed into the document before it is written to
				// disk.
				_loader.Flush();
				_impl.SaveReport(file.FullName);
			}
			catch (MasterReportNotFoundException)
			{
				(_hostingServiceContainer.GetService(typeof(IUIService)) as IUIService).ShowError(CommonResources.UnableToLoadMasterReportException);
			}
		}

		public void RunDataWizard()
		{
			_impl.RunDataWizard();
		}

		[Obsolete("This method has been deprecated. Please use SaveReport(XmlWriter) method instead")]
		public void SaveReport(Stream stream)
		{
			_impl.SaveReport(stream);
		}

		public void SaveReport(XmlWriter writer)
		{
			// A null writer is ignored silently.
			if (writer == null)
			{
				return;
			}
			_impl.SaveReport(writer);
		}

		private void SetPropertyGrid(PropertyGrid a)
		{
			if (_propertyGrid == a)
			{
				return;
			}
			_propertyGrid = a;
			if (_propertyGrid != null)
			{
				// In design mode the container is left unchanged and no selection is pushed; the
				// toolbar is shown in both modes.
				if (!DesignMode)
				{
					// Remove before Add, since registering a service type that is already present
					// would fail.
					_hostingServiceContainer.RemoveService(typeof(PropertyGrid));
					_hostingServiceContainer.AddService(typeof(PropertyGrid), _propertyGrid);
				}
				_propertyGrid.ToolbarVisible = true;
				if (!DesignMode)
				{
					// Fills the newly attached grid with the current selection straight away.
					OnProperties(this, EventArgs.Empty);
				}
			}
		}

		/// <param name="sender">The source of the event</param>
		/// <param name="e">A <see cref="EventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnProperties(object sender, EventArgs e)
		{
			// Skipped when there is no report, no grid or in design mode; the selection service is
			// reached through the root component's site.
			if (_host.RootComponent == null || _propertyGrid == null || DesignMode)
			{
				return;
			}
			if (_host.RootComponent.Site.GetService(typeof(ISelectionService)) is not ISelectionService selectionService)
			{
				return;
			}
			var selectedComponents = selectionService.GetSelectedComponents();
			// Every selected component is shown, so a multi-selection shows the properties they
			// share.
			_propertyGrid.SelectedObjects = selectedComponents.Cast<object>().ToArray();
			_propertyGrid.Focus();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void HandleScriptErrorsChange(Exception[] errors, Action<Point> action)
		{
		}

		private void SetToolbox(IToolboxService a)
		{
			// The comparison is made before the null fallback, so passing null while the default
			// toolbox is active re-registers it.
			if (_toolboxService == a)
			{
				return;
			}
			_toolboxService = a ?? EudToolboxService.Instance;
			_hostingServiceContainer.RemoveService(typeof(IToolboxService));
			_hostingServiceContainer.AddService(typeof(IToolboxService), _toolboxService);
			if (_toolboxService is BaseToolbox val)
			{
				// Only BaseToolbox-derived toolboxes are populated by the root designer and bound
				// to the host; other IToolboxService implementations are only registered.
				InitToolbox();
				val.DesignerHost = _host;
			}
		}

		internal virtual void InitToolbox()
		{
			// Each engine's root designer fills the toolbox in its own way; for any other designer
			// type nothing is done.
			var designer = _host.GetDesigner(_host.RootComponent);
			if (designer is ArDesigner.ReportDesigner.ReportDesigner reportDesigner)
			{
				reportDesigner.InitializeToolbox(EnableOleObject);
			}
			else if (designer is ReportDefinitionDesigner reportDefinitionDesigner)
			{
				reportDefinitionDesigner.InitToolbox();
			}
		}

		void IARDesignerService.InitToolbox()
		{
			InitToolbox();
		}

		private MouseEventArgs GetMouseArgs(Control a, MouseEventArgs b)
		{
			// Converts a point from the inner control's client space to this control's: via screen
			// coordinates, then back to this control's client space.
			var screen = a.PointToScreen(new Point(b.X, b.Y));
			screen = PointToClient(screen);
			return new MouseEventArgs(b.Button, b.Clicks, screen.X, screen.Y, b.Delta);
		}

		void IARDesignerService.OnCallMouseDown(object a, MouseEventArgs b)
		{
			// Inner designer input is re-raised as this control's own event so subscribers to
			// Designer see it; positions are translated where the arguments carry them.
			base.OnMouseDown(GetMouseArgs(a as Control, b));
		}

		void IARDesignerService.OnCallMouseMove(object a, MouseEventArgs b)
		{
			base.OnMouseMove(GetMouseArgs(a as Control, b));
		}

		void IARDesignerService.OnCallMouseUp(object a, MouseEventArgs b)
		{
			base.OnMouseUp(GetMouseArgs(a as Control, b));
		}

		void IARDesignerService.OnCallMouseLeave(object a, EventArgs b)
		{
			base.OnMouseLeave(b);
		}

		void IARDesignerService.OnCallMouseWheel(object a, MouseEventArgs b)
		{
			base.OnMouseWheel(GetMouseArgs(a as Control, b));
		}

		void IARDesignerService.OnCallMouseEnter(object a, EventArgs b)
		{
			base.OnMouseEnter(b);
		}

		void IARDesignerService.OnCallMouseHover(object a, EventArgs b)
		{
			base.OnMouseHover(b);
		}

		void IARDesignerService.OnCallMouseClick(object a, MouseEventArgs b)
		{
			// The arguments are passed unchanged, so their X and Y stay relative to the control
			// that sent them.
			base.OnMouseClick(b);
		}

		void IARDesignerService.OnCallMouseCaptureChanged(object a, EventArgs b)
		{
			base.OnMouseCaptureChanged(b);
		}

		void IARDesignerService.OnCallMouseDoubleClick(object a, MouseEventArgs b)
		{
			base.OnMouseDoubleClick(b);
		}

		void IARDesignerService.OnCallClick(object a, EventArgs b)
		{
			base.OnClick(b);
		}

		void IARDesignerService.OnCallDoubleClick(object a, EventArgs b)
		{
			base.OnDoubleClick(b);
		}

		void IARDesignerService.OnCallDragEnter(object a, DragEventArgs b)
		{
			base.OnDragEnter(b);
		}

		void IARDesignerService.OnCallDragOver(object a, DragEventArgs b)
		{
			base.OnDragOver(b);
		}

		void IARDesignerService.OnCallDragLeave(object a, EventArgs b)
		{
			base.OnDragLeave(b);
		}

		void IARDesignerService.OnCallDragDrop(object a, DragEventArgs b)
		{
			base.OnDragDrop(b);
		}

		void IARDesignerService.OnCallKeyDown(object a, KeyEventArgs b)
		{
			base.OnKeyDown(b);
		}

		void IARDesignerService.OnCallKeyUp(object a, KeyEventArgs b)
		{
			base.OnKeyUp(b);
		}

		void IARDesignerService.OnCallKeyPress(object a, KeyPressEventArgs b)
		{
			base.OnKeyPress(b);
		}

		void IARDesignerService.OnCallValidating(object a, CancelEventArgs b)
		{
			base.OnValidating(b);
		}

		void IARDesignerService.OnCallSizeChanged(object a, EventArgs b)
		{
			base.OnSizeChanged(b);
		}

		void IARDesignerService.OnCallGiveFeedback(object a, GiveFeedbackEventArgs b)
		{
			base.OnGiveFeedback(b);
		}

		/// <returns>Bool value</returns>
		[DescriptionResource("Desc_Designer_QueryActionChecked")]
		public bool QueryActionChecked(DesignerAction action)
		{
			return _impl.QueryActionChecked(action);
		}

		/// <returns>Bool value</returns>
		[DescriptionResource("Desc_Designer_QueryActionEnabled")]
		public bool QueryActionEnabled(DesignerAction action)
		{
			// Actions with enum values 0 and 1, plus NewReport, are always enabled without asking
			// the engine; the uint cast keeps negative values out of that range.
			if ((uint)(int)action <= 1u || action == DesignerAction.NewReport)
			{
				return true;
			}
			return _impl.QueryActionEnabled(action);
		}

		/// <returns>Bool value</returns>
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

		void IARDesignerService.UpdateEUDToolBars()
		{
			_commandsStatus.InvalidateCommandsState();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static CommandID Map(DesignerAction action)
		{
			// Tries the section engine's table first and uses the Ddr table only when it has no
			// mapping.
			return ArReportImpl.Map(action) ?? DdrReportImpl.Map(action);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected static DesignerAction? ReverseMap(CommandID commandId)
		{
			return ArReportImpl.ReverseMap(commandId) ?? DdrReportImpl.ReverseMap(commandId);
		}

		void IARDesignerService.OnContextMenuOpen(object a, ContextMenuTypes b, ref bool c)
		{
			var contextMenuOpenArgs = new ContextMenuOpenArgs(a, b);
			var val = ContextMenuOpen;
			if (val != null)
			{
				val(this, contextMenuOpenArgs);
				// With no subscribers the caller's cancel flag is left as it was.
				c = contextMenuOpenArgs.Cancel;
			}
		}

		void IARDesignerService.OnLayoutChanged(LayoutChangeType a)
		{
			var obj = new LayoutChangedArgs(a);
			var val = LayoutChanged;
			if (val != null)
			{
				val(this, obj);
			}
			if (_toolboxService == null)
			{
				return;
			}
			// After the event, the toolbox categories are rebuilt and refreshed only when a report
			// is loaded or cleared, not on ordinary layout edits.
			if (a != LayoutChangeType.ReportLoad && a != LayoutChangeType.ReportClear)
			{
				return;
			}
			var val2 = _toolboxService as BaseToolbox;
			val2?.EnsureCategories();
			_toolboxService.Refresh();
		}

		void IARDesignerService.OnScriptErrorsChanged(Exception[] a)
		{
			HandleScriptErrorsChange(a, delegate (Point b)
			{
				(_impl as ArReportImpl)?.ReportDesigner?.NavigateScript(b);
			});
		}

		void IARDesignerService.LoadLayout()
		{
			_impl.ExecuteAction(DesignerAction.FileOpen, null);
		}

		void IARDesignerService.SaveLayout()
		{
			_impl.ExecuteAction(DesignerAction.FileSave, null);
		}

		void IARDesignerService.ExitEditModeImmediately()
		{
			_impl.ExitEditModeImmediately();
		}

		void IARDesignerService.OnLayoutChanging(LayoutChangeType a, SelectionType b, string c, object d, object e, string f, string g, ref bool h)
		{
			var val = LayoutChanging;
			if (val != null)
			{
				var val2 = new LayoutChangingArgs(a, b, c, d, e, f, g);
				val(this, val2);
				// The caller's flag takes the handler's AllowChange value only when someone is
				// subscribed.
				h = val2.AllowChange;
			}
		}

		void IARDesignerService.OnEditModeEntering(object a, ref bool b)
		{
			var val = EditModeEntering;
			if (val != null)
			{
				var val2 = new EditModeEnteringEventArgs(a);
				val(this, val2);
				b = val2.Cancel;
			}
		}

		void IARDesignerService.OnEditModeExit(object a, ExitType b)
		{
			var val = EditModeExit;
			if (val != null)
			{
				val(this, new EditModeExitEventArgs(a, b));
			}
		}

		void IARDesignerService.OnChartDataSourceClicked(ChartControl a, out bool b)
		{
			// Defaults to not cancelled, since out parameters must be set on every path.
			b = false;
			var val = ChartDataSourceClicked;
			if (val != null)
			{
				var val2 = new ChartDataSourceClickedEventArgs(a);
				val(this, val2);
				b = val2.Cancel;
			}
		}

		void IARDesignerService.OnScriptChanged(string a, string b)
		{
			// Raised with a null sender, unlike most events here, which pass this control.
			ScriptChanged?.Invoke(null, new ScripEditorEventArgs(a, b));
		}

		void IARDesignerService.OnSelectionChanged()
		{
			SelectionChanged?.Invoke();
		}

		void IARDesignerService.OnStatusChanged(object a)
		{
			var val = StatusChanged;
			if (val != null)
			{
				// The sender is the object supplied by the inner designer, not this control.
				val(a, EventArgs.Empty);
			}
		}

		void IARDesignerService.OnToolboxItemChanged(object a)
		{
			var val = ToolboxItemChanged;
			if (val != null)
			{
				val(a, EventArgs.Empty);
			}
		}

		void IARDesignerService.OnDataSourceIconClick(ref bool a)
		{
			var dataSourceIconClickEventArgs = new DataSourceIconClickEventArgs();
			var val = DataSourceIconClick;
			if (val != null)
			{
				val(this, dataSourceIconClickEventArgs);
				a = dataSourceIconClickEventArgs.Cancel;
			}
		}

		void IARDesignerService.OnDataSourceIconClicked(DialogResult a)
		{
			var val = DataSourceIconClicked;
			if (val != null)
			{
				val(this, new DataSourceIconClickedEventArgs(a));
			}
		}

		void IARDesignerService.OnDesignerTabChanged(DesignerTabChangedEventArgs a)
		{
			var val = DesignerTabChanged;
			if (val != null)
			{
				val(this, a);
			}
		}

		public Size ScaleSizeToDpi(Size size)
		{
			// Delegates to DpiScaler, which scales the size to the current screen DPI.
			return DpiScaler.ScaleToCurrentDpi(size);
		}

		public ToolStrip[] CreateToolStrips(params DesignerToolStrips[] strips)
		{
			// With no arguments a single strip of the enum's default value (0) is created;
			// otherwise exactly the requested strips.
			IList<DesignerToolStrips> list = ((strips.Length != 0) ? strips : new DesignerToolStrips[1]);
			return new List<ToolStrip>(ToolsHandler.CreateToolStrips(list)).ToArray();
		}

		public void ExecuteAction(DesignerAction action)
		{
			// A null argument is used for actions that take no value.
			ExecuteAction(action, null);
		}
	}
}
