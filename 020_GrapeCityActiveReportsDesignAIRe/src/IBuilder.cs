/*
 * Generic contract for an object that produces one T value.
 */
namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal interface IBuilder<T>
{
    T Build();
}
