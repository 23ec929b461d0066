using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	using ExplorerModel = GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorerBase;
	using ExplorerItem = GrapeCity.ActiveReports.Design.Win.Internal.ITreeNode;
	using ActiveReportsModel = GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorerPresenter;

	#region ReportExplorerInternal
	/// <summary>
	/// Обёртка <see cref="ReportExplorerControl"/>. Класс содержит базовую функциональность консоли отчёта.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public abstract partial class ReportExplorerInternal : UserControl, IObservableColorableControl
	{
		#region Fields
		internal sealed class DummyModel : ExplorerModel
		{
			/// <summary>
			/// Dummy singleton.
			/// </summary>
			public static readonly DummyModel Instance = new DummyModel();

			/// <summary>Gets or sets selected item.</summary>
			public override ExplorerItem SelectedItem { get { return null; } set { } }

			/// <summary>Processes double click on node.</summary>
			/// <param name="node">Node to process.</param>
			public override void ProcessDoubleClick(ExplorerItem node)
			{
			}

			/// <summary>Processes mouse click on node.</summary>
			/// <param name="node">Node to process.</param>
			public override void ProcessMouseClick(ExplorerItem node)
			{
			}

			/// <summary>Processes context menu invoking (via key=context menu, or mouse right click).</summary>
			/// <param name="node">Node to pass to action.</param>
			/// <param name="location">Location for the context menu.</param>
			public override void ProcessContextMenu(ExplorerItem node, Point location)
			{
			}

			/// <summary>Processes key down.</summary>
			/// <param name="key">The key that was pressed.</param>
			public override void ProcessKeyDown(Keys key)
			{
			}

			/// <summary>Gets node or node subtree (e.g. data source with it's fields as children if any) dragnd drop value.</summary>
			/// <param name="node">Node to get value of.</param>
			/// <returns>Dragnd drop value.</returns>
			public override object GetItemDragnDropValue(ExplorerItem node)
			{
				return null;
			}

			/// <summary>Gets a object that sets objects design time services.</summary>
			public override IServiceProvider ServiceProvider
			{
				get { return null; }
				protected set { }
			}

			/// <summary>Frees all model resources.</summary>
			public override void Dispose()
			{
			}
		}
		private readonly SynchronizationContext _uiContext;
		private readonly int _uiThreadId;
		#endregion Fields

		internal ReportExplorerInternal()
		{
			_uiContext = SynchronizationContext.Current;
			_uiThreadId = Thread.CurrentThread.ManagedThreadId;
			// A dummy of this control's own is used until a designer is attached, so _model is never null.
			_model = new DummyModel();

			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96F, 96F);

			RightToLeftChanged += OnReportExplorerRightToLeftChanged;
			ColorsChanged += () => 
			{
				Invalidate(true);
			};
			Disposed += (a, b) =>
			{
				// The handler is removed on Disposed as well, because the model can outlive this
				// control.
				if(_model != null) _model.ContentsVisibleChanged -= new EventHandler(ContentsVisibleChanged);
			};
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				UnbindFromModel(disposing);
			}

			base.Dispose(disposing);
		}

		internal ExplorerModel Model { get { return _model; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public IEnumerable<IColorableControl> GetChildControls()
		{
			return new[]
			{
				explorer
			};
		}

		private ActiveReportsModel ARModel { get { return _model as ActiveReportsModel; } }

		private ExplorerModel CurrentModel
		{
			set
			{
				if(value == null) throw new ArgumentNullException();

				// Detach the explorer and the ContentsVisibleChanged handler first, even when the
				// same model is assigned again, so that BindToModel below never leaves a second
				// subscription on one model.
				this.UnbindFromModel(false);

				// The visibility settings are copied from the outgoing model before it is
				// disposed, so users keep their settings across designer and report type changes.
				// Reassigning the same instance skips both the copy and the Dispose.
				if(!object.ReferenceEquals(_model, value))
				{
					//preserve visibility states for new models
					value.ContentsVisible = _model.ContentsVisible;
					value.VisibleNodes = _model.VisibleNodes;
					value.EnabledNodes = _model.EnabledNodes;

					this._model.Dispose();
				}

				this._model = value;

				this.SetToolbarVisibility(ToolbarVisible);

				this.BindToModel();

				this.RaiseSelectionChanged();
			}
		}

		private void UnbindFromModel(bool a)
		{
			if(this._model == null) return;

			explorer.UnbindFromModel(a);

			this._model.ContentsVisibleChanged -= new EventHandler(ContentsVisibleChanged);
		}
		protected void BindToModel()
		{
			if(this._model == null) return;

			this.explorer.BindToModel(this._model);

			this._model.ContentsVisibleChanged += new EventHandler(ContentsVisibleChanged);
		}

		private void ContentsVisibleChanged(object a, EventArgs b)
		{
			this.SetToolbarVisibility(this.ToolbarVisible);
		}

		protected bool ToolbarVisible
		{
			get 
			{ 
				if(this.ARModel == null)
				{
					// The toolbar is shown only for non-ActiveReportsModel models, such as the DDR
					// model. It follows ContentsVisible there, and it is never shown for the
					// dummy.
					return !(this._model is DummyModel) ? this.ContentsVisible : false;
				}

				return false; 
			}
		}

		/// <summary>
		/// Occurs when selection has changed.
		/// </summary>
		public event Action SelectionChanged;
		#region Private designer facade

		/// <summary>
		/// Gets or sets a value indicating whether show or not contents of the report.
		/// </summary>
		/// <value>
		/// <see langword="true"/> show contents; otherwise <see langword="false"/>. Default value is <see langword="true"/>.
		/// </value>
		[ComVisible(false)]
		[Category("Appearance")]
		[DefaultValue(true)]
		[LocalizedDescription("Desc_ReportExplorer_ContentsVisible")]
		public bool ContentsVisible
		{
			get
			{
				// Return _reportTypeChangingContext value if UpdateRequested flag is active. 
				if (_reportTypeChangingContext.UpdateRequested)
				{
					return _reportTypeChangingContext.ContentsVisible;
				}

				return this._model.ContentsVisible;
			}
			set
			{
				// When new ContentsVisible value is getting assigned from the public accessor 
				// we should reset the UpdateRequested flag.
				_reportTypeChangingContext.UpdateRequested = false;
				this._model.ContentsVisible = value;
			}
		}

		/// <summary>
		/// Gets or sets which nodes is visible.
		/// </summary>
		[ComVisible(false)]
		[Category("Appearance")]
		[DefaultValue(ReportExplorerNodes.All)]
		[LocalizedDescription("Desc_ReportExplorer_VisibleNodes")]
		[Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
		public ReportExplorerNodes VisibleNodes
		{
			get { return this._model.VisibleNodes; }
			set
			{
				this._model.VisibleNodes = value;
				this.SetAddDataSourceMenuVisibility(this.VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields));
				this.SetAddParameterMenuVisibility(this.VisibleNodes.HasFlag(ReportExplorerNodes.Parameters));
				// slicer node type is disabled
				SetAddSlicerMenuVisibility(false);
			}
		}

		/// <summary>
		/// Gets or sets a value, determines editibility of parameters.
		/// </summary>
		[ComVisible(false)]
		[Category("Behavior")]
		[DefaultValue(true)]
		[Obsolete("This property is obsolete, use EnabledNodes instead")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ParametersModifiable
		{
			get { return this._model.ParametersModifiable; }
			set
			{
				this._model.ParametersModifiable = value;
				UpdateToolbarCommandsAvailability();
			}
		}

		/// <summary>
		/// Gets or sets which node types are active in report explorer.
		/// </summary>
		[ComVisible(false)]
		[Category("Behavior")]
		[DefaultValue(ReportExplorerEnabledNodes.All)]
		[LocalizedDescription("Desc_ReportExplorer_EnabledNodes")]
		[Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
		public ReportExplorerEnabledNodes EnabledNodes
		{
			get { return this._model.EnabledNodes; }
			set
			{
				this._model.EnabledNodes = value;
				UpdateToolbarCommandsAvailability();
			}
		}

		#endregion
		/// <summary>
		/// Gets or sets the report designer.
		/// </summary>
		/// <value>
		/// The report designer.
		/// </value>
		[ComVisible(false)]
		[Category("Designer")]
		[LocalizedDescription("Desc_ReportExplorer_ReportDesigner")]
		public Designer ReportDesigner
		{
			get { return this._model.ReportDesigner; }
			set
			{
				// Events are removed from the old model and designer before the new model replaces
				// them. CurrentModel disposes the old model, and stale handlers would otherwise
				// fire on it.
				UnsubscribeFromModelEvents(_model);

				if (_model.ReportDesigner != null)
				{
					UnsubscribeFromDesignerEvents(_model.ReportDesigner);
				}

				if (value == null)
				{
					// DummyModel stands in for null, so that _model never has to be null-checked
					// elsewhere. Note that ToolbarVisible is false for it.
					this.CurrentModel = new DummyModel();
				}
				else
				{
					this.CurrentModel = CreateModel(value, this.ContentsVisible, GetDiContainer(value.HostingServiceContainer));
					SubscribeToModelEvents(_model);
					SubscribeToDesignerEvents(_model.ReportDesigner);

					this._model.Refresh();
				}

				UpdateToolbarCommandsAvailability();
			}
		}

		private IDIContainer GetDiContainer(IServiceContainer sc)
		{
			// The container is reused if the host already has one. Otherwise a new one is created
			// and registered with the designer host, so later calls share it. With no service
			// container, a fresh unregistered one is returned each time.
			var dic = sc?.GetService(typeof(IDIContainer)) as DIContainer;
			if (dic == null)
			{
				dic = new DIContainer(null);
				(sc?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.AddService(typeof(IDIContainer), dic);
			}
			return dic;
		}

		ExplorerModel CreateModel(Designer designer, bool contentsVisible, IDIContainer diContainer = null)
		{
			ExplorerModel result;

			// A null designer, as used by the Report setter, maps to the Section model.
			var reportType = (designer == null) ? DesignerReportType.Section : designer.ReportType;
			var credentialsService = diContainer?.GetRequiredService<CredentialsService>();
			var credentialsCacheService = diContainer?.GetRequiredService<CredentialsCache2>();
			var invokerFactory = diContainer?.GetRequiredService<IUIThreadInvokerFactory>();

			switch(reportType)
			{
				case DesignerReportType.Section:
				{
					result = this.CreateARModel(credentialsService, invokerFactory);
					break;
				}
				case DesignerReportType.Page:
				case DesignerReportType.Rdl:
				case DesignerReportType.RdlMultiSection:
				case DesignerReportType.RdlDashboard:
				{
					result = this.CreateDDRModel(credentialsCacheService);
					break;
				}
				default:
				{
					// Report types not listed here are rejected rather than given an unsuitable
					// model.
					throw new ArgumentOutOfRangeException(reportType.ToString());
				}
			}

			result.ContentsVisible = contentsVisible;
			result.VisibleNodes = this.VisibleNodes;
			result.EnabledNodes = this.EnabledNodes;
			result.ReportDesigner = designer;

			return result;
		}
		void SubscribeToDesignerEvents(Designer designer)
		{
			designer.ReportTypeChanged += new EventHandler(OnReportTypeChanged);
			designer.LayoutChanged += new LayoutChangedEventHandler(OnLayoutChanged);
		}
		void UnsubscribeFromDesignerEvents(Designer designer)
		{
			designer.ReportTypeChanged -= new EventHandler(OnReportTypeChanged);
			designer.LayoutChanged -= new LayoutChangedEventHandler(OnLayoutChanged);
		}
		void SubscribeToModelEvents(ExplorerModel model)
		{
			model.SelectionChanged += OnExplorerSelectionChanged;
			model.Reset += new EventHandler(OnModelReset);
			model.ItemChildrenChanged += OnItemChildrenChanged;
		}
		void OnItemChildrenChanged(ExplorerItem obj)
		{
			if (obj.Tag is Win.Internal.ReportExplorer2.RootTag @enum)
			{
				var tag = @enum;
				// Only changes under the DataSources or SharedDataSets roots can change which
				// toolbar commands apply.
				if (tag == Win.Internal.ReportExplorer2.RootTag.DataSources
					|| tag == Win.Internal.ReportExplorer2.RootTag.SharedDataSets)
				{
					UpdateToolbarCommandsAvailability();
				}
			}
		}

		void UnsubscribeFromModelEvents(ExplorerModel model)
		{
			model.SelectionChanged -= OnExplorerSelectionChanged;
			model.Reset -= new EventHandler(OnModelReset);
			model.ItemChildrenChanged -= OnItemChildrenChanged;
		}
		private void OnLayoutChanged(object sender, LayoutChangedArgs e)
		{
			// After New or Load operation, we should reset the context
			if (e.Type == LayoutChangeType.ReportClear || e.Type == LayoutChangeType.ReportLoad)
			{
				// Clear and Load events raised while the model is being swapped belong to the swap
				// itself, so they must not consume the pending update.
				if (_reportTypeChangingContext.ReportTypeChangingInProgress)
				{
					return;
				}

				// The first Clear or Load after a type change only re-enables the context. Only a
				// later Clear, Load or Reset applies the saved visibility, and it does so once,
				// because UpdateRequested is cleared first.
				if (_reportTypeChangingContext.Enabled)
				{
					if (_reportTypeChangingContext.UpdateRequested)
					{
						_reportTypeChangingContext.UpdateRequested = false;
						// Even if Load operation did not finish yet, we should 
						// update explorer content visibility.
						PostUpdateReportExplorerContentVisibility();
					}
				}
				else
				{
					_reportTypeChangingContext.Enabled = true;
				}
			}
		}

		private void OnModelReset(object sender, EventArgs e)
		{
			// When model is creating there is one redundant (one unnecessary) Reset event raised.
			// We should ignore this unnecessary Reset event as it causes unnecessary update of report explorer content visibility. 
			if (_reportTypeChangingContext.ReportTypeChangingInProgress)
			{
				return;
			}

			if(_reportTypeChangingContext.Enabled)
			{
				if (_reportTypeChangingContext.UpdateRequested)
				{
					_reportTypeChangingContext.UpdateRequested = false;
					PostUpdateReportExplorerContentVisibility();
				}
			}
			else
			{
				_reportTypeChangingContext.Enabled = true;
			}
		}

		private void PostUpdateReportExplorerContentVisibility()
		{
			// The value is captured now, because the delegate may run later through BeginInvoke,
			// after the context has changed.
			var contentsVisible = _reportTypeChangingContext.ContentsVisible;
			ThreadSafeUpdateUI((Action) (() => { _model.ContentsVisible = contentsVisible; }));
		}

		private void ThreadSafeUpdateUI(Action a)
		{
			// Before the control is shown, calls from other threads are posted to the creating
			// thread's context; on the creating thread the handle is forced into existence so that
			// InvokeRequired and BeginInvoke work. A disposed control is skipped, and for it
			// InvokeRequired decides on its own.
			if (!IsHandleCreated && !IsDisposed)
			{
				if (_uiContext != null && Thread.CurrentThread.ManagedThreadId != _uiThreadId)
				{
					_uiContext.Post(_ => a(), null);
					return;
				}
				CreateHandle();
			}

			if (InvokeRequired)
				BeginInvoke(a);
			else
				a();
		}

		private void OnReportTypeChanged(object sender, EventArgs e)
		{
			// If an earlier report type change is still pending, keep the value it saved. The live
			// model was already forced to false, so reading it would lose the user's setting.
			var contentsVisible = _model.ContentsVisible;
			if (_reportTypeChangingContext.UpdateRequested)
			{
				contentsVisible = _reportTypeChangingContext.ContentsVisible;
			}

			// The context fields are set before the old model is torn down. The ContentsVisible
			// getter and the Reset and LayoutChanged handlers read them while the new model is
			// being created.
			_reportTypeChangingContext.ReportTypeChangingInProgress = true;
			_reportTypeChangingContext.UpdateRequested = true;
			_reportTypeChangingContext.Enabled = false;
			_reportTypeChangingContext.ContentsVisible = contentsVisible;

			// The old model is hidden and detached from the designer before it is replaced. The
			// new model is created with contents hidden, and the saved value is restored later by
			// PostUpdateReportExplorerContentVisibility.
			_model.ContentsVisible = false;
			_model.ReportDesigner = null;
			_model.SelectedItem = null;
			UnsubscribeFromModelEvents(_model);

			var designer = (Designer) sender;
			CurrentModel = CreateModel(designer, false, GetDiContainer(designer.HostingServiceContainer));
			SubscribeToModelEvents(this._model);

			this.UpdateToolbarCommandsAvailability();

			_reportTypeChangingContext.ReportTypeChangingInProgress = false;
		}

		IMenuCommandService MenuCommandService
		{
			get
			{
				if(this.ReportDesigner == null) return null;

				IDesignerHost host = this.ReportDesigner.DesignerHost;
				if(host == null) return null;

				return host.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
			}
		}

		protected void ExecuteCommand(CommandID id)
		{
			if(id == null) return;

			IMenuCommandService mcs = MenuCommandService;
			if(mcs == null) return;

			mcs.GlobalInvoke(id);
		}

		private void OnExplorerSelectionChanged(object sender, EventArgs e)
		{
			UpdateToolbarCommandsAvailability();

			this.RaiseSelectionChanged();
		}

		private void RaiseSelectionChanged()
		{
			if(SelectionChanged != null) SelectionChanged();
		}

		void OnReportExplorerRightToLeftChanged(object sender, EventArgs e)
		{
			this.explorer.RightToLeft = this.RightToLeft;
		}
		protected void UpdateToolbarCommandsAvailability()
		{
			ThreadSafeUpdateUI(UpdateToolbarCommandsAction);
		}

		#region Helpers

		protected bool IsCommandButtonEnabled(CommandID commandId)
		{
			// A command counts only when a node with a Tag is selected and the designer's menu
			// service knows the command. It must also be visible before its Enabled flag is used.
			bool visible = this._model.SelectedItem != null
				&& this._model.SelectedItem.Tag != null;

			MenuCommand command = MenuCommandService == null
				? null
				: MenuCommandService.FindCommand(commandId);

			return visible && command != null && command.Visible
				? command.Enabled
				: false;
		}

		protected bool IsCommandButtonVisible(CommandID commandId)
		{
			bool visible = this._model.SelectedItem != null
				&& this._model.SelectedItem.Tag != null;

			MenuCommand command = MenuCommandService == null
				? null
				: MenuCommandService.FindCommand(commandId);

			return visible && command != null
				? command.Visible
				: false;
		}

		#endregion

		[ComVisible(false)]
		[Category("Designer")]
		[LocalizedDescription("Desc_ReportExplorer_Report")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IComponent Report
		{
			get { return ARModel != null ? ARModel.Report : null; }
			set
			{
				UnsubscribeFromModelEvents(_model);

				if (_model.ReportDesigner != null)
				{
					UnsubscribeFromDesignerEvents(_model.ReportDesigner);
				}

				// This always builds a model for a null designer, which is the Section model, and
				// then attaches the component.
				this.CurrentModel = CreateModel(null, this.ContentsVisible, GetDiContainer(value?.Site?.GetService(typeof(IServiceContainer)) as IServiceContainer));
				
				SubscribeToModelEvents(_model);

				if (ARModel != null)
				{
					// The previous adapter is disposed before it is replaced. The explorer owns
					// it, and it is created here around the given component.
					if(ARModel.Report != null) ARModel.Report.Dispose();
					ARModel.Report = value != null ? new Win.Internal.SectionReportProxy(value) : null;
				}
			}
		}
	}
	#endregion
}
