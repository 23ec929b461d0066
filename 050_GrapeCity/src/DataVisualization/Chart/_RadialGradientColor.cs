/*
 * Describes a radial gradient by a center point with a radius, a focal point with its own radius,
 * and a list of color stops, each assigned once in the constructor. When both radii are zero, the
 * constructor makes sure the stop list ends with a transparent color. equalsWith matches two
 * radial gradients field by field and then by their stop lists.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialGradientColor : IRadialGradientColor
    {
        private ColorType _type;

        public ColorType type
        {
            get { return this._type; }
            private set { this._type = value; }
        }

        private IPoint _center;

        public IPoint center
        {
            get { return this._center; }
            private set { this._center = value; }
        }

        private double _radius;

        public double radius
        {
            get { return this._radius; }
            private set { this._radius = value; }
        }

        private IPoint _focus;

        public IPoint focus
        {
            get { return this._focus; }
            private set { this._focus = value; }
        }

        private double _focusRadius;

        public double focusRadius
        {
            get { return this._focusRadius; }
            private set { this._focusRadius = value; }
        }

        private List<IColorStop> _colorStops;

        public List<IColorStop> colorStops
        {
            get { return this._colorStops; }
            private set { this._colorStops = value; }
        }

        /// <summary>
        /// Unlike the linear gradient, this constructor does not check the stop list for emptiness
        /// or order.
        /// </summary>
        public _RadialGradientColor(IPoint centerPoint, double radius, IPoint focalPoint, double focalPointRadius,
            List<IColorStop> colorStops)
        {
            this.type = ColorType.RadialGradient;
            this.center = centerPoint;
            this.radius = radius;
            this.focus = focalPoint;
            this.focusRadius = focalPointRadius;
            this.colorStops = colorStops;

            // With both radii zero, a last stop that is not transparent gets a transparent stop at
            // position 1 pushed after it. Because colorStops holds the caller's own list, the
            // caller sees the added stop too.
            if (0 == radius
                && 0 == focalPointRadius)
            {
                // Only the color of the last stop is tested. Earlier stops may be transparent or
                // not without effect here.
                if (
                    !_Utility._isStringColorTransparent(
                        ArrayExtension.@get<IColorStop>(colorStops, colorStops.Count - 1).color))
                {
                    ArrayExtension.push<IColorStop>(this.colorStops,
                        new _ColorStop("transparent", 1));
                }
            }
        }

        public bool equalsWith(IColor other)
        {
            if (null == other)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            if (!(other is _RadialGradientColor))
            {
                return false;
            }

            // Center and focus use IPoint.equalsWith, while the two radii are compared with plain
            // != on doubles.
            if (!this.center.equalsWith((other as _RadialGradientColor).center))
            {
                return false;
            }

            if (this.radius != (other as _RadialGradientColor).radius)
            {
                return false;
            }

            if (!this.focus.equalsWith((other as _RadialGradientColor).focus))
            {
                return false;
            }

            if (this.focusRadius != (other as _RadialGradientColor).focusRadius)
            {
                return false;
            }

            // Reached only when the center, focus and both radii agree, so the result now rests on
            // the two stop lists.
            return _ColorStopEqualityComparer._colorStopArrayEqualityComparer._equalsWith(
                this.colorStops,
                (other as _RadialGradientColor)
                .colorStops);
        }
    }
}
