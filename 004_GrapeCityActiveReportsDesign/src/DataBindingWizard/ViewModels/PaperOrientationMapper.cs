/*
 * Translates between PaperOrientation values and their localized display strings from
 * DataBindingWizardResources, in both directions, and lists those strings for a picker; only
 * Portrait and Landscape are mapped.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal static class PaperOrientationMapper
	{
		public static string GetPaperOrientationName(PaperOrientation type)
		{
			switch (type)
			{
				case PaperOrientation.Portrait:
					return DataBindingWizardResources.PortraitOrientationPageSettings;
				case PaperOrientation.Landscape:
					return DataBindingWizardResources.LandscapeOrientationPageSettings;
				default:
					// Any other enum value yields an empty string.
					return string.Empty;
			}
		}

		public static bool TryGetPaperOrientationType(string paperOrientationName, out PaperOrientation type)
		{
			// Portrait is also the out value when the name matches nothing, so callers must check
			// the return value rather than the out parameter.
			type = PaperOrientation.Portrait;

			if (paperOrientationName == DataBindingWizardResources.PortraitOrientationPageSettings)
				return true;

			if (paperOrientationName == DataBindingWizardResources.LandscapeOrientationPageSettings)
			{
				type = PaperOrientation.Landscape;
				return true;
			}

			return false;
		}

		public static string[] GetPaperOrientationNames()
		{
			return new[]
			{
				DataBindingWizardResources.PortraitOrientationPageSettings,
				DataBindingWizardResources.LandscapeOrientationPageSettings
			};
		}
	}
}
