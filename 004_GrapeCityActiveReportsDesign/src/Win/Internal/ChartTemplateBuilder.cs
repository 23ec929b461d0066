/*
 * Picks a plot-type-specific strategy builder and passes it, with the template and model, to
 * ChartAxesBuilder2, whose result is returned. Bar, Column, Pie and Line use ChartYAxisBuilder,
 * and Gauge uses GaugeTemplateBuilder. Any other plot type, or a null model, passes a null
 * strategy.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ChartTemplateContext = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager.ChartTemplateContext;
    internal class ChartTemplateBuilder : ChartTemplateBuilderBase
    {
        /// <summary>
        /// Stored as given without a null check, so Build must cope with a null model.
        /// </summary>
        private ChartDataRegion Model;
        
        private ChartTemplateContext Template;

        public ChartTemplateBuilder(ChartDataRegion model, ChartTemplateContext template)
        {
            Model = model;
            Template = template;
        }

        public ChartTemplateContext Build()
        {
            ChartTemplateBuilderBase pointerStrategyBuilder = null;
            
            // With a null Model the switch value is null, matches no case, and the strategy stays
            // null.
            switch (Model?.PlotType)
            {
                case DvChartTemplateType.Bar:
                case DvChartTemplateType.Column:
                case DvChartTemplateType.Pie:
                case DvChartTemplateType.Line:
                    pointerStrategyBuilder = new ChartYAxisBuilder(Template);
                    break;
                    
                case DvChartTemplateType.Gauge:
                    pointerStrategyBuilder = new GaugeTemplateBuilder(Model, Template);
                    break;
            }

            // The chosen strategy is only used through ChartAxesBuilder2; it is built but not run
            // here.
            var standardDataSourceValueBuilder = new ChartAxesBuilder2(Template, Model, pointerStrategyBuilder);
            
            return standardDataSourceValueBuilder.Build();
        }
    }
}
