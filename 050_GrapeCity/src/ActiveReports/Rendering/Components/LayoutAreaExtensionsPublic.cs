/*
 * Public extension helpers over the layout tree's metadata: whether a report uses fixed pages, an
 * area's children in z-index order, and the style and action that apply to an area. SortedChildren
 * pairs each child with its index and sorts with the nested comparer, which puts null areas first,
 * then areas without a report item, then orders by ZIndex, placing cumulative textboxes after
 * other items of equal ZIndex and falling back to original position. GetStyle walks a fixed
 * precedence of content owners and section kinds before using the item's own style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Layout.Areas;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Extension methods for metadata part of layout tree.
    /// The class doesn't contain content related methods.
    /// </summary>
    public static class LayoutAreaExtensionsPublic
    {
        #region Fixed page support
        /// <summary>
        /// Checks is report has fixed page.
        /// </summary>
        /// <param name="report">Report item.</param>
        /// <returns>True if report contains fixed page.</returns>
        public static bool IsFixedPage(this IReport report)
        {
            // Rendered reports answer from their own flag; any other report is checked by scanning
            // its body items for a fixed page, and a null report or body gives false.
            if (report is RenderedReport rep)
            {
                return rep.IsFpl;
            }

            // Look for page items of FPL the body
            return report?.Body != null && report.Body.ReportItems.FirstOrDefault(x => x is IFixedPage) != null;
        }
        #endregion

        /// <summary>
        /// Gets children of the area ordered by z-index.
        /// </summary>
        /// <param name="area">Layout area.</param>
        /// <returns>Sorted children.</returns>
        public static IEnumerable<ILayoutArea> SortedChildren(this ILayoutArea area)
        {
            // Null areas and areas without children get an empty array.
            if (area == null || area.Children == null || area.Children.Count == 0)
            {
                return new ILayoutArea[0];
            }

            // Each child is paired with its original index because Array.Sort is not stable; the
            // comparer uses the index to keep otherwise equal children in their original order.
            var indexedChildren = new KeyValuePair<ILayoutArea, int>[area.Children.Count];
            for (int i = 0; i < area.Children.Count; i++)
            {
                indexedChildren[i] = new KeyValuePair<ILayoutArea, int>(area.Children[i], i);
            }

            Array.Sort(indexedChildren, LayoutAreaComparer.Compare);

            var sortedChildren = new ILayoutArea[area.Children.Count];
            for (int i = 0; i < area.Children.Count; i++)
            {
                sortedChildren[i] = indexedChildren[i].Key;
            }

            return sortedChildren;
        }

        /// <summary>
        /// Gets style of the area.
        /// </summary>
        /// <param name="area">Layout area.</param>
        /// <returns>Style or null.</returns>
        public static IStyle GetStyle(this ILayoutArea area)
        {
            if (area == null)
            {
                return null;
            }

            // List content has no style here; a table-of-contents item with its own style returns
            // it, and one whose style is null falls through to the later checks.
            if (area.ContentRange?.Owner is IListContent)
            {
                return null;
            }

            if (area.ContentRange?.Owner is ITocItem tocItem)
            {
                var tocStyle = tocItem.Style;
                if (tocStyle != null)
                {
                    return tocStyle;
                }
            }

            if (area.ContentRange is IFixedPageRange fixedPageRange)
            {
                // Fixed page ranges use the page style, evaluated for the fixed page's data scope
                // when it has one.
                if (area.ContentRange.Owner is FixedPage fixedPage && fixedPage.DataScope != null)
                {
                    return fixedPageRange.Page?.GetStyleForDataScope(fixedPage.DataScope);
                }

                return fixedPageRange.Page?.Style;
            }

            if (area is ISectionArea sectionArea)
            {
                switch (sectionArea.SectionType)
                {
                    case LayoutPageSectionType.SectionHeader:
                        // A missing header or footer gives null; the body style is read without a
                        // null check.
                        return sectionArea.ReportSection.Page.PageHeader?.Style;

                    case LayoutPageSectionType.SectionBody:
                        return sectionArea.ReportSection.Body.Style;

                    case LayoutPageSectionType.SectionFooter:
                        return sectionArea.ReportSection.Page.PageFooter?.Style;
                }
            }

            // Anything else uses the report item's style, then the content owner's.
            return area.ReportItem?.Style ?? area.ContentRange?.Owner?.Style;
        }

        /// <summary>
        /// Gets action of the area.
        /// </summary>
        /// <param name="area">Layout area.</param>
        /// <returns>Action or null.</returns>
        public static IAction GetAction(this ILayoutArea area)
        {
            var interactivityAreas = area.InteractivityAreas;
            // Without interactivity areas the report item's action is used; with them, only the
            // first non-null interactivity action counts and the report item is not consulted.
            if (interactivityAreas == null || interactivityAreas.Count <= 0)
            {
                return area.ReportItem?.Action;
            }

            return area.InteractivityAreas.FirstOrDefault(x => x.Action != null)?.Action;
        }

        private static class LayoutAreaComparer
        {
            public static int Compare(KeyValuePair<ILayoutArea, int> x, KeyValuePair<ILayoutArea, int> y)
            {
                // Null areas sort before non-null ones.
                if (x.Key != null)
                {
                    if (y.Key == null)
                    {
                        return 1;
                    }
                    else
                    {
                        return CompareZIndex(x, y);
                    }
                }
                else
                {
                    if (y.Key != null)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            private static int CompareZIndex(KeyValuePair<ILayoutArea, int> x, KeyValuePair<ILayoutArea, int> y)
            {
                IReportItem xItem = x.Key.ReportItem;
                IReportItem yItem = y.Key.ReportItem;

                // Areas without a report item sort before those with one.
                if (xItem != null)
                {
                    if (yItem == null)
                    {
                        return 1;
                    }
                    else
                    {
                        // Equal ZIndex puts a cumulative textbox after a non-cumulative item, else
                        // the original index decides; for example A (z 1), B (z 0), C (z 0,
                        // cumulative textbox), D (z 0) at indexes 0 to 3 sort to B, D, C, A.
                        int compare = xItem.ZIndex.CompareTo(yItem.ZIndex);
                        if (compare == 0 && IsCumulativeItem(xItem) && !IsCumulativeItem(yItem))
                        {
                            return 1;
                        }
                        else if (compare == 0 && IsCumulativeItem(yItem) && !IsCumulativeItem(xItem))
                        {   // Textbox IsCumulative should always ontop the items.
                            return -1;
                        }
                        else if (compare != 0)
                        {
                            return compare;
                        }
                        else
                        {
                            return x.Value.CompareTo(y.Value);
                        }
                    }
                }
                else
                {
                    if (yItem != null)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            private static bool IsCumulativeItem(IReportItem xItem)
            {
                // A textbox counts as cumulative when its Characteristics include the IsCumulative
                // flag; other item types never do.
                return xItem is ITextBox && (((ITextBox)xItem).Characteristics & Characteristics.IsCumulative) == Characteristics.IsCumulative;
            }
        }
    }
}
