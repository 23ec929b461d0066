
/*
 * Declares a builder whose single Build method produces a ChartTemplateContext.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    interface IChartTemplateBuilder
    {
        ChartTemplateContext Build();
    }
}
