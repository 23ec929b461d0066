/*
 * Shows the selected plot's category value expressions in a list with a collection toolbar. Once
 * an entry is selected, it adds an expression editor for that entry and three editors for the
 * category's sorting field, direction and aggregate. Every selection change goes through
 * OnSelectedCategoryFieldChanged, which builds, removes or rebinds those editors according to
 * whether an entry is selected and whether _valueEditorInitialized is set, and then raises
 * ItemChanged. The add, delete and move methods change the collection through its notifying
 * methods between BeginUpdate and EndUpdate on the list, then run the same handler. Adding is
 * refused for linear gauge, radial gauge and matrix plots.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;



namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotCategoriesListPage :
	  ChartPageBase,
	  INonSortableCollectionEditor,
	  ICollectionWithAddEditor,
	  IControllableAddEditor,
	  ISortableCollectionWithControllableAddEditor
	{
		/// <summary>
		/// The property name on the selected ExpressionDesigner that the expression editor edits;
		/// it is also passed to ComponentProperty.Create when the editor is rebound.
		/// </summary>
		private const string _expressionPropertyName = "Expression";
		/// <summary>
		/// The sorting property names below are read from the category encoding designer
		/// (_category), not from the individual value entries.
		/// </summary>
		private const string _sortAggregatePropertyName = "SortingAggregate";
		private const string _sortDirectionPropertyName = "Sort";
		private const string _sortFieldPropertyName = "SortingField";
		
		/// <summary>
		/// The list's DisplayMember, so each entry shows its Name property.
		/// </summary>
		private const string _expressionDesignerDisplayName = "Name";
		private DesignExpressionCollection _categoryValues;
		private ListBoxEx _categoryFields;
		private CollectionToolbar _fieldsCollectionToolbar;
		private AssociatedControlGroup _fieldsControlGroup;
		private TypedValueEditor _fieldValue;
		private CategoryEncodingDesigner _category;
		private ControlGroupHeadingLabel _sortingGroupLabel;
		private TypedValueEditor _sortingField;
		private TypedValueEditor _sort;
		private TypedValueEditor _sortingAggregate;
		/// <summary>
		/// True while the expression and sorting editors are in Controls; together with
		/// SelectedCategoryField it picks the branch in OnSelectedCategoryFieldChanged.
		/// </summary>
		private bool _valueEditorInitialized;

		public ChartPlotCategoriesListPage(DvChartDesigner chartDesigner)
		  : base(chartDesigner, "PlotCategories_Panel")
		{
			// The collection is read once here and also becomes the list's DataSource, so edits
			// through it show up in the list.
			_categoryValues = chartDesigner.SelectedPlot.Encodings.Category.Values;
			InitializeComponent();
			// The editors are built now only if entries already exist; otherwise the first
			// selection of an entry builds them.
			if (_categoryValues.Count > 0)
				InitializeCategoryValueEditor();
			VisibleChanged += OnVisibleChanged;
			
		}

		void OnVisibleChanged(object sender, EventArgs e)
		{
			// If the list has emptied while the editors are still shown, the handler takes its
			// null branch and removes them.
			if (_categoryFields.Items.Count == 0 && _valueEditorInitialized)
				OnSelectedCategoryFieldChanged();
			if (_categoryFields.Items.Count > 0)
            {
				// Showing the page always selects the first entry, so the expression editor is
				// rebound to it.
				_categoryFields.SelectedIndex = 0;
				OnSelectedCategoryFieldChanged();
			}
			if (_fieldsCollectionToolbar != null)
				_fieldsCollectionToolbar.UpdateButtonState();
		}
		private void InitializeComponent()
		{
			
			_categoryFields = new ListBoxEx(ServiceProvider);
			_categoryFields.BorderStyle = BorderStyle.None;
			_categoryFields.IntegralHeight = false;
			_categoryFields.TabIndex = 0;
			_categoryFields.SelectedIndexChanged += OnSelectedCategoryFieldIndexChanged;
			_categoryFields.DataSource = _categoryValues;
			_categoryFields.DisplayMember = _expressionDesignerDisplayName;
			_category = ChartDesigner.SelectedPlot.Encodings.Category;
			_fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
			_fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _categoryFields, ServiceProvider);
			_fieldsControlGroup.BorderStyle = BorderStyle.FixedSingle;
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_fieldsControlGroup);
			}
		}

		/// <summary>
		/// The order of Controls.Add sets the stacking of the list group, the expression editor,
		/// the sorting heading and the three sorting editors.
		/// </summary>
		private void InitializeCategoryValueEditor()
		{
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, SelectedCategoryField, _expressionPropertyName);
			
			_sortingGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.SortingGroupLabel };
			_sortingField = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.SortingFieldLabel, _category, _sortFieldPropertyName);
			_sort = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.SortDirectionLabel, _category, _sortDirectionPropertyName);
			_sortingAggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.SortingAggregateLabel, _category, _sortAggregatePropertyName);
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_fieldsControlGroup);
				Controls.Add(_fieldValue);
				Controls.Add(_sortingGroupLabel);
				Controls.Add(_sortingField);
				Controls.Add (_sort); 
				Controls.Add(_sortingAggregate);
			}
			_valueEditorInitialized = true;
		}
		private void OnSelectedCategoryFieldIndexChanged(object sender, EventArgs e)
		{
			OnSelectedCategoryFieldChanged();
		}

		private void OnSelectedCategoryFieldChanged()
		{
			// No editors yet and an entry now selected: build them. Editors shown and no entry:
			// keep only the list group. Both present: rebind the expression editor only, because
			// the sorting editors stay bound to _category.
			if (SelectedCategoryField != null && !_valueEditorInitialized)
				InitializeCategoryValueEditor();
			else if ((SelectedCategoryField == null) && _valueEditorInitialized)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Clear();
					Controls.Add(_fieldsControlGroup);
				}
				_valueEditorInitialized = false;
			}
			else if ((SelectedCategoryField != null) && _valueEditorInitialized)
			{
				ComponentProperty expressionProperty = ComponentProperty.Create(SelectedCategoryField, _expressionPropertyName);
				_fieldValue.ComponentProperty = expressionProperty;
			}
			OnItemChanged();
		}
		
		private void OnItemChanged()
		{
			if (ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}
		public ExpressionDesigner SelectedCategoryField
		{
			get
			{
				// With nothing selected but entries present it falls back to the first entry; for
				// example, 3 entries and index -1 return entry 0.
				var index = _categoryFields.SelectedIndex ;
				if (_categoryValues == null || _categoryValues.Count == 0 || index > _categoryValues.Count)
					return null;
				else if (index == -1 && _categoryValues.Count > 0)
					return _categoryValues[0];
				else
					return _categoryValues[index] ;
			}
		}
		public override Guid UserContext
		{
			get { return GrapeCity.ActiveReports.Design.Win.Internal.be.DvChartPlotCategoriesContext; }
		}

		#region region IControllableMoveEditor
		public void MoveUp()
		{
			if (!CanMoveUp)
				return;

			// The index is captured before the move and passed with the item to MoveUpWithNotify.
			var currentSelectedIndex = _categoryFields.SelectedIndex;
			_categoryFields.BeginUpdate();
			try
			{
				var selectedItem = _categoryValues[_categoryFields.SelectedIndex];
				_categoryValues.MoveUpWithNotify(selectedItem, currentSelectedIndex);
				OnSelectedCategoryFieldChanged();
			}
			finally
			{
				_categoryFields.EndUpdate();
			}
		}

		public void MoveDown()
		{
			if (!CanMoveDown)
				return;

			var currentSelectedIndex = _categoryFields.SelectedIndex;
			_categoryFields.BeginUpdate();
			try
			{
				var selectedItem = _categoryValues[_categoryFields.SelectedIndex];
				_categoryValues.MoveDownWithNotify(selectedItem, currentSelectedIndex);
				OnSelectedCategoryFieldChanged();
			}
			finally
			{
				_categoryFields.EndUpdate();
			}
		}
		#endregion

		#region region IControllableAddEditor
		public bool CanAdd()
		{
			// Linear gauge, radial gauge and matrix chart plots accept no added categories; the
			// same check also guards AddItem.
			return (ChartDesigner.SelectedPlot.Component.PlotChartType !=
				GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.GaugeLinear)
				&& (ChartDesigner.SelectedPlot.Component.PlotChartType !=
				GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.GaugeRadial)
				&& (ChartDesigner.SelectedPlot.Component.PlotChartType !=
				GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.MatrixChart);
		}

		public bool CanMoveUp
		{
			get
			{
				 return _categoryFields.SelectedIndex > 0;
			}
		}

		public bool CanMoveDown
		{
			get 
			{ 
				// With 3 items, index 2 gives 2 < 2, which is false, so the last entry cannot move
				// down.
				return _categoryFields.SelectedIndex < _categoryFields.Items.Count - 1 ;
			}
		}

		public void AddItem()
		{
			if (!CanAdd())
				return;
			_categoryFields.BeginUpdate();
			try
			{
				_categoryValues.AddWithNotify();
				// Selects the entry just appended, which is the last item.
				_categoryFields.SelectedIndex = _categoryFields.Items.Count - 1;
				OnSelectedCategoryFieldChanged();
			}
			finally
			{
				_categoryFields.EndUpdate();
			}
		}

		public void Delete()
		{
			if (!CanDelete)
				return;

			var currentSelectedIndex = _categoryFields.SelectedIndex;
			_categoryFields.BeginUpdate();
			try
			{
				var selectedItem = _categoryValues[currentSelectedIndex];
				_categoryValues.RemoveWithNotify(selectedItem);
				// With 3 items and index 2 deleted, 2 items remain and 2 >= 2 selects index 1.
				// Deleting index 0 keeps index 0, which is the next item. Deleting the only entry
				// sets -1.
				if (_categoryFields.Items.Count > 0 && currentSelectedIndex >= _categoryFields.Items.Count)
				  _categoryFields.SelectedIndex = _categoryFields.Items.Count - 1;
				else
				  _categoryFields.SelectedIndex = (_categoryFields.Items.Count == 0) ? -1 : currentSelectedIndex;

				// Runs after the selection is fixed so that the editors are rebound or removed for
				// the new state.
				OnSelectedCategoryFieldChanged();
			}
			finally
			{
				_categoryFields.EndUpdate();
			}
		}

		public bool CanDelete
		{
			get 
			{
				return _categoryFields.SelectedIndex >= 0;
			}
		}

		#endregion

		#region region ICollectionEditor
		public ICollection GetEntries()
		{
			// Returns the live collection that the list is bound to, not a copy.
			return _categoryValues;
		}

		public event EventHandler ItemChanged;

		#endregion

		protected override void Dispose(bool disposing)
		{
			// Detaches the list handler so disposal cannot re-enter the selection logic through
			// the list.
			_categoryFields.SelectedIndexChanged -= OnSelectedCategoryFieldIndexChanged;
			base.Dispose(disposing);
		}
	}
}
