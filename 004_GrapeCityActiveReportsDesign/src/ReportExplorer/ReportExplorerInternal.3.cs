/*
 * Hosts a report explorer tree in a WinForms user control and keeps it tied to an ExplorerModel
 * that is replaced whenever the designer, the report or the designer's report type changes.
 * CreateModel picks the model kind from the designer's report type and copies the control's view
 * settings into it; the CurrentModel setter then moves the inner explorer control and the
 * ContentsVisibleChanged hook from the old model to the new one. During a report type change,
 * _reportTypeChangingContext remembers the wanted ContentsVisible value while a hidden model is
 * installed, and later layout or reset events restore it. UI work goes through ThreadSafeUpdateUI
 * so that events raised off the UI thread are marshalled onto it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	public abstract partial class ReportExplorerInternal : UserControl, IObservableColorableControl
	{
		/// <summary>
		/// Starts on the shared null model, so property getters such as ContentsVisible and
		/// VisibleNodes have a model to read before any designer is assigned.
		/// </summary>
		internal ReportExplorerInternal()
		{
			_model = NullReportExplorerModel.Instance;
			AutoScaleMode = AutoScaleMode.Font;
			RightToLeftChanged += OnReportExplorerRightToLeftChanged;
			ColorsChanged += () => Invalidate(true);
			// Detaches the visibility hook when the control is disposed, so the model no longer
			// calls into a dead control.
			Disposed += (sender, e) =>
				{
					if (_model != null)
					{
						_model.ContentsVisibleChanged -= ContentsVisibleChanged;
					}
				};
		}

		/// <summary>
		/// Disposes the object
		/// </summary>
		/// <param name="disposing">true, if managed resources are to be free</param>
		protected override void Dispose(bool disposing)
		{
			// Unbinding only happens on explicit disposal; finalizer calls leave managed objects
			// alone.
			if (disposing)
				UnbindFromModel(disposing);
			base.Dispose(disposing);
		}

		internal ExplorerModel Model
		{
			get
			{
				return _model;
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls() => new IColorableControl[] { explorer };

		private ActiveReportsExplorerModel ARModel
		{
			get
			{
				return _model as ActiveReportsExplorerModel;
			}
		}

		/// <summary>
		/// Write-only swap point for models. It unbinds the old model first, copies its view
		/// settings into the new one and disposes the old one, then binds and raises
		/// SelectionChanged because the selection now belongs to a different model.
		/// </summary>
		private ExplorerModel CurrentModel
		{
			set
			{
				if (value == null) throw new ArgumentNullException();
				UnbindFromModel(false);
				// Assigning the same instance again only rebinds it; copying and disposing are
				// skipped so the live model is not disposed.
				if (!ReferenceEquals(_model, value))
				{
					// Settings are read from the old model before its disposal, so values set on
					// the control survive every swap.
					value.ContentsVisible = _model.ContentsVisible;
					value.VisibleNodes = _model.VisibleNodes;
					value.EnabledNodes = _model.EnabledNodes;
					// When the old model is NullReportExplorerModel.Instance this call does
					// nothing, which keeps the shared singleton usable.
					_model.Dispose();
				}
				_model = value;
				SetToolbarVisibility(ToolbarVisible);
				BindToModel();
				RaiseSelectionChanged();
			}
		}

		private void UnbindFromModel(bool disposing)
		{
			if (_model == null) return;
			explorer.UnbindFromModel(disposing);
			_model.ContentsVisibleChanged -= ContentsVisibleChanged;
		}

		protected void BindToModel()
		{
			if (_model == null) return;
			explorer.BindToModel(_model);
			_model.ContentsVisibleChanged += ContentsVisibleChanged;
		}

		private void ContentsVisibleChanged(object sender, EventArgs e)
		{
			SetToolbarVisibility(ToolbarVisible);
		}

		protected bool ToolbarVisible
		{
			get
			{
				// Section reports (ARModel) and the null model never show the toolbar; for other
				// models it follows ContentsVisible.
				return ARModel == null && !ReferenceEquals(_model, NullReportExplorerModel.Instance) && ContentsVisible;
			}
		}

		public event Action SelectionChanged;

		/// <summary>
		/// Gets or sets a value indicating whether the control is displayed in report contents tree explorer mode.
		/// </summary>
		[ComVisible(false), DefaultValue(true), Category("Appearance")]
		[LocalizedDescription("Desc_ReportExplorer_ContentsVisible")]
		public bool ContentsVisible
		{
			get
			{
				// While a report type change is pending, the installed model is deliberately
				// hidden, so the remembered value is reported instead of its false.
				if (_reportTypeChangingContext.UpdateRequested)
				{
					return _reportTypeChangingContext.ContentsVisible;
				}
				return _model.ContentsVisible;
			}
			set
			{
				// An explicit assignment cancels any pending restore so that a later layout event
				// does not overwrite it.
				_reportTypeChangingContext.UpdateRequested = false;
				_model.ContentsVisible = value;
			}
		}

		/// <summary>
		/// Gets or sets a FlagEnum value, defining which nodes to show in control. Takes effect only when <see cref="ContentsVisible">ContentsVisible</see> is set to false.
		/// </summary>
		[ComVisible(false), DefaultValue(ReportExplorerNodes.All), Category("Appearance")]
		[LocalizedDescription("Desc_ReportExplorer_VisibleNodes")]
		[Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
		public ReportExplorerNodes VisibleNodes
		{
			get
			{
				return _model.VisibleNodes;
			}
			set
			{
				// Add-menu visibility follows the flags just stored; the slicer menu is always
				// hidden by this setter.
				_model.VisibleNodes = value;
				SetAddDataSourceMenuVisibility(VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields));
				SetAddParameterMenuVisibility(VisibleNodes.HasFlag(ReportExplorerNodes.Parameters));
				SetAddSlicerMenuVisibility(false);
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether user can interact with the parameters pane. Please use <see cref="EnabledNodes"/> property instead.
		/// </summary>
		[ComVisible(false), DefaultValue(true), Category("Behavior")]
		[Obsolete("This property is obsolete, use EnabledNodes instead")]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ParametersModifiable
		{
			get
			{
				return _model.ParametersModifiable;
			}
			set
			{
				_model.ParametersModifiable = value;
				UpdateToolbarCommandsAvailability();
			}
		}

		/// <summary>
		/// Allows to select which nodes needs to be enabled/read-only
		/// </summary>
		/// <value>By default all nodes are enabled, when the report is in edit mode</value>
		[ComVisible(false), DefaultValue(ReportExplorerEnabledNodes.All), Category("Behavior")]
		[LocalizedDescription("Desc_ReportExplorer_EnabledNodes")]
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
		/// Gets or sets an associated <see cref="Designer">ReportDesigner</see> that maintains the report.
		/// </summary>
		[ComVisible(false), Category("Designer")]
		[LocalizedDescription("Desc_ReportExplorer_ReportDesigner")]
		public Designer ReportDesigner
		{
			get
			{
				return _model.ReportDesigner;
			}
			set
			{
				// Handlers are removed from the current model and designer before the swap;
				// otherwise the replaced objects would keep calling into this control.
				UnsubscribeFromModelEvents(_model);
				if (_model.ReportDesigner != null)
				{
					UnsubscribeFromDesignerEvents(_model.ReportDesigner);
				}
				if (value == null)
				{
					// No designer means the shared no-op model, and no model or designer events
					// are subscribed.
					CurrentModel = NullReportExplorerModel.Instance;
				}
				else
				{
					CurrentModel = CreateModel(value, ContentsVisible);
					SubscribeToModelEvents(_model);
					SubscribeToDesignerEvents(_model.ReportDesigner);
					// Refresh runs after subscribing so that any events it raises reach this
					// control.
					_model.Refresh();
				}
				UpdateToolbarCommandsAvailability();
			}
		}

		private ExplorerModel CreateModel(Designer designer, bool contentsVisible)
		{
			ExplorerModel model;
			// A null designer falls to the Section branch; the Report setter relies on this. The
			// default branch is reached only with a non-null designer, so designer.ReportType is
			// safe there.
			switch (designer?.ReportType ?? DesignerReportType.Section)
			{
				case DesignerReportType.Section:
					model = CreateARModel();
					break;
				case DesignerReportType.Page:
				case DesignerReportType.Rdl:
				case DesignerReportType.RdlMultiSection:
				case DesignerReportType.RdlDashboard:
					model = CreateDDRModel();
					break;
				default:
					throw new ArgumentOutOfRangeException(designer.ReportType.ToString());
			}
			// ContentsVisible is a parameter rather than read from the control because
			// OnReportTypeChanged needs a new model that starts hidden.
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

		private void SubscribeToModelEvents(ExplorerModel model)
		{
			model.SelectionChanged += OnExplorerSelectionChanged;
			model.Reset += OnModelReset;
			model.ItemChildrenChanged += OnItemChildrenChanged;
		}

		private void OnItemChildrenChanged(ExplorerItem item)
		{
			// Only changes under the data sources or shared data sets roots affect which toolbar
			// commands are available.
			if (item.Tag is DataWizardRunner.RootTag rootTag)
			{
				if (rootTag == DataWizardRunner.RootTag.DataSources || rootTag == DataWizardRunner.RootTag.SharedDataSets)
				{
					UpdateToolbarCommandsAvailability();
				}
			}
		}

		private void UnsubscribeFromModelEvents(ExplorerModel model)
		{
			model.SelectionChanged -= OnExplorerSelectionChanged;
			model.Reset -= OnModelReset;
			model.ItemChildrenChanged -= OnItemChildrenChanged;
		}

		private void OnLayoutChanged(object sender, LayoutChangedArgs e)
		{
			// Only a report clear or load can complete a report type change; other layout changes
			// are ignored.
			if (e.Type != LayoutChangeType.ReportClear && e.Type != LayoutChangeType.ReportLoad)
			{
				return;
			}
			// Events raised while OnReportTypeChanged is still swapping models are ignored.
			if (_reportTypeChangingContext.ReportTypeChangingInProgress)
			{
				return;
			}
			// OnReportTypeChanged sets Enabled to false, so the first qualifying event only
			// re-enables, and the next one restores the visibility. Example: type change, then
			// ReportClear sets Enabled, then ReportLoad posts the remembered ContentsVisible.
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

		/// <summary>
		/// Shares the same two-step restore rule as OnLayoutChanged; a model reset counts as one of
		/// the two events.
		/// </summary>
		private void OnModelReset(object sender, EventArgs e)
		{
			if (_reportTypeChangingContext.ReportTypeChangingInProgress)
			{
				return;
			}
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

			// The value is captured now because the context can change again before a posted
			// delegate runs.
			var contentsVisible = _reportTypeChangingContext.ContentsVisible;
			ThreadSafeUpdateUI(() =>
			{
				_model.ContentsVisible = contentsVisible;
			});
		}

		private void ThreadSafeUpdateUI(Action action)
		{
			// InvokeRequired cannot detect a foreign thread while no handle exists, so a handle is
			// created first; a disposed control gets none.
			if (!IsHandleCreated && !IsDisposed)
			{
				CreateHandle();
			}
			// Off the UI thread the action is queued and runs later; on it the action runs
			// immediately.
			if (InvokeRequired)
			{
				BeginInvoke(action);
			}
			else
				action();
		}

		private void OnReportTypeChanged(object sender, EventArgs e)
		{
			// If an earlier type change is still pending, its remembered value is kept rather than
			// the hidden model's false.
			var contentsVisible = _model.ContentsVisible;
			if (_reportTypeChangingContext.UpdateRequested)
			{
				contentsVisible = _reportTypeChangingContext.ContentsVisible;
			}
			_reportTypeChangingContext.ReportTypeChangingInProgress = true;
			_reportTypeChangingContext.UpdateRequested = true;
			_reportTypeChangingContext.Enabled = false;
			_reportTypeChangingContext.ContentsVisible = contentsVisible;
			// The outgoing model is hidden and cut from its designer and selection before it is
			// replaced and disposed.
			_model.ContentsVisible = false;
			_model.ReportDesigner = null;
			_model.SelectedItem = null;
			UnsubscribeFromModelEvents(_model);
			// The new model is created hidden; OnLayoutChanged or OnModelReset restores its
			// visibility later. Designer events stay subscribed because the designer itself does
			// not change.
			CurrentModel = CreateModel((Designer)sender, false);
			SubscribeToModelEvents(_model);
			UpdateToolbarCommandsAvailability();
			_reportTypeChangingContext.ReportTypeChangingInProgress = false;
		}

		/// <summary>Returns the menu command service for the ReportExplorer's report.. </summary>
		/// <returns>The menu command service. </returns>
		private IMenuCommandService MenuCommandService
		{
			get
			{
				// Returns null when there is no designer or no designer host, so callers must
				// handle a missing service.
				if (ReportDesigner == null)
				{
					return null;
				}
				IDesignerHost host = ReportDesigner.DesignerHost;
				if (host == null)
				{
					return null;
				}
				return (IMenuCommandService)host.GetService(typeof(IMenuCommandService));
			}
		}

		protected void ExecuteCommand(CommandID id)
		{
			if (id == null)
			{
				return;
			}
			var service = MenuCommandService;
			// Without a command service the command is silently skipped.
			service?.GlobalInvoke(id);
		}
		private void OnExplorerSelectionChanged(object sender, EventArgs e)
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
			// A command counts as enabled only with a selected item that has a Tag, and the
			// command must be found, visible and enabled.
			var hasSelection = _model.SelectedItem != null && _model.SelectedItem.Tag != null;
			var command = MenuCommandService?.FindCommand(commandId);
			return hasSelection && command != null && command.Visible && command.Enabled;
		}

		protected bool IsCommandButtonVisible(CommandID commandId)
		{
			var hasSelection = _model.SelectedItem != null && _model.SelectedItem.Tag != null;
			var command = MenuCommandService?.FindCommand(commandId);
			return hasSelection && command != null && command.Visible;
		}

		/// <summary>
		/// Gets or sets an ActiveReport to bind model.
		/// </summary>
		[ComVisible(false), Category("Designer")]
		[LocalizedDescription("Desc_ReportExplorer_Report")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IComponent Report
		{
			get
			{
				if (ARModel != null)
					return ARModel.Report;
				return null;
			}
			set
			{
				UnsubscribeFromModelEvents(_model);
				// Passing null takes the Section branch of CreateModel; the previous wrapper is
				// disposed before the new component is wrapped.
				CurrentModel = CreateModel(null, ContentsVisible);
				SubscribeToModelEvents(_model);
				if (ARModel != null)
				{
					if (ARModel.Report != null)
						ARModel.Report.Dispose();
					ARModel.Report = value != null ? new ReportWrapper(value) : null;
				}
			}
		}

		/// <summary>
		/// A do-nothing model used when no designer is attached: selection is always null, input
		/// handlers ignore everything and Dispose is empty, so the shared Instance survives being
		/// disposed by the CurrentModel setter.
		/// </summary>
		internal sealed class NullReportExplorerModel : ExplorerModel
		{
			public static readonly NullReportExplorerModel Instance = new NullReportExplorerModel();

			public override ExplorerItem SelectedItem
			{
				get
				{
					return null;
				}
				set
				{
				}
			}

			public override void ProcessDoubleClick(ExplorerItem item)
			{
			}

			public override void ProcessMouseClick(ExplorerItem item)
			{
			}

			public override void ProcessContextMenu(ExplorerItem item, Point location)
			{
			}

			public override void ProcessKeyDown(Keys keys)
			{
			}

			public override object GetItemDragnDropValue(ExplorerItem item)
			{
				return null;
			}

			public override IServiceProvider ServiceProvider
			{
				get
				{
					return null;
				}
				protected set
				{
				}
			}

			public override void Dispose()
			{
			}
		}
	}
}
