/*
 * Holds designer preferences in a HybridDictionary and writes the whole store back through
 * PreferencesService.Default whenever a value is set. The shared Instance starts as a copy of
 * whatever the default service loads. The internal constructor instead wraps a dictionary that
 * PreferencesStore has filled from saved data.
 */
using GrapeCity.ActiveReports.Design.Resources;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DictionaryPreferences : IPreferencesStore
    {
        private HybridDictionary _preferences;

        internal DictionaryPreferences(HybridDictionary preferences)
        {
            _preferences = preferences;
        }

        public HybridDictionary Preferences
        {
            get
            {
                return _preferences;
            }
        }

        /// <summary>
        /// Built during type initialization, so the first use of the class reads any saved
        /// preferences.
        /// </summary>
        public static readonly IPreferencesStore Instance = new DictionaryPreferences();

        public DictionaryPreferences()
        {
            _preferences = new HybridDictionary();
            IPreferencesStore localPreferences = PreferencesService.Default.ObtainPreferences();
            // A null result means there is no saved file or the read failed; the store then starts
            // empty.
            if (localPreferences == null) return;

            System.Collections.IDictionaryEnumerator entries = localPreferences.GetEnumerator();
            if (entries == null) return;

            entries.Reset();
            while (entries.MoveNext())
            {
                // Keys are stored as strings. A later duplicate key overwrites the earlier entry
                // rather than throwing.
                this._preferences[entries.Key.ToString()] = entries.Value;
            }
        }

        object IPreferencesStore.GetPreference(string key)
        {
            return _preferences[key];
        }

        void IPreferencesStore.SetPreferenceValue(string key, object val)
        {
            // Each set saves the full set of entries, so three sets in a row mean three writes of
            // the whole store.
            _preferences[key] = val;
            PreferencesService.Default.SavePreferences(this);
        }

        public System.Collections.IDictionaryEnumerator GetEnumerator()
        {
            return _preferences.GetEnumerator();
        }
    }
}
