using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class UnitConverter
    {
        /// <summary>
        /// Invalid or undefined lengths, and lengths already in the target unit, come back
        /// unchanged. Unsupported target units also return the input, so the result may not be in
        /// the requested unit.
        /// </summary>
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
                case Length.Unit.@in:
                    return new Length(value.ToInches(), Length.Unit.@in);
                case Length.Unit.pc:
                    return new Length(value.ToPica(), Length.Unit.pc);
                case Length.Unit.cm:
                    return new Length(value.ToCentimeters(), Length.Unit.cm);
                case Length.Unit.mm:
                    return new Length(value.ToMillimeters(), Length.Unit.mm);
                case Length.Unit.pt:
                    return new Length(value.ToPoints(), Length.Unit.pt);
                default:
                    return value;
            }
        }
    }
}
