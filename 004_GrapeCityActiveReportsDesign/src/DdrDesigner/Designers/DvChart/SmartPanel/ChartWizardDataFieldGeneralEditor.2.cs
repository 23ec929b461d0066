/*
 * A panel that lists the selected plot's value encodings in a list box under a collection toolbar,
 * with two editors below for the chosen field's expression and aggregate. The panel passes itself
 * to the toolbar and exposes move, add and delete through ISortableCollectionWithAddEditor.
 * Selection changes, moves, adds and deletes all end in OnSelectedDataFieldChanged. That method
 * notifies listeners, rebuilds both editors for the new SelectedDataField and re-adds every child
 * control. When there is no field to edit, the editors are bound to StubProperty and disabled.
 * ApplyProperties copies the single field's name into a still-default value axis title.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	// General analog (data field editor)
	internal class ChartWizardDataFieldGeneralEditor : ChartWizardFieldEditorBase, ISortableCollectionWithAddEditor
	{
		private ListBoxEx _dataFields;
		private CollectionToolbar _fieldsCollectionToolbar;
		private AssociatedControlGroup _fieldsControlGroup;
		private TypedValueEditor _fieldAggregate;
		private TypedValueEditor _fieldName;

		/// <summary>
		/// Placeholder binding target for the disabled editors when no data field exists, so both
		/// editors always have a property to show.
		/// </summary>
		public string StubProperty { get; set; }

		/// <summary>
		/// Null when the designer, its selected plot or the plot's encodings are missing; it is
		/// re-read on every access, so it follows whichever plot is selected at that moment.
		/// </summary>
		private ValueAggregateEncodingCollection Values => ChartDesigner?.SelectedPlot?.Encodings?.Values;

		public ChartWizardDataFieldGeneralEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner) : base(serviceProvider, chartDesigner)
		{
			AccessibleName = "DataFieldGeneralPanel";
			_dataFields = new ListBoxEx(ServiceProvider)
			{
				BorderStyle = BorderStyle.None,
				IntegralHeight = false,
				TabIndex = 0,
			};
			_dataFields.SelectedIndexChanged += OnSelectedDataFieldIndexChanged;
			// The list is bound once here; RefreshDataSource rebinds it later to whatever Values
			// then returns.
			_dataFields.DataSource = Values;
			_fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
			_fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _dataFields, ServiceProvider)
			{
				AccessibleName = "ControlGroupPanel",
				BorderStyle = BorderStyle.FixedSingle
			};

			// Must run before ReInitControls, which adds _fieldName and _fieldAggregate; both are
			// null until this call creates them.
			UpdateDataFieldEditors();
			ReInitControls();
		}

		private void ReInitControls()
		{
			// UpdateDataFieldEditors replaces the editor instances, so all controls are cleared
			// and re-added; otherwise the old editors would stay in Controls. Layout is suspended
			// while the set changes and arranged once at the end.
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_fieldsControlGroup);
				Controls.Add(_fieldName);
				Controls.Add(_fieldAggregate);
				ArrangeItems();
			}
		}

		private void UpdateDataFieldEditors()
		{
			if (SelectedDataField != null)
			{
				// The name editor binds to the first entry of the field's Value list, while the
				// aggregate editor below binds to the field itself.
				var fieldNameProperty = ComponentProperty.Create(SelectedDataField.Value[0], ExpressionPropertyName);
				_fieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLabel, fieldNameProperty);

				var aggregateProperty = ComponentProperty.Create(SelectedDataField, AggregatePropertyName);
				_fieldAggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AggregateLabel, aggregateProperty);
			}
			else
			{
				var fieldNameProperty = ComponentProperty.Create(this, nameof(StubProperty));
				_fieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLabel, fieldNameProperty);
				_fieldName.Enabled = false;

				var aggregateProperty = ComponentProperty.Create(this, nameof(StubProperty));
				_fieldAggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AggregateLabel, aggregateProperty);
				_fieldAggregate.Enabled = false;
			}
			_fieldName.AccessibleName = "NamePanel";
			_fieldAggregate.AccessibleName = "AggregatePanel";

		}

		public event EventHandler SelectedDataFieldChanged;

		private void OnSelectedDataFieldIndexChanged(object sender, EventArgs e)
		{
			OnSelectedDataFieldChanged();
		}

		private void OnSelectedDataFieldChanged()
		{
			// Listeners are told first, then the editors are rebuilt against the new
			// SelectedDataField and re-added.
			SelectedDataFieldChanged?.Invoke(this, EventArgs.Empty);
			OnItemChanged();
			UpdateDataFieldEditors();
			ReInitControls();
		}

		public void RefreshDataSource()
		{
			// BeginUpdate and EndUpdate hold off list redraws while the data source is swapped.
			_dataFields.BeginUpdate();
			_dataFields.DataSource = Values;
			_dataFields.EndUpdate();
		}

		private void OnItemChanged()
		{
			ItemChanged?.Invoke(this, EventArgs.Empty);
		}

		private void ArrangeItems()
		{
			// Skips layout until the constructor has created the group.
			if (_fieldsControlGroup != null)
			{
				var controlGutter = LayoutUtils.GetGutter(ControlRendering, _fieldName, _fieldAggregate);
				// The group spans the full width at the top; the name and aggregate editors share
				// the row below, each half the width less half the gutter. For Width 300 and
				// gutter 10, the boundary is 145, so the name covers 0–145 and the aggregate
				// starts at 155 and ends at 300.
				var midwayHorizontalBoundary = (Width / 2) - (controlGutter / 2);
				_fieldsControlGroup.Top = 0;
				_fieldsControlGroup.Width = Width;
				_fieldsControlGroup.Height = _fieldsControlGroup.GetDesiredSize(Size).Height;

				_fieldName.Top = _fieldsControlGroup.Bottom;
				_fieldName.Width = midwayHorizontalBoundary;
				_fieldName.Height = _fieldName.GetDesiredSize(Size).Height;

				_fieldAggregate.Top = _fieldName.Top;
				_fieldAggregate.Left = midwayHorizontalBoundary + controlGutter;
				_fieldAggregate.Width = midwayHorizontalBoundary;
				_fieldAggregate.Height = _fieldAggregate.GetDesiredSize(Size).Height;
				// Panel height follows the name editor only, so the aggregate editor's own height
				// does not change it.
				Height = _fieldName.Bottom;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			ArrangeItems();
		}

		/// <summary>
		/// Gets currently selected data field.
		/// </summary>
		public ValueAggregateEncodingDesigner SelectedDataField
		{
			get
			{
				// Returns null when Values is null or empty or when the index is past Count. With
				// no list selection (-1), it falls back to the first value; with three values and
				// index -1, the result is Values[0].
				var index = _dataFields.SelectedIndex;
				if (Values is null || Values.Count == 0 || index > Values.Count)
				{
					return null;
				}
				if (index == -1 && Values.Count > 0)
				{
					return Values[0];
				}

				return Values[index];
			}
		}

		public void MoveUp()
		{
			if (!CanMoveUp)
				return;

			// The index is read before the move and passed with the item to MoveUpWithNotify. The
			// finally block lets the list resume drawing even if the move throws.
			var itemIndex = _dataFields.SelectedIndex;
			_dataFields.BeginUpdate();
			try
			{
				var item = Values[_dataFields.SelectedIndex];
				Values.MoveUpWithNotify(item, itemIndex);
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

			// Mirrors MoveUp, using MoveDownWithNotify.
			var itemIndex = _dataFields.SelectedIndex;
			_dataFields.BeginUpdate();
			try
			{
				var item = Values[_dataFields.SelectedIndex];
				Values.MoveDownWithNotify(item, itemIndex);
				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}

		/// <summary>
		/// CanMoveUp is false for the first row. With three rows, CanMoveDown is true for indices 0
		/// and 1.
		/// </summary>
		public bool CanMoveUp => _dataFields.SelectedIndex > 0;
		public bool CanMoveDown => _dataFields.SelectedIndex < _dataFields.Items.Count - 1;

		public void AddItem()
		{
			_dataFields.BeginUpdate();
			try
			{
				// Adds a value with an empty expression and no aggregate. It then selects the last
				// list row, and OnSelectedDataFieldChanged binds the editors to that row.
				ChartDesigner.AddValueToPlot(ExpressionInfo.EmptyString, AggregateType.None);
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

			var itemIndex = _dataFields.SelectedIndex;
			_dataFields.BeginUpdate();
			try
			{
				var item = Values[itemIndex];
				Values.RemoveWithNotify(item);
				// Removing the last row moves the selection to the new last row; otherwise the
				// index stays and now points at the following value. With three rows, deleting
				// index 2 selects 1, and deleting index 0 selects 0, the former second value. The
				// selection becomes -1 once the list is empty.
				if (_dataFields.Items.Count > 0 && itemIndex >= _dataFields.Items.Count)
				{
					_dataFields.SelectedIndex = _dataFields.Items.Count - 1;
				}
				else
				{
					_dataFields.SelectedIndex = _dataFields.Items.Count == 0 ? -1 : itemIndex;
				}
				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}

		/// <summary>
		/// Depends only on the count, not on whether a row is selected.
		/// </summary>
		public bool CanDelete => Values.Count > 0;

		public System.Collections.ICollection GetEntries()
		{
			return Values;
		}

		public event EventHandler ItemChanged;

		public override void ApplyProperties()
		{
			// Acts only when there is exactly one value with at least one entry. It finds the
			// value axis listing the selected plot and replaces its title only if it is still the
			// default, so a title the user changed is kept.
			if (Values.Count == 1)
			{
				var value = Values[0];
				if (value.Value.Count > 0)
				{
					var name = value.Value[0].Component.Value.GetDisplayName();
					var axis = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Value && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
					if (axis.Title == (ExpressionInfo)"Value") // "Value" is default title for value axis
					{
						axis.Title = ExpressionInfo.FromString(name);
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Drops every SelectedDataFieldChanged subscriber and unhooks the list handler before
			// the base disposes the children, so later selection changes no longer rebuild editors
			// or notify anyone.
			SelectedDataFieldChanged = null;
			_dataFields.SelectedIndexChanged -= OnSelectedDataFieldIndexChanged;
			base.Dispose(disposing);
		}
	}
}
