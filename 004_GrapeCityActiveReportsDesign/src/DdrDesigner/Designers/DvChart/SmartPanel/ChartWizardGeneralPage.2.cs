/*
 * Builds the chart wizard page where the user picks the dataset and the chart template. During
 * construction it does three things: it defaults the chart's DataSetName to the report's first
 * dataset when that name is empty, it resolves a template from the selected plot and its value
 * axes, and it applies that template through ChartDesigner. Changing the dataset clears the
 * context's encodings, blanks the category sorting field and resets the category and value axis
 * titles. Choosing a template applies it only when it differs from the tracked one. Doughnut,
 * Funnel, Pie and Pyramid are first redirected to their "Stacked" variants.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

using GrapeCity.ActiveReports.Design.Win.Internal;

using GrapeCity.ActiveReports.PageReportModel.DV;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartWizardGeneralPage : ChartPageBase, IChartWizardPage
    {
        private ChartWizardContext _context;
        /// <summary>
        /// Template last applied through ChartDesigner.SetTemplate; compared against the selector
        /// so that an unchanged choice does not reapply it.
        /// </summary>
        private DvChartTemplateType _currentTemplateType;
        // static labels
        private ControlGroupHeadingLabel _chartTypeEditorLabel;
        private ControlGroupHeadingLabel _dataSetNameEditorLabel;
        private TypedValueEditor _dataSetName;
        private TemplateTypeSelector _templateTypes;

        /// <summary>
        /// The context is kept so that dataset changes can update its DataSetName and clear its
        /// encodings.
        /// </summary>
        public ChartWizardGeneralPage(ChartWizardContext context) : base(context.ChartDesigner, "ChartWizard_GeneralPanel")
        {
            this._context = context;
            this.AutoScroll = true;
            this.InitializeComponent();
        }

        /// <summary>
        /// Nothing needs saving when this page is left.
        /// </summary>
        public void SelectedStepChanging(DesignerActionPage currentPage, bool showUiOptions)
        {
        }

        /// <summary>
        /// DataSetName is defaulted before the editor bound to it is created, so the editor opens
        /// on the filled-in value. The resolved template is applied at once. The controls are only
        /// added here; DoLayout positions them.
        /// </summary>
        private void InitializeComponent()
        {
            this._chartTypeEditorLabel = new ControlGroupHeadingLabel(this.ServiceProvider);
            this._chartTypeEditorLabel.Text = Design.Resources.DvChartSmartPanel.ChartWizardChartTypeGroupLabel;
            this._dataSetNameEditorLabel = new ControlGroupHeadingLabel(this.ServiceProvider);
            this._dataSetNameEditorLabel.Text = Design.Resources.DvChartSmartPanel.ChartWizardDataSetNameGroupLabel;
            var report = this.ServiceProvider.GetReportFromServiceProvider();

            if (string.IsNullOrEmpty(Chart.DataSetName) && report.DataSets.Count > 0)
            {
                Chart.DataSetName = report.DataSets[0].Name;
            }

            this._dataSetName = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, Design.Resources.DataSetSmartPanel.DataSetNameLabelText,
                Chart, "DataSetName");
            this._dataSetName.ValueChanged += this.DataSetName_ValueChanged;

            this._currentTemplateType = this.ResolveCurrentTemplateType();
            this.ChartDesigner.SetTemplate(this._currentTemplateType);

            this._templateTypes = new TemplateTypeSelector(this.ServiceProvider, this._currentTemplateType);
            this._templateTypes.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._templateTypes.Width = this.ClientSize.Width;
            this._templateTypes.TabStop = false;
            this._templateTypes.ChartPlotTemplateChanged += this.OnChartPlotTemplateChanged;

            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this.Controls.Add(_dataSetNameEditorLabel);
                this.Controls.Add(_dataSetName);
                // static labels
                this.Controls.Add(this._chartTypeEditorLabel);
                this.Controls.Add(this._templateTypes);
            }
        }

        /// <summary>
        /// The new name is stored in the context before encodings are cleared. Both steps run
        /// before the selected plot's encodings and axes are touched.
        /// </summary>
        private void DataSetName_ValueChanged(object sender, EventArgs e)
        {
            _context.DataSetName = (string)this._dataSetName.Value;
            _context.ClearEncoding();
            var categoryEncoding = ChartDesigner.SelectedPlot.Encodings.Category;
            //if we change the dataset while setting the sorting field to something no longer within the dataset, check needed.
            if (categoryEncoding != null)
            {
                // The sorting field is cleared through ComponentProperty, and only when the plot
                // has a category encoding.
                ComponentProperty.Create(categoryEncoding, "SortingField").SetValue(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString);
            }
            // Takes the first category axis whose Plots list names the selected plot; other
            // matching axes keep their titles.
            var axisDesigner = this.Chart.PlotArea.Axes.FirstOrDefault(f => f.Type == AxisType.Category && f.Plots.Contains(ChartDesigner.SelectedPlot.Name));
            
            if (axisDesigner != null)
            {
                axisDesigner.Title = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("Category");
            }
            var axisDesignerValue = this.Chart.PlotArea.Axes.FirstOrDefault(g => g.Type == AxisType.Value && g.Plots.Contains(ChartDesigner.SelectedPlot.Name));
            if(axisDesignerValue != null)
            {
                axisDesignerValue.Title = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("Value");
            }
        }

        private void OnChartPlotTemplateChanged(object sender, EventArgs e)
        {
            // These four types are swapped for the enum member named with "Stacked" appended, for
            // example Pie becomes "PieStacked". If no such member exists, nothing is assigned and
            // the tracked template stays as it was.
            if (this._templateTypes.PlotTemplate == DvChartTemplateType.Doughnut ||
                this._templateTypes.PlotTemplate == DvChartTemplateType.Funnel ||
                this._templateTypes.PlotTemplate == DvChartTemplateType.Pie ||
                this._templateTypes.PlotTemplate == DvChartTemplateType.Pyramid)
            {
                var template = this._templateTypes.PlotTemplate.ToString() + "Stacked";
                if (Enum.TryParse<DvChartTemplateType>(template, out var templateType))
                {
                    this._templateTypes.PlotTemplate = templateType;
                }
            }
            else
            {
                // The tracked value is updated even when no SetTemplate call was needed.
                if (this._currentTemplateType != this._templateTypes.PlotTemplate)
                {
                    this.ChartDesigner.SetTemplate(this._templateTypes.PlotTemplate);
                }
                this._currentTemplateType = this._templateTypes.PlotTemplate;
            }
        }

        private DvChartTemplateType ResolveCurrentTemplateType()
        {
            var plot = this.ChartDesigner.SelectedPlot?.Component;
            // Only value axes whose Plots list contains the plot's name take part in resolving the
            // template.
            var associatedAxis = this.ChartDesigner.PlotArea.Axes.Where(a => a.Component.Plots.Contains(plot.Name) && a.Component.Type == AxisType.Value).Select(a => a.Component);
            return TemplateManager.ResolveTemplateType(plot, associatedAxis);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Layout can be raised before InitializeComponent has created the controls; the null
            // label marks that state.
            if (this._dataSetNameEditorLabel == null)
            {
                return;
            }
            this.DoLayout();
        }

        /// <summary>
        /// Stacks the controls vertically with 6-pixel gaps. For example, a label 20 pixels high
        /// puts the dataset editor at y = 26.
        /// </summary>
        private void DoLayout()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                var padding = 6;

                this._dataSetNameEditorLabel.Location = new Point(0, 0);
                this._dataSetName.Location = new Point(0, this._dataSetNameEditorLabel.Bottom + padding);

                this._chartTypeEditorLabel.Location = new Point(0, this._dataSetName.Bottom + padding);
                this._templateTypes.Location = new Point(0, this._chartTypeEditorLabel.Bottom + padding);
            }
        }

        public override Guid UserContext => be.ChartWizardGeneralContext;
    }
}
