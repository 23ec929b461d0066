/*
 * Converts a Length to the report's measurement unit. It returns the input unchanged when the
 * input is invalid, undefined or already in that unit, or when the target is not one of the five
 * handled units.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class UnitConverter
    {
        internal static Length ConvertToUnit(Length value, Length.Unit unit)
        {
            if (!value.IsValid || value.IsUndefined)
            {
                return value;
            }

            if (value.OriginalUnit == unit)
            {
                return value;
            }

            switch (unit)
            {
                case Length.Unit.Inches:
                    // Each case builds a new Length from the value converted into the target unit,
                    // so 1 inch asked for in points becomes 72 points.
                    return new Length(value.ToInches(), Length.Unit.Inches);
                case Length.Unit.Picas:
                    return new Length(value.ToPica(), Length.Unit.Picas);
                case Length.Unit.Centimeters:
                    return new Length(value.ToCentimeters(), Length.Unit.Centimeters);
                case Length.Unit.Millimeters:
                    return new Length(value.ToMillimeters(), Length.Unit.Millimeters);
                case Length.Unit.Points:
                    return new Length(value.ToPoints(), Length.Unit.Points);
                default:
                    return value;
            }
        }
    }
}
