/*
 * Shows a report's design layers in a themable grid and keeps the grid's selected row in step with
 * the report's active layer. Setting ReportDesigner binds the control to the layers collection and
 * notification service of the current report's definition designer. List and component-change
 * events then rebuild the grid from fresh wrapper objects and reselect the active layer. Clicking
 * or selecting a row either pushes that layer to the selection service or makes it active through
 * the designer service. The _selectionChangedSupressed flag stops reselection done from code from
 * being sent back as a user choice. Services are looked up lazily from the report's site and
 * dropped whenever the binding is reset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using ReportDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;


namespace GrapeCity.ActiveReports.Design
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class LayerListBase : UserControl, IObservableColorableControl
	{
		private Designer _designer;

		private ReportDesigner _report;
		private ReportDesigner.LayersCollection _designLayers;
		private ReportDesigner.LayerDesigner _selectedLayer;

		private CustomGridView _dataGrid;

		private bool _isDisposed;
		/// <summary>
		/// Set around refreshes that change the grid selection from code, so
		/// DataGridOnSelectionChanged does not send LayerSetActive back to the designer.
		/// </summary>
		private bool _selectionChangedSupressed;
		private bool _loaded;
		internal bool _visible;
		/// <summary>
		/// Column setup handed to the grid when it is created.
		/// </summary>
		private readonly Dictionary<string, CustomGridViewColumnDescriptor> _visibleColumns;

		private IARDesignerService _designerService;
		private ICoreSelectionTrackService _selectionService;
		private CoreNotificationService _notificationService;

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Action UpdateUIAction { get; set; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public LayerListBase(Dictionary<string, CustomGridViewColumnDescriptor> visibleColumns)
		{
			// Must be stored before InitializeComponent, which builds the grid from these column
			// descriptors.
			_visibleColumns = visibleColumns;

			InitializeComponent();
			// Repaints this control and its children whenever the theme reports new colors.
			ColorsChanged += () => { Invalidate(true);  };
			_dataGrid.SelectionChanged += DataGridOnSelectionChanged;
			_dataGrid.CellClick += DataGridOnCellClick;
			_dataGrid.DataError += DataGridOnDataError;
			_dataGrid.VisibleChanged += DataGridOnVisibleChanged;
			_dataGrid.RowsAdded += AutoResizeAddedRows;
			Load += OnLoad;
		}

		public Designer ReportDesigner
		{
			get { return _designer; }
			set
			{
				// Detaches from the old designer and clears its report binding before attaching to
				// the new one, so the previous report's events no longer reach this list; UpdateUI
				// then redraws, with no layer source if the new value is null.
				Unsubsribe(_designer);
				_designer = value;
				Subscribe(_designer);
				UpdateUI();
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ReportDesigner Report => _report;

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CustomGridView DataGridView => _dataGrid;

		private void Subscribe(Designer designer)
		{
			if (designer == null)
				return;
			designer.LayoutChanged += DesignerOnLayoutChanged;
			designer.Disposed += DesignerOnDisposed;
			BindToCurrentReport();
		}

		private void Unsubsribe(Designer designer)
		{
			if (designer == null)
				return;
			// The selected layer is removed from the shared selection only while the old designer
			// is alive and a report is bound, since the selection service is reached through the
			// report's site.
			if (!designer.IsDisposed && _report != null)
				SelectionService.SetSelectedComponents(new IComponent[] { SelectedLayer }, SelectionTypes.Remove);
			designer.LayoutChanged -= DesignerOnLayoutChanged;
			designer.Disposed -= DesignerOnDisposed;
			ResetReportBinding();
		}

		private void DesignerOnDisposed(object sender, EventArgs e)
		{
			ResetReportBinding();
			UpdateUI();
		}

		private void DesignerOnLayoutChanged(object sender, LayoutChangedArgs args)
		{
			// Only loading or clearing a report replaces the layers collection, so other layout
			// changes keep the current binding.
			if (args.Type != LayoutChangeType.ReportLoad && args.Type != LayoutChangeType.ReportClear)
				return;
			ResetReportBinding();
			BindToCurrentReport();
			UpdateUI();
		}

		internal void UpdateSizeOfDataGrid()
		{
			_dataGrid.Parent.Height = ClientSize.Height;
		}

		private void BindToCurrentReport()
		{
			if (_designer == null)
				return;
			// Binding succeeds only when the root component's designer is a
			// ReportDefinitionDesigner that has a report designer; otherwise no layers are bound
			// and the grid gets no rows.
			ReportDefinitionDesigner reportDefinitionDesigner = _designer.DesignerHost.GetDesigner(_designer.DesignerHost.RootComponent) as ReportDefinitionDesigner;
			if (reportDefinitionDesigner == null)
				return;
			_report = reportDefinitionDesigner.ReportDesigner;
			if (_report == null)
				return;
			_designLayers = _report.DesignerProperties.Layers;
			_designLayers.ListChanged += DesignLayersOnListChanged;
			if (NotificationService != null)
				NotificationService.ComponentChanged += OnComponentChanged;
		}

		private void ResetReportBinding()
		{
			_report = null;
			// Clearing the cached services makes the next access fetch them from the newly bound
			// report's site.
			_designerService = null;
			_selectionService = null;
			if (_notificationService != null)
			{
				_notificationService.ComponentChanged -= OnComponentChanged;
				_notificationService = null;
			}
			if (_designLayers == null)
				return;
			_designLayers.ListChanged -= DesignLayersOnListChanged;
			_designLayers = null;
		}

		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (_isDisposed)
				return;
			if (e == null || e.Member == null)
				return;
			// A change to the layers collection or to the active layer lets the host refresh its
			// own UI.
			if (e.Member.Name == "Layers" && e.Component == _report.DesignerProperties.Layers || e.Member.Name == "ActiveLayer" && e.Component == _report.DesignerProperties)
				UpdateUIAction?.Invoke();
			// Edits to a single layer rebuild the rows with selection notifications suppressed.
			if (e.Component is ReportDesigner.LayerDesigner)
			{
				_selectionChangedSupressed = true;
				UpdateUI();
				_selectionChangedSupressed = false;
			}
			// Only an ActiveLayer change on the report's designer properties moves the grid
			// selection.
			if (e.Member.Name != "ActiveLayer" || e.Component != _report.DesignerProperties)
				return;
			_selectionChangedSupressed = true;
			SelectActiveLayer();
			_selectionChangedSupressed = false;
		}

		private void DataGridOnCellClick(object sender, DataGridViewCellEventArgs dataGridViewCellEventArgs)
		{
			if (_report == null)
				return;
			// A click on any cell makes the selected row's layer the designer's selected
			// component, replacing the previous selection.
			SelectionService.SetSelectedComponents(new[] { SelectedLayer }, SelectionTypes.Replace);
		}

		private void OnLoad(object sender, EventArgs eventArgs)
		{
			_loaded = true;
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			// The grid gets system colors that match the enabled state, and the host UI is told to
			// refresh.
			if (!Enabled)
			{
				_dataGrid.ForeColor = SystemColors.GrayText;
				_dataGrid.DefaultCellStyle.ForeColor = SystemColors.GrayText;
				_dataGrid.DefaultCellStyle.BackColor = SystemColors.Control;
			}
			else
			{
				_dataGrid.ForeColor = SystemColors.ControlText;
				_dataGrid.DefaultCellStyle.ForeColor = SystemColors.ControlText;
				_dataGrid.DefaultCellStyle.BackColor = SystemColors.Window;
			}
			UpdateUIAction?.Invoke();
		}

		private void DesignLayersOnListChanged(object sender, ListChangedEventArgs listChangedEventArgs)
		{
			if (_isDisposed)
				return;
			_selectionChangedSupressed = true;
			UpdateUI();
			_selectionChangedSupressed = false;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IARDesignerService DesignerService
		{
			get
			{
				// Fetched once from the report's site and cached until ResetReportBinding; null
				// while no report is bound.
				return _designerService ?? (_designerService = _report?.Component.Site.GetService(typeof(IARDesignerService)) as IARDesignerService);
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ICoreSelectionTrackService SelectionService
		{
			get
			{
				// Requires a bound report, so callers check _report before using it; cached until
				// ResetReportBinding.
				return _selectionService ?? (_selectionService = _report.Component.Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService);
			}
		}

		internal CoreNotificationService NotificationService
		{
			get
			{
				return _notificationService ?? (_notificationService = _report?.Component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService);
			}
		}

		internal ReportDesigner.LayerDesigner SelectedLayer
		{
			get
			{
				// A layer is returned only when exactly one row is selected and that row is bound
				// to a layer wrapper; no selection or a multi-row selection gives null.
				if (_dataGrid == null || _dataGrid.SelectedRows.Count != 1)
					return null;
				if (!(_dataGrid.SelectedRows[0].DataBoundItem is LayerDesignerWrapper designerWrapper))
					return null;
				return designerWrapper.Designer;
			}
		}

		private void DataGridOnSelectionChanged(object sender, EventArgs eventArgs)
		{
			// Only user-driven changes count: the control must have loaded, the grid must be
			// visible, no refresh from code may be running, and one layer row must be selected.
			if (_selectionChangedSupressed || !_loaded || !_visible || SelectedLayer == null)
				return;
			DesignerService?.ExecuteAction(DesignerAction.LayerSetActive, SelectedLayer.Name);
		}

		private void DataGridOnDataError(object sender, DataGridViewDataErrorEventArgs args)
		{
			if (args.Exception == null)
				return;
			// Errors without an exception object are left to the grid; the rest are shown to the
			// user in an error box.
			MessageBox.Show(this, args.Exception.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		private void DataGridOnVisibleChanged(object sender, EventArgs eventArgs)
		{
			// Visibility is recorded first, so selection handling resumes or stops even when no
			// report is bound.
			_visible = _dataGrid.Visible;
			// Nothing more happens without a bound report or for section-type reports.
			if (_report == null || _designer == null || _designer.ReportType == DesignerReportType.Section)
				return;
			SelectActiveLayer();
			// In design mode the grid selection is restored but the designer's component selection
			// is left alone.
			if (DesignMode)
				return;
			SelectionService.SetSelectedComponents(new[] { SelectedLayer }, SelectionTypes.Replace);
		}

		private void AutoResizeAddedRows(object sender, DataGridViewRowsAddedEventArgs e)
		{
			// Resizes each newly added row; for RowIndex 3 and RowCount 2, rows 3 and 4 are
			// resized.
			int index = e.RowIndex;
			while (index < e.RowIndex + e.RowCount)
			{
				_dataGrid.AutoResizeRow(index);
				index++;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (_isDisposed)
				return;
			try
			{
				if (disposing)
				{
					// Detaches from the designer and its report before unhooking the grid
					// handlers; base.Dispose runs in finally even if detaching throws.
					Unsubsribe(ReportDesigner);
					_dataGrid.DataError -= DataGridOnDataError;
					_dataGrid.CellClick -= DataGridOnCellClick;
					_dataGrid.SelectionChanged -= DataGridOnSelectionChanged;
					Load -= OnLoad;
				}
				_isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void InitializeComponent()
		{
			_dataGrid = new CustomGridView(_visibleColumns);
			((ISupportInitialize)_dataGrid).BeginInit();
			_dataGrid.DataMember = "";
			_dataGrid.Dock = DockStyle.Fill;
			_dataGrid.Location = new Point(0, 0);
			_dataGrid.Name = "_dataGrid";
			_dataGrid.TabIndex = 0;
			Controls.Add(_dataGrid);
			_dataGrid.BringToFront();
			((ISupportInitialize)_dataGrid).EndInit();
		}

		/// <summary>
		/// Content reports make the grid read-only. The rows are rebuilt from new wrappers on every
		/// call, so the selection is then restored from the report's ActiveLayer.
		/// </summary>
		internal virtual void UpdateUI()
		{
			_dataGrid.ReadOnly = Report?.IsContentReport ?? false;
			UpdateUIAction?.Invoke();
			_dataGrid.UpdateView(WrapLayerDesigners(_designLayers));
			if (_dataGrid.Columns.Count > 0 && _dataGrid.Columns[0] != null)
				_dataGrid.AutoResizeColumnHeadersHeight();
			SelectActiveLayer();
		}

		private void SelectActiveLayer()
		{
			// The row index is taken from the layer's index in the collection, matching the order
			// in which WrapLayerDesigners lists them.
			if (_designLayers == null || _dataGrid.Rows.Count == 0)
				return;
			_selectedLayer = null;
			for (int index = 0; index < _designLayers.Count; index++)
			{
				ReportDesigner.LayerDesigner designLayer = _designLayers[index];
				// Names compare case-insensitively, and the loop does not stop at a match, so the
				// last matching layer becomes _selectedLayer; with no match it stays null and
				// listeners still get an event.
				if (!string.Equals(designLayer.Name, _report.ActiveLayer, StringComparison.InvariantCultureIgnoreCase))
					continue;
				_selectedLayer = designLayer;
				_dataGrid.Rows[index].Selected = true;
				// Scrolls the matched row into view only when the grid currently shows some rows.
				if (!_dataGrid.Rows[index].Displayed && _dataGrid.DisplayedRowCount(true) > 0)
					_dataGrid.FirstDisplayedScrollingRowIndex = index;
			}
			RaiseSelectionChanged();
		}

		public event Action<LayerSelectionChangedEventArgs> SelectionChanged;

		private void RaiseSelectionChanged()
		{
			SelectionChanged?.Invoke(new LayerSelectionChangedEventArgs(_selectedLayer));
		}

		/// <summary>
		/// Returns null for a null collection; otherwise one wrapper per layer, in collection
		/// order.
		/// </summary>
		private IList<LayerDesignerWrapper> WrapLayerDesigners(IEnumerable<ReportDesigner.LayerDesigner> layerCollection)
		{
			if (layerCollection == null)
				return null;
			return layerCollection.Select(layer => new LayerDesignerWrapper(layer)).ToList();
		}

		/// <summary>
		/// Exposes a layer designer as bindable properties for the grid; reads and writes go
		/// through the layer's property descriptors on its component.
		/// </summary>
		private class LayerDesignerWrapper
		{
			private readonly ReportDesigner.LayerDesigner _layerDesigner;

			public LayerDesignerWrapper(ReportDesigner.LayerDesigner layerDesigner)
			{
				_layerDesigner = layerDesigner;
			}

			internal ReportDesigner.LayerDesigner Designer
			{
				get { return _layerDesigner; }
			}

			public string Name
			{
				get { return _layerDesigner.Name; }
				set { _layerDesigner.Name = value; }
			}

			public bool DesignerVisible
			{
				get { return (bool)_layerDesigner.DesignerVisibleProperty.GetValue(_layerDesigner.Component); }
				set { _layerDesigner.DesignerVisibleProperty.SetValue(_layerDesigner.Component, value); }
			}

			public bool DesignerLock
			{
				get { return (bool)_layerDesigner.DesignerLockProperty.GetValue(_layerDesigner.Component); }
				set { _layerDesigner.DesignerLockProperty.SetValue(_layerDesigner.Component, value); }
			}

			public bool DesignerFieldSelectorAvailability
			{
				// Defaults to true when the layer has no data-field visibility descriptor or its
				// value is not a bool; setting it then does nothing.
				get { return _layerDesigner.DesignerDataFieldVisibleProperty?.GetValue(_layerDesigner.Component) as bool? ?? true; }
				set { _layerDesigner.DesignerDataFieldVisibleProperty?.SetValue(_layerDesigner.Component, value); }
			}
		}


		/// <summary>
		/// These names match the wrapper's public property names.
		/// </summary>
		internal static string LayerNameProperty = "Name";
		internal static string LayerDesignerVisibleProperty = "DesignerVisible";
		internal static string LayerDesignerLockProperty = "DesignerLock";
		internal static string LayerDesignerDataFieldVisibleProperty = "DesignerFieldSelectorAvailability";

		/// <summary>
		/// Adapts a delegate into an IServiceProvider; each GetService call is passed straight to
		/// the delegate.
		/// </summary>
		internal class DelegatingServiceProvider : IServiceProvider
		{
			private readonly Func<Type, object> _lookup;

			public DelegatingServiceProvider(Func<Type, object> serviceLookup)
			{
				_lookup = serviceLookup;
			}

			public object GetService(Type serviceType)
			{
				return _lookup(serviceType);
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<ColorableElement> GetElements()
		{
			// A single element: the theme's background color is applied to this control's
			// BackColor.
			return new[]
			{
				new ColorableElement
				{
					ControlType = ControlType.Other,
					ElementType = ElementType.Background,
					ApplyColor = (color) => { BackColor = color; }
				}
			};
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls()
		{
			// The grid is themed as a child control of this one.
			return new IColorableControl[]
			{
				_dataGrid,
			};
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged { get; set; }
	}
}
