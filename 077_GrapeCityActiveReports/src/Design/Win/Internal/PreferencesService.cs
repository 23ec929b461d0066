/*
 * Abstract load and save pair for preferences, with a lazily created process-wide default. Default
 * builds a PreferencesStore on first read using double-checked locking on syncRoot. The second
 * check inside the lock makes concurrent first readers get the same instance.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
#pragma warning disable CS1591
    internal abstract class PreferencesService
    {
        private static PreferencesService _default;
        private static object syncRoot = new Object();

        public abstract void SavePreferences(IPreferencesStore preferences);

        public abstract IPreferencesStore ObtainPreferences();

        public static PreferencesService Default
        {
            get
            {
                if (_default == null)
                {
                    lock (syncRoot)
                    {
                        if (_default == null) _default = new PreferencesStore();
                    }
                }

                return _default;
            }
        }
    }
#pragma warning restore CS1591
}
