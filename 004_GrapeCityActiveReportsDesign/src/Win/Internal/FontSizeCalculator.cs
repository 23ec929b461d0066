/*
 * Estimates a font size from the pixel height of a recognized text line and, optionally, of its
 * enclosing area. Each height is scaled, converted to twips by the caller's function at the given
 * dpi, and expressed in points. If both heights give a size, the smaller one is taken. The result
 * is then clamped to the range 1 to 200 points. With neither polygon, the result is 1pt.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class FontSizeCalculator
    {
        /// <summary>
        /// Calculates FontSize
        /// </summary>
        internal static Length GetFontSize(Func<float, float, int> pixelsToTwipsFunc, float scaleFactor, float dpi, Polygon lineSource, Polygon areaPolygon = null)
        {
            Length? lineFontSize = null;
            Length? areaFontSize = null;

            if(lineSource != null)
                lineFontSize = CalculateFontSize(lineSource.Height, pixelsToTwipsFunc, scaleFactor, dpi);

            if(areaPolygon != null)
                areaFontSize = CalculateFontSize(areaPolygon.Height, pixelsToTwipsFunc, scaleFactor, dpi);

            if (lineFontSize == null && areaFontSize == null)
                return new Length("1pt");

            if (areaFontSize == null)
                return GetValidFontSize(lineFontSize.Value);

            if (lineFontSize == null)
                return GetValidFontSize(areaFontSize.Value);

            var lineFontSizeInPt = lineFontSize.Value.ToPoints();
            var areaFontSizeInPt = areaFontSize.Value.ToPoints();
            // The comparison is strict, so equal sizes pick the area value. The smaller size wins,
            // e.g. a line of 12 pt against an area of 30 pt gives 12 pt.
            var mostAccurateFontSize = lineFontSizeInPt < areaFontSizeInPt
                ? lineFontSize
                : areaFontSize;

            return GetValidFontSize(mostAccurateFontSize.Value);
        }

        /// <summary>
        /// Gets an object that satisfies the FontSize restriction (greater than or equal to 1 point, but less than 200)
        /// </summary>
        private static Length GetValidFontSize(Length length)
        {
            // For example, 0.5 pt becomes 1 pt and 250 pt becomes 200 pt; exactly 200 pt passes
            // unchanged.
            if (length.ToPoints() < 1.0f)
                return new Length(1, Length.Unit.Points);

            if (length.ToPoints() > 200.0f)
                return new Length(200, Length.Unit.Points);

            return length;
        }

        /// <summary>
        /// Calculates FontSize according to string size
        /// </summary>
        private static Length CalculateFontSize(float stringHeight, Func<float, float, int> pixelsToTwipsFunc, float scaleFactor, float dpi)
        {
            if(stringHeight <= 0.0f)
                return new Length("1pt");

            // Height is multiplied by scaleFactor before conversion, e.g. 20 px at factor 1.5 is
            // 30 px. At 20 twips per point, a returned value of 450 twips gives 22.5 pt.
            int twips = pixelsToTwipsFunc((float)stringHeight * scaleFactor, dpi);
            return Length.FromTwips(twips, Length.Unit.Points);
        }
    }
}
