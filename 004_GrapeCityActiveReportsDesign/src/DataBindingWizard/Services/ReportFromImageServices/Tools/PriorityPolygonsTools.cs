/*
 * Gathers the polygons of the first page's barcodes and the first bounding region of every figure
 * into one set, merging geometric duplicates through PolygonComparer.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Tools;

internal static class PriorityPolygonsTools
{
    internal static HashSet<Polygon> GetPriorityPolygons(ReportImageOcrResult ocrResult)
    {
        var page = ocrResult.Pages.FirstOrDefault();
        if (page == null)
            return new HashSet<Polygon>();

        // Figures come from the whole OCR result, while barcodes come only from the first page.
        return new HashSet<Polygon>(
            page.Barcodes.Select(x => x.Polygon).Concat(ocrResult.Figures.Select(x => x.BoundingRegions.First())),
            new PolygonComparer());
    }
}
