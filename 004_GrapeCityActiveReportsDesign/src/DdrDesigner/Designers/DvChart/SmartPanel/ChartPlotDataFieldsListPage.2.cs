/*
 * Lists the selected plot's value encodings with a collection toolbar, above a child smart panel
 * built by DvChartSmartPanelBuilder. That child panel is enabled only while at least one value
 * exists. A selection change raises SelectedDataFieldChanged and then ItemChanged, and
 * SelectedDataField falls back to the first value when nothing is selected. Adding goes through
 * the chart designer's AddValueToPlot with an empty expression and a Sum aggregate. Deleting and
 * reordering use the collection's notifying methods. OnLayout clears the cached size so that
 * DoLayout places the child panel below the list group and stretches it over the rest of the
 * client area.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotDataFieldsListPage :
	  ChartPageBase,
	  INonSortableCollectionEditor,
	  ICollectionWithAddEditor,
	  ISortableCollectionWithAddEditor
	{
		private ValueAggregateEncodingCollection _values;
		/// <summary>
		/// Size.Empty marks the layout as stale; DoLayout recomputes only in that state.
		/// </summary>
		private Size _cachedSize = Size.Empty;
		private ListBoxEx _dataFields;
		private CollectionToolbar _fieldsCollectionToolbar;
		private AssociatedControlGroup _fieldsControlGroup;
		private SmartPanelControl _childPanel;
		
		public ChartPlotDataFieldsListPage(DvChartDesigner chartDesigner)
		  : base(chartDesigner, "PlotDataFields_Panel")
		{
			_values = chartDesigner.SelectedPlot.Encodings.Values;

			InitializeComponent();
			// The child panel starts disabled in InitializeComponent and is enabled here only if
			// values already exist.
			if (_values.Count > 0)
				_childPanel.Enabled = true;
			VisibleChanged += OnVisibleChanged;
		}

		
		void OnVisibleChanged(object sender, EventArgs e)
		{
			if (_dataFields.Items.Count > 0)
			{ 
				// Showing the page selects the first value and raises the change events so that
				// listeners follow it.
				_dataFields.SelectedIndex = 0;
				OnSelectedDataFieldChanged();
			}
		}
		
		private void InitializeComponent()
		{
			_childPanel = new SmartPanelControl(ServiceProvider);
			_dataFields = new ListBoxEx(ServiceProvider);
			_dataFields.BorderStyle = System.Windows.Forms.BorderStyle.None;
			_dataFields.IntegralHeight = false;
			_dataFields.TabIndex = 0;
			_dataFields.SelectedIndexChanged += OnSelectedDataFieldIndexChanged;
			_dataFields.DataSource = _values;
			
			_fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
			_fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _dataFields, ServiceProvider);
			_fieldsControlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			// _childPanel
			_childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildPlotChildSmartPanel(this, ChartDesigner );
			_childPanel.Style = SmartPanelStyle.DocumentView;
			_childPanel.Enabled = false;
			// finalize and add the child controls for the page
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_fieldsControlGroup);
				Controls.Add(_childPanel);
			}
		}
		
	
        /// <summary>
        /// Raised before ItemChanged on each selection change, including after add, delete and
        /// move.
        /// </summary>
        public event EventHandler SelectedDataFieldChanged;
		
		private void OnSelectedDataFieldIndexChanged(object sender, EventArgs e)
		{
			OnSelectedDataFieldChanged();
		}
		
		private void OnSelectedDataFieldChanged()
		{
			if (SelectedDataFieldChanged != null)
				SelectedDataFieldChanged(this, EventArgs.Empty);
			OnItemChanged();
		}
		
		/// <summary>
		/// Reassigns the same collection as DataSource between BeginUpdate and EndUpdate so the
		/// list rebinds to its current contents.
		/// </summary>
		public void RefreshDataSource()
		{
			_dataFields.BeginUpdate();
			_dataFields.DataSource = _values;
			_dataFields.EndUpdate();
		}
		private void OnItemChanged()
		{
			if (ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}
		
		protected override void OnLayout(LayoutEventArgs levent)
		{

			base.OnLayout(levent);
			// Layout is skipped until InitializeComponent has created the list.
			if (_dataFields == null)
				return;
			_cachedSize = Size.Empty;
			DoLayout();
		}
		private Size DoLayout()
		{
			if (_cachedSize == Size.Empty)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					var gap = LayoutUtils.GetGap(ControlRendering, _fieldsControlGroup, _childPanel);
					// The extra 6 pixels are added to the measured gap; for example, a group
					// bottom of 120 and a gap of 4 put the panel top at 130.
					int y = _fieldsControlGroup.Bottom + gap + 6;
					var indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);
					// The panel is indented from the left and takes the remaining width, and its
					// height fills the client area below y.
					_childPanel.SetBounds(indention, y, ClientSize.Width - indention, ClientSize.Height - y);
					y =  _childPanel.Bottom;
					// Caches the client width and the panel's bottom edge as the content size.
					_cachedSize = new Size(ClientSize.Width, y);
				}
			}
			return _cachedSize;
		}

		public ValueAggregateEncodingDesigner SelectedDataField
		{
			get 
			{
				// If nothing is selected while values exist, the first value is returned; an empty
				// collection returns null.
				var index = _dataFields.SelectedIndex;
				if (_values == null || _values.Count == 0 || index > _values.Count)
					return null;
				else if (index == -1 && _values.Count > 0)
					return _values[0];
				else
					return _values[index];
			}
		}
		public override Guid UserContext
		{
			get { return GrapeCity.ActiveReports.Design.Win.Internal.be.DvChartPlotDataFieldsContext; }
		}

		#region region IControllableMoveEditor

		public void MoveUp()
		{
			if (!CanMoveUp)
				return;

			var currentSelectedIndex = _dataFields.SelectedIndex;
			_dataFields.BeginUpdate();
			try
			{
				var selectedItem = _values[_dataFields.SelectedIndex];
				_values.MoveUpWithNotify(selectedItem, currentSelectedIndex);
				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}

		public void MoveDown()
		{
			if (!CanMoveDown)
				return;

			var currentSelectedIndex = _dataFields.SelectedIndex;
			_dataFields.BeginUpdate();
			try
			{
				var selectedItem = _values[_dataFields.SelectedIndex];
				_values.MoveDownWithNotify(selectedItem, currentSelectedIndex);
				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}
		public bool CanMoveUp
		{
			get
			{
				return _dataFields.SelectedIndex > 0;
			}
		}

		public bool CanMoveDown
		{
			get
			{
				return _dataFields.SelectedIndex < _dataFields.Items.Count - 1;
			}
		}

		#endregion

		#region region ICollectionWithAddEditor
		public void AddItem()
		{
			_dataFields.BeginUpdate();
			try
			{
				// The value is added through the chart designer instead of the collection. The new
				// item is then taken to be last and selected.
				ChartDesigner.AddValueToPlot(ExpressionInfo.EmptyString, AggregateType.Sum	);
				_dataFields.SelectedIndex = _dataFields.Items.Count - 1;
				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
			// Adding the first value enables the child panel.
			if (_dataFields.Items.Count > 0)
				_childPanel.Enabled = true;
		}

		public void Delete()
		{
			if (!CanDelete)
				return;

			var currentSelectedIndex = _dataFields.SelectedIndex;
			_dataFields.BeginUpdate();
			try
			{
				var selectedItem = _values[currentSelectedIndex];
				_values.RemoveWithNotify(selectedItem);
				// Selection after a removal follows the same rule as on the categories page: clamp
				// to the new last item, keep the same index, or -1 when empty.
				if (_dataFields.Items.Count > 0 && currentSelectedIndex >= _dataFields.Items.Count)
					_dataFields.SelectedIndex = _dataFields.Items.Count - 1;
				else
					_dataFields.SelectedIndex = (_dataFields.Items.Count == 0) ? -1 : currentSelectedIndex;
				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
			// Removing the last value disables the child panel again.
			if (_dataFields.Items.Count == 0)
				_childPanel.Enabled = false;
		}

		public bool CanDelete
		{
			get
			{
				return _dataFields.SelectedIndex >= 0;
			}
		}
		#endregion

		#region region ICollectionEditor

		public ICollection GetEntries()
		{
			return _values;
		}

		public event EventHandler ItemChanged;

		#endregion

		protected override void Dispose(bool disposing)
		{
			// Clears all SelectedDataFieldChanged subscribers before the list handler is detached.
			SelectedDataFieldChanged = null;
			_dataFields.SelectedIndexChanged -= OnSelectedDataFieldIndexChanged;
			base.Dispose(disposing);
		}
	}
}
