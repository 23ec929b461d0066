/*
 * Build outcome. Success is 0, so it is the enum's default.
 */
namespace GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder
{
    public enum BuilderResult
    {
        Success,
        Failed,
        TimedOut
    }
}
