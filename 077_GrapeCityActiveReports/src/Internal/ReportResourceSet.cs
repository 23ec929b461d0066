/*
 * Declares an internal class that inherits all its members from Resources and adds none of its
 * own.
 */
namespace GrapeCity.ActiveReports.Internal
{
    class ReportResourceSet : Resources
    {
    }
}
