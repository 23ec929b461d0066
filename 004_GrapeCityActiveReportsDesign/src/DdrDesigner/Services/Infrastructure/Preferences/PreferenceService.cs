/*
 * Holds designer preferences in memory as name-to-value pairs and keeps them in step with
 * PreferencesStorage.Default. The public constructor, used by the shared Instance, copies whatever
 * the storage returns. Each SetPreferenceValue writes the whole collection back through
 * SavePreferences. The internal constructor stores the given dictionary itself, so the storage can
 * build results without loading again.
 */
using System.Collections;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.Preferences
{
    /// <summary>
    /// Represents service to store user preferences.
    /// </summary>
    internal sealed class PreferenceService : IPreferenceService
    {
        /// <summary>
        /// Created when the type is first used, which is when stored preferences are loaded.
        /// </summary>
        public static readonly IPreferenceService Instance = new PreferenceService();

        // *Internal collection of preferences.
        HybridDictionary _preferences;

        public HybridDictionary Preferences => _preferences;

        public PreferenceService()
        {
            _preferences = new HybridDictionary();
            var prefs = PreferencesStorage.Default.ObtainPreferences();
            if (prefs == null)
                return;

            var preferencesEnumerator = prefs.GetEnumerator();

            if (preferencesEnumerator == null)
                return;
            preferencesEnumerator.Reset();

            while (preferencesEnumerator.MoveNext())
            {
                // Keys become strings, and assigning through the indexer instead of Add means a
                // repeated key keeps its last value.
                _preferences[preferencesEnumerator.Key.ToString()] = preferencesEnumerator.Value;
            }
        }

        internal PreferenceService(HybridDictionary preferences)
        {
            _preferences = preferences;
        }

        object IPreferenceService.GetPreference(string preferenceName)
        {
            return _preferences[preferenceName];
        }

        void IPreferenceService.SetPreferenceValue(string preferenceName, object value)
        {
            _preferences[preferenceName] = value;
            PreferencesStorage.Default.SavePreferences(this);
        }

        public IDictionaryEnumerator GetEnumerator()
        {
            return _preferences.GetEnumerator();
        }
    }
}
