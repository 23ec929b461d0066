/*
 * Smart-panel editor for a range plot's value encodings: a list of data fields plus two
 * side-by-side expression editors bound to the selected field's "lower" and "upper" subfields.
 * SelectedDataField maps the list selection onto the plot's value collection. Reorder, add and
 * delete each batch their change in BeginUpdate/EndUpdate and end in OnSelectedDataFieldChanged,
 * which raises both events, rebuilds the editors and re-adds the controls. ApplyProperties clears
 * all-empty values and can retitle the value axis from a single field's bounds.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerUICommandHandlers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartWizardRangeDataFieldGeneralEditor
		: ChartWizardFieldEditorBase, ISortableCollectionWithAddEditor
	{
		/// <summary>
		/// Resolves to null when no designer, plot or encodings are available, and is read afresh
		/// on every access.
		/// </summary>
		private ValueAggregateEncodingCollection Values =>
			ChartDesigner?.SelectedPlot?.Encodings?.Values;

		private void ReInitControls()
		{
			using (new SuspendLayoutTransaction(this))
			{
				// Editor instances are replaced on each selection change, so the old ones are
				// cleared and the new ones added before layout is computed.
				Controls.Clear();
				Controls.Add(_fieldsControlGroup);
				Controls.Add(_startFieldName);
				Controls.Add(_endFieldName);
				ArrangeItems();
			}
		}

		private void UpdateDataFieldEditors()
		{
			if (SelectedDataField != null)
			{
				// First throws InvalidOperationException if the selected field has no subfield
				// keyed "lower", and likewise for "upper" below.
				var startComponent = ComponentProperty.Create(SelectedDataField.Subfields.First(a => a.Key == "lower"),
					ExpressionPropertyName);
				_startFieldName = new TypedValueEditor(ServiceProvider,
					LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldStartLabel, startComponent);
				var endComponent = ComponentProperty.Create(SelectedDataField.Subfields.First(a => a.Key == "upper"),
					ExpressionPropertyName);
				_endFieldName = new TypedValueEditor(ServiceProvider,
					LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldEndLabel, endComponent);
			}
			else
			{
				// Without a selected field, both editors bind to "StubProperty" on this control
				// and are disabled, which keeps the layout intact.
				var startComponent = ComponentProperty.Create(this, "StubProperty");
				_startFieldName = new TypedValueEditor(ServiceProvider,
					LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldStartLabel, startComponent)
				{
					Enabled = false
				};
				var endComponent = ComponentProperty.Create(this, "StubProperty");
				_endFieldName = new TypedValueEditor(ServiceProvider,
					LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldEndLabel, endComponent)
				{
					Enabled = false
				};
			}
		}

		public event EventHandler SelectedDataFieldChanged;

		private void OnSelectedDataFieldIndexChanged(object sender, EventArgs e)
		{
			OnSelectedDataFieldChanged();
		}

		private void OnSelectedDataFieldChanged()
		{
			// Listeners are notified before the editors are rebuilt, and only then are the new
			// editors put into the control tree and arranged.
			SelectedDataFieldChanged?.Invoke(this, EventArgs.Empty);
			OnItemChanged();
			UpdateDataFieldEditors();
			ReInitControls();
		}

		public void RefreshDataSource()
		{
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
			if (_fieldsControlGroup != null)
			{
				int gutter = LayoutUtils.GetGutter((IControlRendering)ControlRendering, _startFieldName, _endFieldName);

				// The two columns are equal and split by the gutter. Width 300 and gutter 10 give
				// halfWidth 145, so the end editor starts at Left 155.
				int halfWidth = Width / 2 - gutter / 2;

				_fieldsControlGroup.Top = 0;
				_fieldsControlGroup.Width = Width;
				_fieldsControlGroup.Height = _fieldsControlGroup.GetDesiredSize(Size).Height;

				_startFieldName.Top = _fieldsControlGroup.Bottom;
				_startFieldName.Width = halfWidth;
				_startFieldName.Height = _startFieldName.GetDesiredSize(Size).Height;

				_endFieldName.Top = _startFieldName.Top;
				_endFieldName.Left = halfWidth + gutter;
				_endFieldName.Width = halfWidth;
				_endFieldName.Height = _endFieldName.GetDesiredSize(Size).Height;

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
				// With no selection (-1), the first value is returned, and an index past the end
				// yields null. With three values, -1 gives Values[0] and 3 gives null.
				int selectedIndex = _dataFields.SelectedIndex;
				if (Values == null || Values.Count == 0 || selectedIndex >= Values.Count)
				{
					return null;
				}
				if (selectedIndex == -1 && Values.Count > 0)
				{
					return Values[0];
				}

				return Values[selectedIndex];
			}
		}

		public void MoveUp()
		{
			if (!CanMoveUp)
				return;

			var currentIndex = _dataFields.SelectedIndex;

			// The list is batched while the model collection is reordered and the editors rebuilt,
			// and the finally block ends the batch even if the move throws.
			_dataFields.BeginUpdate();

			try
			{
				var valueField = Values[_dataFields.SelectedIndex];
				Values.MoveUpWithNotify(valueField, currentIndex);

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

			var currentIndex = _dataFields.SelectedIndex;

			_dataFields.BeginUpdate();

			try
			{
				var valueField = Values[_dataFields.SelectedIndex];
				Values.MoveDownWithNotify(valueField, currentIndex);

				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}

		public bool CanMoveUp => _dataFields.SelectedIndex > 0;
		public bool CanMoveDown => _dataFields.SelectedIndex < _dataFields.Items.Count - 1;

		public void AddItem()
		{
			_dataFields.BeginUpdate();

			try
			{
				// A new value starts with an empty expression and no aggregate, and it becomes the
				// selected, last entry.
				ChartDesigner.AddValueToPlot(ExpressionInfo.EmptyString,
					PageReportModel.DV.AggregateType.None);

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

			var currentIndex = _dataFields.SelectedIndex;

			_dataFields.BeginUpdate();

			try
			{
				var valueField = Values[currentIndex];
				Values.RemoveWithNotify(valueField);

				// Deleting index 2 of three leaves two items, so index 1 is selected. Deleting
				// index 0 keeps index 0, and removing the only item selects -1.
				if (_dataFields.Items.Count > 0 && currentIndex >= _dataFields.Items.Count)
				{
					_dataFields.SelectedIndex = _dataFields.Items.Count - 1;
				}
				else
				{
					_dataFields.SelectedIndex = _dataFields.Items.Count == 0 ? -1 : currentIndex;
				}

				OnSelectedDataFieldChanged();
			}
			finally
			{
				_dataFields.EndUpdate();
			}
		}

		public bool CanDelete => Values.Count > 0;

		public ICollection GetEntries()
		{
			return Values;
		}

		public event EventHandler ItemChanged;

		public override void ApplyProperties()
		{
			// Clear the values when all existing fields are empty
			if (Values.All(a => a.Subfields.All(b => b.Expression == ExpressionInfo.EmptyString)))
			{
				// With no values at all, the All check is also true, so the clear runs on an empty
				// collection.
				ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
			}

			// The axis is retitled only for exactly one value field with at least two subfields
			// whose bounds both have non-blank display names.
			if (Values.Count == 1)
			{
				ValueAggregateEncodingDesigner valueField = Values[0];
				if (valueField.Subfields.Count > 1)
				{
					var startValue = valueField.Subfields.First(a => a.Key == "lower")
						.Component.Value.Value.GetDisplayName();
					var endValue = valueField.Subfields.First(a => a.Key == "upper")
						.Component.Value.Value.GetDisplayName();

					if (string.IsNullOrWhiteSpace(startValue) ||
					    string.IsNullOrWhiteSpace(endValue))
					{
						return;
					}

					// The value axis is the first axis of type Value that lists the selected plot
					// by name.
					var valuesAxis = Chart.PlotArea.Axes.FirstOrDefault(a =>
						a.Type == PageReportModel.DV.AxisType.Value
						&& a.Plots.Contains(ChartDesigner
							.SelectedPlot.Name));

					// Only a title still equal to "Value" is replaced, so any other title is kept.
					// Bounds "Low" and "High" give the title "Low-High".
					if (valuesAxis != null && valuesAxis.Title == (ExpressionInfo)"Value")
					{
						valuesAxis.Title = ExpressionInfo.FromString(startValue + "-" + endValue);
					}
				}
			}
		}
	}
}
