/*
 * Static helpers that read and change grid settings and compute a report item's absolute position
 * for snapping. The grid helpers act on the designer of the root report definition when the
 * designer's report is a PageReport. Otherwise they do nothing or return a default: an empty
 * string, false, or the given designer's own GridMode. The three Set*Size methods fill in the
 * given SnapPoint2 and return it. They accumulate offsets by walking the designer's parent chain
 * up to the body or header/footer.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    internal static class ReportDesignHelpers2
    {
        public static System.Object QueryActionValue(Designer designer, DesignerAction action)
        {
            return designer.QueryActionValue(action);
        }
        public static IEnumerable GetAvailableFontNames()
        {
            return SystemFonts2.NameList;
        }
        public static IEnumerable GetAvailableFontSizes()
        {
            return SystemFonts2.SizeList;
        }
        public static void SetGridSpacing(Designer designer, string value)
        {
            GrapeCity.ActiveReports.PageReport report = designer.Report as GrapeCity.ActiveReports.PageReport;
            // Grid settings live on the root report's designer, found through the designer host.
            // For non-page reports the value is ignored.
            if (report != null)
            {
                (designer.DesignerHost.GetDesigner(report.Report) as ReportDesigner).GridSpacing = (GrapeCity.ActiveReports.PageReportModel.Length)value;
            }
        }
        public static string GetGridSpacing(Designer designer)
        {
            GrapeCity.ActiveReports.PageReport report = designer.Report as GrapeCity.ActiveReports.PageReport;
            if (report != null)
            {
                return (designer.DesignerHost.GetDesigner(report.Report) as ReportDesigner).GridSpacing.ToString();
            }
            // Non-page reports have no grid spacing to show here.
            return string.Empty;
        }
        public static bool DdrDrawGrid(Designer designer)
        {
            GrapeCity.ActiveReports.PageReport report = designer.Report as GrapeCity.ActiveReports.PageReport;
            if (report != null)
            {
                return (designer.DesignerHost.GetDesigner(report.Report) as ReportDesigner).DrawGrid;
            }
            return false;
        }
        public static GridMode DdrGridMode(Designer designer)
        {
            GrapeCity.ActiveReports.PageReport report = designer.Report as GrapeCity.ActiveReports.PageReport;
            if (report == null)
            {
                // Non-page reports use the grid mode of the given designer itself.
                return designer.GridMode;
            }
            return (designer.DesignerHost.GetDesigner(report.Report) as ReportDesigner).GridMode;
        }
        public static GrapeCity.ActiveReports.PageReportModel.Length MinGridSpacing => ConversionService.MinGridSpacing;
        public static GrapeCity.ActiveReports.PageReportModel.Length MaxGridSpacing => ConversionService.MaxGridSpacing;
        /// <summary>
        /// Computes the item's bounds in body or header/footer coordinates. It starts from the
        /// item's own top-left and, at each level up, adds the parent's top-left. Inside tables,
        /// tablixes and matrices it also adds the item's cell location, and inside a banded list it
        /// adds the heights of the bands above it.
        /// </summary>
        internal static SnapPoint2 SetReportItemSize(SnapPoint2 point, ReportComponentDesigner designer)
        {
            point.ComponentTop = designer.ComponentTop;
            point.ComponentLeft = designer.ComponentLeft;
            point.ComponentRight = designer.ComponentLeft + designer.ComponentWidth;
            point.ComponentBottom = designer.ComponentTop + designer.ComponentHeight;
            // Body and header/footer designers are the root surface, so their own position is
            // kept.
            if (!(designer is BodyDesigner) && !(designer is HeaderFooterDesigner))
            {
                ReportComponentDesigner reportItem = designer;
                while (!(reportItem.Parent is BodyDesigner) && !(reportItem.Parent is HeaderFooterDesigner))
                {
                    if (reportItem.Parent is TableDesigner || reportItem.Parent is TablixDesigner || reportItem.Parent is MatrixDesigner)
                    {
                        // In a table-like parent, the item's place in the cell grid comes from
                        // CurrentLocation.
                        DesignPoint currentLocation = ((ReportItemDesigner)(object)reportItem).CurrentLocation;
                        point.ComponentTop += currentLocation.Top;
                        point.ComponentLeft += currentLocation.Left;
                    }
                    else if (reportItem.Parent is BandedListDesigner banded)
                    {
                        // Bands stack vertically, so each band before the one holding this item
                        // adds its height. For example, bands of 1in and 0.5in above the item's
                        // band add 1.5in to the top. If no band holds the item, every band's
                        // height is added.
                        foreach (Band band in banded.GetBands())
                        {
                            if (band.ReportItems.Any<ReportItem>(item => (object)item == (object)reportItem.Component))
                            {
                                break;
                            }
                            point.ComponentTop += band.Height;
                        }
                    }
                    // Move up one level. A null parent ends the walk before its offsets would be
                    // added.
                    reportItem = reportItem.Parent;
                    if (reportItem == null)
                    {
                        break;
                    }
                    point.ComponentTop += reportItem.ComponentTop;
                    point.ComponentLeft += reportItem.ComponentLeft;
                }
            }
            // Right and bottom are rebuilt from the final top-left and the item's own size,
            // replacing the values set at the start.
            point.ComponentRight = point.ComponentLeft + designer.ComponentWidth;
            point.ComponentBottom = point.ComponentTop + designer.ComponentHeight;
            return point;
        }
        /// <summary>
        /// The incoming left and right are offsets shifted into body coordinates. For example, with
        /// designer left 1 and a parent at left 2 directly under the body, the left gains 1 + 2 in
        /// the loop and the right gains 2 + 1, so both move by 3.
        /// </summary>
        internal static SnapPoint2 SetColumnItemSize(SnapPoint2 point, ReportComponentDesigner designer)
        {
            point.ComponentLeft += designer.ComponentLeft;
            // The designer's own left is added once above; this loop adds each parent's left below
            // the body. The loop expects a body ancestor; a null parent before one would throw.
            for (ReportComponentDesigner reportItem = designer; !(reportItem.Parent is BodyDesigner); reportItem = reportItem.Parent)
            {
                point.ComponentLeft += reportItem.Parent.ComponentLeft;
                point.ComponentRight += reportItem.Parent.ComponentLeft;
            }
            // The right edge is shifted by the designer's own left as well as the parent offsets.
            point.ComponentRight += designer.ComponentLeft;
            return point;
        }
        /// <summary>
        /// This is the vertical counterpart of the column case. Top and bottom both move by the
        /// designer's top plus the top of each ancestor below the body.
        /// </summary>
        internal static SnapPoint2 SetRowItemSize(SnapPoint2 point, ReportComponentDesigner designer)
        {
            point.ComponentTop += designer.ComponentTop;
            // Same walk as the column case, applied vertically: the designer's top is counted
            // once and the bottom is shifted by the same offsets as the top.
            for (ReportComponentDesigner reportItem = designer; !(reportItem.Parent is BodyDesigner); reportItem = reportItem.Parent)
            {
                point.ComponentTop += reportItem.Parent.ComponentTop;
                point.ComponentBottom += reportItem.Parent.ComponentTop;
            }
            point.ComponentBottom += designer.ComponentTop;
            return point;
        }
    }
}
