/*
 * Maps a language name to a specific CultureInfo, and yields null when the name is empty or is not
 * recognized.
 */
using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class CultureHelper
	{
		public static CultureInfo DefaultCulture => CultureInfo.CurrentCulture;

		public static CultureInfo CultureFromLanguage(string languageName)
		{
			if (string.IsNullOrEmpty(languageName))
				return null;

			// Reuses the current culture instance when the name matches it.
			if (languageName == DefaultCulture.Name)
				return DefaultCulture;

			CultureInfo result = null;
			try
			{
				result = new CultureInfo(languageName);
				// Widens a neutral name such as "en" to a specific culture.
				if (result.IsNeutralCulture)
					result = CultureInfo.CreateSpecificCulture(result.Name);
			}
			catch (ArgumentException)
			{
			}

			return result;
		}
	}
}
