/*
 * Derives a font size from OCR polygon heights. Each available height, from the text line and from
 * an optional area, is scaled, turned into twips by the caller's conversion function and then into
 * points. When both exist the smaller size wins, and the result is clamped to 1–200 pt. With
 * neither polygon the result is 1pt.
 */
using System;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Tools;

internal static class OcrFontTools
{
    internal static Length GetFontSize(Func<float, float, int> pixelsToTwipsFunc, float scaleFactor, 
        float dpi, Polygon lineSource, Polygon areaPolygon = null)
    {
        Length? lengthByLine = null;
        Length? lengthByArea = null;

        if (lineSource != null)
            lengthByLine = CalculateFontSize(lineSource.Height, pixelsToTwipsFunc, scaleFactor, dpi);
        if (areaPolygon != null)
            lengthByArea = CalculateFontSize(areaPolygon.Height, pixelsToTwipsFunc, scaleFactor, dpi);
        // Both sources missing means there is no height to measure, so the minimum size is used.
        if (!lengthByArea.HasValue && !lengthByLine.HasValue)
            return new Length("1pt");
        if (!lengthByArea.HasValue)
            return GetValidFontSize(lengthByLine.Value);
        if (!lengthByLine.HasValue)
            return GetValidFontSize(lengthByArea.Value);

        return lengthByLine.Value.ToPoints() < lengthByArea.Value.ToPoints()
            ? GetValidFontSize(lengthByLine.Value)
            : GetValidFontSize(lengthByArea.Value);
    }

    private static Length GetValidFontSize(Length length)
    {
        // Keeps sizes in the 1–200 pt range, e.g. 0.4pt becomes 1pt and 350pt becomes 200pt.
        if (length.ToPoints() < 1)
            return new Length(1, Length.Unit.Points);
        if (length.ToPoints() > 200)
            return new Length(200, Length.Unit.Points);

        return length;
    }

    /// <summary>
    /// Pixels to Points are calculated using the test string height method.
    /// </summary>
    /// <param name="stringHeight">First line height in pixels</param>
    /// <param name="pixelsToTwipsFunc">Function that converts pixels to twips</param>
    /// <param name="scaleFactor">Scale factor</param>
    /// <param name="dpi">Dpi</param>
    /// <returns>Font size in pt</returns>
    private static Length CalculateFontSize(float stringHeight, Func<float, float, int> pixelsToTwipsFunc, float scaleFactor, float dpi)
    {
        // A zero or negative height gives 1pt without calling the conversion function; that 1pt is
        // still a real candidate and wins the minimum in GetFontSize.
        if (stringHeight <= 0)
            return new Length("1pt");

        // The pixel height is multiplied by scaleFactor before conversion, e.g. 10 px at scale 2
        // is passed as 20 px together with dpi.
        var realPixels = stringHeight * scaleFactor;
        var twips = pixelsToTwipsFunc(realPixels, dpi);

        return Length.FromTwips(twips, Length.Unit.Points);
    }
}
