namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.Collections;
    using System.Collections.Specialized;

    /// <summary>
    /// Represents a set of Reporting Services designer preferences.
    /// </summary>
    internal sealed class PreferenceService : IPreferences
    {
        private HybridDictionary _preferences;

        /// <summary>
        /// Gets HybridDictionary container that stores preferences.
        /// </summary>
        public HybridDictionary Preferences
        {
            get { return _preferences; }
        }

        /// <summary>
        /// Creates a new Preferences instance preserving the current settings.
        /// </summary>
        public PreferenceService()
        {
            // Starts empty, then copies whatever the default provider has stored; a null result or
            // null enumerator leaves it empty.
            _preferences = new HybridDictionary();
            IPreferences prefs = PreferencesProvider.Default.ObtainPreferences();

            if (prefs == null)
            {
                return;
            }

            IDictionaryEnumerator dictEnum = prefs.GetEnumerator();

            if (dictEnum == null)
            {
                return;
            }
            dictEnum.Reset();
            while (dictEnum.MoveNext())
            {
                // Keys are stored as strings so lookups by preference name match.
                this._preferences[dictEnum.Key.ToString()] = dictEnum.Value;
            }
        }

        /// <summary>
        /// Keeps the given dictionary itself, so later changes to it are visible through this
        /// instance.
        /// </summary>
        internal PreferenceService(HybridDictionary preferences)
        {
            this._preferences = preferences;
        }

        #region IPreferences members

        /// <summary>
        /// Retrieves the value of the user preference with the given name.
        /// </summary>
        /// <param name="preferenceName">The name of the user preference.</param>
        /// <returns>The value of the preference.</returns>
        object IPreferences.GetPreference(string preferenceName)
        {
            // A missing name returns null rather than throwing.
            return this._preferences[preferenceName];
        }

        /// <summary>
        /// Sets a new value for the current user preference.
        /// </summary>
        /// <param name="preferenceName">The name of the user preference.</param>
        /// <param name="value">Value for the current user preference.</param>
        void IPreferences.SetPreferenceValue(string preferenceName, object value)
        {
            _preferences[preferenceName] = value;
            // Every single change rewrites the whole preferences file.
            PreferencesProvider.Default.SavePreferences(this);
        }

        #endregion

        /// <summary>
        /// Instance that represent the default preferences.
        /// </summary>
        public static readonly IPreferences Instance = new PreferenceService();

        /// <summary>
        /// Get an enumerator that allows enumeration of all the available preferences.
        /// </summary>
        /// <returns>An IDictionaryEnumerator instance.</returns>
        public IDictionaryEnumerator GetEnumerator()
        {
            return _preferences.GetEnumerator();
        }
    }
}
