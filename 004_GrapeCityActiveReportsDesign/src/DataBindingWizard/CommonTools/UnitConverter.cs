/*
 * Converts report Lengths into the unit system the designer is set to, falling back to inches when
 * no DesignerCultureService is registered.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools
{
	internal static class UnitConverter
	{
		/// <summary>
		/// Invalid or undefined lengths, and lengths already in the global unit, are returned
		/// unchanged. Units outside the five handled ones are also passed through. Example: 1in
		/// with Centimeters as the global unit becomes 2.54cm.
		/// </summary>
		internal static Length ConvertToGlobalUnits(Length value)
		{
			if (!value.IsValid || value.IsUndefined)
				return value;

			var globaln = GetGlobalUnitSystem();
			if (value.OriginalUnit == globaln)
				return value;

			switch (globaln)
			{
				case Length.Unit.Inches:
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

		/// <summary>
		/// The global unit is read again on each call, so it follows any change to the culture
		/// service's setting.
		/// </summary>
		internal static Length.Unit GetGlobalUnitSystem()
		{
			return (GlobalServices.Instance.GetService(
				typeof(DesignerCultureService)) is DesignerCultureService service) ? service.DefaultLengthUnit : Length.Unit.Inches;
		}
	}
}
