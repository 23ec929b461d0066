/*
 * Edits the range values of a chart plot's selected plot. A list bound to the plot's value
 * encodings sits above two editors for the selected encoding's "lower" and "upper" subfield
 * expressions, and a collection toolbar sits next to the list. Each selection change, whether from
 * the list or from a move, add or delete, goes through OnSelectedDataFieldChanged. That method
 * raises SelectedDataFieldChanged and ItemChanged, then builds new subfield editors and re-adds
 * the controls, because each editor is bound to one encoding when it is created. ApplyProperties
 * prunes all-empty values and may derive a value-axis title from a single range.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using AssociatedControlGroup = GrapeCity.ActiveReports.Design.Controls.AssociatedControlGroup;
	using System;
	using System.Windows.Forms;
	using ReportViewerWinForms.UI.Controls;
	using Services.UI.DataWindowControls;
	using Services.UI.DesignerActionUI.Controls;
	using System.Collections;
	using Controls;
	using Resources;
	using PageReportModel.DV;
	using Enterprise.Data.Expressions;
	using System.Linq;
	using Rendering.Components.DV;
	using UI;

	/// <summary>
	/// Provides the reorder, add and delete operations and their Can* checks; each mutating
	/// operation ends in OnSelectedDataFieldChanged so the subfield editors follow the list
	/// selection.
	/// </summary>
	internal class ChartWizardRangeDataFieldGeneralEditor : ChartWizardFieldEditorBase, ISortableCollectionWithAddEditor
	{
		private ListBoxEx _dataFields;
		private CollectionToolbar _fieldsCollectionToolbar;
		private AssociatedControlGroup _fieldsControlGroup;
		private TypedValueEditor _startFieldName;
		private TypedValueEditor _endFieldName;

		/// <summary>
		/// Placeholder target for the two disabled editors when no encoding can be selected.
		/// </summary>
		public string StubProperty { get; set; }

		/// <summary>
		/// Null-propagating, so it yields null when there is no chart designer, selected plot or
		/// encodings.
		/// </summary>
		private ValueAggregateEncodingCollection Values => ChartDesigner?.SelectedPlot?.Encodings?.Values;

		public ChartWizardRangeDataFieldGeneralEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner)
			: base(serviceProvider, chartDesigner)
		{
			_dataFields = new ListBoxEx(ServiceProvider, null);
			_dataFields.BorderStyle = BorderStyle.None;
			_dataFields.IntegralHeight = false;
			_dataFields.TabIndex = 0;
			_dataFields.SelectedIndexChanged += OnSelectedDataFieldIndexChanged;
			_dataFields.DataSource = Values;
			_fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
			_fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _dataFields, ServiceProvider);
			_fieldsControlGroup.BorderStyle = BorderStyle.FixedSingle;

			// UpdateDataFieldEditors must run first, because ReInitControls adds _startFieldName
			// and _endFieldName, which are null until then.
			UpdateDataFieldEditors();
			ReInitControls();
		}

		/// <summary>
		/// Clears and re-adds every child, since UpdateDataFieldEditors replaces the editor
		/// instances; layout is suspended so ArrangeItems positions them in one pass.
		/// </summary>
		private void ReInitControls()
		{
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_fieldsControlGroup);
				Controls.Add(_startFieldName);
				Controls.Add(_endFieldName);
				ArrangeItems();
			}
		}

		/// <summary>
		/// Builds new editors bound to the expression property of the selected encoding's subfields
		/// keyed "lower" and "upper"; First throws if either key is absent.
		/// </summary>
		private void UpdateDataFieldEditors()
		{
			if (SelectedDataField != null)
			{
				var startComponentProperty = ComponentProperty.Create(SelectedDataField.Subfields.First((a) => a.Key == "lower"),
					ExpressionPropertyName);
				_startFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					DvChartSmartPanel.ChartWizardFieldStartLabel, startComponentProperty);
				var endComponentProperty = ComponentProperty.Create(SelectedDataField.Subfields.First((a) => a.Key == "upper"),
					ExpressionPropertyName);
				_endFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					DvChartSmartPanel.ChartWizardFieldEndLabel, endComponentProperty);
			}
			else
			{
				// Each disabled editor gets its own ComponentProperty over StubProperty.
				var stubComponentProperty = ComponentProperty.Create(this, "StubProperty");
				_startFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					DvChartSmartPanel.ChartWizardFieldStartLabel, stubComponentProperty);
				_startFieldName.Enabled = false;
				stubComponentProperty = ComponentProperty.Create(this, "StubProperty");
				_endFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					DvChartSmartPanel.ChartWizardFieldEndLabel, stubComponentProperty);
				_endFieldName.Enabled = false;
			}
		}

		public event EventHandler SelectedDataFieldChanged;

		private void OnSelectedDataFieldIndexChanged(object sender, EventArgs e)
		{
			OnSelectedDataFieldChanged();
		}

		/// <summary>
		/// Listeners are notified before the editors are rebuilt for the new selection.
		/// </summary>
		private void OnSelectedDataFieldChanged()
		{
			if (SelectedDataFieldChanged != null)
				SelectedDataFieldChanged(this, EventArgs.Empty);
			OnItemChanged();
			UpdateDataFieldEditors();
			ReInitControls();

		}

		/// <summary>
		/// Re-reads Values so that a different plot or collection instance is picked up;
		/// BeginUpdate and EndUpdate batch the list redraw.
		/// </summary>
		public void RefreshDataSource()
		{
			_dataFields.BeginUpdate();
			_dataFields.DataSource = Values;
			_dataFields.EndUpdate();
		}

		private void OnItemChanged()
		{
			if (ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}

		private void ArrangeItems()
		{
			// Skips layout until the constructor has created the controls.
			if (_fieldsControlGroup != null)
			{
				int gutter = LayoutUtils.GetGutter(ControlRendering, _startFieldName, _endFieldName);
				// Two equal columns split by the gutter, e.g. Width 300 and gutter 10 give columns
				// of 145, with the end editor at left 155.
				int secondcolumn = Width / 2 - gutter / 2;

				_fieldsControlGroup.Top = 0;
				_fieldsControlGroup.Width = Width;
				_fieldsControlGroup.Height = _fieldsControlGroup.GetDesiredSize(Size).Height;

				_startFieldName.Top = _fieldsControlGroup.Bottom;
				_startFieldName.Width = secondcolumn;
				_startFieldName.Height = _startFieldName.GetDesiredSize(Size).Height;
				_endFieldName.Top = _startFieldName.Top;
				_endFieldName.Left = secondcolumn + gutter;
				_endFieldName.Width = secondcolumn;
				_endFieldName.Height = _endFieldName.GetDesiredSize(Size).Height;

				// The panel's height follows its content, ending at the bottom of the start
				// editor.
				Height = _startFieldName.Bottom;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}

		public ValueAggregateEncodingDesigner SelectedDataField
		{
			get
			{
				// With no list selection (-1) the first encoding is used, e.g. 3 values and index
				// -1 give Values[0]; null or empty Values give null.
				int index = _dataFields.SelectedIndex;
				if (Values == null || Values.Count == 0 || index > Values.Count)
					return null;
				if (index == -1 && Values.Count > 0)
					return Values[0];
				return Values[index];
			}
		}

		public void MoveUp()
		{
			if (!CanMoveUp)
				return;
			// The index is captured before the move, because the move changes the list.
			var oldIndex = _dataFields.SelectedIndex;
			_dataFields.BeginUpdate();
			try
			{

				var parameter = Values[_dataFields.SelectedIndex];
				Values.MoveUpWithNotify((ValueAggregateEncodingDesigner)parameter, oldIndex);
				OnSelectedDataFieldChanged();
			}
			finally
			{
				// EndUpdate sits in finally so list redrawing resumes even if the move throws.
				_dataFields.EndUpdate();
			}
		}

		public void MoveDown()
		{
			if (!CanMoveDown)
				return;
			var oldIndex = _dataFields.SelectedIndex;
			_dataFields.BeginUpdate();
			try
			{

				var parameter = Values[_dataFields.SelectedIndex];
				Values.MoveDownWithNotify((ValueAggregateEncodingDesigner)parameter, oldIndex);
				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}

		/// <summary>
		/// False for the first entry and for no selection (-1).
		/// </summary>
		public bool CanMoveUp { get { return _dataFields.SelectedIndex > 0; } }
		public bool CanMoveDown { get { return _dataFields.SelectedIndex < _dataFields.Items.Count - 1; } }

		/// <summary>
		/// Adds a value with an empty expression through the chart designer, then selects the last
		/// list entry.
		/// </summary>
		public void AddItem()
		{
			_dataFields.BeginUpdate();
			try
			{
				ChartDesigner.AddValueToPlot(ExpressionInfo.EmptyString);
				_dataFields.SelectedIndex = _dataFields.Items.Count - 1;
				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}

		public void Delete()
		{
			if (!CanDelete)
				return;
			var oldIndex = _dataFields.SelectedIndex;
			_dataFields.BeginUpdate();
			try
			{
				var parameter = Values[oldIndex];
				Values.RemoveWithNotify((ValueAggregateEncodingDesigner)parameter);
				// Keeps the selection at the same position where possible: deleting index 2 of 3
				// selects 1, deleting index 0 of 3 selects 0 (the next item), and deleting the
				// only item leaves -1.
				if (_dataFields.Items.Count > 0 && oldIndex >= _dataFields.Items.Count)
					_dataFields.SelectedIndex = _dataFields.Items.Count - 1;
				else
					_dataFields.SelectedIndex = _dataFields.Items.Count == 0 ? -1 : oldIndex;
				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}

		public bool CanDelete
		{
			get
			{
				return Values.Count > 0;
			}
		}

		/// <summary>
		/// Returns the live collection rather than a copy.
		/// </summary>
		public ICollection GetEntries()
		{
			return Values;
		}

		public event EventHandler ItemChanged;

		public override void ApplyProperties()
		{
			// All holds for an empty collection as well, so the clear also runs when there are no
			// values.
			if (Values.All(a => a.Subfields.All(b=>b.Expression == ExpressionInfo.EmptyString)))
				ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
			if (Values.Count == 1)
			{
				var encoding = Values[0];
				if (encoding.Subfields.Count > 1)
				{
					var lower = encoding.Subfields.First(a => a.Key == "lower");
					var upper = encoding.Subfields.First(a => a.Key == "upper");
					var lowerValue = lower.Component.Value.Value.GetDisplayName();
					var upperValue = upper.Component.Value.Value.GetDisplayName();
					// Both ends need a visible name before a title is built from them.
					if (string.IsNullOrWhiteSpace(lowerValue) || string.IsNullOrWhiteSpace(upperValue))
						return;
					var valueAxis = Chart.PlotArea.Axes.FirstOrDefault(a =>
						a.Type == AxisType.Value && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
					// Only a title still equal to "Value" is replaced, so a title set by the user
					// is kept; e.g. "Min" and "Max" give "Min-Max".
					if (valueAxis != null && valueAxis.Title == (ExpressionInfo)"Value")
					{
						valueAxis.Title = ExpressionInfo.FromString(lowerValue + "-" + upperValue);
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Drops external subscribers and unhooks the list handler before base disposal.
			SelectedDataFieldChanged = null;
			_dataFields.SelectedIndexChanged -= OnSelectedDataFieldIndexChanged;
			base.Dispose(disposing);
		}
	}
}
