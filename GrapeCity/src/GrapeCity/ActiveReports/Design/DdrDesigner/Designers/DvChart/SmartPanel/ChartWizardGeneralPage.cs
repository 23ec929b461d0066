/*
 * Builds the General step of the chart wizard, where the user picks a data set and a chart
 * template. Building the controls sets the chart's data set name to the report's first data set
 * when it is empty. It also resolves the current template from the selected plot and its Y axes
 * and applies that template to the designer before the selector is built. Changing the data set
 * resets the wizard context's encodings, the category sorting field and the selected plot's axis
 * titles. Changing the template applies the new one to the designer, except for four types, which
 * are replaced by their "Stacked" variants.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using Axis = GrapeCity.ActiveReports.PageReportModel.DV.Axis;
    using AxisType = GrapeCity.DataVisualization.Options.AxisType;
    /// <summary>
    /// Class to provide the DesignerAction UI for ChartWizard General page.
    /// </summary>
    internal class ChartWizardGeneralPage : ChartPageBase, Services.UI.DesignerActionUI.IChartWizardPage
    {
        /// <summary>
        /// Shared wizard state: it receives the chosen data set name and has its encodings cleared
        /// whenever that name changes.
        /// </summary>
        private readonly UI.ChartWizardContext _context;
        /// <summary>
        /// The template last applied to the designer, compared with the selector's value so an
        /// unchanged choice does not reapply the template.
        /// </summary>
        private DvChartTemplateType _currentTemplateType;
        private ControlGroupHeadingLabel _chartTypeEditorLabel;
        private ControlGroupHeadingLabel _dataSetNameEditorLabel;
        private TypedValueEditor _dataSetName;
        private TemplateTypeSelector _templateTypes;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartWizardGeneralPage" /> class.
        /// </summary>
        /// <param name="context"></param>
        public ChartWizardGeneralPage(UI.ChartWizardContext context) : base(context.ChartDesigner, "ChartWizard_GeneralPanel")
        {
            _context = context;
            AutoScroll = true;
            InitializeComponent();
        }

        /// <summary>
        /// Called when the current step is changed.
        /// </summary>
        /// <param name="oldPanel">Previously active panel</param>
        /// <param name="isForward">Direction</param>
        public void SelectedStepChanging(DesignerActionPage oldPanel, bool isForward)
        {
        }

        /// <summary>
        /// Context GUID for the panel.
        /// </summary>
        public override Guid UserContext => SmartPanelContexts.ChartWizardGeneralContext;

        /// <summary>
        /// The data set default is applied before the editor bound to "DataSetName" is created;
        /// with no report data sets the name stays empty. The template is resolved and applied
        /// before the selector is built, so the designer and the selector start on the same
        /// template.
        /// </summary>
        private void InitializeComponent()
        {
            _chartTypeEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                // ChartType editor
                Text = DvChartSmartPanel.ChartWizardChartTypeGroupLabel
            };

            _dataSetNameEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                // DataSetName editor
                Text = DvChartSmartPanel.ChartWizardDataSetNameGroupLabel
            };

            var report = ReportDesignHelpers.GetReportFromServiceProvider(ServiceProvider);

            if (string.IsNullOrEmpty(Chart.DataSetName) && report.DataSets.Count > 0)
            {
                Chart.DataSetName = report.DataSets[0].Name;
            }

            _dataSetName = new TypedValueEditor(
                ServiceProvider,
                LayoutStyle.LabelAbove,
                DataSetSmartPanel.DataSetNameLabelText,
                Chart,
                "DataSetName");
            _dataSetName.ValueChanged += DataSetName_ValueChanged;

            _currentTemplateType = ResolveCurrentTemplateType();
            ChartDesigner.SetTemplate(_currentTemplateType);

            _templateTypes = new TemplateTypeSelector(ServiceProvider, _currentTemplateType)
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Width = ClientSize.Width,
                TabStop = false
            };
            _templateTypes.ChartPlotTemplateChanged += OnChartPlotTemplateChanged;

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_dataSetNameEditorLabel);
                Controls.Add(_dataSetName);
                Controls.Add(_chartTypeEditorLabel);
                Controls.Add(_templateTypes);
            }
        }

        /// <summary>
        /// Fields chosen under the old data set no longer apply, so the context's encodings are
        /// cleared and the category sorting field is set to an empty expression.
        /// </summary>
        private void DataSetName_ValueChanged(object sender, EventArgs e)
        {
            _context.DataSetName = (string)_dataSetName.Value;
            _context.ClearEncoding();
            var categoryEncoding = ChartDesigner.SelectedPlot.Encodings.Category;

            if (categoryEncoding != null)
            {
                ComponentProperty.Create(categoryEncoding, nameof(ValueAggregateEncoding.CategoryEncoding.SortingField)).SetValue(ExpressionInfo.EmptyString);
            }

            // set chart wizard axis titles to default
            List<GrapeCity.ActiveReports.PageReportModel.DV.Axis> axes = this.Chart.PlotArea.Axes.ToList();

            // Only the first X axis whose Plots list contains the selected plot's name is
            // retitled; when there is none, no title changes. The Y axis below follows the same
            // rule.
            Axis tempAxis = axes.FirstOrDefault(axis => axis.Type == AxisType.X && axis.Plots.Contains(ChartDesigner.SelectedPlot.Name));

            if (tempAxis != null)
            {
                tempAxis.Title = ExpressionInfo.FromString("Category");
            }

            tempAxis = axes.FirstOrDefault(axis => axis.Type == AxisType.Y && axis.Plots.Contains(ChartDesigner.SelectedPlot.Name));

            if (tempAxis != null)
            {
                tempAxis.Title = ExpressionInfo.FromString("Value");
            }
        }

        private void OnChartPlotTemplateChanged(object sender, EventArgs e)
        {
            // For these four templates the choice is swapped for the enum member named with
            // "Stacked" appended, for example Pie becomes PieStacked when that member exists. This
            // branch neither calls SetTemplate nor updates _currentTemplateType, and if parsing
            // fails the selection is left as it is.
            if (_templateTypes.PlotTemplate is DvChartTemplateType.Doughnut
                or DvChartTemplateType.Funnel
                or DvChartTemplateType.Pie
                or DvChartTemplateType.Pyramid)
            {
                var stackedName = _templateTypes.PlotTemplate + "Stacked";
                var type = _templateTypes.PlotTemplate;
                if (Enum.TryParse(stackedName, out type))
                {
                    _templateTypes.PlotTemplate = type;
                }
            }
            else
            {
                // Reapplying the same template is skipped, but the stored value is still updated.
                if (_currentTemplateType != _templateTypes.PlotTemplate)
                {
                    ChartDesigner.SetTemplate(_templateTypes.PlotTemplate);
                }
                _currentTemplateType = _templateTypes.PlotTemplate;
            }

        }

        private DvChartTemplateType ResolveCurrentTemplateType()
        {
            var plot = ChartDesigner.SelectedPlot?.Component;
            // Only Y axes that list the selected plot by name are passed with the plot to
            // TemplateManager, which infers the template from both.
            var yAxes = ChartDesigner.PlotArea.Axes
                .Where(a => a.Component.Plots.Contains(plot.Name) && a.Component.Type == GrapeCity.DataVisualization.Options.AxisType.Y)
                .Select(a => a.Component);

            DvChartTemplateType selectedTemplate = TemplateManager.ResolveTemplateType(plot, yAxes);

            return selectedTemplate;
        }

        /// <summary>
        /// Process layout request to this control.
        /// </summary>
        /// <param name="levent">
        /// LayoutEvent arguments
        /// </param>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            // Layout can be requested before InitializeComponent has created the controls; a null
            // first label marks that state.
            if (_dataSetNameEditorLabel == null)
            {
                return;
            }

            DoLayout();

        }

        private void DoLayout()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                // Each control is placed 6 pixels below the previous one's Bottom, so the order
                // matters. For example, a label 20 pixels high puts the editor at y = 26.
                int vgap = 6;                         // vgap between controls

                _dataSetNameEditorLabel.Location = new Point(0, 0);
                _dataSetName.Location = new Point(0, _dataSetNameEditorLabel.Bottom + vgap);
                _chartTypeEditorLabel.Location = new Point(0, _dataSetName.Bottom + vgap);
                _templateTypes.Location = new Point(0, _chartTypeEditorLabel.Bottom + vgap);
            }
        }

    }
}
