/*
 * Produces the final ChartBuildContext for a chart model. It passes the context, the model and the
 * converter settings to AxesFormatBuilder, along with an optional extra modifier chosen by chart
 * type.
 */
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal class ChartTemplateBuilder : IModelFactory
    {
        private ChartBuildContext m_context;
        private ChartDefinition m_model;
        private ConverterSettings m_converterSettings;

        public ChartTemplateBuilder(ChartDefinition model, ChartBuildContext template, ConverterSettings converterSettings)
        {
            m_model = model;
            m_context = template;
            m_converterSettings = converterSettings;
        }

        public ChartBuildContext Build()
        {
            IModelFactory modifier = null;
            // Funnel and Donut get an AxisYLabelsHider and Gauge gets a PointerLabelApplier. Any
            // other type, or a null model, passes a null modifier.
            switch (m_model?.ChartType)
            {
                case ChartType.Funnel:
                case ChartType.Donut:
                    modifier = new AxisYLabelsHider(m_context);
                    break;
                case ChartType.Gauge:
                    modifier = new PointerLabelApplier(m_model, m_context, m_converterSettings);
                    break;
            }
            return new AxesFormatBuilder(m_context, m_model, modifier, m_converterSettings).Build();
        }
    }
}
