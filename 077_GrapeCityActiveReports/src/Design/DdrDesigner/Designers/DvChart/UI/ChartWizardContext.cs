
/*
 * Holds what the chart wizard works on: the data set name, a template type that starts as Column,
 * and the chart designer, whose selected plot PlotDesigner reads live and returns as null without
 * a designer.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class ChartWizardContext
    {
        public string DataSetName { get; set; }

        public DvChartTemplateType ChartTemplateType { get; set; }

        public DvChartDesigner ChartDesigner { get; set; }

        public PlotDesigner PlotDesigner => ChartDesigner?.SelectedPlot;

        public ChartWizardContext(DvChartDesigner chartDesigner)
        {
            ChartTemplateType = DvChartTemplateType.Column;

            ChartDesigner = chartDesigner;
        }
    }
}
