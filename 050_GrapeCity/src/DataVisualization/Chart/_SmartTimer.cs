/*
 * Exposes a static lookup of a view's animation-frame requester; it returns null.
 */
namespace GrapeCity.DataVisualization.Chart

{
    public class _SmartTimer
    {
        public static IRequestAnimationFrame _timer(IDvView view)
        {
            return null;
        }
    }
}
