namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.Collections.Specialized;
	using System.Collections;

	using GrapeCity.ActiveReports;
	using GrapeCity.ActiveReports.Configuration;

	/// <summary>
	/// IPreferences implementation for VSAddIn
	/// </summary>
	internal sealed class PreferenceStore : IPreferences
	{
		/// <summary>
		/// Global designer preferences container.
		/// </summary>
		public static readonly IPreferences Instance = new PreferenceStore();

		/// <summary>
		/// Not synchronized; callers share one instance through Instance.
		/// </summary>
		private HybridDictionary _preferences;

		/// <summary>
		/// Get current set of preferences.
		/// </summary>
		public HybridDictionary Preferences
		{
			get { return _preferences; }
		}

		/// <summary>
		/// Create HybridDictionary and load preferences from storage.
		/// </summary>
		public PreferenceStore()
		{
			_preferences = new HybridDictionary();

			// loading from storage
			IPreferences storedPreferences = PreferencesProvider.Default.ObtainPreferences();
			if (storedPreferences == null)
			{
				return;
			}

			// reseting preferences enumerator
			IDictionaryEnumerator enumPrefs = storedPreferences.GetEnumerator();
			if (enumPrefs == null)
			{
				return;
			}

			enumPrefs.Reset();
			while (enumPrefs.MoveNext())
			{
				// Keys are turned to strings so lookups by string key match.
				Preferences[enumPrefs.Key.ToString()] = enumPrefs.Value;
			}
		}

		/// <summary>
		/// Create HybridDictionary based on passed preferences hashtable
		/// </summary>
		/// <param name="preferences">Hash table initializer.</param>
		internal PreferenceStore(HybridDictionary preferences)
		{
			// The passed dictionary is used as is, not copied.
			_preferences = preferences;
		}

		#region IPreferences implementation
		object IPreferences.GetPreference(string key)
		{
			return _preferences[key];
		}

		void IPreferences.SetPreferenceValue(string key, object value)
		{
			// Every set writes the whole set of preferences to storage at once.
			_preferences[key] = value;
			PreferencesProvider.Default.SavePreferences(this);
		}
		#endregion

		/// <summary>
		/// Get enumerator for items in this object;
		/// </summary>
		/// <returns>Dictionary enumerator;</returns>
		public IDictionaryEnumerator GetEnumerator()
		{
			return _preferences.GetEnumerator();
		}
	}
}
