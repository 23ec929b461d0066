using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class PriorityPolygonSelector
    {
        /// <summary>
        /// This method received all polygons that belong to elements
        /// that have a more high priority in the recognized result
        /// </summary>
        internal static HashSet<Polygon> GetPriorityPolygons(ReportImageOcrResult ocrResult)
        {
            var firstPage = ocrResult.Pages.FirstOrDefault();
            if (firstPage == null)
                return new HashSet<Polygon>();

            IEnumerable<Polygon> barcodesPolygons = firstPage.Barcodes.Select(x => x.Polygon);
            // First throws if a figure has no bounding regions.
            IEnumerable<Polygon> otherCells = ocrResult.Figures.Select(x => x.BoundingRegions.First());

            return new HashSet<Polygon>(barcodesPolygons.Concat(otherCells), new PolygonEqualityComparer());
        }
    }
}
