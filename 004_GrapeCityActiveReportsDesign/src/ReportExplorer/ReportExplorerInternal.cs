/*
 * Hosts a tree control (explorer) that shows a report's structure and switches the model behind it
 * to match the attached designer's report type. Section reports get an ActiveReportsModel, RDL
 * variants get a DataWizard, and having no designer leaves a shared do-nothing DummyModel. Setting
 * ReportDesigner or Report builds a model and swaps it in through CurrentModel. CurrentModel
 * carries the node and visibility settings across and rebinds explorer. When the designer changes
 * report type, the tree is hidden, the requested visibility is kept in _reportTypeChangingContext,
 * and it is restored after later model Reset or report clear/load events. Toolbar and visibility
 * updates are marshalled to the UI thread, and subclasses supply the toolbar and the model
 * factories.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	/// <summary>
	/// Provides a control capable of displaying the entire report structure.
	/// </summary>
	[ToolboxItem(false)]
	public abstract class ReportExplorerInternal : UserControl, IObservableColorableControl, IColorableControl
	{
		/// <summary>
		/// Child tree that shows the model; BindToModel, UnbindFromModel and the RightToLeft
		/// handler use it without a null check, so a subclass must assign it before any model is
		/// bound or the control is disposed.
		/// </summary>
		internal GenericExplorerControl explorer;
		/// <summary>
		/// Starts as the shared null-object model, so the property accessors never see a null model
		/// before a designer or report is attached.
		/// </summary>
		private ExplorerBase _model = DummyModel.Instance;
		/// <summary>
		/// Tracks a report-type switch from OnReportTypeChanged until the deferred visibility
		/// restore runs in OnLayoutChanged or OnModelReset.
		/// </summary>
		private ReportTypeChangingContext _reportTypeChangingContext;
		/// <summary>
		/// Captured by the constructor for the creating thread; ThreadSafeUpdateUI posts here when
		/// no window handle exists yet and the call comes from another thread. May be null if that
		/// thread had no context installed.
		/// </summary>
		private readonly SynchronizationContext _uiContext;
		private readonly int _uiThreadId;

		/// <summary>
		/// Null-object model: every override does nothing or returns null, so the explorer can stay
		/// bound with nothing to show.
		/// </summary>
		internal sealed class DummyModel : ExplorerBase
		{
			public DummyModel() { }
			/// <summary>
			/// Single shared instance; ToolbarVisible checks for it by reference, and disposing it
			/// when it is replaced has no effect.
			/// </summary>
			internal static readonly DummyModel Instance = new();

			public override ExplorerItem2 SelectedItem { get => null; set { } }
			public override void ProcessDoubleClick(ExplorerItem2 item) { }
			public override void ProcessMouseClick(ExplorerItem2 item) { }
			public override void ProcessContextMenu(ExplorerItem2 item, Point p) { }
			public override void ProcessKeyDown(Keys key) { }
			public override object GetItemDragnDropValue(ExplorerItem2 item) { return null; }

			public override IServiceProvider ServiceProvider { get => null; protected set {; } }

			public override void Dispose() { }
		}

		private struct ReportTypeChangingContext
		{
			/// <summary>
			/// True only while OnReportTypeChanged runs, so Reset and layout events raised during
			/// the swap are ignored.
			/// </summary>
			public bool ReportTypeChangingInProgress;
			/// <summary>
			/// Set when a visibility restore is pending; while it is set, the ContentsVisible
			/// getter reports the saved value instead of the model's temporary false.
			/// </summary>
			public bool UpdateRequested;
			/// <summary>
			/// Cleared by a type switch and set again by the first Reset or clear/load event after
			/// it; only a following event performs the restore.
			/// </summary>
			public bool Enabled;
			public bool ContentsVisible;
		}

		/// <summary>
		/// Returns the collection of properties of the colorable elements of the control such as background, foreground, and border colors.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public abstract IEnumerable<ColorableElement> GetElements();
		internal abstract void InitializeToolbar();
		internal abstract void SetToolbarVisibility(bool visible);
		internal abstract void SetAddDataSourceMenuVisibility(bool visible);
		internal abstract void SetAddParameterMenuVisibility(bool visible);
		internal abstract void SetAddSlicerMenuVisibility(bool visible);
		/// <summary>
		/// Used for Section reports, and also when no designer is given; the arguments are null
		/// when no DI container is passed to CreateModel.
		/// </summary>
		internal abstract ActiveReportsModel CreateARModel(ICredentialResolver credentialsService, IUIThreadInvokerFactory factory);
		internal abstract DataWizard CreateDDRModel(ICredentialStore credentialsCacheService);
		/// <summary>
		/// Always run through ThreadSafeUpdateUI by UpdateToolbarCommandsAvailability, so it
		/// executes on the UI thread.
		/// </summary>
		internal abstract void UpdateToolbarCommandsAction();

		internal ReportExplorerInternal()
		{
			_uiContext = SynchronizationContext.Current;
			_uiThreadId = Thread.CurrentThread.ManagedThreadId;
			AutoScaleMode = AutoScaleMode.Dpi;
			// Sets the 96 DPI design baseline that AutoScaleMode.Dpi scales from.
			AutoScaleDimensions = new SizeF(96, 96);
			RightToLeftChanged += OnReportExplorerRightToLeftChanged;
			ColorsChanged += () => Invalidate(true);
			// Detaches the visibility handler from whichever model is current at disposal.
			Disposed += (a, b) => { if (_model != null) _model.ContentsVisibleChanged -= ContentsVisibleChanged; };
		}

		/// <summary>
		/// Read only by the Report setter to find a DI container when a report is assigned.
		/// </summary>
		public IServiceContainer ServiceContainer { get; set; }

		protected override void Dispose(bool disposing)
		{
			// Unbinds only on explicit disposal; the finalizer path does not touch managed
			// objects.
			if (disposing)
				UnbindFromModel(disposing);
			base.Dispose(disposing);
		}

		internal ExplorerBase Model => _model;

		/// <summary>
		/// This is used for internal purposes only and not meant to be used directly.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls() => new IColorableControl[] { explorer };

		/// <summary>
		/// Using this property, the parent explorer can specify if it needs the control to reapply the colors.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		/// <summary>
		/// An event that is raised when the color properties of the colorable properties are changed.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged { get; set; }

		/// <summary>
		/// Null whenever the current model is the DummyModel or an RDL model.
		/// </summary>
		private ActiveReportsModel ARModel => _model as ActiveReportsModel;

		/// <summary>
		/// Replaces the model in a fixed order: unbind the old model, copy its settings, dispose
		/// it, bind the new one, then refresh the toolbar and raise SelectionChanged. Assigning the
		/// same instance skips the copy and disposal but still rebinds.
		/// </summary>
		private ExplorerBase CurrentModel
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				UnbindFromModel(false);
				if (this._model != value)
				{
					// Copies the outgoing model's values over those CreateModel set. During a type
					// switch the outgoing ContentsVisible has just been set to false, so the new
					// model starts hidden.
					value.ContentsVisible = _model.ContentsVisible;
					value.VisibleNodes = _model.VisibleNodes;
					value.EnabledNodes = _model.EnabledNodes;
					_model.Dispose();
				}
				this._model = value;
				SetToolbarVisibility(ToolbarVisible);
				BindToModel();
				RaiseSelectionChanged();
			}
		}

		private void UnbindFromModel(bool disposing)
		{
			if (this._model == null)
			{
				return;
			}
			// Passes the disposing flag on so the tree can tell final teardown apart from a model
			// swap.
			this.explorer.UnbindFromModel(disposing);
			this._model.ContentsVisibleChanged -= ContentsVisibleChanged;
		}

		protected void BindToModel()
		{
			if (this._model == null)
			{
				return;
			}
			this.explorer.BindToModel(this._model);
			this._model.ContentsVisibleChanged += ContentsVisibleChanged;
		}

		private void ContentsVisibleChanged(object sender, EventArgs e)
		{
			SetToolbarVisibility(ToolbarVisible);
		}

		/// <summary>
		/// The toolbar is shown only for an RDL model with visible contents. Examples: a Section
		/// model gives false, the DummyModel gives false, and an RDL model with ContentsVisible
		/// true gives true.
		/// </summary>
		protected bool ToolbarVisible
		{
			get
			{
				return (this.ARModel == null) && (this._model != DummyModel.Instance) && (this.ContentsVisible);
			}
		}

		/// <summary>
		/// Occurs when the selection changes.
		/// </summary>
		public event Action SelectionChanged;

		/// <summary>
		/// Gets or sets a value indicating whether the explorer tree is visible.
		/// </summary>
		[ComVisible(false)]
		[DefaultValue(true)]
		[Category("Appearance")]
		[DesignerDescriptionAttribute("Desc_ReportExplorer_ContentsVisible")]
		public bool ContentsVisible
		{
			get
			{
				// During a report-type switch the model is temporarily hidden, so callers see the
				// visibility that will be restored instead.
				return _reportTypeChangingContext.UpdateRequested ? _reportTypeChangingContext.ContentsVisible : _model.ContentsVisible;
			}
			set
			{
				// An explicit assignment cancels any pending restore, so a later Reset or
				// clear/load event will not override it.
				_reportTypeChangingContext.UpdateRequested = false;
				_model.ContentsVisible = value;
			}
		}

		/// <summary>
		/// Obsolete, use VisibleNodes
		/// </summary>
		[Obsolete("This properties is obsolete, use VisibleNodes")]
		[ComVisible(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public bool FieldsVisible { get; set; }

		/// <summary>
		/// Gets or sets the value to indicate the visibility of data source nodes.
		/// </summary>
		[ComVisible(false)]
		[DefaultValue(ReportExplorerNodes.All)]
		[Category("Appearance")]
		[DesignerDescriptionAttribute("Desc_ReportExplorer_VisibleNodes")]
		[Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
		public ReportExplorerNodes VisibleNodes
		{
			get
			{
				return _model.VisibleNodes;
			}
			set
			{
				_model.VisibleNodes = value;
				// HasFlag requires every bit of the flag to be set; a value without
				// DataSourceAndFields hides the Add Data Source menu. The slicer menu is always
				// hidden here.
				SetAddDataSourceMenuVisibility(VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields));
				SetAddParameterMenuVisibility(VisibleNodes.HasFlag(ReportExplorerNodes.Parameters));
				SetAddSlicerMenuVisibility(false);
			}
		}

		/// <summary>
		/// Obsolete, use VisibleNodes
		/// </summary>
		[Obsolete("This properties is obsolete, use VisibleNodes")]
		[ComVisible(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public bool ParametersVisible { get; set; }

		/// <summary>
		/// Obsolete, use VisibleNodes
		/// </summary>
		[Obsolete("This properties is obsolete, use VisibleNodes")]
		[ComVisible(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		public bool ReportSettingsVisible { get; set; }

		/// <summary>
		/// Gets or sets whether a user is allowed to modify parameters in the Visual Studio Report Explorer.
		/// </summary>
		[ComVisible(false)]
		[DefaultValue(true)]
		[Category("Behavior")]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("This property is obsolete, use EnabledNodes instead")]
		public bool ParametersModifiable
		{
			get
			{
				return this._model.ParametersModifiable;
			}
			set
			{
				this._model.ParametersModifiable = value;
				// Editing rights change which commands apply, so the toolbar state is recomputed.
				this.UpdateToolbarCommandsAvailability();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating which nodes of the explorer are enabled.
		/// </summary>
		[ComVisible(false)]
		[DefaultValue(ReportExplorerEnabledNodes.All)]
		[Category("Behavior")]
		[DesignerDescriptionAttribute("Desc_ReportExplorer_EnabledNodes")]
		[Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
		public ReportExplorerEnabledNodes EnabledNodes
		{
			get
			{
				return _model.EnabledNodes;
			}
			set
			{
				_model.EnabledNodes = value;
				UpdateToolbarCommandsAvailability();
			}
		}

		/// <summary>
		/// Gets or sets a designer object associated with the explorer.
		/// </summary>
		[ComVisible(false)]
		[Category("Designer")]
		[DesignerDescriptionAttribute("Desc_ReportExplorer_ReportDesigner")]
		public Designer ReportDesigner
		{
			get
			{
				return _model.ReportDesigner;
			}
			set
			{
				// Detaches from the old model and designer first, so they no longer call back into
				// this control once replaced.
				UnsubscribeFromModelEvents(this._model);
				if (_model.ReportDesigner != null)
				{
					UnsubscribeFromDesignerEvents(_model.ReportDesigner);
				}

				if (value == null)
				{
					CurrentModel = DummyModel.Instance;
				}
				else
				{
					// Reuses the DI container registered with the designer's host, or creates and
					// registers one.
					var dIContainer = GetDiContainer(value.HostingServiceContainer);
					CurrentModel = CreateModel(value, ContentsVisible, dIContainer);
					SubscribeToModelEvents(this._model);
					SubscribeToDesignerEvents(_model.ReportDesigner);
					// Refresh runs only after the event handlers are attached, so the events it
					// raises reach this control.
					_model.Refresh();
				}
				UpdateToolbarCommandsAvailability();
			}
		}

		private IDIContainer GetDiContainer(IServiceContainer serviceContainer)
		{
			// The cast is to the concrete DIContainer, so a registered service of another type is
			// treated as missing.
			var dIContainer = serviceContainer?.GetService(typeof(IDIContainer)) as DIContainer;
			if (dIContainer == null)
			{
				// The new container is registered with the designer host when one is available, so
				// later calls for the same designer get the same instance. Without a service
				// container, every call creates a fresh one.
				dIContainer = new DIContainer(null);
				(serviceContainer?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.AddService(typeof(IDIContainer), dIContainer);
			}
			return dIContainer;
		}

		/// <summary>
		/// Picks the model class from the report type and copies the current node settings and
		/// designer onto it. A null designer counts as Section. For example, RdlMobile leads to
		/// CreateDDRModel, and any unlisted type throws.
		/// </summary>
		private ExplorerBase CreateModel(Designer designer, bool contentsVisible, IDIContainer dIContainer = null)
		{
			ExplorerBase model;
			// Model type depends on report type
			var reportType = designer == null ? DesignerReportType.Section : designer.ReportType;
			// With no container, all three services are null and are passed on as null.
			var credentialsService = dIContainer?.GetRequiredService<ICredentialResolver>();
			var credentialsCacheService = dIContainer?.GetRequiredService<ICredentialStore>();
			var factory = dIContainer?.GetRequiredService<IUIThreadInvokerFactory>();
			switch (reportType)
			{
				case DesignerReportType.Section:
					model = CreateARModel(credentialsService, factory);
					break;
				case DesignerReportType.Rdl:
				case DesignerReportType.RdlStandard:
				case DesignerReportType.RdlPaginated:
				case DesignerReportType.RdlMobile:
					model = CreateDDRModel(credentialsCacheService);
					break;
				default:
					throw new ArgumentOutOfRangeException(reportType.ToString());
			}

			// These values can be overwritten right away by CurrentModel, which copies them from
			// the outgoing model.
			model.ContentsVisible = contentsVisible;
			model.VisibleNodes = VisibleNodes;
			model.EnabledNodes = EnabledNodes;
			model.ReportDesigner = designer;
			return model;
		}

		private void SubscribeToDesignerEvents(Designer designer)
		{
			designer.ReportTypeChanged += OnReportTypeChanged;
			designer.LayoutChanged += OnLayoutChanged;
		}

		private void UnsubscribeFromDesignerEvents(Designer designer)
		{
			designer.ReportTypeChanged -= OnReportTypeChanged;
			designer.LayoutChanged -= OnLayoutChanged;
		}

		private void SubscribeToModelEvents(ExplorerBase model)
		{
			model.SelectionChanged += OnExplorerSelectionChanged;
			model.Reset += OnModelReset;
			model.ItemChildrenChanged += OnItemChildrenChanged;
		}

		private void OnItemChildrenChanged(ExplorerItem2 item)
		{
			// Only the data source and shared dataset roots affect toolbar commands; changes under
			// any other item are ignored.
			if (item.Tag is DataWizard.RootTag tag)
			{
				if (tag == DataWizard.RootTag.DataSources || tag == DataWizard.RootTag.SharedDataSets)
				{
					UpdateToolbarCommandsAvailability();
				}
			}
		}

		private void UnsubscribeFromModelEvents(ExplorerBase model)
		{
			model.SelectionChanged -= OnExplorerSelectionChanged;
			model.Reset -= OnModelReset;
			model.ItemChildrenChanged -= OnItemChildrenChanged;
		}

		private void OnLayoutChanged(object sender, LayoutChangedArgs e)
		{
			// Only clearing or loading a report can finish a type switch; other layout changes are
			// ignored.
			if (e.Type != LayoutChangeType.ReportClear && e.Type != LayoutChangeType.ReportLoad)
				return;

			if (_reportTypeChangingContext.ReportTypeChangingInProgress)
				return;

			// Shares the two-step rule with OnModelReset: after a switch, the first qualifying
			// event of either kind only sets Enabled, and the next one runs the restore once.
			if (_reportTypeChangingContext.Enabled && _reportTypeChangingContext.UpdateRequested)
			{
				_reportTypeChangingContext.UpdateRequested = false;
				PostUpdateReportExplorerContentVisibility();
			}
			else
			{
				_reportTypeChangingContext.Enabled = true;
			}
		}

		private void OnModelReset(object sender, EventArgs eventArgs)
		{
			if (_reportTypeChangingContext.ReportTypeChangingInProgress)
				return;

			if (_reportTypeChangingContext.Enabled && _reportTypeChangingContext.UpdateRequested)
			{
				_reportTypeChangingContext.UpdateRequested = false;
				PostUpdateReportExplorerContentVisibility();
			}
			else
			{
				_reportTypeChangingContext.Enabled = true;
			}
		}

		private void PostUpdateReportExplorerContentVisibility()
		{
			// Copied into a local so the posted action uses the value saved now, even if the
			// context changes before it runs.
			var setVisible = _reportTypeChangingContext.ContentsVisible;
			ThreadSafeUpdateUI(() => _model.ContentsVisible = setVisible);
		}

		private void ThreadSafeUpdateUI(Action updateAction)
		{
			// Without a handle, InvokeRequired reports false on any thread and BeginInvoke cannot
			// be used. Calls from other threads are posted to the creating thread's context;
			// on the creating thread the handle is created first.
			if (!IsHandleCreated && !IsDisposed)
			{
				if (_uiContext != null && Thread.CurrentThread.ManagedThreadId != _uiThreadId)
				{
					_uiContext.Post(_ => updateAction(), null);
					return;
				}
				CreateHandle();
			}
			// Once a handle exists, BeginInvoke queues the action on the handle's thread and
			// returns at once, so the update can run after the caller has moved on.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(updateAction);
			}
			else
			{
				updateAction();
			}
		}

		private void OnReportTypeChanged(object sender, EventArgs e)
		{
			// If a restore is still pending from an earlier switch, that saved value is kept.
			// Example: contents visible; the first switch saves true and hides the model; a second
			// switch before the restore sees the model at false but keeps true.
			var setVisible = _model.ContentsVisible;
			if (_reportTypeChangingContext.UpdateRequested)
			{
				setVisible = _reportTypeChangingContext.ContentsVisible;
			}
			_reportTypeChangingContext.ReportTypeChangingInProgress = true;
			_reportTypeChangingContext.UpdateRequested = true;
			_reportTypeChangingContext.Enabled = false;
			_reportTypeChangingContext.ContentsVisible = setVisible;

			// The old model is hidden and detached from the designer before it is replaced and
			// disposed.
			_model.ContentsVisible = false;
			_model.ReportDesigner = null;
			_model.SelectedItem = null;

			UnsubscribeFromModelEvents(_model);
			var designer = (Designer)sender;
			// The sender must be the Designer; the new model is created hidden and stays hidden
			// until the deferred restore.
			CurrentModel = CreateModel(designer, false, GetDiContainer(designer.HostingServiceContainer));
			SubscribeToModelEvents(_model);
			UpdateToolbarCommandsAvailability();
			// Cleared last, so Reset and layout events raised during the swap do not count toward
			// the restore.
			_reportTypeChangingContext.ReportTypeChangingInProgress = false;
		}

		private IMenuCommandService MenuCommandService
		{
			get
			{
				// Looked up through the designer host on each access; it is null without a
				// designer or host.
				if (ReportDesigner == null)
				{
					return null;
				}
				var host = ReportDesigner.DesignerHost;
				return host?.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
			}
		}

		protected void ExecuteCommand(CommandID id)
		{
			if (id != null)
			{
				MenuCommandService?.GlobalInvoke(id);
			}
		}

		private void OnExplorerSelectionChanged(object sender, EventArgs args)
		{
			UpdateToolbarCommandsAvailability();
			RaiseSelectionChanged();
		}

		private void RaiseSelectionChanged()
		{
			SelectionChanged?.Invoke();
		}

		private void OnReportExplorerRightToLeftChanged(object sender, EventArgs e)
		{
			explorer.RightToLeft = RightToLeft;
		}

		protected void UpdateToolbarCommandsAvailability()
		{
			ThreadSafeUpdateUI(UpdateToolbarCommandsAction);
		}

		protected bool IsCommandButtonEnabled(CommandID commandId)
		{
			var hasTag = _model.SelectedItem != null && _model.SelectedItem.Tag != null;
			var menuCommand = MenuCommandService == null ? null : MenuCommandService.FindCommand(commandId);
			// Requires a selected item with a Tag, plus a registered command that is both visible
			// and enabled.
			return hasTag && menuCommand != null && menuCommand.Visible && menuCommand.Enabled;
		}

		protected bool IsCommandButtonVisible(CommandID commandId)
		{
			var hasTag = _model.SelectedItem != null && _model.SelectedItem.Tag != null;
			var menuCommand = MenuCommandService == null ? null : MenuCommandService.FindCommand(commandId);
			// Same test as IsCommandButtonEnabled without the Enabled check, so a visible but
			// disabled command still shows its button.
			return hasTag && menuCommand != null && menuCommand.Visible;
		}

		/// <summary>
		/// Gets or sets the component providing data to be displayed on report explorer.
		/// </summary>
		[ComVisible(false)]
		[Category("Designer")]
		[DesignerDescriptionAttribute("Desc_ReportExplorer_Report")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IComponent Report
		{
			get
			{
				// RDL and dummy models have no report object, so the getter returns null for them.
				if (ARModel != null)
				{
					return ARModel.Report;
				}
				return null;
			}
			set
			{
				UnsubscribeFromModelEvents(_model);
				// A null designer means CreateModel always builds a Section model here. A DI
				// container is looked up only for a non-null report; otherwise the model receives
				// null services.
				CurrentModel = value != null ? CreateModel(null, ContentsVisible, GetDiContainer(ServiceContainer)) : CreateModel(null, ContentsVisible);
				SubscribeToModelEvents(_model);
				if (ARModel != null)
				{
#pragma warning disable CS0618
					// Any report the new model already holds is disposed before the new value is
					// wrapped in a ReportAdapter.
					ARModel.Report?.Dispose();
					ARModel.Report = value != null ? new ReportAdapter(value) : null;
#pragma warning restore CS0618
				}
			}
		}
	}
}
