/*
 * Declares a single read-write flag, IsWindowsAuth.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface WindowsAuthExpression
    {
        bool IsWindowsAuth { get; set; }
    }
}
