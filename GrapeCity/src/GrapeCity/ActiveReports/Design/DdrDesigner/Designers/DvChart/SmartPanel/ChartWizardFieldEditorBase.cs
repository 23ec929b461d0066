using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using ARDesign = GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Base class for next level groups. 
    /// </summary>
    internal class ChartWizardFieldEditorBase : ARDesign.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionContainer
    {
        private readonly DvChartDesigner _chartDesigner;
        private readonly PageReportModel.DV.Chart _chart;

        /// <summary>
        /// Name of Aggregate properties.
        /// </summary>
        protected const string AggregatePropertyName = "Aggregate";
        /// <summary>
        /// Name of Expression properties.
        /// </summary>
        protected const string ExpressionPropertyName = "Expression";
        /// <summary>
        /// Names of SeriesGroup properties.
        /// </summary>
        protected const string NamePropertyName = "Caption";
        /// <summary>
        /// Name of SortingField properties.
        /// </summary>
        protected const string SortingFieldPropertyName = "SortingField";
        /// <summary>
        /// Direction of Sort properties.
        /// </summary>
        protected const string SortDirectionPropertyName = "Sort";

        /// <summary>
        /// ChartDesigner
        /// </summary>
        protected DvChartDesigner ChartDesigner => _chartDesigner;

        /// <summary>
        /// Chart.
        /// </summary>
        protected PageReportModel.DV.Chart Chart => _chart;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceProvider">ServiceProvider</param>
        /// <param name="designer">DvChartDesigner</param>
        public ChartWizardFieldEditorBase(IServiceProvider serviceProvider, DvChartDesigner designer) : base(serviceProvider, false)
        {
            // The designer is read once; Chart keeps the report item that is current at
            // construction.
            _chartDesigner = designer;
            _chart = designer.ReportItem;
        }

        /// <summary>
        /// Apply properties.
        /// </summary>
        public virtual void ApplyProperties()
        {
        }
    }
}
