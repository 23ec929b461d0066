/*
 * Maps PaperOrientation values to their localized display strings from DataBindingWizardResources
 * and back, and lists the two strings for a selection control. For Portrait and Landscape,
 * GetPaperOrientationName and TryGetPaperOrientationType use the same resource strings, so a
 * displayed name parses back to its value.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class PaperOrientationHelper
	{
		public static string GetPaperOrientationName(PaperOrientation type)
		{
			switch (type)
			{
				case PaperOrientation.Portrait:
					return DataBindingWizardResources.PortraitOrientationPageSettings;
				case PaperOrientation.Landscape:
					return DataBindingWizardResources.LandscapeOrientationPageSettings;
				// Any other enum value yields an empty string.
				default:
					return string.Empty;
			}
		}

		public static bool TryGetPaperOrientationType(string paperOrientationName, out PaperOrientation type)
		{
			// Portrait is assigned before any comparison so the out value is defined even when the
			// method returns false; callers must check the return value.
			type = PaperOrientation.Portrait;

			if (paperOrientationName == DataBindingWizardResources.PortraitOrientationPageSettings)
			{
				return true;
			}
			if (paperOrientationName == DataBindingWizardResources.LandscapeOrientationPageSettings)
			{
				type = PaperOrientation.Landscape;
				return true;
			}
			return false;
		}

		public static string[] GetPaperOrientationNames()
		{
			return new[] { DataBindingWizardResources.PortraitOrientationPageSettings, DataBindingWizardResources.LandscapeOrientationPageSettings };
		}
	}
}
