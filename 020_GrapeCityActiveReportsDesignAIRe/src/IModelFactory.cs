/*
 * Contract that produces a chart build context from no input.
 */
namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal interface IModelFactory
{
    ChartBuildContext Build();
}
