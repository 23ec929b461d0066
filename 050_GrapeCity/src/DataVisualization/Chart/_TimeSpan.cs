/*
 * Immutable time length stored as a double count of ticks, ten million per second.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TimeSpan
    {
        private readonly double _ticks;
        public const double TicksPerSecond = 1e+07;
        public _TimeSpan(double ticks)
        {
            _ticks = ticks;
        }

        public double Ticks => _ticks;

        public double TotalSeconds => _ticks / TicksPerSecond;

        /// <summary>
        /// Divides by 86400 seconds per day; fromDays multiplies by the same factor.
        /// </summary>
        public double TotalDays => _ticks / TicksPerSecond / 86400;

        public static _TimeSpan fromSeconds(double seconds)
        {
            return new _TimeSpan(seconds * TicksPerSecond);
        }

        public static _TimeSpan fromDays(double days)
        {
            return new _TimeSpan(days * TicksPerSecond * 24 * 60 * 60);
        }
    }
}
