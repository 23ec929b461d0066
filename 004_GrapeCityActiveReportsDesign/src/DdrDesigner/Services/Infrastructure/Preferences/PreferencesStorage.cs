namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.Preferences
{
    /// <summary>
    /// Represents base class for user preferences storage.
    /// </summary>
    internal abstract class PreferencesStorage
    {
        static PreferencesStorage _default;
        static readonly object syncRoot = new object();

        /// <summary>
        /// Gets the default storage for preferences.
        /// </summary>
        public static PreferencesStorage Default
        {
            get
            {
                // Double-checked creation without volatile; the instance is always an
                // IsolatedPreferencesStorage.
                if (_default == null)
                    lock (syncRoot)
                    {
                        if (_default == null)
                            _default = new IsolatedPreferencesStorage();
                    }

                return _default;
            }
        }

        /// <summary>
        /// Saves user preferences via the given <see cref="IPreferenceService"/> implementation.
        /// </summary>
        /// <param name="preferences"><see cref="IPreferenceService"/> instance to save.</param>
        public abstract void SavePreferences(IPreferenceService preferences);

        /// <summary>
        /// Restores user preferences via the given <see cref="IPreferenceService"/> implementation.
        /// </summary>
        /// <returns>An instance of <see cref="IPreferenceService"/> implementation if successfull; otherwise, null.</returns>
        public abstract IPreferenceService ObtainPreferences();
    }
}
