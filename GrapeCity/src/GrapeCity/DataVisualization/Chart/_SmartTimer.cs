using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// A timer which tries to use animation frame as best effort.
    /// </summary>
    public class _SmartTimer
    {
        /// <summary>
        /// create timer
        /// </summary>
        public static IRequestAnimationFrame _timer(IDvView view)
        {
            // Always returns null, so a caller must be ready for no timer at all.
            return null;
        }
    }
}
