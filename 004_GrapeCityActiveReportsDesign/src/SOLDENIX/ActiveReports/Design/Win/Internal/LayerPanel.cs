/*
 * Shows a report's design layers in a grid and keeps the grid, the report's active layer and the
 * designer's selection service in step. Setting ReportDesigner unhooks the old designer and hooks
 * the new one. Binding finds the root component's report definition designer, takes its layer list
 * and listens for list changes and component-change notifications. Those events, and a report load
 * or clear, rebuild the grid through UpdateUI, which wraps each layer in a LayerItem and reselects
 * the row of the active layer. Rebuilds run with _selectionChangedSupressed set, so only a
 * selection the user makes sends LayerSetActive back to the designer.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class LayerPanel : UserControl, GrapeCity.ActiveReports.Viewer.Win.Theming.IObservableColorableControl, GrapeCity.ActiveReports.Viewer.Win.Theming.IColorableControl
	{
		/// <summary>
		/// Builds the panel with no theme manager by passing null to the two-argument constructor.
		/// </summary>
		internal LayerPanel(Dictionary<string, ColumnDescriptor> visibleColumns) : this(visibleColumns, null) { }

		internal LayerPanel(Dictionary<string, ColumnDescriptor> visibleColumns, GrapeCity.ActiveReports.Viewer.Win.Theming.IThemeManager themeManager)
		{
			// Stored before InitializeComponent, which passes it to the LayerDataGrid constructor.
			_visibleColumns = visibleColumns;
			InitializeComponent(themeManager);

			// Any theme color change repaints this control and all its children.
			ColorsChanged += () => Invalidate(true);

			_dataGrid.SelectionChanged += DataGridOnSelectionChanged;
			_dataGrid.CellClick += DataGridOnCellClick;
			_dataGrid.DataError += DataGridOnDataError;
			_dataGrid.VisibleChanged += DataGridOnVisibleChanged;
			_dataGrid.RowsAdded += AutoResizeAddedRows;

			Load += OnLoad;
		}

		internal GrapeCity.ActiveReports.Design.Designer ReportDesigner
		{
			get { return _designer; }
			// Order matters: the old designer is unhooked and unbound first, then the new one is
			// hooked and bound, and only then is the grid rebuilt. Assigning the same designer
			// again re-binds it and refreshes the grid.
			set
			{
				Unsubsribe(_designer);
				_designer = value;
				Subscribe(_designer);
				UpdateUI();
			}
		}

		internal GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner Report => _report;

		internal LayerDataGrid DataGridView => _dataGrid;

		private void Subscribe(GrapeCity.ActiveReports.Design.Designer designer)
		{
			if (designer == null) return;
			designer.LayoutChanged += DesignerOnLayoutChanged;
			designer.Disposed += DesignerOnDisposed;
			// Binds at once, so a designer that already holds a report shows its layers without
			// waiting for a LayoutChanged event.
			BindToCurrentReport();
		}

		private void Unsubsribe(GrapeCity.ActiveReports.Design.Designer designer)
		{
			if (designer == null) return;
			// Runs before ResetReportBinding because SelectionService and SelectedLayer both need
			// _report and the grid's current row.
			if (!designer.IsDisposed && _report != null) //Clear selection for layer designer
				SelectionService.SetSelectedComponents(new[] { SelectedLayer }, System.ComponentModel.Design.SelectionTypes.Remove);
			designer.LayoutChanged -= DesignerOnLayoutChanged;
			designer.Disposed -= DesignerOnDisposed;
			ResetReportBinding();
		}

		private void DesignerOnDisposed(object sender, EventArgs e)
		{
			// With the binding gone, UpdateUI hands the grid a null list and skips active-layer
			// selection.
			ResetReportBinding();
			UpdateUI();
		}

		private void DesignerOnLayoutChanged(object sender, GrapeCity.ActiveReports.Design.LayoutChangedArgs e)
		{
			// Only a report load or clear replaces the report; other layout changes leave the
			// binding untouched.
			if (e.Type != GrapeCity.ActiveReports.Design.LayoutChangeType.ReportLoad
			 && e.Type != GrapeCity.ActiveReports.Design.LayoutChangeType.ReportClear) return;
			
			// Resetting first detaches the handlers on the old layer list and notification
			// service, so rebinding never subscribes twice.
			ResetReportBinding();
			BindToCurrentReport();

			UpdateUI();
		}
		internal void UpdateSizeOfDataGrid()
		{
			// Makes the grid's container as tall as this control's client area.
			_dataGrid.Parent.Height = ClientSize.Height;
		}
		private void BindToCurrentReport()
		{
			if (_designer == null)
				return;

			var host = _designer.DesignerHost;
			var reportDesigner = host.GetDesigner(host.RootComponent) as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner;
			// Any other kind of root designer leaves the panel unbound, with _report null.
			if (reportDesigner == null) return;
			
			_report = reportDesigner.ReportDesigner;
			
			if (_report == null) return;
			
			_designLayers = _report.DesignerProperties.Layers;
			_designLayers.ListChanged += DesignLayersOnListChanged;

			// NotificationService resolves through _report's site, so this can only run after
			// _report is set.
			if (NotificationService != null)
				NotificationService.ComponentChanged += OnComponentChanged;
		}

		private void ResetReportBinding()
		{
			// Clearing the cached services makes the lazy getters resolve them again from the next
			// report's site.
			_report = null;
			_designerService = null;
			_selectionService = null;

			if (_notificationService != null)
			{
				_notificationService.ComponentChanged -= OnComponentChanged;
				_notificationService = null;
			}

			if (_designLayers != null)
			{
				_designLayers.ListChanged -= DesignLayersOnListChanged;
				_designLayers = null;
			}
		}

		private void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs e)
		{
			if (_isDisposed) return;

			// Notifications that name no member are ignored.
			if (e == null || e.Member == null)
			{
				return;
			}

			// The && pairs bind tighter than ||: either the Layers member of this report's layer
			// list or the ActiveLayer member of its designer properties.
			if (e.Member.Name == "Layers" && e.Component == _report.DesignerProperties.Layers
					|| e.Member.Name == "ActiveLayer" && e.Component == _report.DesignerProperties)
			{
				UpdateUIAction?.Invoke();
			}

			// The three checks are independent, so an ActiveLayer change both runs UpdateUIAction
			// and reselects the row. Flagging the rebuild keeps row changes made by code from
			// being sent back as LayerSetActive.
			var layer = e.Component as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner.LayerDesigner;
			if (layer != null)
			{
				_selectionChangedSupressed = true;
				UpdateUI();
				_selectionChangedSupressed = false;
			}

			if (e.Member.Name == "ActiveLayer" && e.Component == _report.DesignerProperties)
			{
				_selectionChangedSupressed = true;
				this.SelectActiveLayer();
				_selectionChangedSupressed = false;
			}
		}

		private void DataGridOnCellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (_report == null) return;
			// A click on any cell makes the selected layer the only selected component.
			SelectionService.SetSelectedComponents(new[] { SelectedLayer }, System.ComponentModel.Design.SelectionTypes.Replace);
		}

		private void OnLoad(object sender, EventArgs e)
		{
			// Until this is set, grid selection changes made during initial data binding do not
			// change the active layer.
			_loaded = true;
		}
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			// A disabled grid uses gray system text on the control background; enabling restores
			// the normal text and window colors.
			if (Enabled == false)
			{
				_dataGrid.ForeColor = System.Drawing.SystemColors.GrayText;
				_dataGrid.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.GrayText;
				_dataGrid.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
			}
			else
			{
				_dataGrid.ForeColor = System.Drawing.SystemColors.ControlText;
				_dataGrid.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
				_dataGrid.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
			}
			UpdateUIAction?.Invoke();
		}
		private void DesignLayersOnListChanged(object sender, ListChangedEventArgs e)
		{
			if (_isDisposed) return;

			// Suppression keeps the rows rebuilt by UpdateUI from being reported back to the
			// designer as a user choice.
			_selectionChangedSupressed = true;
			UpdateUI();
			_selectionChangedSupressed = false;
		}

		internal GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService DesignerService
		{
			get
			{
				// Resolved once and cached; null while no report is bound.
				return _designerService ?? (_designerService = _report?.Component.Site.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService)) as GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService);
			}
		}

		internal GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ICoreSelectionTrackService SelectionService
		{
			get
			{
				// Unlike the other two getters this dereferences _report directly, so its callers
				// check _report first.
				return _selectionService ?? (_selectionService = _report.Component.Site.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ICoreSelectionTrackService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ICoreSelectionTrackService);
			}
		}

		internal GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.CoreNotificationService NotificationService
		{
			get
			{
				return _notificationService ?? (_notificationService = _report?.Component.Site.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.CoreNotificationService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.CoreNotificationService);
			}
		}

		/// <summary>
		/// Gets instance of currently selected layer
		/// </summary>
		internal GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner.LayerDesigner SelectedLayer
		{
			get
			{
				// Only exactly one selected row gives a layer; no selection or several rows give
				// null.
				if (_dataGrid == null || _dataGrid.SelectedRows.Count != 1) return null;
				var item = _dataGrid.SelectedRows[0].DataBoundItem as object;
				var layerDesignerWrapper = item as LayerItem;
				if (layerDesignerWrapper == null) return null;
				return layerDesignerWrapper.Designer;
			}
		}

		private void DataGridOnSelectionChanged(object sender, EventArgs e)
		{
			if (_selectionChangedSupressed) return; 
			// Skipped during code-driven rebuilds, before Load, while the grid is hidden, or
			// without a single selected row.
			if (!_loaded || !_visible || this.SelectedLayer == null) return;

			if (DesignerService != null)
				DesignerService.ExecuteAction(GrapeCity.ActiveReports.Design.DesignerAction.LayerSetActive, this.SelectedLayer.Name);
		}
		private void DataGridOnDataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Data errors without an exception are ignored; otherwise the message is shown in a
			// box owned by this panel.
			if (e.Exception == null) return;
			MessageBox.Show(this, e.Exception.Message);
		}

		private void DataGridOnVisibleChanged(object sender, EventArgs e)
		{
			// Kept for DataGridOnSelectionChanged, which ignores selection while the grid is
			// hidden.
			_visible = _dataGrid.Visible;
			// Section reports are skipped; for other reports the active layer's row is reselected
			// and, outside design mode, pushed to the selection service.
			if (_report == null || _designer == null || _designer.ReportType == GrapeCity.ActiveReports.Design.ReportType.SectionReport) return;
			SelectActiveLayer();
			if (!this.DesignMode)
				SelectionService.SetSelectedComponents(new[] { SelectedLayer }, System.ComponentModel.Design.SelectionTypes.Replace);
		}

		void AutoResizeAddedRows(object sender, DataGridViewRowsAddedEventArgs e)
		{
			// Resizes each newly added row; for RowIndex 3 and RowCount 2 that is rows 3 and 4.
			for (var index = e.RowIndex; index < e.RowIndex + e.RowCount; index++)
			{
				_dataGrid.AutoResizeRow(index);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// A second Dispose call does nothing, and the list and notification handlers also
			// check _isDisposed.
			if (_isDisposed) return;
			try
			{
				if (disposing)
				{
					// Unhooks the designer before the base disposal; base.Dispose runs in finally
					// even if this throws.
					Unsubsribe(this.ReportDesigner);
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

		private void InitializeComponent(GrapeCity.ActiveReports.Viewer.Win.Theming.IThemeManager themeManager = null)
		{
			_dataGrid = new LayerDataGrid(_visibleColumns);
			((System.ComponentModel.ISupportInitialize)(_dataGrid)).BeginInit();
			
			// _dataGrid
			_dataGrid.DataMember = "";
			_dataGrid.Dock = DockStyle.Fill;
			_dataGrid.Location = new System.Drawing.Point(0, 0);
			_dataGrid.Name = "_dataGrid";
			_dataGrid.TabIndex = 0;
			Controls.Add(_dataGrid);
			_dataGrid.BringToFront();
			((System.ComponentModel.ISupportInitialize)(_dataGrid)).EndInit();
		}

		internal virtual void UpdateUI()
		{
			// Content reports show the layers read-only; with no report the grid is editable.
			_dataGrid.ReadOnly = Report?.IsContentReport ?? false;
			UpdateUIAction?.Invoke();

			// Each rebuild creates fresh LayerItem wrappers in the same order as the layer list,
			// which SelectActiveLayer relies on to match row i to layer i.
			_dataGrid.UpdateView(WrapLayerDesigners(_designLayers));

			if (_dataGrid.Columns.Count > 0)
			{
				if (_dataGrid.Columns[0] != null)
					_dataGrid.AutoResizeColumnHeadersHeight();
			}
			SelectActiveLayer();
		}

		private void SelectActiveLayer()
		{
			// Does nothing when unbound or when the grid has no rows.
			if (_designLayers == null || _dataGrid.Rows.Count == 0) return;

			_selectedLayer = null;
			for (var i = 0; i < _designLayers.Count; i++)
			{
				var layer = _designLayers[i];
				// Names match case-insensitively, so an active layer "Default" selects a layer
				// named "default". If several match, the last becomes _selectedLayer; if none, it
				// stays null.
				if (string.Equals(layer.Name, _report.ActiveLayer, System.StringComparison.InvariantCultureIgnoreCase))
				{
					_selectedLayer = layer;
					_dataGrid.Rows[i].Selected = true;
					// Scrolls only to a row that is off screen, and only when at least one row is
					// fully shown.
					if (!_dataGrid.Rows[i].Displayed && _dataGrid.DisplayedRowCount(true) > 0)
					{
						_dataGrid.FirstDisplayedScrollingRowIndex = i;
					}
				}
			}

			RaiseSelectionChanged();
		}

		/// <summary>
		/// Raises when active layer is changed
		/// </summary>
		public event System.Action<GrapeCity.ActiveReports.Design.LayerSelectionChangedEventArgs> SelectionChanged;

		private void RaiseSelectionChanged()
		{
			// The argument is null when no layer name matched the active layer.
			SelectionChanged?.Invoke(new GrapeCity.ActiveReports.Design.LayerSelectionChangedEventArgs(_selectedLayer));
		}

		private IList<LayerItem> WrapLayerDesigners(IEnumerable<GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner.LayerDesigner> designers)
		{
			// A null layer list becomes a null row source for the grid.
			if (designers == null) return null;
			return designers.Select(designer => new LayerItem(designer)).ToList();
		}

		/// <summary>
		/// Simple service provider wrapper.
		/// </summary>
		internal partial class DelegateServiceProvider : IServiceProvider
		{
			public DelegateServiceProvider(Func<Type, object> lookup)
			{
				_lookup = lookup;
			}

			public object GetService(Type serviceType)
			{
				// Every request goes straight to the lookup function.
				return _lookup(serviceType);
			}
		}

		private partial class LayerItem
		{
			public LayerItem(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner.LayerDesigner designer)
			{
				_layerDesigner = designer;
			}

			internal GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner.LayerDesigner Designer => _layerDesigner;

			public string Name
			{
				get { return this._layerDesigner.Name; }
				set { this._layerDesigner.Name = value; }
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
				// Layers without this property read as true, and setting it is ignored.
				get { return (bool?)_layerDesigner.DesignerDataFieldVisibleProperty?.GetValue(_layerDesigner.Component) ?? true; }
				set { _layerDesigner.DesignerDataFieldVisibleProperty?.SetValue(_layerDesigner.Component, value); }
			}
		}

		static LayerPanel()
		{
			// These strings equal the LayerItem property names and must change together with them.
			LayerNameProperty = "Name";
			LayerDesignerVisibleProperty = "DesignerVisible";
			LayerDesignerLockProperty = "DesignerLock";
			LayerDesignerDataFieldVisibleProperty = "DesignerFieldSelectorAvailability";
		}

		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public IEnumerable<GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement> GetElements()
		{
			// Exposes one themeable part: the background color, applied to this panel's BackColor.
			return new[] {
				new GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement { ControlType = GrapeCity.ActiveReports.Viewer.Win.Theming.ControlType.LayerList, ElementType = GrapeCity.ActiveReports.Viewer.Win.Theming.ElementType.BackgroundColor, ApplyColor = color => this.BackColor = color }
			};
		}

		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public IEnumerable<GrapeCity.ActiveReports.Viewer.Win.Theming.IColorableControl> GetChildControls() => new[] { this._dataGrid };
	}
}
#pragma warning restore 1591
