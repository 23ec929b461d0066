/*
 * Holds a color stop, which is a color string paired with a numeric stop, and compares stops by
 * value.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ColorStop : IColorStop, IEquatable<IColorStop>
    {
        /// <summary>
        /// Both values go through the setters without checks, so a null color or any stop number is
        /// accepted.
        /// </summary>
        public _ColorStop(string color, double stop)
        {
            this.color = color;
            this.stop = stop;
        }

        private string _color;
        public string color
        {
            get
            {
                return this._color;
            }
            set
            {
                this._color = value;
            }
        }

        private double _stop;
        public double stop
        {
            get
            {
                return this._stop;
            }
            set
            {
                this._stop = value;
            }
        }

        /// <summary>
        /// Null gives false and the same reference gives true; otherwise the color strings must
        /// match exactly and the stop doubles must be exactly equal, so 0.5 and 0.50000001 differ.
        /// </summary>
        public bool equalsWith(IColorStop other)
        {
            if (other == null)
            {
                return false;
            }
            else if (this == other)
            {
                return true;
            }
            else if (this.color == other.color)
            {
                return this.stop == other.stop;
            }
            else
            {
                return false;
            }
        }
    }
}
