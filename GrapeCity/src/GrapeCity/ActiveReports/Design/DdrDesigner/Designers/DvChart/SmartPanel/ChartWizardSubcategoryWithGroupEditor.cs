/*
 * A category panel for the chart wizard that lets the user pick cluster, stacked or percentage
 * grouping and writes that choice to the current detail encoding, the selected plot's subtype and
 * its Y axis. InitializeComponent first sets DisplayGroup from the current template's name, then
 * builds the field, group and sort editors. The group editor binds to this panel's own
 * DisplayGroup property by name, so a change made there updates DisplayGroup and raises
 * GroupValueChanged. That handler rewrites the encoding and subtype and then the Y axis scale.
 * ApplyProperties later sets the Y axis number format, and ArrangeItems lays the three editors out
 * side by side under the label.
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
    /// <summary>
    /// Category panel for charts that support cluster, stacked and percentage grouping; only the Y
    /// axis of the selected plot is adjusted.
    /// </summary>
    internal class ChartWizardSubcategoryWithGroupEditor : ChartWizardSubcategoryEditor
    {
        /// <summary>
        /// Editor bound to this panel's DisplayGroup; its ValueChanged event is what drives
        /// GroupValueChanged.
        /// </summary>
        private TypedValueEditor _group;
        public DisplayGroupType DisplayGroup { get; set; }

        public ChartWizardSubcategoryWithGroupEditor(IServiceProvider provider, DvChartDesigner chartDesigner, string label)
            : base(provider, chartDesigner, label)
        {
        }

        /// <summary>
        /// SetDisplayGroup runs before _group is built, so DisplayGroup already holds the
        /// template's grouping when the editor binds to it; First() throws if the current detail
        /// has no values.
        /// </summary>
        protected override void InitializeComponent()
        {
            AccessibleName = "SubcategoryWithGroupPanel";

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

        /// <summary>
        /// Member names matter: ApplyProperties matches the text "Percent" in the value's name, so
        /// renaming Percentage would stop the axis format from being set.
        /// </summary>
        internal enum DisplayGroupType
        {
            Cluster,
            Stacked,
            Percentage
        }

        /// <summary>
        /// Must equal the DisplayGroup property's name, because the group editor finds that
        /// property by this string.
        /// </summary>
        private const string groupPropertyName = "DisplayGroup";

        private void SetDisplayGroup(DvChartTemplateType templateType)
        {
            // "Stacked" is tested before "Percent", so a template name containing both resolves to
            // Stacked.
            if (templateType.ToString().Contains("Stacked"))
                DisplayGroup = DisplayGroupType.Stacked;
            else if (templateType.ToString().Contains("Percent"))
                DisplayGroup = DisplayGroupType.Percentage;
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
                // Percentage shares the stacked encoding and subtype; it differs only in the Y
                // axis scale and format set afterwards.
                case DisplayGroupType.Percentage:
                    _currentDetail.Component.Group = ValueAggregateEncoding.DetailEncoding.GroupType.Stack;
                    ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PlotChartSubtype.Stacked;
                    break;
                default:
                    _currentDetail.Component.Group = ValueAggregateEncoding.DetailEncoding.GroupType.None;
                    ChartDesigner.SelectedPlot.Component.PlotChartSubtype = PlotChartSubtype.Clustered;
                    break;
            }

            // Runs after the encoding and subtype change so the axis scale follows the new choice
            // straight away.
            SetAxisScale();
        }

        private void SetAxisScale()
        {
            // Only the first Y axis bound to the selected plot is changed; further Y axes for that
            // plot keep their scale.
            var verticalAxis = this.Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Y && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));

            if (verticalAxis != null)
            {
                // Stacked shares Percentage's encoding but keeps a linear scale, so only
                // Percentage switches the axis.
                if (DisplayGroup == DisplayGroupType.Percentage)
                    verticalAxis.Scale = ValueScaleType.Percentage;
                else
                    verticalAxis.Scale = ValueScaleType.Linear;
            }
        }

        protected override void ArrangeItems()
        {
            // ArrangeItems can run before InitializeComponent has created the editors; returning
            // early avoids touching null controls.
            if (_fieldValue == null)
                return;

            var indention = LayoutUtils.GetIndention(ControlRendering, _fieldValue);
            // The gutter is measured between the first and last editors of the row.
            var gutter = LayoutUtils.GetGutter(ControlRendering, _fieldValue, _sort);

            _label.Top = 0;
            _label.Width = Width;
            _label.Left = indention;

            _fieldValue.Top = _label.Bottom;
            // Example: Width 300, gutter 12, indent 6 gives columns 94 pixels wide at left 6, 106
            // and 206.
            _fieldValue.Width = Width / 3 - gutter / 3 - indention / 3;
            _fieldValue.Left = indention;
            _group.Top = _label.Bottom;
            _group.Width = Width / 3 - gutter / 3 - indention / 3;
            _group.Left = Width / 3 + gutter / 3 + indention / 3;
            _sort.Top = _label.Bottom;
            _sort.Width = Width / 3 - gutter / 3 - indention / 3;
            _sort.Left = 2 * (Width / 3) + gutter / 3 + indention / 3;

            // All three editors share one top, so the group editor's bottom plus a 5-pixel margin
            // gives the panel height.
            Height = _group.Bottom + 5;
        }

        public override void ApplyProperties()
        {
            // The base applies its properties first; the Y axis format is then set from the group
            // editor's current value.
            base.ApplyProperties();

            // Percentage is recognised by the "Percent" substring of the enum name; Stacked and
            // Cluster clear the format.
            string limitValue = _group.ComponentProperty.GetValue().ToString();
            var verticalAxis = this.Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Y && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
            // A plot without a Y axis is left untouched rather than treated as an error.
            if (verticalAxis != null)
            {
                if (limitValue.Contains("Percent"))
                    verticalAxis.Format = "p0";
                else
                    verticalAxis.Format = string.Empty;
            }
        }
    }
}
