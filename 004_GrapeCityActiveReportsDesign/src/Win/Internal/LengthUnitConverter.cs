/*
 * Converts report lengths into the designer's default length unit, which comes from a
 * DesignerCultureService in the global services and falls back to inches when that service is not
 * registered.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal static class LengthUnitConverter
  {
    internal static Length ConvertToGlobalUnits(this Length value)
    {
      // Invalid or undefined lengths are returned untouched because there is no measurement to
      // convert.
      if (!value.IsValid || value.IsUndefined)
        return value;

      var globalSystemUnit = GetGlobalUnitSystem();
      // A value already in the target unit is returned as is, avoiding a round trip through
      // double.
      if (value.OriginalUnit == globalSystemUnit)
        return value;

      // Any unit outside these five returns the value in its original unit.
      return globalSystemUnit switch
      {
        Length.Unit.Inches => new Length((double) value.ToInches(), Length.Unit.Inches),
        Length.Unit.Picas => new Length((double) value.ToPica(), Length.Unit.Picas),
        Length.Unit.Centimeters => new Length((double) value.ToCentimeters(), Length.Unit.Centimeters),
        Length.Unit.Millimeters => new Length((double) value.ToMillimeters(), Length.Unit.Millimeters),
        Length.Unit.Points => new Length((double) value.ToPoints(), Length.Unit.Points),
        _ => value
      };
    }

    internal static GrapeCity.ActiveReports.PageReportModel.Length.Unit GetGlobalUnitSystem() => GlobalServices.Instance.GetService(typeof(DesignerCultureService)) is not DesignerCultureService designerCultureService ? GrapeCity.ActiveReports.PageReportModel.Length.Unit.Inches : designerCultureService.DefaultLengthUnit;
  }
} // namespace GrapeCity.ActiveReports.Design.Win.Internal
