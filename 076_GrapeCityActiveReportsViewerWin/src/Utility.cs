/*
 * Converts between the Boolean touch setting and the TouchMode and TouchModeButtonVisibility
 * enums.
 */
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    internal static class Utility
    {
        public static TouchMode ToTouchMode(bool value) => value ? TouchMode.Basic : TouchMode.Off;

        public static bool ToBool(this TouchMode value, bool isTouchSupported)
        {
            if (value == TouchMode.Basic) { return true; }
            if (value == TouchMode.Off) { return false; }
            // Any mode other than Basic or Off follows whether touch is supported.
            return isTouchSupported;
        }

        public static bool ToBool(this TouchModeButtonVisibility value, bool isTouchSupported)
        {
            // A visible button still reports false when touch is unsupported.
            if (value == TouchModeButtonVisibility.Visible) { return isTouchSupported; }
            return false;
        }
    }
}
