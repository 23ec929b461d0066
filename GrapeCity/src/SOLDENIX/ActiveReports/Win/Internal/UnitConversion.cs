/*
 * Holds the points-per-inch factor used for unit conversion.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;

#nullable disable
namespace GrapeCity.ActiveReports.Win.Internal
{
  internal static class UnitConversion
  {
    internal const float INCHTOPOINT = 72f;
  }
}
