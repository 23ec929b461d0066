/*
 * Carries what ChartRenderer2.Setup consumes: the chart settings to preview and an optional
 * service provider whose services replace the renderer's defaults.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ChartRenderSetup
    {
        public IServiceProvider ServiceProvider { get; }

        public ChartSettings Model { get; }

        public ChartRenderSetup(
            IServiceProvider serviceProvider,
            ChartSettings chartModel)
        {
            ServiceProvider = serviceProvider;
            Model = chartModel;
        }
    }
}
