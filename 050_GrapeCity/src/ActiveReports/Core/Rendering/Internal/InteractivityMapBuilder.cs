/*
 * Adds clickable regions for one layout cell to that cell's interactivity list. A toggle region
 * sits over the toggle image, and a sorting region sits over the sort image. An action region
 * covers the whole cell, or only the part to the right of the toggle image when a toggle exists.
 * Toggle and sorting regions are built only when interactive sorting is requested. The action
 * region is dropped when the action is empty, or when it applies parameters while interactive
 * parameters are off.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.IO;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class InteractivityMapBuilder
    {
        public static void FillInteractivityMap(ITextMetricsProvider metricsProvider, ICellArea area,
            bool withInteractiveSorting, bool withInteractiveParameters)
        {
            var reportItem = area.ReportItem;

            // Without a report item there is no style, toggle, sort or action to read, so nothing
            // is added.
            if (reportItem == null)
            {
                return;
            }

            IList<InteractiveArea> interactivityAreas = area.InteractivityAreas;

            // The list is appended to in place, so a null list or a non-interactive cell leaves
            // the cell untouched.
            if (interactivityAreas == null || !area.IsInteractive)
            {
                return;
            }

            RectangleF areaRect = GeometryExtensions.ToRect(area.Bounds);
            RectangleF imageRect;
            InteractiveArea toggle;

            // The toggle region also depends on the sorting flag, so turning off interactive
            // sorting drops expand/collapse regions as well.
            if (withInteractiveSorting)
            {
                (imageRect, toggle) = CreateToggle(area);
            }
            else
            {
                imageRect = RectangleF.Empty;
                toggle = null;
            }

            var sorting = withInteractiveSorting ? CreateSorting(metricsProvider, area) : null;

            // When a toggle exists, the action region starts at the toggle image's right edge. For
            // example, a cell at (0,0,1000,200) with the image ending at x=300 gets an action
            // rectangle of (300,0,700,200), so a click on the image only toggles.
            InteractiveArea[] areas = new[]
            {
                toggle,
                sorting,
                reportItem.Action.IsActionEmpty() ||
                (reportItem.Action.ActionType == ActionType.ApplyParameters && !withInteractiveParameters)
                    ? null
                    : InteractiveArea.CreateAction(
                        RegionEx.CreateRegion(toggle == null
                            ? areaRect
                            : new RectangleF(imageRect.Right, areaRect.Top,
                                areaRect.Right - imageRect.Right, areaRect.Height)), reportItem.Action, null)
            };

            // Regions that were not built are skipped, and the others are appended in the order
            // toggle, sorting, action.
            foreach (InteractiveArea ia in areas.Where(a => a != null))
            {
                interactivityAreas.Add(ia);
            }
        }

        /// <summary>
        /// Returns an empty rectangle and a null area when the item is not a toggle controller or
        /// is not a toggle; the caller reads the null area as "no toggle".
        /// </summary>
        private static (RectangleF ImageRectangle, InteractiveArea Area) CreateToggle(ILayoutArea a)
        {
            if (!(a.ReportItem is IToggleController controller) || !controller.IsToggle)
            {
                return (RectangleF.Empty, null);
            }

            RectangleF rect = CalculateToggleRectangle(a);

            return (rect, InteractiveArea.CreateToggle(controller.IsExpanded, RegionEx.CreateRegion(rect), controller.ActionKey));
        }

        /// <summary>
        /// The image keeps a fixed size and is placed at the area's top-left corner, shifted by the
        /// style padding in twips and then by fixed offsets. For example, Left 100 with PaddingLeft
        /// of 50 twips gives x = 150 plus the left offset.
        /// </summary>
        private static RectangleF CalculateToggleRectangle(ILayoutArea a)
        {
            var ri = a.ReportItem;

            if (ri == null)
            {
                return RectangleF.Empty;
            }

            IStyle style = ri.Style;

            float w = GraphicalUtils.ToggleImageWidth;
            float h = GraphicalUtils.ToggleImageHeight;
            float x = a.Left + style.PaddingLeft.ToTwips() + GraphicalUtils.ToggleImageLeftOffset;
            float y = a.Top + style.PaddingTop.ToTwips() + GraphicalUtils.ToggleImageTopOffset;

            return new RectangleF(x, y, w, h);
        }

        /// <summary>
        /// Returns null unless the item is a sorting controller that can sort. The region has the
        /// fixed sort-image size at the location the metrics provider helps compute, and it carries
        /// the sort target state and the action key.
        /// </summary>
        private static InteractiveArea CreateSorting(ITextMetricsProvider metricsProvider, ILayoutArea a)
        {
            if (!(a.ReportItem is ISortingController sorter) || !sorter.CanSort)
            {
                return null;
            }

            float w = GraphicalUtils.SortingImageWidth;
            float h = GraphicalUtils.SortingImageHeight;

            var loc = GraphicalUtils.GetSortingImageLocation(metricsProvider, a);
            float x = loc.X;
            float y = loc.Y;

            return InteractiveArea.CreateSorting(sorter.SortTargetState, RegionEx.CreateRegion(new RectangleF(x, y, w, h)), sorter.ActionKey);
        }
    }
}
