/*
 * Maps a culture's two-letter ISO language code to the English name of that language for use in
 * prompts, and falls back to English.
 */
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.AI.Core.Helpers
{
    internal static class LanguageResolver
    {
        internal static string GetLanguage(CultureInfo? cultureInfo)
        {
            var language = "English";

            // A null culture or a blank code resolves to English.
            if (cultureInfo is null || string.IsNullOrWhiteSpace(cultureInfo.TwoLetterISOLanguageName))
            {
                return language;
            }

            // For example, culture ja-JP has the code "ja" and gives Japanese, while a code such
            // as "fr" matches no branch and stays English.
            if (cultureInfo.TwoLetterISOLanguageName == "ja")
            {
                language = "Japanese";
            }
            else if (cultureInfo.TwoLetterISOLanguageName == "zh")
            {
                language = "Chinese";
            }
            else if (cultureInfo.TwoLetterISOLanguageName == "ko")
            {
                language = "Korean";
            }

            return language;
        }
    }
}
