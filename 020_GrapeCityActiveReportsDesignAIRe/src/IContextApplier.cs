/*
 * Contract for a step that works on a shared chart build context.
 */
namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal interface IContextApplier
{
    void Build(ChartBuildContext context);
}
