/*
 * Stores preferences as object values under string names and enumerates them as dictionary
 * entries.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IPreferences
    {
        object GetPreference(string preference);
        void SetPreferenceValue(string preference, object preferenceValue);

        /// <summary>
        /// Because this method is public, foreach works directly on an IPreferences, but each
        /// element arrives typed as object; loop manually to read Key and Value.
        /// </summary>
        IDictionaryEnumerator GetEnumerator();
    }
}
