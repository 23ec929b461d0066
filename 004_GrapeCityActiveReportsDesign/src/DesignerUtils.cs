/*
 * Static helpers for the report designer host. The grid helpers act only when the designer holds a
 * PageReport. In that case they ask the designer host for the designer of the inner report
 * definition, treat it as the page-report ReportDesigner, and read or write its grid settings.
 * Otherwise they fall back to an empty string, false, or the designer's own grid mode. The size
 * helpers turn an item's position, which is relative to its container, into a position relative to
 * the body or header/footer. They do this by walking up the chain of parent designers and summing
 * their offsets.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

#nullable disable
namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// Designer Utilities
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public static class DesignerUtils
    {
        /// <summary>
        /// Returns whatever the designer reports for the action, as an untyped object.
        /// </summary>
        public static object QueryActionValue(GrapeCity.ActiveReports.Design.Designer reportDesigner, GrapeCity.ActiveReports.Design.DesignerAction designerAction)
        {
            return reportDesigner.QueryActionValue(designerAction);
        }

        /// <summary>
        /// Returns the shared name list of FontCatalog as a non-generic enumerable.
        /// </summary>
        public static System.Collections.IEnumerable GetAvailableFontNames()
        {
            return FontCatalog.NameList;
        }

        /// <summary>
        /// Returns FontCatalog's size list, with elements of whatever type the catalog holds.
        /// </summary>
        public static System.Collections.IEnumerable GetAvailableFontSizes()
        {
            return FontCatalog.SizeList;
        }

        /// <summary>
        /// Only acts on a PageReport; for any other report the call does nothing. The string
        /// becomes a Length through Length's explicit conversion, so its format must be one that
        /// conversion accepts.
        /// </summary>
        public static void SetGridSpacing(GrapeCity.ActiveReports.Design.Designer reportDesigner, string value)
        {
            if (reportDesigner.Report is GrapeCity.ActiveReports.PageReport pr)
            {
                var tempSiteForLoadDdrFileEvents = ((IComponent)pr).Site;
                // The grid settings are read from the designer of the inner report definition
                // (pr.Report), not from the designer of the PageReport component.
                var pageReportDesigner = reportDesigner.DesignerHost.GetDesigner(pr.Report);
                var reportDesignerRDLC = pageReportDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
                reportDesignerRDLC.GridSpacing = (Length)value;
            }
        }

        /// <summary>
        /// Mirror of SetGridSpacing: returns the spacing in Length's string form for page reports,
        /// and an empty string for any other report.
        /// </summary>
        public static string GetGridSpacing(GrapeCity.ActiveReports.Design.Designer reportDesigner)
        {
            if (reportDesigner.Report is GrapeCity.ActiveReports.PageReport pr)
            {
                var tempSiteForLoadDdrFileEvents = ((IComponent)pr).Site;
                var pageReportDesigner = reportDesigner.DesignerHost.GetDesigner(pr.Report);
                var reportDesignerRDLC = pageReportDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
                return reportDesignerRDLC.GridSpacing.ToString();
            }
            return String.Empty;
        }

        /// <summary>
        /// Reports false for non-page reports without reading any grid setting of the designer
        /// itself.
        /// </summary>
        public static bool DdrDrawGrid(GrapeCity.ActiveReports.Design.Designer reportDesigner)
        {
            if (reportDesigner.Report is GrapeCity.ActiveReports.PageReport pr)
            {
                var tempSiteForLoadDdrFileEvents = ((IComponent)pr).Site;
                var pageReportDesigner = reportDesigner.DesignerHost.GetDesigner(pr.Report);
                var reportDesignerRDLC = pageReportDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
                return reportDesignerRDLC.DrawGrid;
            }

            return false;
        }

        /// <summary>
        /// Unlike DdrDrawGrid, the non-page case falls back to the designer's own GridMode rather
        /// than a fixed value.
        /// </summary>
        public static GrapeCity.ActiveReports.Design.GridMode DdrGridMode(GrapeCity.ActiveReports.Design.Designer reportDesigner)
        {
            if (reportDesigner.Report is GrapeCity.ActiveReports.PageReport pr)
            {
                var tempSiteForLoadDdrFileEvents = ((IComponent)pr).Site;
                var pageReportDesigner = reportDesigner.DesignerHost.GetDesigner(pr.Report);
                var reportDesignerRDLC = pageReportDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
                return reportDesignerRDLC.GridMode;
            }

            return reportDesigner.GridMode;
        }

        /// <summary>
        /// Read from ConversionService on each access; SetGridSpacing does not compare values
        /// against this bound or MaxGridSpacing.
        /// </summary>
        public static GrapeCity.ActiveReports.PageReportModel.Length MinGridSpacing
        {
            get
            {
                return ConversionService.MinGridSpacing;
            }
        }

        public static GrapeCity.ActiveReports.PageReportModel.Length MaxGridSpacing
        {
            get
            {
                return ConversionService.MaxGridSpacing;
            }
        }

        #region Size
        /// <summary>
        /// Body and header/footer designers keep their own top and left. For any other item, each
        /// pass first adds the item's offset inside its parent. That offset is its cell location
        /// inside a table, tablix or matrix, or the heights of the bands above its band in a banded
        /// list. The pass then moves up one level and adds the parent's own top and left.
        /// </summary>
        internal static SnapPoint2 SetReportItemSize(SnapPoint2 point, ReportComponentDesigner comp)
        {
            point.ComponentTop = comp.ComponentTop;
            point.ComponentLeft = comp.ComponentLeft;
            point.ComponentRight = comp.ComponentLeft + comp.ComponentWidth;
            point.ComponentBottom = comp.ComponentTop + comp.ComponentHeight;
            if (!(comp is BodyDesigner) && !(comp is HeaderFooterDesigner))
            {
                var currentComponent = comp;
                // Example: a textbox at top 0.2 inside a rectangle at top 1 in the body gets top
                // 0.2 + 1 = 1.2. The loop then stops because the rectangle's parent is the body,
                // so the body's own offset is never added.
                while (!(currentComponent.Parent is BodyDesigner) && !(currentComponent.Parent is HeaderFooterDesigner))
                {
                    if (currentComponent.Parent is TableDesigner || currentComponent.Parent is TablixDesigner || 
                        currentComponent.Parent is MatrixDesigner)
                    {
                        // Inside a table, tablix or matrix, the item's position within the data
                        // region comes from CurrentLocation and is added on top of its own top and
                        // left.
                        var point1 = ((ReportItemDesigner)currentComponent).CurrentLocation;
                        point.ComponentTop = point.ComponentTop + point1.Top;
                        point.ComponentLeft = point.ComponentLeft + point1.Left;
                    }
                    else if (currentComponent.Parent is BandedListDesigner bandedList)
                    {
                        // Band heights are summed in order until the band holding this component
                        // is reached; with bands of height 0.5 and 0.3 above it, 0.8 is added. If
                        // no band holds it, every band's height is added.
                        foreach (var band in bandedList.GetBands())
                        {
                            // Matches by reference against the underlying component object.
                            if (band.ReportItems.Any(x => (object)x == (object)currentComponent.Component)) break;
                            point.ComponentTop = point.ComponentTop + band.Height;
                        }
                    }

                    currentComponent = currentComponent.Parent;

                    // Stops at the top of the chain when no body or header/footer ancestor exists.
                    if (currentComponent == null) break;

                    point.ComponentTop = point.ComponentTop + currentComponent.ComponentTop;
                    point.ComponentLeft = point.ComponentLeft + currentComponent.ComponentLeft;
                }
            }
            // Right and bottom are recomputed from the final top and left using the component's
            // own size, so the edges set before the loop do not affect the result.
            point.ComponentRight = point.ComponentLeft + comp.ComponentWidth;
            point.ComponentBottom = point.ComponentTop + comp.ComponentHeight;
            return point;
        }

        /// <summary>
        /// Adds the left of the component and of each ancestor below the body to both the left and
        /// the right edge. Loops past a null parent if no BodyDesigner is found.
        /// </summary>
        internal static SnapPoint2 SetColumnItemSize(SnapPoint2 point, ReportComponentDesigner comp)
        {
            // Unlike SetReportItemSize, this adds to the incoming point instead of replacing its
            // values. Example: an item at left 1 in a table at left 2 in the body. Left gains 1 +
            // 2 = 3, and right gains 2 in the loop plus 1 after it, also 3.
            point.ComponentLeft = point.ComponentLeft + comp.ComponentLeft;
            var currentComponent = comp;
            while (!(currentComponent.Parent is BodyDesigner))
            {
                currentComponent = currentComponent.Parent;
                point.ComponentLeft = point.ComponentLeft + currentComponent.ComponentLeft;
                point.ComponentRight = point.ComponentRight + currentComponent.ComponentLeft;
            }
            point.ComponentRight += comp.ComponentLeft;
            return point;
        }

        /// <summary>
        /// Same as SetColumnItemSize but on the vertical axis.
        /// </summary>
        internal static SnapPoint2 SetRowItemSize(SnapPoint2 point, ReportComponentDesigner comp)
        {
            // Top and bottom each end up shifted by the item's top plus the top of every ancestor
            // up to the one directly inside the body.
            point.ComponentTop = point.ComponentTop + comp.ComponentTop;
            var currentComponent = comp;
            while (!(currentComponent.Parent is BodyDesigner))
            {
                currentComponent = currentComponent.Parent;
                point.ComponentTop = point.ComponentTop + currentComponent.ComponentTop;
                point.ComponentBottom = point.ComponentBottom + currentComponent.ComponentTop;
            }
            point.ComponentBottom += comp.ComponentTop;
            return point;
        }

        #endregion Size
    }
}
