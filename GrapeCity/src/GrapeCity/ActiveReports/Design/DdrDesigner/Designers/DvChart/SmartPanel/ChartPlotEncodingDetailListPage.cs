/*
 * Edits the detail encoding of the chart designer's selected plot through a list with a collection
 * toolbar and, when an entry exists, a stack of property editors beneath it. The constructor first
 * trims the plot's details to at most one detail holding exactly one value, then binds the list to
 * that live collection. Selection changes, adds, deletes and visibility changes all go through
 * OnSelectedDetailFieldChanged, which builds or removes the editor stack according to
 * _valueEditorInitialized and then raises ItemChanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotEncodingDetailListPage : ChartPageBase, INonSortableCollectionWithWithControllableAddEditor
	{
		/// <summary>
		/// Live detail collection of the selected plot; it is both the list's DataSource and what
		/// GetEntries returns, so edits made through it show in both.
		/// </summary>
		private DetailEncodingCollection _details;

		private const string _detailEncodingDisplayPropertyName = "DisplayName";

		private ListBoxEx _detailFields;
		private CollectionToolbar _fieldsCollectionToolbar;
		private AssociatedControlGroup _fieldsControlGroup;

		private TypedValueEditor _fieldValue;
		private ControlGroupHeadingLabel _sortingGroupLabel;
		private ControlGroupHeadingLabel _groupingGroupLabel;
		private TypedValueEditor _excludeNulls;
		private TypedValueEditor _group;
		private TypedValueEditor _sortDirection;
		private TypedValueEditor _sortingAggregate;
		private TypedValueEditor _sortingField;
		/// <summary>
		/// True while _valueEditorLayout sits inside _layout; it keeps the editors from being built
		/// twice or removed when absent.
		/// </summary>
		private bool _valueEditorInitialized;
		private const string _expressionPropertyName = "Expression";
		private const string _sortAggregatePropertyName = "SortingAggregate";
		private const string _sortDirectionPropertyName = "Sort";
		private const string _sortFieldPropertyName = "SortingField";
		private const string _groupFieldPropertyName = "Group";
		private const string _excludeNullsPropertyName = "ExcludeNulls";
		private Control _layout;
		private Control _valueEditorLayout;

		public ChartPlotEncodingDetailListPage(DvChartDesigner designer)
			: base(designer, false, "PlotDataFields_Panel")
		{
			// Normalization runs before InitializeComponent binds the list, so the list never
			// shows the surplus details that get removed.
			_details = designer.SelectedPlot.Encodings.Details;
			NormalizeDetailEncoding();
			InitializeComponent();
			// InitializeValueEditor reads SelectedDetailEncoding and needs it non-null, so it only
			// runs when a detail exists.
			if (_details.Count > 0)
				{
					InitializeValueEditor();
				}
		}

		/// <summary>
		/// Builds the list bound to _details, showing each detail's DisplayName and grouped with
		/// the toolbar in _layout; the value editors are added to _layout later.
		/// </summary>
		private void InitializeComponent()
		{
			_detailFields = new ListBoxEx(ServiceProvider, null);
			_detailFields.BorderStyle = System.Windows.Forms.BorderStyle.None;
			_detailFields.IntegralHeight = false;
			_detailFields.TabIndex = 0;
			_detailFields.SelectedIndexChanged += OnSelectedDetailFieldIndexChanged;
			_detailFields.DisplayMember = _detailEncodingDisplayPropertyName;
			_detailFields.DataSource = _details;

			_fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);

			_fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _detailFields, ServiceProvider);
			_fieldsControlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			_layout = Stack(true, _fieldsControlGroup);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Add(_layout);
			}

			VisibleChanged += OnVisibleChanged;
		}

		private void OnVisibleChanged(object sender, EventArgs e)
		{
			// A list emptied while the page was hidden still has its editors in the layout;
			// routing through the change handler removes them.
			if (_detailFields.Items.Count == 0 && _valueEditorInitialized)
				OnSelectedDetailFieldChanged();

			if (_fieldsCollectionToolbar != null)
				_fieldsCollectionToolbar.UpdateButtonState();
		}

		/// <summary>
		/// Binds the expression editor to the first value's Expression and the other editors to the
		/// detail itself, then stacks them in _layout.
		/// </summary>
		private void InitializeValueEditor()
		{
			// A detail added through AddItem can arrive with no values, so one empty value is
			// created for the expression editor to bind to.
			if (SelectedDetailEncoding.Values.Count == 0)
			{
				SelectedDetailEncoding.Values.AddWithNotify();
				SelectedDetailEncoding.Values[0].Expression = "";
				// Reassigning the DataSource and refreshing makes the list rebind and redraw after
				// the value was added.
				_detailFields.DataSource = _details;
				_detailFields.Refresh();
			}
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.ExpressionLabel, SelectedDetailEncoding.Values[0], _expressionPropertyName);
			_excludeNulls = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.ExcludeNullsCheckLabel, SelectedDetailEncoding, _excludeNullsPropertyName);
			_group = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.GroupLabel, SelectedDetailEncoding, _groupFieldPropertyName);
			_sortDirection = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.SortDirectionLabel, SelectedDetailEncoding, _sortDirectionPropertyName);
			_sortingAggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.SortingAggregateLabel, SelectedDetailEncoding, _sortAggregatePropertyName);
			_sortingField = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.SortingFieldLabel, SelectedDetailEncoding, _sortFieldPropertyName);
			_sortingGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.DvChartSmartPanel.SortingGroupLabel };
			_groupingGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.DvChartSmartPanel.GroupingGroupLabel };
			using (new SuspendLayoutTransaction(this, true))
			{
				_valueEditorLayout = Stack(true, _fieldValue, _groupingGroupLabel, _group, _excludeNulls, _sortingGroupLabel, _sortingField, _sortDirection, _sortingAggregate);
				_layout.Controls.Add(_valueEditorLayout);
				AutoScroll = true;
			}

			_valueEditorInitialized = true;
		}

		/// <summary>
		/// Leaves one detail with exactly one value; an empty collection is left untouched. For
		/// example, three details with two values each become one detail with one value, and a lone
		/// detail without values gets one empty value.
		/// </summary>
		private void NormalizeDetailEncoding()
		{
			if (_details.Count >= 1)
			{
				//- Clean up details
				for (int ii = _details.Count - 1; ii > 0; ii--)
				{
					// Going from the end down to index 1 keeps earlier indexes stable and spares
					// index 0; with three details, index 2 then index 1 are removed.
					_details.RemoveWithNotify(_details[ii]);
				}
				//- Clean up value items in the first detail
				if (_details[0].Values.Count > 1)
				{
					for (int ii = _details[0].Values.Count - 1; ii > 0; ii--)
					{
						_details[0].Values.RemoveWithNotify(_details[0].Values[ii]);
					}
				}
				if (_details[0].Values.Count == 0)
				{
					_details[0].Values.AddWithNotify();
					_details[0].Values[0].Expression = "";
				}
			}
		}
		public DetailEncodingDesigner SelectedDetailEncoding
		{
			get
			{
				int selectedIndex = _detailFields.SelectedIndex;
				// A missing selection with items present falls back to the first item. An index
				// at or past Count has no detail behind it, so nothing is selected.
				if (_details == null || _details.Count == 0 || selectedIndex >= _details.Count)
				{
					return null;
				}
				else if (selectedIndex == -1 && _details.Count > 0)
				{
					return _details[0];
				}

				return _details[selectedIndex];
			}
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartPlotDetailFieldsContext;
			}
		}

		private void OnSelectedDetailFieldIndexChanged(object sender, EventArgs e)
		{
			OnSelectedDetailFieldChanged();
		}

		private void OnSelectedDetailFieldChanged()
		{
			// No branch rebinds built editors to a different detail; since AddItem refuses a
			// non-empty list, the editors only need building for the first entry and removing once
			// none is selected.
			if (SelectedDetailEncoding != null && !_valueEditorInitialized)
			{
				InitializeValueEditor();
			}
			else if (SelectedDetailEncoding == null)
			{
				if (_valueEditorInitialized)
				{
					using (new SuspendLayoutTransaction(this, true))
					{
						_layout.Controls.Remove(_valueEditorLayout);
						_valueEditorLayout = null;
					}
					_valueEditorInitialized = false;
				}
			}
			// Raised whichever branch ran, so listeners refresh after adds, deletes and selection
			// changes.
			OnItemChanged();
		}

		public void AddItem()
		{
			if (!CanAdd())
				return;

			// EndUpdate sits in the finally block so list painting resumes even if adding throws.
			_detailFields.BeginUpdate();
			try
			{
				_details.AddWithNotify();
				_detailFields.SelectedIndex = _detailFields.Items.Count - 1;
				OnSelectedDetailFieldChanged();
			}
			finally
			{
				_detailFields.EndUpdate();
			}
		}

		/// <summary>
		/// Adding is refused once the list has an entry, and always for Candlestick, HighLowClose
		/// and HighLowOpenClose plots.
		/// </summary>
		public bool CanAdd()
		{
			if (_detailFields.Items.Count > 0 ||
				ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.Candlestick ||
				ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.HighLowClose ||
				ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.HighLowOpenClose)
			{
				return false;
			}
			return true;
		}

		public void Delete()
		{
			if (!CanDelete)
				return;

			int selectedIndex = _detailFields.SelectedIndex;

			_detailFields.BeginUpdate();
			try
			{
				DetailEncodingDesigner item = _details[selectedIndex];
				_details.RemoveWithNotify(item);
				// Keeps the selection valid after removal. Deleting index 2 of three leaves two,
				// so index 1 is selected; deleting the only entry selects -1, and the handler then
				// removes the editors.
				if (_detailFields.Items.Count > 0 && selectedIndex >= _detailFields.Items.Count)
					_detailFields.SelectedIndex = _detailFields.Items.Count - 1;
				else
					_detailFields.SelectedIndex = _detailFields.Items.Count == 0 ? -1 : selectedIndex;

				OnSelectedDetailFieldChanged();
			}
			finally
			{
				_detailFields.EndUpdate();
			}
		}

		public bool CanDelete
		{
			// Delete relies on this, since a negative index would fail in the _details indexer.
			get { return _detailFields.SelectedIndex >= 0; }
		}

		public ICollection GetEntries()
		{
			return _details;
		}

		public event EventHandler ItemChanged;

		private void OnItemChanged()
		{
			if (ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			// Detaches the list's selection handler before the base class disposes the page.
			_detailFields.SelectedIndexChanged -= OnSelectedDetailFieldIndexChanged;
			base.Dispose(disposing);
		}
	}
}
