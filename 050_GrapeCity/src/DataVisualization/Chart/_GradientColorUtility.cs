/*
 * Converts between a gradient angle in degrees and a pair of start and end points in a unit box,
 * and rescales color stops so a radial gradient begins at an inner radius. _degree2position picks
 * a 45-degree sector, asks _calcOffset how far the endpoints sit from the box edges, and returns
 * start x, start y, end x, end y. _position2degree turns such a list back into an angle from the
 * end point's offset from the centre (0.5, 0.5). The methods are static and share no state.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Chart.Skins;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.ActiveReports;
namespace GrapeCity.DataVisualization.Chart
{
    public class _GradientColorUtility
    {
        /**
         * 渐变色color stop分布用到
         */
        public static List<IColorStop> _calcColorStopWithRadius(List<IColorStop> colorStops, double innerRadius, double radius)
        {
            // Stops in [0,1] are squeezed into [ratio,1] so the gradient starts at the inner edge;
            // a zero radius leaves stops unchanged. E.g. inner 20 and radius 80 give ratio 0.25,
            // and a stop at 0.5 becomes 0.25 + 0.5 * 0.75 = 0.625.
            double radiusRatio = radius == 0 ? 0 : innerRadius / radius;
            var newColorStops = new List<IColorStop>();
            foreach (var colorStop in colorStops)
            {
                newColorStops.push(new _ColorStop(colorStop.color, radiusRatio + colorStop.stop * (1 - radiusRatio)));
            }

            return newColorStops;
        }


        /**
         * 度转换成位置
         */
        public static List<double> _degree2position(double degree)
        {
            if (degree < 0)
            {
                // Wraps negative angles: -90 becomes 360 + (-90) = 270. A multiple of -360 becomes
                // 360, which yields the same points as 0.
                degree = 360 + degree % 360;
            }
            //计算多余度数
            double extra = Math.floor(degree / 180);
            //计算位置
            switch ((int)(Math.floor(degree % 180 / 45)))
            {
                // The switch picks the 45-degree sector within a half turn. extra counts half
                // turns, and when it is odd each case swaps the start and end points, turning the
                // gradient by 180 degrees.
                case 1:
                    {
                        var offset = _calcOffset(90 - degree);
                        double offsetX = offset.get(0), offsetY = offset.get(1);
                        if (extra % 2 == 0)
                            return new List<double>() { -offsetY, 1 - offsetX, 1 + offsetY, offsetX };
                        return new List<double>() { 1 + offsetY, offsetX, -offsetY, 1 - offsetX };
                    }
                case 2:
                    {
                        var offset = _calcOffset(degree - 90);
                        double offsetX = offset.get(0), offsetY = offset.get(1);
                        if (extra % 2 == 0)
                            return new List<double>() { -offsetY, offsetX, 1 + offsetY, 1 - offsetX };
                        return new List<double>() { 1 + offsetY, 1 - offsetX, -offsetY, offsetX };
                    }
                case 3:
                    {
                        var offset = _calcOffset(180 - degree);
                        double offsetX = offset.get(0), offsetY = offset.get(1);
                        if (extra % 2 == 0)
                            return new List<double>() { offsetX, -offsetY, 1 - offsetX, 1 + offsetY };
                        return new List<double>() { 1 - offsetX, 1 + offsetY, offsetX, -offsetY };
                    }
                // At 0 degrees _calcOffset gives (0.5, 0), so the list is {0.5, 1, 0.5, 0}, a
                // vertical line that _position2degree maps back to 0.
                default:
                    {
                        var offset = _calcOffset(degree);
                        double offsetX = offset.get(0), offsetY = offset.get(1);
                        if (extra % 2 == 0)
                            return new List<double>() { offsetX, 1 + offsetY, 1 - offsetX, -offsetY };
                        return new List<double>() { 1 - offsetX, -offsetY, offsetX, 1 + offsetY };
                    }
            }
        }


        /**
         * 一维数组
         * 返回一个偏移坐标 +- [x、y]
         */
        private static List<double> _calcOffset(double degree)
        {
            // c falls from 0.5 at 0 degrees to 0 at 45. The absolute x and y parts of a length-c
            // vector at this angle place the endpoints relative to the box edges, so at 45 both
            // are 0 and the line runs corner to corner.
            double c = 0.5 * Math.sqrt(2) * Math.cos((degree + 45) / 180 * Math.PI);
            return new List<double>() {
                                      Math.abs(c * Math.cos(degree / 180 * Math.PI)),
                                      Math.abs(c * Math.sin(1 * (degree / 180 * Math.PI)))
                                      };
        }


        /**
         * 将当前位置转换成度数
         */
        public static double _position2degree(List<double> position)
        {
            double topLeftX = position.get(0), topLeftY = position.get(1), bottomRightX = position.get(2), bottomRightY = position.get(3);
            // Comparisons go through the pixel-rounding comparer, so nearly vertical or horizontal
            // lines snap to 0, 90, 180 or 270 instead of going through atan.
            var numberPixelRoundEqualityComparer = _NumberPixelRoundEqualityComparer._numberPixelRoundEqualityComparer;
            if (numberPixelRoundEqualityComparer._equalsWith(topLeftX, bottomRightX))
            {
                if (topLeftY > bottomRightY)
                    return 0;
                return 180;
            }
            if (topLeftX < bottomRightX)
            {
                if (numberPixelRoundEqualityComparer._equalsWith(topLeftY, bottomRightY))
                {
                    return 90;
                }
                // Start and end points are mirror images about the centre, so only the end point
                // is used: its offset from (0.5, 0.5) gives the angle within the quadrant. E.g.
                // {0, 1, 1, 0} gives atan(0.5 / 0.5), which is 45 degrees.
                if (topLeftY > bottomRightY)
                {
                    return _Util.rad2Degree(Math.atan((bottomRightX - 0.5) / (0.5 - bottomRightY)));
                }
                return _Util.rad2Degree(Math.atan((bottomRightY - 0.5) / (bottomRightX - 0.5))) + 90;
            }
            if (numberPixelRoundEqualityComparer._equalsWith(topLeftY, bottomRightY))
            {
                return 270;
            }
            if (topLeftY < bottomRightY)
            {
                return _Util.rad2Degree(Math.atan((0.5 - bottomRightX) / (bottomRightY - 0.5))) + 180;
            }
            // The end point lies left of and above the centre here, so the result falls between
            // 270 and 360.
            return _Util.rad2Degree(Math.atan((0.5 - bottomRightY) / (0.5 - bottomRightX))) + 270;
        }
    }
}
