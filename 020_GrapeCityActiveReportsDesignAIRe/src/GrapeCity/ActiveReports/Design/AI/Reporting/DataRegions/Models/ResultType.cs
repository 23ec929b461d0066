/*
 * Outcome categories for a result: success, error or timeout.
 */
namespace GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;

public enum ResultType
{
    Success,
    Error,
    Timeout
}
