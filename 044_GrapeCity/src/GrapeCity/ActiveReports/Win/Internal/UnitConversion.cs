/*
 * Holds the points-per-inch factor; 2 inches × 72 = 144 points.
 */
namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class UnitConversion
    {
        internal const float INCHTOPOINT = 72f;        
    }
}
