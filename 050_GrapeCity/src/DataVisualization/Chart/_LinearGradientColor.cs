/*
 * Describes a linear gradient fill by its two end points, the units they are measured in, an
 * optional angle and an ordered list of color stops. Instances are built directly through the
 * constructor, from an angle through _fromDegree, or as a copy with new stops through
 * _cloneWithColorStops. All three routes run the constructor, so each one rejects an empty or
 * out-of-order stop list. The stored values are only assigned in the constructor, since every
 * setter is private. equalsWith compares two gradients field by field and returns false at the
 * first difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LinearGradientColor : ILinearGradientColor
    {
        /// <summary>
        /// Turns an angle into end points by reading four values from
        /// _GradientColorUtility._degree2position as x1, y1, x2, y2 in that order. The points are
        /// marked as ObjectBoundingBox units, and the angle is kept in degree.
        /// </summary>
        public static ILinearGradientColor _fromDegree(double degree,
            List<IColorStop> colorStops)
        {
            var positions =
                _GradientColorUtility._degree2position(
                    degree);
            return new _LinearGradientColor(GrapeCity.DataVisualization.Options.GradientUnits.ObjectBoundingBox,
                ArrayExtension.@get<double>(positions, 0), ArrayExtension.@get<double>(positions, 1),
                ArrayExtension.@get<double>(positions, 2), ArrayExtension.@get<double>(positions, 3),
                colorStops, degree);
        }

        /// <summary>
        /// Copies the units, end points and degree from color but takes colorStops as given. The
        /// constructor checks the new list again, so an empty or unsorted list throws here too.
        /// </summary>
        public static _LinearGradientColor _cloneWithColorStops(_LinearGradientColor color, List<IColorStop> colorStops)
        {
            return new _LinearGradientColor(color.gradientUnits, color.x1, color.y1, color.x2, color.y2,
                colorStops, color.degree);
        }

        private ColorType _type;

        public ColorType type
        {
            get { return this._type; }
            private set { this._type = value; }
        }

        /// <summary>
        /// Holds NaN when the constructor is called without an angle.
        /// </summary>
        private double _degree;

        public double degree
        {
            get { return this._degree; }
            private set { this._degree = value; }
        }

        private GrapeCity.DataVisualization.Options.GradientUnits _gradientUnits;

        public GrapeCity.DataVisualization.Options.GradientUnits gradientUnits
        {
            get { return this._gradientUnits; }
            private set { this._gradientUnits = value; }
        }

        private double _x1;

        public double x1
        {
            get { return this._x1; }
            private set { this._x1 = value; }
        }

        private double _y1;

        public double y1
        {
            get { return this._y1; }
            private set { this._y1 = value; }
        }

        private double _x2;

        public double x2
        {
            get { return this._x2; }
            private set { this._x2 = value; }
        }

        private double _y2;

        public double y2
        {
            get { return this._y2; }
            private set { this._y2 = value; }
        }

        private List<IColorStop> _colorStops;

        public List<IColorStop> colorStops
        {
            get { return this._colorStops; }
            private set { this._colorStops = value; }
        }

        public _LinearGradientColor(GrapeCity.DataVisualization.Options.GradientUnits gradientUnits, double x1,
            double y1, double x2, double y2, List<IColorStop> colorStops,
            double degree = double.NaN)
        {
            this.gradientUnits = gradientUnits;
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
            this.degree = degree;
            // An empty stop list throws before any stop is read, which keeps the read at index 0
            // below in range.
            if (colorStops.Count <= 0)
            {
                throw new RuntimeError(
                    ErrorCode.InvalidArgument,
                    colorStops);
            }

            // Stops must be non-decreasing, and equal neighbours pass. For stops 0, 0.5, 0.5, 1
            // the loop accepts every pair. For 0, 0.6, 0.4 it throws when index 2 compares 0.4
            // against the previous 0.6.
            double previousStop =
                ArrayExtension.@get<IColorStop>(colorStops, 0).stop;
            {
                int i = 1;
                int len = colorStops.Count;
                while (i < len)
                {
                    int index = i++;
                    double stop = ArrayExtension.@get<IColorStop>(colorStops, index).stop;

                    if (previousStop > stop)
                    {
                        throw new RuntimeError(
                            ErrorCode.InvalidArgument,
                            colorStops);
                    }

                    previousStop = stop;
                }
            }
            // The list is stored only after validation succeeds, and it is the same List object
            // the caller passed, not a copy.
            this.colorStops = colorStops;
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

            // Only another _LinearGradientColor can match, so any other IColor kind returns false.
            if (!(other is _LinearGradientColor))
            {
                return false;
            }

            // Coordinates go through the shared number comparer rather than ==, each wrapped as a
            // nullable double. The degree property takes no part in the comparison.
            if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(
                new double?(this.x1),
                new double?((other as _LinearGradientColor).x1)))
            {
                return false;
            }

            if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(
                new double?(this.y1),
                new double?((other as _LinearGradientColor).y1)))
            {
                return false;
            }

            if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(
                new double?(this.x2),
                new double?((other as _LinearGradientColor).x2)))
            {
                return false;
            }

            if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(
                new double?(this.y2),
                new double?((other as _LinearGradientColor).y2)))
            {
                return false;
            }

            if (this.gradientUnits != (other as _LinearGradientColor).gradientUnits)
            {
                return false;
            }

            // Reached only when both end points and the units agree, so the result now rests on
            // the two stop lists alone.
            return _ColorStopEqualityComparer._colorStopArrayEqualityComparer._equalsWith(
                this.colorStops,
                (other as _LinearGradientColor)
                .colorStops);
        }
    }
}
