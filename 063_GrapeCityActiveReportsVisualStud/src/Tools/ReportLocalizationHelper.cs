/*
 * Maps a culture code such as "fr-FR" to its CultureInfo display name, returning an empty string
 * for blank or unrecognised codes instead of throwing.
 */
using System.ComponentModel.Design;
using System.Globalization;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.VisualStudio.Tools;

public static class ReportLocalizationHelper
{
	public static string GetCultureDisplayName(string languageCode)
	{
		if (string.IsNullOrWhiteSpace(languageCode))
		{
			return "";
		}

		try
		{
			return CultureInfo.GetCultureInfo(languageCode).DisplayName;
		}
		catch (CultureNotFoundException)
		{
			return "";
		}
	}
}
