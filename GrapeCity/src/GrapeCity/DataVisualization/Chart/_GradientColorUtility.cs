/*
 * Converts between a gradient angle in degrees and linear-gradient start/end points in a unit box,
 * and rescales radial color stops so they begin at an inner radius. _degree2position returns the
 * points as [x1, y1, x2, y2], using _3by3PositionToRotate for the offsets. _position2degree maps
 * such a list back to an angle by measuring the end point from the box center (0.5, 0.5).
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;

    public class _GradientColorUtility
    {
        public static List<IColorStop> _calcColorStopWithRadius(List<IColorStop> colorStops, double innerRadius, double radius)
        {
            // A zero radius gives 0 here instead of dividing by zero. With innerRadius 20 and
            // radius 100 this is 0.2, so a stop of 0.5 becomes 0.2 + 0.5 * 0.8 = 0.6 and all stops
            // are squeezed into [0.2, 1].
            var innerRadiusPercent = radius != 0 ? innerRadius / radius : 0;
            var calculatedColorStops = new List<IColorStop>();
            foreach (var colorStop in colorStops)
            {
                calculatedColorStops.push(new _ColorStop(colorStop.color, innerRadiusPercent + colorStop.stop * (1 - innerRadiusPercent)));
            }

            return calculatedColorStops;
        }

        public static List<double> _degree2position(double degree)
        {
            // C# % keeps the sign, so -90 becomes 360 + (-90) = 270.
            if (degree < 0)
            {
                degree = 360 + degree % 360;
            }

            // quotient counts half turns and reminder picks the 45-degree slice (0 to 3) inside
            // it; 200 gives quotient 1 and reminder 0. An odd quotient swaps start and end points.
            var quotient = Math.floor((degree / 180));
            var reminder = Math.floor((degree % 180) / 45);
            if (reminder == 3)
            {
                var xy = _3by3PositionToRotate(180 - degree);
                if (quotient % 2 == 0)
                {
                    return new List<double> { xy.get(0), -xy.get(1), 1 - xy.get(0), 1 + xy.get(1) };
                }

                return new List<double> { 1 - xy.get(0), 1 + xy.get(1), xy.get(0), -xy.get(1) };
            }

            if (reminder == 2)
            {
                var xy = _3by3PositionToRotate(degree - 90);
                if (quotient % 2 == 0)
                {
                    return new List<double> { -xy.get(1), xy.get(0), 1 + xy.get(1), 1 - xy.get(0) };
                }

                return new List<double> { 1 + xy.get(1), 1 - xy.get(0), -xy.get(1), xy.get(0) };
            }

            if (reminder == 1)
            {
                var xy = _3by3PositionToRotate(90 - degree);
                if (quotient % 2 == 0)
                {
                    return new List<double> { -xy.get(1), 1 - xy.get(0), 1 + xy.get(1), xy.get(0) };
                }

                return new List<double> { 1 + xy.get(1), xy.get(0), -xy.get(1), 1 - xy.get(0) };
            }

            var xy2 = _3by3PositionToRotate(degree);
            if (quotient % 2 == 0)
            {
                return new List<double> { xy2.get(0), 1 + xy2.get(1), 1 - xy2.get(0), -xy2.get(1) };
            }

            return new List<double> { 1 - xy2.get(0), -xy2.get(1), xy2.get(0), 1 + xy2.get(1) };
        }

        private static List<double> _3by3PositionToRotate(double degree)
        {
            // For degree 0 this is 0.5, giving x 0.5 and y 0, so the first branch yields [0.5, 1,
            // 0.5, 0], running from bottom to top.
            var fromTop = 0.5 * Math.sqrt(2) * Math.cos((degree + 45) / 180 * Math.PI);

            var x = Math.abs(fromTop * Math.cos(degree / 180 * Math.PI));
            var y = Math.abs(fromTop * Math.sin(degree / 180 * Math.PI));

            return new List<double> { x, y };
        }

        public static double _position2degree(List<double> position)
        {
            var x1 = position.get(0);
            var y1 = position.get(1);
            var x2 = position.get(2);
            var y2 = position.get(3);
            var equal = _NumberPixelRoundEqualityComparer._numberPixelRoundEqualityComparer;

            // Coordinates are compared after pixel rounding, so a nearly vertical line counts as
            // vertical; with y growing downward, a start below the end gives 0.
            if (equal._equalsWith(x1, x2))
            {
                if (y1 > y2)
                {
                    return 0;
                }

                return 180;
            }
            else if (x1 < x2)
            {
                if (equal._equalsWith(y1, y2))
                {
                    return 90;
                }
                else if (y1 > y2)
                {
                    // The end point's offset from the center gives the angle within the quadrant,
                    // and the later branches add 90, 180 or 270.
                    return _Util.rad2Degree(Math.atan((x2 - 0.5) / (0.5 - y2)));
                }

                return _Util.rad2Degree(Math.atan((y2 - 0.5) / (x2 - 0.5))) + 90;
            }

            if (equal._equalsWith(y1, y2))
            {
                return 270;
            }
            else if (y1 < y2)
            {
                return _Util.rad2Degree(Math.atan((0.5 - x2) / (y2 - 0.5))) + 180;
            }

            return _Util.rad2Degree(Math.atan((0.5 - y2) / (0.5 - x2))) + 270;
        }
    }
}
