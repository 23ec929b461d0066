/*
 * Builds a three-column wizard panel for a chart's value field, group mode and sort direction, and
 * keeps the plot's grouping and axis scale in step with the chosen mode. InitializeComponent
 * derives the starting group mode from the current template's name, then creates the three
 * editors. The group editor is bound to this panel's own DisplayGroup property, and its
 * ValueChanged event runs GroupValueChanged. That handler writes the group type to the current
 * detail encoding and the subtype to the selected plot, then rescales every axis attached to that
 * plot. ApplyProperties repeats the axis update and also sets the Y axis format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using AxisType = GrapeCity.DataVisualization.Options.AxisType;
    using ValueScaleType = GrapeCity.DataVisualization.Options.ValueScaleType;
    internal class ChartWizardSubcategoryPieEditor : ChartWizardSubcategoryEditor
    {
        /// <summary>
        /// Edits DisplayGroup on this instance rather than a chart component, through
        /// groupPropertyName.
        /// </summary>
        private TypedValueEditor _group;
        public DisplayGroupType DisplayGroup { get; set; }

        public ChartWizardSubcategoryPieEditor(IServiceProvider provider, DvChartDesigner chartDesigner, string label)
            : base(provider, chartDesigner, label)
        {
        }

        protected override void InitializeComponent()
        {
            AccessibleName = "SubcategoryPiePanel";

            var templateType = TemplateManager.ResolveCurrentTemplateType(ChartDesigner);
            SetDisplayGroup(templateType);

            _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLabel, _currentDetail.Values.First(), ExpressionPropertyName);
            _fieldValue.AccessibleName = "FieldValuePanel";

            _group = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardGroupLabel, this, groupPropertyName);
            _group.AccessibleName = "GroupPanel";
            _group.ValueChanged += GroupValueChanged;

            _sort = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardSortDirectionLabel, _currentDetail, SortDirectionPropertyName);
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

        internal enum DisplayGroupType
        {
            Cluster,
            Stacked,
        }

        private const string groupPropertyName = "DisplayGroup";

        private void SetDisplayGroup(DvChartTemplateType templateType)
        {
            // Any template whose enum name contains "Stacked" selects Stacked; every other
            // template falls back to Cluster.
            if (templateType.ToString().Contains("Stacked"))
                 DisplayGroup = DisplayGroupType.Stacked;
            else
                DisplayGroup = DisplayGroupType.Cluster;
        }

        private void GroupValueChanged(object sender, EventArgs e)
        {
            switch (DisplayGroup)
            {
                case DisplayGroupType.Cluster:
                    _currentDetail.Component.Group = ValueAggregateEncoding.DetailEncoding.GroupType.Cluster;
                    ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PlotChartSubtype.Clustered;
                    break;
                case DisplayGroupType.Stacked:
                    _currentDetail.Component.Group = ValueAggregateEncoding.DetailEncoding.GroupType.Stack;
                    ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PlotChartSubtype.Stacked;
                    break;
                default:
                    _currentDetail.Component.Group = ValueAggregateEncoding.DetailEncoding.GroupType.None;
                    ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PlotChartSubtype.Clustered;
                    break;
            }

            SetAxisScale();
        }

        private void SetAxisScale()
        {
            // Selects every axis whose plot list names the selected plot, of any axis type.
            // Stacked gives a percentage scale and anything else a linear one.
            var horizontalAxis = this.Chart.PlotArea.Axes.Where(a => a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
            foreach (var axis in horizontalAxis)
            {
                if (DisplayGroup == DisplayGroupType.Stacked)
                    axis.Scale = ValueScaleType.Percentage;
                else
                    axis.Scale = ValueScaleType.Linear;
            }
        }

        protected override void ArrangeItems()
        {
            if (_fieldValue == null)
                return;

            var indention = LayoutUtils.GetIndention(ControlRendering, _fieldValue);
            var gutter = LayoutUtils.GetGutter(ControlRendering, _fieldValue, _sort);

            _label.Top = 0;
            _label.Width = Width;
            _label.Left = indention;

            _fieldValue.Top = _label.Bottom;
            // Each column takes a third of the width, less a third of the gutter and indent, using
            // integer division. For example, Width 300, gutter 12 and indention 6 give widths of
            // 94 and lefts of 6, 106 and 206.
            _fieldValue.Width = Width / 3 - gutter / 3 - indention / 3;
            _fieldValue.Left = indention;
            _group.Top = _label.Bottom;
            _group.Width = Width / 3 - gutter / 3 - indention / 3;
            _group.Left = Width / 3 + gutter / 3 + indention / 3;
            _sort.Top = _label.Bottom;
            _sort.Width = Width / 3 - gutter / 3 - indention / 3;
            _sort.Left = 2 * (Width / 3) + gutter / 3 + indention / 3;

            // Height follows the editor row plus 5 pixels.
            Height = _group.Bottom + 5;
        }

        public override void ApplyProperties()
        {
            base.ApplyProperties();

            // Reads DisplayGroup back through the group editor's property and matches its enum
            // name against "Stacked".
            string limitValue = _group.ComponentProperty.GetValue().ToString();
            if (this.Chart.PlotArea.Axes.Any())
            {
                var horizontalAxis = this.Chart.PlotArea.Axes.Where(a => a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
                foreach (var axis in horizontalAxis)
                {
                    if (limitValue.Contains("Stacked"))
                    {
                        if(axis.Type == AxisType.Y)
                        {
                            // Y axes get whole-number percent formatting, where "p0" shows 0.25 as
                            // 25 percent. The linear branch clears this format again.
                            axis.Format = "p0";
                        }
                        axis.Scale = ValueScaleType.Percentage;
                    }
                    else
                    {
                        if (axis.Type == AxisType.Y)
                        {
                            axis.Format = string.Empty;
                        }
                        axis.Scale = ValueScaleType.Linear;
                    }
                }
            }
        }
    }
}
