namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Defines the operations to create and set user preferences.
    /// </summary>
    internal abstract class PreferencesProvider
    {
        /// <summary>
        /// Sets the preference values for the current storage context with the values from the given object.
        /// </summary>
        /// <param name="preferences">An object from which to write preference values.</param>
        public abstract void SavePreferences(IPreferences preferences);

        /// <summary>
        /// Retrieves the preference values of the current storage context.
        /// </summary>
        /// <returns>A Preferences object that contains the preference values of the current storage context, or null if no preference values are in the context.</returns>
        public abstract IPreferences ObtainPreferences();

        /// <summary>
        /// Gets the default provider, which stores the preferences in XML format.
        /// </summary>
        public static PreferencesProvider Default
        {
            get
            {
                // Double-checked creation of one shared XML store for the process.
                if (_default == null)
                {
                    lock (syncRoot)
                    {
                        if (_default == null)
                        {
                            _default = new XmlPreferencesStore();
                        }
                    }
                }

                return _default;
            }
        }
        
        private static PreferencesProvider _default;

        private static object syncRoot = new object();   
    }
}
