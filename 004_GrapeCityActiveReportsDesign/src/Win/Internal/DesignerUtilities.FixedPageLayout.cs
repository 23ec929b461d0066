using LineBodyGlyph = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.LineDesigner.LineBodyGlyph;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using Body = GrapeCity.ActiveReports.PageReportModel.Body;
using Line = GrapeCity.ActiveReports.PageReportModel.Line;
using Point = System.Drawing.Point;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;
using System.ComponentModel.Design;
using Container = GrapeCity.ActiveReports.PageReportModel.Container;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Helper functions for static glyphs behavior processing.
    /// </summary>
    internal static partial class DesignerUtilities
    {
        /// <summary>
        /// Swaps coordinates of point or size in accordance with <paramref name="rectangle"/> direction.
        /// </summary>
        /// <param name="rectangle">Rectangle to denormalize.</param>
        /// <returns>Normalized rect.</returns>
        public static Rectangle Normalize(Rectangle rectangle)
        {
            Rectangle result = rectangle;
            // A zero width or height also enters the branch, which is harmless because adding and
            // negating zero leaves it unchanged.
            if (result.Width <= 0)
            {
                // Shifting X by the negative width first, then flipping the sign, keeps the same
                // covered area: X=10, Width=-4 becomes X=6, Width=4.
                result.X += result.Width;
                result.Width = -result.Width;
            }
            if (result.Height <= 0)
            {
                result.Y += result.Height;
                result.Height = -result.Height;
            }
            return result;
        }

        /// <summary>
        /// Middle rect between the first rect and the right one.
        /// </summary>
        /// <param name="rect1">First rectangle coordinates.</param>
        /// <param name="rect2">Second rect coordinates.</param>
        /// <returns>Middle rect.</returns>
        public static Rectangle MiddleRect(Rectangle rect1, Rectangle rect2)
        {
            // Each edge is averaged and rounded independently, so the width comes from rounded
            // edges rather than averaged widths: Left 0 and 3 average 1.5, which rounds to 2.
            int left = (int)Math.Round((rect1.Left + rect2.Left) / 2f);
            int top = (int)Math.Round((rect1.Top + rect2.Top) / 2f);
            int right = (int)Math.Round((rect1.Right + rect2.Right) / 2f);
            int bottom = (int)Math.Round((rect1.Bottom + rect2.Bottom) / 2f);
            return new Rectangle(left, top, right - left, bottom - top);
        }

        internal static bool AreItemsOverlapped(ReportItem childItem, ReportItem secondItem, PointF offset)
        {
            // Items on different layers never overlap; layer names are compared ignoring case, so
            // "Default" and "default" are the same layer.
            if (!string.Equals(childItem.LayerName, secondItem.LayerName, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            // Lines and containers are excluded on either side, so dropping an item onto a
            // container or across a line is never reported as an overlap.
            if (childItem is Line || childItem is Container || secondItem is Line || secondItem is Container)
            {
                return false;
            }

            // Only the first item is shifted by the offset, so the offset is the move being tested
            // against the second item's current position; both areas are in twips.
            var firstArea = new RectangleF(offset.X + childItem.Left.ToTwips(), offset.Y + childItem.Top.ToTwips(), childItem.Width.ToTwips(), childItem.Height.ToTwips());
            var secondArea = new RectangleF(secondItem.Left.ToTwips(), secondItem.Top.ToTwips(), secondItem.Width.ToTwips(), secondItem.Height.ToTwips());

            // Shrinking the second area by a ten-thousandth of a twip keeps items that only touch
            // along an edge from counting as overlapped, since edge-sharing rectangles still
            // satisfy IntersectsWith.
            secondArea.Inflate(-0.0001f, -0.0001f);

            return firstArea.IntersectsWith(secondArea);
        }

        public static string GetReportItemTypeName(this ReportItem item)
        {
            return item is CustomReportItem ? (item as CustomReportItem).Type : item.GetType().Name;
        }

        #region Static Methods
        private static void Swap<T>(ref T first, ref T second)
        {
            T temp = first;
            first = second;
            second = temp;
        }

        /// <summary>
        /// Makes sure that the top left is really the top left and that the right bottom is really right bottom.
        /// </summary>
        /// <param name="topLeft">Top left coordinates.</param>
        /// <param name="rightBottom">Right bottom coordinates.</param>
        public static void ConvertToLTRB(ref Point topLeft, ref Point rightBottom)
        {
            int leftCoord = topLeft.X;
            int topCoord = topLeft.Y;
            int rightCoord = rightBottom.X;
            int bottomCoord = rightBottom.Y;

            if (leftCoord > rightCoord)
            {
                Swap(ref leftCoord, ref rightCoord);
            }
            if (topCoord > bottomCoord)
            {
                Swap(ref topCoord, ref bottomCoord);
            }
            topLeft = new Point(leftCoord, topCoord);
            rightBottom = new Point(rightCoord, bottomCoord);
        }
        #endregion

        internal static bool CanDeleteComponent(IMasterContentService masterContentService, object component)
        {
            // The protected placeholder check runs before the null check; a null or non-ReportItem
            // component reaches it as null.
            if (IsProtectedContentPlaceHolder(masterContentService, component as ReportItem))
            {
                return false;
            }
            if (component == null)
            {
                return false;
            }

            // Body, fixed page and page descriptor are structural parts of the report and may
            // never be deleted, even when selected.
            return !(
                component is Body
                || component is FixedPage
                || component is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.PageDescriptor);
        }

        internal static bool CanCutCopyComponent(IMasterContentService masterContentService, object component)
        {
            if (IsProtectedContentPlaceHolder(masterContentService, component as ReportItem))
            {
                return false;
            }
            // Same rule as deletion, but page headers and footers are also excluded, so they can
            // be deleted yet not cut or copied.
            return component != null && !(
                component is Body
                || component is PageHeaderFooter
                || component is FixedPage
                || component is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.PageDescriptor);
        }

        internal static bool CanLayoutComponent(this IDesignerHost host, object component)
        {
            var child = component as ReportItem;

            //Not allow layout components with null parent (unbound DataRegions)
            return child != null
                && child.Parent != null
                && (child.Parent is Page || host.GetDesigner(child.Parent) is IReportItemCompositeDesigner);
        }

        internal static IReportItemCompositeDesigner GetParentContainerDesigner(this IDesignerHost host, ReportItem item)
        {
            // The item's parent model object may have no composite designer; the fallback walks up
            // through the item's own designer to its parent designer instead.
            var parentDesigner = host.GetDesigner(item.Parent) as IReportItemCompositeDesigner;
            if (parentDesigner == null)
            {
                var parentControlDesigner = host.GetDesigner(item) as ReportComponentDesigner;
                if (parentControlDesigner != null)
                {
                    parentDesigner = parentControlDesigner.Parent as IReportItemCompositeDesigner;
                }
            }
            return parentDesigner;
        }

        internal static IEnumerable<Glyph> GetItemGlyphs(IDesignerHost host, IEnumerable<ReportItem> items)
        {
            return items.Select(item => GetGlyph(item)).Where(glyph => glyph != null);
        }

        internal static Glyph GetGlyph(this ReportComponent item)
        {
            Glyph result = null;
            // The error message is never used: GetService returns null for a null site, and
            // calling GetDesigner on that null throws.
            var designer = GetService<IDesignerHost>(item.Site, "Unable to get IDesignerHost").GetDesigner(item) as ReportComponentDesigner;
            if (designer != null)
                result = designer.ControlGlyph;
            return result;
        }

        internal static T GetService<T>(IServiceProvider serviceProvider, string errorMessage) where T : class
        {
            // A null provider yields null rather than an exception, so callers must check the
            // result.
            if (serviceProvider == null) return null;
            return serviceProvider.GetService(typeof(T)) as T;
        }

        public static void DrawDraggedDataObject(IComponent container, Rectangle frame, Type objectType, Color backColor)
        {
            if (objectType == typeof(Line))
            {
                LineBodyGlyph.DrawDragged(container, frame, false, false, backColor);
            }
            else
            {
                Glyph.DrawDragged(container, frame);
            }

            // The shadow is drawn for every dragged type, after the body of the frame.
            Glyph.DrawShadow(container, frame);
        }

        /// <summary>
        /// Determines whether one of item's parent is fixed page or item is fixed page child itself
        /// </summary>
        /// <param name="item">item to resolve charm</param>
        /// <returns>true if item resolved to be fpl item</returns>
        public static bool IsInFpl(IComponent item)
        {
            var component = item as IReportComponent;

            if (component == null)
            {
                return false;
            }

            var parent = component.Parent;

            // An item without a parent is taken to be the report itself, so the answer depends on
            // whether the whole report is a fixed page report.
            if (parent == null)
            {
                return IsFplReport(component);
            }

            // Walks every ancestor, so an item nested at any depth under a FixedPage counts; the
            // item itself being a FixedPage does not.
            do
            {
                if (parent is FixedPage)
                {
                    return true;
                }
                parent = parent.Parent;

            } while (parent != null);

            return false;
        }
        /// <summary>
        /// Determines whether the report is dashboard by any component
        /// </summary>
        /// <param name="item">item to resolve charm</param>
        /// <returns>true if item resolved to be dashboard item</returns>
        public static bool IsDashboardReport(this IComponent item)
        {
            if (item == null)
            {
                return false;
            }

            var report = GetReportDefinition(item);
            return IsDashboardReport(report);
        }

        /// <summary>
        /// Determines whether the report is dashboard
        /// </summary>
        /// <param name="pageReport">item to resolve charm</param>
        /// <returns>true if item resolved to be dashboard item</returns>
        public static bool IsDashboardReport(this PageReport pageReport)
        {
            if (pageReport == null)
            {
                return false;
            }

            Report report = pageReport.Report;
            return IsDashboardReport(report);
        }

        /// <summary>
        /// Determines whether the report is dashboard
        /// </summary>
        /// <param name="report">item to resolve charm</param>
        /// <returns>true if item resolved to be dashboard item</returns>
        public static bool IsDashboardReport(this Report report)
        {
            if (report == null)
            {
                return false;
            }

            var viewerType = report.ViewerType;

            return viewerType == ViewerType.Dashboard;
        }

        /// <summary>
        /// Determines whether the designer supports multi-section reports.
        /// </summary>
        /// <param name="designer">The designer to check.</param>
        /// <returns>Returns <c>true</c> when supports, otherwise <c>false</c>.</returns>
        public static bool IsMultiSectionReportsAllowed(this Designer designer)
        {
            // A missing configurator means only the default report types, so multi-section reports
            // are reported as unsupported.
            if (designer.ReportTypesConfigurator == null)
                return false;

            return designer.ReportTypesConfigurator.GetDesignerReportTypes().Contains(DesignerReportType.RdlMultiSection);
        }

        /// <summary>
        /// Determines whether the report has fixed pages in body
        /// </summary>
        /// <param name="item">item to resolve charm</param>
        /// <returns>true if item resolved to be fpl item</returns>
        public static bool IsFplReport(this IComponent item)
        {
            if (item == null)
            {
                return false;
            }

            var report = GetReportDefinition(item);

            return IsFplReport(report);
        }

        /// <summary>
        /// Determines whether the report has fixed pages in body
        /// </summary>
        /// <param name="pageReport">pageReport to resolve charm</param>
        /// <returns>true if item resolved to be fpl item</returns>
        public static bool IsFplReport(this PageReport pageReport)
        {
            if (pageReport == null)
            {
                return false;
            }

            var report = pageReport.Report;

            return IsFplReport(report);
        }

        /// <summary>
        /// Determines whether the report has fixed pages in body
        /// </summary>
        /// <param name="report">report to resolve charm</param>
        /// <returns>true if item resolved to be fpl item</returns>
        public static bool IsFplReport(this Report report)
        {
            return GetFixedPageDefinition(report) != null;
        }

        /// <summary>
        /// Determines whether the reportItem is dataregion fixedpage child
        /// </summary>
        /// <param name="reportItem">The reportItem to resolve</param>
        /// <returns>True if reportItem is dataregion fixedpage child</returns>
        internal static bool IsFixedSizeApplicable(this ReportItem reportItem)
        {
            if (reportItem == null || reportItem.Parent == null)
            {
                return false;
            }

            if (IsDataRegionEx(reportItem) || reportItem is TableOfContents)
            {
                // The second argument presumably lets the search walk above nested data regions;
                // only a FixedPage found as the enclosing region makes fixed size apply.
                return GetParentDataRegionEx(reportItem.Parent, true) is FixedPage;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the reportItem is dataregion
        /// </summary>
        /// <param name="reportItem">The reportItem to resolve</param>
        /// <returns>True if reportItem is dataregion </returns>
        public static bool IsDataRegionEx(this ReportItem reportItem)
        {
            if (reportItem is List
                || reportItem is Table
                || reportItem is PageReportModel.Matrix
                || reportItem is Tablix
                || (reportItem is CustomReportItem && DataRegionCris.Contains((reportItem as CustomReportItem).Type)))
            {
                return true;
            }

            return false;
        }

        public static bool IsOverflowItem(this ReportItem reportItem)
        {
            if (reportItem is OverflowPlaceHolder)
            {
                return true;
            }

            if (IsDataRegionEx(reportItem))
            {
                return true;
            }

            if (reportItem is TableOfContents)
            {
                return true;
            }

            if (reportItem is Subreport)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the designer of the report body fixed page instance.
        /// </summary>
        /// <param name="control">Control instance to search parent designer.</param>
        /// <returns>the designer of the report body fixed page instance.</returns>
        public static FixedPageDesigner GetFplDesigner(this Control control)
        {
            if (control == null)
            {
                return null;
            }

            var item = control;

            do
            {
                if (item is FixedPageDesigner)
                {
                    return (FixedPageDesigner)item;
                }

                item = item.Parent;

            } while (item != null);

            return null;
        }

        /// <summary>
        /// Find FixedPageDesigner of the report body fixed page instance from host and report body fixed page.
        /// </summary>
        /// <param name="report">ReportBody instance to search.</param>
        /// <param name="host">Host instance to search designer instance.</param>
        /// <returns>FixedPageDesigner of the report body fixed page instance.</returns>
        public static FixedPageDesigner GetFplDesigner(this Report report, IDesignerHost host)
        {
            if (host == null)
            {
                return null;
            }
            var fixedPage = GetFixedPageDefinition(report);
            if (fixedPage == null)
            {
                return null;
            }
            return host.GetDesigner(fixedPage) as FixedPageDesigner;
        }

        /// <summary>
        /// Gets the report body fixed page instance.
        /// </summary>
        /// <param name="report">ReportBody instance.</param>
        /// <returns>the report body fixed page instance.</returns>
        public static FixedPage GetFixedPageDefinition(this Report report)
        {
            ReportItemCollection reportItemCollection = null;
            // A report is fixed page only when it has exactly one section whose body holds exactly
            // one item, and that item is a FixedPage; any extra item or section gives null.
            if (report?.ReportSections.Count == 1)
            {
                reportItemCollection = report?.ReportSections[0].Body?.ReportItems;
            }

            // The null-conditional Count is null for a missing collection, which also differs from
            // 1, so the indexer is never reached with null.
            return reportItemCollection?.Count != 1 ? null : reportItemCollection[0] as FixedPage;
        }

        /// <summary>
        /// Gets the margins of the active page.
        /// </summary>
        /// <returns>the margins of the active page.</returns>
        public static Rectangle? GetMargins(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner reportDefinitionDesigner)
        {
            return GetFplDesigner(reportDefinitionDesigner.PageReport.Report, reportDefinitionDesigner.DesignerHost)?.ActivePageGlyph?.Bounds;
        }

        public static IMarginsDesigner GetMarginsProvider(this GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner reportDefinitionDesigner)
        {
            var host = reportDefinitionDesigner.DesignerHost;
            if (host == null)
            {
                return null;
            }

            var pageReport = reportDefinitionDesigner.PageReport;
            if (pageReport == null)
            {
                return null;
            }

            var reportBody = pageReport.Report;
            if (reportBody == null)
            {
                return null;
            }

            // In a fixed page report the margins come from the active page descriptor rather than
            // from the report body designer.
            if (IsFplReport(reportBody))
            {
                return GetFplDesigner(reportBody, host).ActivePageDescriptor;
            }

            return host.GetDesigner(reportBody) as IMarginsDesigner;
        }

        /// <summary>
        /// Renders Fixed Size frame
        /// </summary>
        /// <param name="graphics">Graphics to use</param>
        /// <param name="bounds">Control bounds</param>
        /// <param name="fixedSizeBounds">Fixed size bounds</param>
        /// <param name="color">Fixed size color</param>
        public static void RenderFixedSizeFrame(this Graphics graphics, Rectangle bounds, Rectangle fixedSizeBounds, Color color)
        {
            // A zero-sized bitmap cannot be created, so an empty fixed size draws nothing.
            if (fixedSizeBounds.Width == 0 || fixedSizeBounds.Height == 0)
            {
                return;
            }

            // The state is saved before the clip changes so that Restore at the end puts the
            // original clip back.
            var graphicsState = graphics.Save();
            var clipRegion = graphics.Clip;

            // The control's own bounds, grown by one pixel, are clipped out so the hatch appears
            // only in the extra fixed-size area around the control and never over its border.
            bounds.Inflate(1, 1);
            clipRegion.Exclude(bounds);

            graphics.Clip = clipRegion;
            using (var bitmap = new Bitmap(fixedSizeBounds.Width, fixedSizeBounds.Height))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    using (var solidBrush = new HatchBrush(HatchStyle.WideUpwardDiagonal, color, Color.Transparent))
                    {
                        g.FillRectangle(solidBrush, new Rectangle(0, 0, fixedSizeBounds.Width, fixedSizeBounds.Height));
                        // The hatch is painted into a bitmap first and the bitmap drawn into the
                        // clipped graphics, so its pattern starts at the frame's corner.
                        graphics.DrawImage(bitmap, fixedSizeBounds);
                    }
                }
            }

            using (Pen pen = new Pen(color))
            {
                graphics.DrawRectangle(pen, fixedSizeBounds);
            }

            graphics.Restore(graphicsState);
        }

        /// <summary>
        /// Gets the fixed size of the report component
        /// </summary>
        /// <param name="component">The report component which fixed size is to be returned</param>
        /// <param name="bounds">The bounds of the report component</param>
        /// <param name="conversionService">The design service</param>
        /// <returns></returns>
        public static Rectangle GetFixedSizeBounds(this IComponent component, Rectangle bounds, ConversionService conversionService)
        {
            TableOfContents tableOfContents = component as TableOfContents;
            if (tableOfContents != null)
            {
                return GetFixedSizeBounds(tableOfContents, bounds, conversionService);
            }

            DataRegion dataRegion = component as DataRegion;
            if (dataRegion != null)
            {
                return GetFixedSizeBounds(dataRegion, bounds, conversionService);
            }

            var crItem = component as CustomReportItem;

            // crItem may be null here; the banded list and calendar checks must accept null and
            // return false.
            if (IsBandedList(crItem))
            {
                return GetFixedSizeBounds(new BandedListComponent(crItem), bounds, conversionService);
            }

            if (IsCalendar(crItem))
            {
                return GetFixedSizeBounds(crItem, bounds, conversionService);
            }

            // Components without fixed size support get an empty rectangle, which the frame
            // renderer skips because its width is zero.
            return Rectangle.Empty;
        }

        private static Rectangle GetFixedSizeBounds(GrapeCity.ActiveReports.PageReportModel.TableOfContents tableOfContents, Rectangle bounds, ConversionService conversionService)
        {
            Rectangle fixedBounds = bounds;
            // A table of contents has only a fixed height; its width stays that of the bounds.
            fixedBounds.Height = Math.Max(fixedBounds.Height, conversionService.ToDisplayHeight(tableOfContents.FixedHeight));

            return fixedBounds;
        }

        private static Rectangle GetFixedSizeBounds(DataRegion dataRegion, Rectangle bounds, ConversionService conversionService)
        {
            var fixedSize = new DesignSize(dataRegion.FixedWidth, dataRegion.FixedHeight);
            return GetFixedSizeBounds(fixedSize, bounds, conversionService);
        }

        private static Rectangle GetFixedSizeBounds(BandedListComponent bandedListComponent, Rectangle bounds, ConversionService conversionService)
        {
            DesignSize fixedSize = new DesignSize(bandedListComponent.FixedWidth, bandedListComponent.FixedHeight);
            return GetFixedSizeBounds(fixedSize, bounds, conversionService);
        }

        private static Rectangle GetFixedSizeBounds(CustomReportItem customReportItem, Rectangle bounds, ConversionService conversionService)
        {
            if (!IsCalendar(customReportItem))
            {
                throw new ArgumentException("Not supported custom report item type: " + customReportItem.Type);
            }

            // A missing calendar fixed size property defaults to the expression "=0", which yields
            // a zero length.
            var exprW = GetCustomProperty(customReportItem, "calendar:FixedWidth", "=0");
            var exprH = GetCustomProperty(customReportItem, "calendar:FixedHeight", "=0");
            var fixedSize = new DesignSize(new Length(exprW.ToString()), new Length(exprH.ToString()));
            return GetFixedSizeBounds(fixedSize, bounds, conversionService);
        }

        /// <summary>
        /// Gets the fixed size of the report item
        /// </summary>
        /// <param name="fixedSize">The report item fixed size is to be returned</param>
        /// <param name="bounds">The bounds of the report item</param>
        /// <param name="conversionService">The design service</param>
        /// <returns></returns>
        public static Rectangle GetFixedSizeBounds(this DesignSize fixedSize, Rectangle bounds, ConversionService conversionService)
        {
            Rectangle fixedBounds = bounds;
            // The fixed size only enlarges the bounds: each dimension takes the larger of the
            // control's size and the fixed size, and the location stays.
            fixedBounds.Width = Math.Max(fixedBounds.Width, conversionService.ToDisplayWidth(fixedSize.Width));
            fixedBounds.Height = Math.Max(fixedBounds.Height, conversionService.ToDisplayHeight(fixedSize.Height));
            return fixedBounds;
        }

        /// <summary>
        /// Invalidates Old Fixed Size Bounds
        /// </summary>
        /// <param name="reportItem">The report item</param>
        /// <param name="oldFixedSize">The previous fixed size</param>
        /// <param name="glyph">The current glyph</param>
        /// <param name="behaviorService">The behavior service</param>
        /// <param name="conversionService">The conversion service</param>
        public static void InvalidateOldFixedSizeBounds(this ReportItem reportItem, DesignSize oldFixedSize, Glyph glyph, BehaviorService behaviorService, ConversionService conversionService)
        {
            if (reportItem == null)
            {
                return;
            }

            // Invalidation uses the old fixed size, so the area the previous frame covered is
            // repainted when the size shrinks.
            Rectangle bounds = GetFixedSizeBounds(oldFixedSize, glyph.ControlBounds, conversionService);
            // The extra two pixels on each side plus the frame and selection frame sizes cover
            // what was drawn outside the bounds themselves.
            bounds.Inflate(2, 2);
            bounds.Size += FixedSizeGlyph.FixedSizeFrameSize;
            bounds.Size += ControlBodyGlyph.SelectionFrameSize;
            behaviorService.Invalidate(bounds);
        }

        internal static Rectangle GetDragBounds(ReportComponentDesigner designer)
        {
            var fdd = designer as FixedPageDesigner;
            if (fdd != null)
            {
                return fdd.GetMarginBounds(fdd.Bounds);
            }

            // Outside a fixed page, dragging is effectively unbounded.
            return new Rectangle(0, 0, Int32.MaxValue, Int32.MaxValue);
        }

        internal static bool ShouldAccommodateChildren(ReportComponentDesigner designer)
        {
            // A fixed page keeps its size instead of growing to fit its children.
            return !(designer is FixedPageDesigner);
        }

        internal static DesignSize RestrictAtMaxSize(this ReportComponentDesigner reportComponentDesigner, DesignSize value, DesignSize maxSize)
        {
            value = RestrictAtMaxSize(value, maxSize);
            // Parents are not resized while an undo is in progress, since the undo restores their
            // sizes itself; a grid parent is not resized either.
            if (!reportComponentDesigner.UndoService.UndoInProgress)
            {
                if (!reportComponentDesigner.IsParentGrid)
                    reportComponentDesigner.ResizeParents(value);
            }
            return value;
        }

        internal static DesignSize RestrictAtMaxSize(this DesignSize value, DesignSize maxSize)
        {
            // An empty maximum means no limit at all.
            if (maxSize != DesignSize.Empty)
            {
                // The approximate comparison avoids clamping when the values differ only by
                // rounding error between units.
                if (ApproxGreater(value.Width, maxSize.Width) || ApproxGreater(value.Height, maxSize.Height))
                {
                    // A negative maximum is ignored in that dimension, so the value stays
                    // unchanged rather than being clamped below zero.
                    value = new DesignSize(ApproxGreater(value.Width, maxSize.Width) && maxSize.Width >= Length.Zero ? maxSize.Width : value.Width,
                        ApproxGreater(value.Height, maxSize.Height) && maxSize.Height >= Length.Zero ? maxSize.Height : value.Height);
                }
            }
            return value;
        }

        internal static DesignSize RestrictAtMinSize(this DesignSize value, DesignSize minSize)
        {
            if (ApproxLess(value.Width, minSize.Width) || ApproxLess(value.Height, minSize.Height))
            {
                value = new DesignSize(ApproxLess(value.Width, minSize.Width) ? minSize.Width : value.Width,
                    ApproxLess(value.Height, minSize.Height) ? minSize.Height : value.Height);
            }
            return value;
        }

        internal static DesignPoint RestrictAtMaxLocation(this DesignPoint value, DesignPoint maxLoc)
        {
            // Clamped coordinates are converted back to each coordinate's own unit, so a value
            // given in inches stays in inches.
            var lUnit = value.Left.OriginalUnit;
            var tUnit = value.Top.OriginalUnit;

            if (maxLoc != DesignPoint.Empty)
            {
                if (value.Left > maxLoc.Left || value.Top > maxLoc.Top)
                {
                    Length left = value.Left > maxLoc.Left && maxLoc.Left.ToTwips() >= 0 ? maxLoc.Left.ConvertToUnit(lUnit) : value.Left;
                    Length top = value.Top > maxLoc.Top && maxLoc.Top.ToTwips() >= 0 ? maxLoc.Top.ConvertToUnit(tUnit) : value.Top;
                    value = new DesignPoint(left, top);
                }
            }

            return value;
        }

        internal static DesignPoint RestrictAtMinLocation(this DesignPoint value)
        {
            var lUnit = value.Left.OriginalUnit;
            var tUnit = value.Top.OriginalUnit;
            // The minimum location is always the origin, built in each coordinate's unit so the
            // comparison and result keep that unit.
            var left = new Length(0.0, value.Left.OriginalUnit);
            var top = new Length(0.0, value.Top.OriginalUnit);

            if (value.Left < left || value.Top < top)
            {
                value = new DesignPoint(value.Left < left && left.ToTwips() >= 0 ? left.ConvertToUnit(lUnit) : value.Left
                    , value.Top < top && top.ToTwips() >= 0 ? top.ConvertToUnit(tUnit) : value.Top);
            }
            return value;
        }
    }
}
