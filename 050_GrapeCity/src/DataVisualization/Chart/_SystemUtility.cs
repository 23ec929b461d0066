/*
 * Chooses the default font family by platform: a fallback list on macOS and plain Helvetica
 * elsewhere.
 */
using GrapeCity.DataVisualization.Drawing.Internal;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SystemUtility
    {
        public static string DefaultFontFamily()
        {
            return _NativeExtension._isMacOS() ? "Helvetica Neue, Arial, sans-serif" : "Helvetica";
        }
    }
}
