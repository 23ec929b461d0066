namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class DesignerExtensions
	{
		// General condition to evaluate whether any actual data source can be displayed.
		internal static bool IsProfessionalOrTrial(this Extensibility.Rendering.Components.LicenseLevel licenseLevel)
		   => (licenseLevel == Extensibility.Rendering.Components.LicenseLevel.Professional) || (licenseLevel == Extensibility.Rendering.Components.LicenseLevel.Trial);

		internal static bool IsExpression(this string value)
		{
			// Leading whitespace is ignored, so "  =Sum(1)" counts as an expression. A null string
			// throws.
			return value.TrimStart().StartsWith("=");
		}
	}
}
