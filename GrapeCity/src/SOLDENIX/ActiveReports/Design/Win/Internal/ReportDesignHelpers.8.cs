/*
 * Provides design-time helpers for page reports. It classifies report items as data regions or
 * overflow items. It locates the fixed-page definition and its designer, which supply drag limits
 * and margins. It also computes and paints the enlarged frame that fixed-size items show, and
 * clamps sizes and locations. Overflow names and fixed sizes live in a different place for each
 * item kind, so those helpers branch by kind. Banded lists are read through a BandedListComponent
 * wrapper, and calendars through "calendar:" custom properties. Several recursive walks over the
 * parent/child tree find items by name, top-level overflow items, and the section or page that
 * encloses a component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Matrix = GrapeCity.ActiveReports.PageReportModel.Matrix;
using Rectangle = System.Drawing.Rectangle;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static partial class ReportDesignHelpers
    {
        /// <summary>
        /// True only for an item that has a parent and is a data region (as IsDataRegionEx decides)
        /// or a TableOfContents, and whose enclosing data region, as returned by
        /// GetParentDataRegionEx with the true flag, is a FixedPage. Every other case, including
        /// null, gives false.
        /// </summary>
        internal static bool IsFixedSizeApplicable(ReportItem item)
        {
            if (item != null && item.Parent != null && (IsDataRegionEx(item) || (object)item is TableOfContents))
            {
                return (object)GetParentDataRegionEx(item.Parent, true) is FixedPage;
            }
            return false;
        }
        /// <summary>
        /// List, Table, Matrix and Tablix always count. A CustomReportItem counts only when its
        /// Type is in DataRegionCris. Anything else, including null, gives false because a type
        /// test on null fails.
        /// </summary>
        public static bool IsDataRegionEx(ReportItem item)
        {
            if (!((object)item is List) && !((object)item is Table) && !((object)item is Matrix) && !((object)item is Tablix))
            {
                if ((object)item is CustomReportItem)
                {
                    return DataRegionCris.Contains((item as CustomReportItem).Type);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// The overflow item kinds are OverflowPlaceHolder, anything IsDataRegionEx accepts,
        /// TableOfContents and Subreport. GetTopLevelOverflowItems relies on this set to decide
        /// where to stop descending.
        /// </summary>
        public static bool IsOverflowItem(ReportItem item)
        {
            if (!((object)item is OverflowPlaceHolder) && !IsDataRegionEx(item) && !((object)item is TableOfContents))
            {
                return (object)item is Subreport;
            }
            return true;
        }
        /// <summary>
        /// Tests the control itself first and then each Parent in turn. It returns the first
        /// FixedPageDesigner found, or null when the chain ends without one.
        /// </summary>
        public static FixedPageDesigner GetFplDesigner(Control child)
        {
            if (child == null)
            {
                return null;
            }
            Control control = child;
            while (true)
            {
                if ((object)control is FixedPageDesigner)
                {
                    return (FixedPageDesigner)(object)control;
                }
                control = control.Parent;
                if (control == null)
                {
                    break;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns null when there is no host, when the report is not a single fixed page, or when
        /// the host's designer for that page is not a FixedPageDesigner.
        /// </summary>
        public static FixedPageDesigner GetFplDesigner(Report report, IDesignerHost host)
        {
            if (host == null)
            {
                return null;
            }
            FixedPage fixedPageDefinition = GetFixedPageDefinition(report);
            if (fixedPageDefinition == null)
            {
                return null;
            }
            return host.GetDesigner(fixedPageDefinition) as FixedPageDesigner;
        }
        /// <summary>
        /// A report is fixed-page only with exactly one section whose body holds exactly one item,
        /// and that item is a FixedPage. Example: a body holding a FixedPage and a TextBox has
        /// Count 2 and gives null. A null report leaves the collection null, and a null Count is
        /// not 1, so null is returned.
        /// </summary>
        public static FixedPage GetFixedPageDefinition(Report report)
        {
            ReportItemCollection reportItemCollection = null;
            if (report?.ReportSections.Count == 1)
            {
                reportItemCollection = report?.ReportSections[0].Body?.ReportItems;
            }
            if (reportItemCollection?.Count != 1)
            {
                return null;
            }
            return reportItemCollection[0] as FixedPage;
        }
        /// <summary>
        /// The margins are the bounds of the fixed page designer's active page glyph. The result is
        /// null for reports that are not fixed-page, or when no page glyph is active.
        /// </summary>
        public static Rectangle? GetMargins(ReportDefinitionDesigner designer)
        {
            return GetFplDesigner(designer.PageReport.Report, designer.DesignerHost)?.ActivePageGlyph?.Bounds;
        }
        /// <summary>
        /// Each missing link (host, page report, report) gives null before any designer lookup is
        /// made.
        /// </summary>
        public static IMarginsDesigner GetMarginsProvider(ReportDefinitionDesigner designer)
        {
            IDesignerHost designerHost = designer.DesignerHost;
            if (designerHost == null)
            {
                return null;
            }
            PageReport pageReport = designer.PageReport;
            if (pageReport == null)
            {
                return null;
            }
            Report report = pageReport.Report;
            if (report == null)
            {
                return null;
            }
            // Fixed-page reports take their margins from the active page descriptor. Other reports
            // ask the report's own designer, and the result is null if that designer does not
            // implement IMarginsDesigner.
            if (IsFplReport(report))
            {
                return GetFplDesigner(report, designerHost).ActivePageDescriptor;
            }
            return designerHost.GetDesigner(report) as IMarginsDesigner;
        }
        /// <summary>
        /// Paints the hatched fixed-size frame and its outline. Zero width or height returns early,
        /// which also avoids constructing a Bitmap with a zero dimension, since that constructor
        /// throws ArgumentException.
        /// </summary>
        public static void RenderFixedSizeFrame(Graphics graphics, Rectangle controlBounds, Rectangle frameBounds, Color color)
        {
            if (frameBounds.Width == 0 || frameBounds.Height == 0)
            {
                return;
            }
            // Graphics.Save captures the clip, so the Restore at the end undoes the clip change
            // made below.
            GraphicsState state = graphics.Save();
            Region clip = graphics.Clip;
            // The control area grows by one pixel on each side before it is excluded, so the hatch
            // also stays off the control's edge. Example: (10,10,100,50) becomes (9,9,102,52).
            controlBounds.Inflate(1, 1);
            clip.Exclude(controlBounds);
            graphics.Clip = clip;
            // The hatch is filled into a bitmap the size of the frame and then drawn at
            // frameBounds. Because the clip excludes the control, only the part of the frame
            // outside the control shows.
            using (Bitmap bitmap = new Bitmap(frameBounds.Width, frameBounds.Height))
            {
                using (Graphics bitmapGraphics = Graphics.FromImage(bitmap))
                {
                    using (HatchBrush brush = new HatchBrush(HatchStyle.WideUpwardDiagonal, color, Color.Transparent))
                    {
                        bitmapGraphics.FillRectangle(brush, new Rectangle(0, 0, frameBounds.Width, frameBounds.Height));
                        graphics.DrawImage(bitmap, frameBounds);
                    }
                }
            }
            using (Pen pen = new Pen(color))
            {
                graphics.DrawRectangle(pen, frameBounds);
            }
            graphics.Restore(state);
        }
        /// <summary>
        /// Checks run in this order: TableOfContents, then DataRegion, then banded list, then
        /// calendar. For components that are not CustomReportItem, customReportItem is null when
        /// passed to IsBandedList and IsCalendar. Unmatched components get Rectangle.Empty.
        /// </summary>
        public static Rectangle GetFixedSizeBounds(IComponent component, Rectangle bounds, ConversionService conversion)
        {
            if (component is TableOfContents tableOfContents)
            {
                return GetFixedSizeBounds(tableOfContents, bounds, conversion);
            }
            if (component is DataRegion dataRegion)
            {
                return GetFixedSizeBounds(dataRegion, bounds, conversion);
            }
            CustomReportItem customReportItem = component as CustomReportItem;
            if (IsBandedList(customReportItem))
            {
                return GetFixedSizeBounds(new BandedListComponent(customReportItem), bounds, conversion);
            }
            if (IsCalendar(customReportItem))
            {
                return GetFixedSizeBounds(customReportItem, bounds, conversion);
            }
            return Rectangle.Empty;
        }
        /// <summary>
        /// Only the height grows to the fixed height. Example: bounds height 40 and a fixed height
        /// converting to 120 give 120; a fixed height of 30 leaves 40. The width is kept.
        /// </summary>
        private static Rectangle GetFixedSizeBounds(TableOfContents tableOfContents, Rectangle bounds, ConversionService conversion)
        {
            Rectangle result = bounds;
            result.Height = Math.Max(result.Height, conversion.ToDisplayHeight(tableOfContents.FixedHeight));
            return result;
        }
        private static Rectangle GetFixedSizeBounds(DataRegion dataRegion, Rectangle bounds, ConversionService conversion)
        {
            return GetFixedSizeBounds(new DesignSize(dataRegion.FixedWidth, dataRegion.FixedHeight), bounds, conversion);
        }
        private static Rectangle GetFixedSizeBounds(BandedListComponent bandedList, Rectangle bounds, ConversionService conversion)
        {
            return GetFixedSizeBounds(new DesignSize(bandedList.FixedWidth, bandedList.FixedHeight), bounds, conversion);
        }
        /// <summary>
        /// The calendar stores its fixed size as custom property text, which defaults to "=0". That
        /// text is parsed into Length values. Any other custom item type throws ArgumentException.
        /// </summary>
        private static Rectangle GetFixedSizeBounds(CustomReportItem customReportItem, Rectangle bounds, ConversionService conversion)
        {
            if (!IsCalendar(customReportItem))
            {
                throw new ArgumentException("Not supported custom report item type: " + customReportItem.Type);
            }
            ExpressionInfo customProperty = GetCustomProperty(customReportItem, "calendar:FixedWidth", (ExpressionInfo)"=0");
            ExpressionInfo customProperty2 = GetCustomProperty(customReportItem, "calendar:FixedHeight", (ExpressionInfo)"=0");
            return GetFixedSizeBounds(new DesignSize(new Length(customProperty.ToString()), new Length(customProperty2.ToString())), bounds, conversion);
        }
        /// <summary>
        /// Bounds never shrink here. Each dimension becomes the larger of its display size and the
        /// converted fixed size, and the location is kept. Example: 100x50 bounds with a fixed size
        /// converting to 80x200 give 100x200.
        /// </summary>
        public static Rectangle GetFixedSizeBounds(DesignSize fixedSize, Rectangle bounds, ConversionService conversion)
        {
            Rectangle result = bounds;
            result.Width = Math.Max(result.Width, conversion.ToDisplayWidth(fixedSize.Width));
            result.Height = Math.Max(result.Height, conversion.ToDisplayHeight(fixedSize.Height));
            return result;
        }
        /// <summary>
        /// Repaints the area where the previous fixed-size frame was drawn. A null item does
        /// nothing.
        /// </summary>
        public static void InvalidateOldFixedSizeBounds(ReportItem item, DesignSize oldFixedSize, Glyph glyph, BehaviorService behaviorService, ConversionService conversion)
        {
            if (item != null)
            {
                Rectangle rc = GetFixedSizeBounds(oldFixedSize, glyph.ControlBounds, conversion);
                // The old frame rectangle is inflated by 2 on each side and then widened by the
                // frame size and the selection frame size. This ensures the hatched frame and the
                // selection outline drawn around it are both invalidated.
                rc.Inflate(2, 2);
                rc.Size += FixedSizeGlyph.FixedSizeFrameSize;
                rc.Size += ControlBodyGlyph.SelectionFrameSize;
                behaviorService.Invalidate(rc);
            }
        }
        /// <summary>
        /// Inside a fixed page, dragging is limited to the page's margin bounds. Other designers
        /// get a rectangle from the origin with maximum int size, which is effectively no limit.
        /// </summary>
        internal static Rectangle GetDragBounds(ReportComponentDesigner designer)
        {
            if (designer is FixedPageDesigner fixedPageDesigner)
            {
                return fixedPageDesigner.GetMarginBounds(fixedPageDesigner.Bounds);
            }
            return new Rectangle(0, 0, int.MaxValue, int.MaxValue);
        }
        /// <summary>
        /// Fixed page designers are the only ones that do not grow to fit their children.
        /// </summary>
        internal static bool ShouldAccommodateChildren(ReportComponentDesigner designer)
        {
            return !((object)designer is FixedPageDesigner);
        }
        /// <summary>
        /// After clamping, the parents are resized to the new size, except while undo is in
        /// progress or when the parent is a grid.
        /// </summary>
        internal static DesignSize RestrictAtMaxSize(ReportComponentDesigner designer, DesignSize size, DesignSize maxSize)
        {
            size = RestrictAtMaxSize(size, maxSize);
            if (!designer.UndoService.UndoInProgress && !designer.IsParentGrid)
            {
                designer.ResizeParents(size);
            }
            return size;
        }
        /// <summary>
        /// An Empty maxSize means no limit. A dimension is replaced only when it exceeds the
        /// maximum (by ApproxGreater) and that maximum is non-negative. Example: 5in x 2in with a
        /// maximum of 4in x -1in gives 4in x 2in.
        /// </summary>
        internal static DesignSize RestrictAtMaxSize(DesignSize size, DesignSize maxSize)
        {
            if (maxSize != DesignSize.Empty && (ApproxGreater(size.Width, maxSize.Width) || ApproxGreater(size.Height, maxSize.Height)))
            {
                size = new DesignSize((ApproxGreater(size.Width, maxSize.Width) && maxSize.Width >= Length.Zero) ? maxSize.Width : size.Width, (ApproxGreater(size.Height, maxSize.Height) && maxSize.Height >= Length.Zero) ? maxSize.Height : size.Height);
            }
            return size;
        }
        /// <summary>
        /// Each dimension that is below the minimum (by ApproxLess) is raised to it. Example: 1in x
        /// 3in with a minimum of 2in x 2in gives 2in x 3in.
        /// </summary>
        internal static DesignSize RestrictAtMinSize(DesignSize size, DesignSize minSize)
        {
            if (ApproxLess(size.Width, minSize.Width) || ApproxLess(size.Height, minSize.Height))
            {
                size = new DesignSize(ApproxLess(size.Width, minSize.Width) ? minSize.Width : size.Width, ApproxLess(size.Height, minSize.Height) ? minSize.Height : size.Height);
            }
            return size;
        }
        /// <summary>
        /// The original units are captured so a clamped coordinate is converted back into the unit
        /// the caller used. The comparison here is exact, not approximate. A negative maximum
        /// coordinate leaves that coordinate unchanged.
        /// </summary>
        internal static DesignPoint RestrictAtMaxLocation(DesignPoint location, DesignPoint maxLocation)
        {
            Length.Unit originalUnit = location.Left.OriginalUnit;
            Length.Unit originalUnit2 = location.Top.OriginalUnit;
            if (maxLocation != DesignPoint.Empty && (location.Left > maxLocation.Left || location.Top > maxLocation.Top))
            {
                Length left = ((location.Left > maxLocation.Left && maxLocation.Left.ToTwips() >= 0f) ? MarginValidator.ConvertToUnit(maxLocation.Left, originalUnit) : location.Left);
                Length top = ((location.Top > maxLocation.Top && maxLocation.Top.ToTwips() >= 0f) ? MarginValidator.ConvertToUnit(maxLocation.Top, originalUnit2) : location.Top);
                location = new DesignPoint(left, top);
            }
            return location;
        }
        /// <summary>
        /// Negative coordinates are moved to zero in their own unit. Example: Left -0.5in and Top
        /// 1cm give Left 0in and Top 1cm.
        /// </summary>
        internal static DesignPoint RestrictAtMinLocation(DesignPoint location)
        {
            Length.Unit originalUnit = location.Left.OriginalUnit;
            Length.Unit originalUnit2 = location.Top.OriginalUnit;
            Length left = new Length(0.0, location.Left.OriginalUnit);
            Length top = new Length(0.0, location.Top.OriginalUnit);
            if (location.Left < left || location.Top < top)
            {
                location = new DesignPoint((location.Left < left && left.ToTwips() >= 0f) ? MarginValidator.ConvertToUnit(left, originalUnit) : location.Left, (location.Top < top && top.ToTwips() >= 0f) ? MarginValidator.ConvertToUnit(top, originalUnit2) : location.Top);
            }
            return location;
        }
        /// <summary>
        /// Returns the size the item occupies once its fixed size is counted. Components that are
        /// not a ReportItem keep the given size. Later kind checks override earlier ones.
        /// </summary>
        public static DesignSize GetFixedSize(IComponent component, DesignSize size)
        {
            ReportItem reportItem = component as ReportItem;
            if (reportItem == null)
            {
                return size;
            }
            Length fixedWidth = Length.Empty;
            Length fixedHeight = Length.Empty;
            if (reportItem is DataRegion dataRegion)
            {
                fixedWidth = dataRegion.FixedWidth;
                fixedHeight = dataRegion.FixedHeight;
            }
            // A TableOfContents has only a fixed height, so the width is reset to Empty and only
            // the height is adjusted.
            if (reportItem is TableOfContents tableOfContents)
            {
                fixedWidth = Length.Empty;
                fixedHeight = tableOfContents.FixedHeight;
            }
            CustomReportItem customReportItem = reportItem as CustomReportItem;
            if (IsBandedList(customReportItem))
            {
                BandedListComponent bandedListComponent = new BandedListComponent(customReportItem);
                fixedWidth = bandedListComponent.FixedWidth;
                fixedHeight = bandedListComponent.FixedHeight;
            }
            if (IsCalendar(customReportItem))
            {
                fixedWidth = new Length((string)GetCustomProperty(customReportItem, "calendar:FixedWidth", (ExpressionInfo)"=0"));
                fixedHeight = new Length((string)GetCustomProperty(customReportItem, "calendar:FixedHeight", (ExpressionInfo)"=0"));
            }
            // Each dimension with a defined, non-zero fixed value gains the difference between the
            // fixed value and the item's own size. Example: item width 2in, fixed width 5in and a
            // proposed width of 2.5in give 2.5 + 5 - 2 = 5.5in. An undefined or zero fixed value
            // keeps the proposed dimension.
            return new DesignSize(fixedWidth.IsUndefined || ApproxEquals(fixedWidth, Length.Zero) ? size.Width : (size.Width + fixedWidth - reportItem.Width), fixedHeight.IsUndefined || ApproxEquals(fixedHeight, Length.Zero) ? size.Height : (size.Height + fixedHeight - reportItem.Height));
        }
        /// <summary>
        /// Each item kind keeps its overflow name in a different place. Banded lists go through the
        /// wrapper and calendars through the "calendar:OverflowName" custom property. A null item
        /// gives an empty string, and so does any item that matches no kind.
        /// </summary>
        public static string GetOverflowName(ReportItem item)
        {
            if (item == null)
            {
                return string.Empty;
            }
            if (item is DataRegion dataRegion)
            {
                return dataRegion.OverflowName;
            }
            if (item is Subreport subreport)
            {
                return subreport.OverflowName;
            }
            if (item is TableOfContents tableOfContents)
            {
                return tableOfContents.OverflowName;
            }
            CustomReportItem customReportItem = item as CustomReportItem;
            if (IsBandedList(customReportItem))
            {
                BandedListComponent bandedListComponent = new BandedListComponent(customReportItem);
                return bandedListComponent.OverflowName;
            }
            if (IsCalendar(customReportItem))
            {
                return (string)GetCustomProperty(customReportItem, "calendar:OverflowName", null);
            }
            return (item as OverflowPlaceHolder)?.OverflowName ?? string.Empty;
        }
        /// <summary>
        /// Mirrors GetOverflowName for writing. A null item is ignored, as is an item of any kind
        /// that is not handled.
        /// </summary>
        public static void SetOverflowName(ReportItem item, string name)
        {
            if (item == null)
            {
                return;
            }
            if (item is DataRegion dataRegion)
            {
                dataRegion.OverflowName = name;
                return;
            }
            if (item is Subreport subreport)
            {
                subreport.OverflowName = name;
                return;
            }
            if (item is TableOfContents tableOfContents)
            {
                tableOfContents.OverflowName = name;
                return;
            }
            CustomReportItem customReportItem = item as CustomReportItem;
            if (IsBandedList(customReportItem))
            {
                // The wrapper copies the custom item's state. Setting OverflowName changes only
                // the wrapper until UpdateCustomReportItemAndNotify(true) writes it back to the
                // custom report item.
                new BandedListComponent(customReportItem)
                {
                    OverflowName = name
                }.UpdateCustomReportItemAndNotify(true);
                return;
            }
            if (IsCalendar(customReportItem))
            {
                // The default is null, so SetCustomProperty removes the property when the
                // converted name equals null under ExpressionInfo's == operator.
                SetCustomProperty(customReportItem, "calendar:OverflowName", (ExpressionInfo)name, null);
                return;
            }
            if (item is OverflowPlaceHolder overflowPlaceHolder)
            {
                overflowPlaceHolder.OverflowName = name;
            }
        }
        /// <summary>
        /// Returns the named definition's Value, or defaultValue when the collection has no entry
        /// with that name.
        /// </summary>
        private static ExpressionInfo GetCustomProperty(CustomReportItem item, string name, ExpressionInfo defaultValue)
        {
            CustomPropertyDefinition customPropertyDefinition = item.CustomProperties[name];
            if (customPropertyDefinition != null)
            {
                return customPropertyDefinition.Value;
            }
            return defaultValue;
        }
        /// <summary>
        /// Keeps the collection minimal. A value equal to the default removes any existing entry.
        /// Otherwise a missing entry is added and an existing one has its Value replaced.
        /// </summary>
        private static void SetCustomProperty(CustomReportItem item, string name, ExpressionInfo value, ExpressionInfo defaultValue)
        {
            CustomPropertyDefinitionCollection customProperties = item.CustomProperties;
            CustomPropertyDefinition customPropertyDefinition = customProperties[name];
            if (defaultValue == value)
            {
                if (customPropertyDefinition != null)
                {
                    customProperties.Remove(customPropertyDefinition);
                }
            }
            else if (customPropertyDefinition == null)
            {
                customProperties.Add(new CustomPropertyDefinition(name, value));
            }
            else
            {
                customPropertyDefinition.Value = value;
            }
        }
        /// <summary>
        /// Collects overflow items in document order. The walk does not descend into an overflow
        /// item, so overflow items nested inside a data region are not returned. An item that is
        /// not a container gives null from the recursive call and adds nothing. A null container
        /// gives null, and an empty one gives an empty list.
        /// </summary>
        public static ICollection<ReportItem> GetTopLevelOverflowItems(IRdlContainer container)
        {
            if (container == null)
            {
                return null;
            }
            List<ReportItem> list = new List<ReportItem>();
            foreach (ReportItem reportItem in container.ReportItems)
            {
                if (IsOverflowItem(reportItem))
                {
                    list.Add(reportItem);
                    continue;
                }
                ICollection<ReportItem> topLevelOverflowItems = GetTopLevelOverflowItems(reportItem as IRdlContainer);
                if (topLevelOverflowItems != null)
                {
                    list.AddRange(topLevelOverflowItems);
                }
            }
            return list;
        }
        /// <summary>
        /// Depth-first search that checks a component before its children and returns the first
        /// name match, compared case-insensitively in the invariant culture. A null or empty name
        /// gives null at once. The foreach casts each element to IReportComponent, so an element of
        /// another type throws InvalidCastException.
        /// </summary>
        public static ReportItem FindReportItemRecursively(IEnumerable components, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            foreach (IReportComponent item in components)
            {
                if (item is ReportItem reportItem && string.Compare(reportItem.Name, name, true, CultureInfo.InvariantCulture) == 0)
                {
                    return reportItem;
                }
                if (!(item is IReportComponentContainer container))
                {
                    continue;
                }
                reportItem = FindReportItemRecursively(container.Components, name);
                if (reportItem != null)
                {
                    return reportItem;
                }
            }
            return null;
        }
        /// <summary>
        /// Searches the pages in order and returns the first match. A null fixed page or no match
        /// gives null.
        /// </summary>
        public static ReportItem FindReportItemInFixedPage(FixedPage fixedPage, string name)
        {
            if (fixedPage == null)
            {
                return null;
            }
            foreach (Page page in fixedPage.Pages)
            {
                ReportItem reportItem = FindReportItemRecursively(page.ReportItems, name);
                if (reportItem != null)
                {
                    return reportItem;
                }
            }
            return null;
        }
        /// <summary>
        /// Climbs until the next container is a ReportSection and returns the component directly
        /// beneath it. Example: a TextBox inside a Rectangle in the body returns the body. A parent
        /// that is not a ReportComponent makes the result null for that step.
        /// </summary>
        internal static ReportComponent GetSection(IComponent component)
        {
            if (!(component is ReportComponent reportComponent))
            {
                return null;
            }
            IReportComponentContainer reportComponentContainer = reportComponent.Parent;
            ReportComponent result = reportComponent;
            while (reportComponentContainer != null && !((object)reportComponentContainer is ReportSection))
            {
                result = reportComponentContainer as ReportComponent;
                reportComponentContainer = reportComponentContainer.Parent;
            }
            return result;
        }
        /// <summary>
        /// Same climb as GetSection, but it stops below a FixedPage, so it returns the child of the
        /// FixedPage that contains the component.
        /// </summary>
        internal static ReportComponent GetPage(IComponent component)
        {
            if (!(component is ReportComponent reportComponent))
            {
                return null;
            }
            IReportComponentContainer reportComponentContainer = reportComponent.Parent;
            ReportComponent result = reportComponent;
            while (reportComponentContainer != null && !((object)reportComponentContainer is FixedPage))
            {
                result = reportComponentContainer as ReportComponent;
                reportComponentContainer = reportComponentContainer.Parent;
            }
            return result;
        }
        /// <summary>
        /// Matches by reference against the section's body, page header and page footer. Example:
        /// the body of section "Section1" gives "Section1Body". A component that matches none, or
        /// one with no section, gives an empty string.
        /// </summary>
        internal static string GetSectionName(ReportComponent component)
        {
            ReportSection reportSection = GetReportSection((IReportComponent)component);
            if (reportSection != null)
            {
                if ((object)reportSection.Body == component)
                {
                    return reportSection.Name + "Body";
                }
                if ((object)reportSection.Page.PageHeader == component)
                {
                    return reportSection.Name + "Header";
                }
                if ((object)reportSection.Page.PageFooter == component)
                {
                    return reportSection.Name + "Footer";
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// A ReportSection returns itself. Other report components are resolved through their
        /// ancestors. An IReportItemChild is resolved through its parent. Anything else gives null.
        /// </summary>
        internal static ReportSection GetReportSection(IComponent component)
        {
            if (!(component is ReportSection result))
            {
                if (!(component is IReportComponent reportComponent))
                {
                    if (component is IReportItemChild reportItemChild)
                    {
                        return GetReportSection((IReportComponent)reportItemChild.Parent);
                    }
                    return null;
                }
                return GetReportSection(reportComponent);
            }
            return result;
        }
        /// <summary>
        /// The climb starts at the component's parent, so a section passed here is not returned as
        /// itself. The first ReportSection ancestor is returned, or null when there is none.
        /// </summary>
        private static ReportSection GetReportSection(IReportComponent component)
        {
            if (component == null)
            {
                return null;
            }
            ReportSection result = null;
            IReportComponentContainer reportComponentContainer = component.Parent;
            while (reportComponentContainer != null)
            {
                if (reportComponentContainer is ReportSection reportSection)
                {
                    result = reportSection;
                    break;
                }
                reportComponentContainer = reportComponentContainer.Parent;
            }
            return result;
        }
    }
}
