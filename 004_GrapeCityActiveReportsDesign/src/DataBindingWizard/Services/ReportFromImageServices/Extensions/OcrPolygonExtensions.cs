/*
 * Tests how two OCR polygons relate using only their Left, Right, Top and Bottom edges, so the
 * check is on bounding boxes; a null on either side gives false.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Extensions;

internal static class OcrPolygonExtensions
{
    public static bool Contains(this Polygon outer, Polygon inner)
    {
        if (outer == null || inner == null)
            return false;

        // Containment is inclusive, so equal edges still count as inside and a polygon contains
        // itself.
        var cellIsInsideFigure = inner.Left >= outer.Left &&
                                 inner.Right <= outer.Right &&
                                 inner.Top >= outer.Top &&
                                 inner.Bottom <= outer.Bottom;

        return cellIsInsideFigure;
    }

    public static bool Intersects(this Polygon outer, Polygon inner)
    {
        if (outer == null || inner == null)
            return false;

        // Boxes that only touch count as intersecting because the separation tests are strict,
        // e.g. inner.Right 10 against outer.Left 10 intersects.
        bool notIntersects = inner.Right < outer.Left ||
                             inner.Left > outer.Right ||
                             inner.Bottom < outer.Top ||
                             inner.Top > outer.Bottom;

        return !notIntersects;
    }
}
