/*
 * Describes a radial gradient fill as a center circle, a focal circle and a list of color stops,
 * all fixed once the constructor runs because every setter is private. The constructor stores the
 * inputs and, when both radii are zero, makes sure the last stop is transparent. equalsWith
 * compares two gradients by value: equal points, identical radii and equal stop lists.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialGradientColor : IRadialGradientColor
    {
        #region ctor

        public _RadialGradientColor(IPoint centerPoint, double radius, IPoint focalPoint, double focalPointRadius, List<IColorStop> colorStops)
        {
            this.type = ColorType.RadialGradient;
            this.center = centerPoint;
            this.radius = radius;
            this.focus = focalPoint;
            this.focusRadius = focalPointRadius;
            // The list is kept by reference, not copied, so a transparent stop pushed below also
            // appears in the caller's list.
            this.colorStops = colorStops;

            // If both radii are zero, gradient fill will take no effect, so render transparent color instead.
            if (radius == 0 && focalPointRadius == 0)
            {
                // Only the last stop is checked: stops of red at 0 and blue at 1 gain a third
                // stop, transparent at 1, while a list already ending in a transparent color is
                // left unchanged.
                if (!_Utility._isStringColorTransparent(colorStops.get(colorStops.Count - 1).color))
                {
                    this.colorStops.push(new _ColorStop("transparent", 1));
                }
            }
        }

        #endregion ctor

        #region IRadialGradientColor

        private ColorType _type;
        /// <summary>
        /// All six properties are assigned only in the constructor.
        /// </summary>
        public ColorType type
        {
            get { return _type; }
            private set { _type = value; }
        }

        private IPoint _center;
        public IPoint center
        {
            get { return _center; }
            private set { _center = value; }
        }

        private double _radius;
        public double radius
        {
            get { return _radius; }
            private set { _radius = value; }
        }

        private IPoint _focus;
        public IPoint focus
        {
            get { return _focus; }
            private set { _focus = value; }
        }

        private double _focusRadius;
        public double focusRadius
        {
            get { return _focusRadius; }
            private set { _focusRadius = value; }
        }

        private List<IColorStop> _colorStops;
        public List<IColorStop> colorStops
        {
            get { return _colorStops; }
            private set { _colorStops = value; }
        }

        public bool equalsWith(IColor other)
        {
            // The same reference is equal without comparing fields; null or any object that is not
            // a _RadialGradientColor is never equal.
            if (this == other)
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }
            if (!(other is _RadialGradientColor))
            {
                return false;
            }
            if (!center.equalsWith(((_RadialGradientColor)other).center))
            {
                return false;
            }
            if (!focus.equalsWith(((_RadialGradientColor)other).focus))
            {
                return false;
            }
            // Radii are compared exactly, so 5 and 5.0000001 differ and a NaN radius never
            // matches.
            if (radius != ((_RadialGradientColor)other).radius)
            {
                return false;
            }
            if (focusRadius != ((_RadialGradientColor)other).focusRadius)
            {
                return false;
            }
            // Stop lists are checked last, only after both points and both radii have matched.
            if (!_ColorStopEqualityComparer._colorStopArrayEqualityComparer._equalsWith(colorStops, ((_RadialGradientColor)other).colorStops))
            {
                return false;
            }
            return true;
        }

        #endregion IRadialGradientColor
    }
}
