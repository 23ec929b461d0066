/*
 * Converts between the viewer's bool settings and the TouchMode and TouchModeButtonVisibility
 * enums. Members with no bool meaning keep the caller's previous value.
 */
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    internal static class Utility
    {
        public static TouchMode ToTouchMode(bool state)
        {
            // Only True or False are produced here, never any other TouchMode member.
            return state ? TouchMode.True : TouchMode.False;
        }

        public static bool ToBool(TouchMode state, bool oldValue)
        {
            switch (state)
            {
                // True maps to true, and Auto falls to the default, which keeps the previous
                // value.
                case TouchMode.True:
                    return true;
                case TouchMode.False:
                    return false;
                default:
                    return oldValue;
            }
        }

        public static bool ToBool(TouchModeButtonVisibility state, bool oldValue)
        {
            // Only False forces false. Any other visibility returns oldValue, so this never
            // switches a setting on.
            switch (state)
            {
                case TouchModeButtonVisibility.False:
                    return false;
                default:
                    return oldValue;
            }
        }
    }
}
