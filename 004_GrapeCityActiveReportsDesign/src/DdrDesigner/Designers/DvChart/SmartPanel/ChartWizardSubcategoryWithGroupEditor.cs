/*
 * Shows an editor for a chart wizard subcategory that adds a display group choice between the
 * field and sort editors. On initialization it derives DisplayGroup from the name of the current
 * template type. It then binds three TypedValueEditors to the detail's first value, to this
 * object's DisplayGroup, and to the detail's sort direction. Changing the group sets the detail's
 * grouping, the plot subtype and the value axis scale, and ApplyProperties later sets the value
 * axis format to match.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using static GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.Resources;
using System.Linq;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    ///<summary>
    /// Establishes group by for DataVisualization chart. Additionally establishes group’s sort.
    ///</summary>
    internal class ChartWizardSubcategoryWithGroupEditor : ChartWizardSubcategoryEditor
    {
		/// <summary>
		/// Initialize a new instance of the <see cref="ChartWizardSubcategoryWithGroupEditor"/> class.
		/// </summary>
		public ChartWizardSubcategoryWithGroupEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner, string bindingPath) : base(serviceProvider, chartDesigner, bindingPath) { }

		/// <summary>
		/// Edits this instance's DisplayGroup through the property name below; its ValueChanged
		/// drives GroupValueChanged.
		/// </summary>
		private TypedValueEditor _group;
		/// <summary>
		/// Must match the DisplayGroup property name, since the editor binds to it by name.
		/// </summary>
		private const string groupPropertyName = "DisplayGroup";

		internal enum DisplayGroupType
		{
			Cluster,
			Stacked,
			Percentage
		}

		/// <summary>
		/// Gets or sets the Display group type.
		/// </summary>
		public DisplayGroupType DisplayGroup { get; set; }

		/// <inheritdoc/>
		protected override void InitializeComponent()
		{
			this.AccessibleName = "SubcategoryWithGroupPanel";
			DvChartTemplateType templateType = TemplateManager.ResolveCurrentTemplateType(this.ChartDesigner);

			SetDisplayGroup(templateType);

			_fieldValue = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLabel, this._currentDetail.Values.First(), ExpressionPropertyName);
			_fieldValue.AccessibleName = "FieldValuePanel";

			_group = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardGroupLabel, this, groupPropertyName);
			_group.AccessibleName = "GroupPanel";
			_group.ValueChanged += GroupValueChanged;
            

			_sort = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardSortDirectionLabel, this._currentDetail, SortDirectionPropertyName);
            _sort.AccessibleName = "SortPanel";

			using(new SuspendLayoutTransaction(this, performLayout: true))
            {
				this.Controls.Clear();
				this.Controls.Add(_label);
				this.Controls.Add(_fieldValue);
				this.Controls.Add(_group);
				this.Controls.Add(_sort);
			}
		}

        private void SetDisplayGroup(DvChartTemplateType templateType)
        {
			// "Stacked" is tested first, so a template name containing both "Stacked" and
			// "Percent" maps to Stacked. A name containing neither maps to Cluster.
			if (templateType.ToString().Contains("Stacked"))
				DisplayGroup = DisplayGroupType.Stacked;
			else if (templateType.ToString().Contains("Percent"))
				DisplayGroup = DisplayGroupType.Percentage;
			else
				DisplayGroup = DisplayGroupType.Cluster;
		}

		/// <summary>
		/// Stacked and Percentage both produce Stack grouping and a StackedBar subtype; only the
		/// axis scale set afterwards tells them apart.
		/// </summary>
		private void GroupValueChanged(object sender, EventArgs e)
		{
			switch (DisplayGroup)
            {
				case DisplayGroupType.Cluster:
					_currentDetail.Component.Group = DetailEncoding.GroupType.Cluster;
					ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PlotChartSubtype.Bar;
					break;
				case DisplayGroupType.Stacked:
				case DisplayGroupType.Percentage:
					_currentDetail.Component.Group = DetailEncoding.GroupType.Stack;
					ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PlotChartSubtype.StackedBar;
					break;
				default:
					_currentDetail.Component.Group = DetailEncoding.GroupType.None;
					ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PlotChartSubtype.Bar;
					break;
			}

			SetAxisScale();
		}

        private void SetAxisScale()
        {
			// Uses the first value axis that lists the selected plot's name; if there is none,
			// nothing changes.
			Axis valueAxis = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Value && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
            if (valueAxis is not null)
            {
				if(DisplayGroup == DisplayGroupType.Percentage)
					valueAxis.Scale = ValueScaleType.PercentStacked;
				else
					valueAxis.Scale = ValueScaleType.Linear;
			}
        }

        protected override void ArrangeItems()
        {
			if(_fieldValue is not null)
            {
				int indention = this.ControlRendering.GetIndention(_fieldValue);
				int gutter = this.ControlRendering.GetGutter(this._fieldValue, this._sort);

				// The label spans the top, and the three editors sit in equal thirds below it.
				// With a width of 300, gutter 9 and indention 6, each is 100 - 3 - 2 = 95 wide,
				// the group starts at 105 and the sort at 205.
				_label.Top = 0;
                _label.Width = this.Width;
				_label.Left = indention;

				_fieldValue.Top = _label.Bottom;
				_fieldValue.Width = this.Width / 3 - gutter / 3 - indention / 3;
				_fieldValue.Left = indention;

				_group.Top = _label.Bottom;
				_group.Width = this.Width / 3 - gutter / 3 - indention / 3;
				_group.Left = this.Width / 3 + gutter / 3 + indention / 3;

				_sort.Top = _label.Bottom;
				_sort.Width = this.Width / 3 - gutter / 3 - indention / 3;
				_sort.Left = 2 * (this.Width / 3) + gutter / 3 + indention / 3;

				// The height is taken from the group editor's bottom plus a 5-pixel margin.
				this.Height = _group.Bottom + 5;
			}
        }

		/// <inheritdoc/>
		public override void ApplyProperties()
        {
			base.ApplyProperties();
			// Reads the bound value's string form, so a value named "Percentage" matches "Percent"
			// and gives the "p0" format, a percentage with no decimals.
			string displayGroup = _group.ComponentProperty.GetValue().ToString();
			Axis valueAxis = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Value && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
            if (valueAxis is not null)
            {
                if (displayGroup.Contains("Percent"))
                    valueAxis.Format = "p0";
                else
                    valueAxis.Format = string.Empty;
            }
        }
    }
}
