/*
 * Variant of the subcategory editor used for pie templates. It adds a group selector bound to its
 * own DisplayGroup property, initialised from the template type name. A group change sets the
 * detail group type, the plot subtype and the scale of the plot's axes. ApplyProperties repeats
 * the base behaviour, then sets the format and scale of each axis from the group. The three
 * editors are laid out in equal columns.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	using System;
	using System.Linq;
	using Controls;
	using Resources;
	using Services.UI.DesignerActionUI.Controls;
	using PageReportModel.DV;
	using UI;

	internal class ChartWizardSubcategoryPieEditor : ChartWizardSubcategoryEditor
	{
		private TypedValueEditor _group;
		/// <summary>
		/// Name of the property on this instance that _group edits.
		/// </summary>
		private const string groupPropertyName = "DisplayGroup";

		public ChartWizardSubcategoryPieEditor.DisplayGroupType DisplayGroup { get; set; }

		public ChartWizardSubcategoryPieEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner, string templateName)
			: base(serviceProvider, chartDesigner, templateName)
		{
		}

		/// <summary>
		/// Runs from the base constructor, after _currentDetail has been set.
		/// </summary>
		protected override void InitializeComponent()
		{
			AccessibleName = "SubcategoryPiePanel";
			DvChartTemplateType type = TemplateManager.ResolveCurrentTemplateType(ChartDesigner);
			SetDisplayGroup(type);

			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardFieldLabel, _currentDetail.Values.First(), ExpressionPropertyName);
			_fieldValue.AccessibleName = "FieldValuePanel";
			_group = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardGroupLabel, this, groupPropertyName);
			_group.AccessibleName = "GroupPanel";
			_group.ValueChanged += GroupValueChanged;
			_sort = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				DvChartSmartPanel.ChartWizardSortDirectionLabel, _currentDetail, SortDirectionPropertyName);
			_sort.AccessibleName = "SortPanel";
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_label);
				Controls.Add(_fieldValue);
				Controls.Add(_group);
				Controls.Add(_sort);
			}
		}

		private void SetDisplayGroup(DvChartTemplateType type)
		{
			// Decided by the enum member's name, e.g. a type whose name contains "Stacked" selects
			// Stacked, and any other type selects Cluster.
			if (type.ToString().Contains("Stacked"))
				DisplayGroup = DisplayGroupType.Stacked;
			else
				DisplayGroup = DisplayGroupType.Cluster;
		}

		private void GroupValueChanged(object sender, EventArgs e)
		{
			switch (DisplayGroup)
			{
				case DisplayGroupType.Cluster:
					_currentDetail.Component.Group = ValueAggregateEncoding.DetailEncoding.GroupType.Separate;
					ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PlotChartSubtype.Separate;
					break;
				case DisplayGroupType.Stacked:
					_currentDetail.Component.Group = ValueAggregateEncoding.DetailEncoding.GroupType.Stack;
					ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PlotChartSubtype.Stack;
					break;
				// Only reached for a value outside the two declared members.
				default:
					_currentDetail.Component.Group = ValueAggregateEncoding.DetailEncoding.GroupType.None;
					ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PlotChartSubtype.Separate;
					break;
			}
			SetAxisScale();
		}

		private void SetAxisScale()
		{
			// Applies to every axis that lists this plot, not only value axes.
			var plotAxes = Chart.PlotArea.Axes.Where(a => a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
			foreach (var axis in plotAxes)
			{
				if (DisplayGroup == DisplayGroupType.Stacked)
				{
					axis.Scale = ValueScaleType.Percent;
				}
				else
				{
					axis.Scale = ValueScaleType.Linear;
				}
			}

		}

		protected override void ArrangeItems()
		{
			if (_fieldValue != null)
			{
				int indention = LayoutUtils.GetIndention(ControlRendering, _fieldValue);
				int gutter = LayoutUtils.GetGutter(ControlRendering, _fieldValue, _sort);
				_label.Top = 0;
				_label.Width = Width;
				_label.Left = indention;

				_fieldValue.Top = _label.Bottom;
				// Three equal columns, e.g. Width 300, gutter 12 and indention 6 give widths of
				// 94, with lefts at 6, 106 and 206.
				_fieldValue.Width = Width / 3 - gutter / 3 - indention / 3;
				_fieldValue.Left = indention;

                _group.Top = _label.Bottom;
                _group.Width = Width / 3 - gutter / 3 - indention / 3;
                _group.Left = Width / 3 + gutter / 3 + indention / 3;

                _sort.Top = _label.Bottom;
                _sort.Width = Width / 3 - gutter / 3 - indention / 3;
                _sort.Left = 2 * (Width / 3) + gutter / 3 + indention / 3;

				Height = _group.Bottom + 5;
			}
		}

		public override void ApplyProperties()
		{
			base.ApplyProperties();
			// The enum value's name is matched as text, so "Stacked" selects the percent branch.
			string displayGroup = _group.ComponentProperty.GetValue().ToString();
			if (Chart.PlotArea.Axes.Any())
			{
				var plotAxes = Chart.PlotArea.Axes.Where(a => a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
				foreach (var axis in plotAxes)
				{
					if (displayGroup.Contains("Stacked"))
					{
                        // Only value axes change format, to "p0" percentage or to empty; every
                        // axis of the plot gets its scale set.
                        if (axis.Type == AxisType.Value)
                            axis.Format = "p0";

                        axis.Scale = ValueScaleType.Percent;
                    }
                    else
					{
                        if (axis.Type == AxisType.Value)
                            axis.Format = string.Empty;

                        axis.Scale = ValueScaleType.Linear;
                    }
				}
			}
		}

		internal enum DisplayGroupType
		{
			Cluster,
			Stacked
		}

	}
}
