/*
 * Supports page-report layout and rendering with an error type, section forking, and helper
 * extensions over layout areas, plus a body component. LayoutException keeps its error code as a
 * string in the Data dictionary, and ErrorCode parses it back. The area helpers find the style,
 * action, report, text boxes and integer bounds of an area. They also work out corner rounding and
 * build a clip path, where the GetCornerRounding diameters set the arc sizes and each area's
 * first/last flags decide which corners are rounded. SortedChildren orders child areas by z-index
 * with a stable tie-break, and RenderedBody exposes a body definition with a lazily created style
 * and report items built on each access.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Layout
{
    /// <summary>
    /// Exception for layout failures, whose kind is read through ErrorCode. Only the private
    /// constructor, reached from the static factories, stores that code. Extra details such as
    /// names or widths go into Data under their own keys.
    /// </summary>
    [System.Serializable]
    public sealed class LayoutException : System.Exception
    {

        public enum ErrorCodes
        {
            /// <summary>
            /// Subreport too small to hold content on a single page.
            /// </summary>
            SubreportTooSmall,

            InfinitePages,

            /// <summary>
            /// Column width smaller than column spacing.
            /// </summary>
            InvalidColumnSpacing,
        }

        /// <summary>
        /// Error code.
        /// </summary>
        public ErrorCodes ErrorCode => (ErrorCodes)System.Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());

        /// <summary>
        /// Builds the message from the resource format with the subreport name first and the report
        /// name second. Both names are also kept in Data under "Subreport" and "Report" so callers
        /// can read them without parsing the message.
        /// </summary>
        internal static LayoutException SubreportTooSmall(string subreportName, string reportName)
        {
            return new LayoutException(ErrorCodes.SubreportTooSmall, string.Format(Properties.Resources.SubreportTooSmall, subreportName, reportName)) {
                Data = { ["Subreport"] = subreportName, ["Report"] = reportName },
            };
        }

        internal static LayoutException InfinitePages()
        {
            return new LayoutException(ErrorCodes.InfinitePages, Properties.Resources.InfinitePages);
        }

        /// <summary>
        /// Keeps the offending width in Data under "ColumnWidth". The message itself comes from the
        /// resource unformatted.
        /// </summary>
        internal static LayoutException InvalidColumnSpacing(int columnWidth)
        {
            return new LayoutException(ErrorCodes.InvalidColumnSpacing, Properties.Resources.InvalidColumnSpacing) { Data = { ["ColumnWidth"] = columnWidth } };
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public LayoutException()
        { }

        /// <summary>
        /// Stores the enum name rather than the enum value, so ErrorCode can rebuild it with
        /// Enum.Parse from whatever Data holds.
        /// </summary>
        private LayoutException(ErrorCodes errorCode, string message)
            : base(message)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }

        /// <summary>
        /// Serialization constructor; the error code travels inside the base Data dictionary, so no
        /// extra fields are restored here.
        /// </summary>
        protected LayoutException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        { }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
static class ReportSectionExtensions {
    /// <summary>
    /// Returns a section bound to the given rendering context. Wrapper and main sections are
    /// rebound, and MainReportSection2 builds a new section for the context. Any other section type
    /// is returned as the same instance, so it stays shared between contexts.
    /// </summary>
    public static GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportSectionBase Fork(this GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportSectionBase section, GrapeCity.ActiveReports.Core.Rendering.RenderingContext context)
    {
        switch (section)
        {
            case ReportSectionWrapper wrapperSection:
                return wrapperSection.Rebind(context);
            case MainReportSection mainSection:
                return mainSection.Rebind(context);
            case MainReportSection2 mainSection2:
                return mainSection2.CreateForContext(context);
            default:
                return section;
        }
    }
}
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    static class LayoutAreaExtensions2
    {
        /// <summary>
        /// Throws instead of returning null when GetStyle yields nothing, for example for list
        /// content areas, so callers always get a color or an exception.
        /// </summary>
        public static string GetDefaultBorderColorForArea(this ILayoutArea area)
        {
            var styleEvaluator = GrapeCity.ActiveReports.Rendering.Components.LayoutAreaExtensionsPublic.GetStyle(area);
            if (styleEvaluator == null)
                throw new System.Exception("Can't get style evaluator.");
            return styleEvaluator.DefaultBorderColor;
        }

        /// <summary>
        /// A null area gives an empty sequence. Otherwise the tree is walked through Flatten,
        /// treating null Children as empty, and only areas whose ReportItem is an ITextBox are
        /// kept.
        /// </summary>
        public static IEnumerable<ITextBox> GetTextBoxes(this ILayoutArea area)
        {
            if (area == null)
                return Enumerable.Empty<ITextBox>();
            return area.Flatten(a => a.Children ?? Enumerable.Empty<ILayoutArea>()).Select(a => a.ReportItem).OfType<ITextBox>();
        }

        /// <summary>
        /// A section area carries its report directly. Any other area is resolved through its
        /// page's body area, and null comes back when there is no page or the body area is not a
        /// section.
        /// </summary>
        public static IReport GetReport(this ILayoutArea area)
        {
            if (area is null)
                return null;

            if (area is ILayoutSection section)
                return section.Report;

            var page = area.Page;
            if (page is null)
                return null;

            if (page.BodyArea is not ILayoutSection bodySection)
                return null;

            return bodySection.Report;
        }

        /// <summary>
        /// Content that knows its own integer bounds is used as is. Otherwise the float position
        /// and size are truncated by the casts, so a Left of 10.7 becomes 10.
        /// </summary>
        public static GrapeCity.ActiveReports.Layout.Rect<int> Bounds(this ILayoutArea area)
        {
            if (area is IBoundedContent boundedContent)
                return boundedContent.Bounds;

            return new GrapeCity.ActiveReports.Layout.Rect<int>((int)area.Left, (int)area.Top, (int)area.Width, (int)area.Height);
        }

        public static float GetDefaultRoundingForArea(this ILayoutArea area)
        {
            // Gives 0 when the owner is not a shape or has no rounding radius; otherwise the
            // Default radius in twips.
            var shape = area.ContentRange.Owner as IShape;
            return shape == null || shape.RoundingRadius == null ? 0f : shape.RoundingRadius.Default.ToTwips();
        }

        /// <summary>
        /// Returns the rounding at the start of a border in Width and at its end in Height,
        /// following the clockwise order used by GetClipPath. Top runs left to right, Right runs
        /// top to bottom, Bottom runs right to left, and Left runs bottom to top. A corner is
        /// rounded only when the area is on that outer edge of a split item; other ends get 0.
        /// </summary>
        public static System.Drawing.SizeF GetCornerRoundingsForArea(this ILayoutArea area, GrapeCity.ActiveReports.Rendering.GraphicalRenderers.BorderType borderType, float defaultValue)
        {
            var shape = area.ContentRange.Owner as IShape;
            if (shape is null)
                return System.Drawing.SizeF.Empty;
            if (shape.RoundingRadius is null)
                return System.Drawing.SizeF.Empty;

            // Both flags start false, so each |= below acts as a plain assignment from the area's
            // edge flags.
            bool isTerminalPoint = false;
            bool isInitialPoint = false;

            float start, end;
            switch (borderType)
            {
                case GrapeCity.ActiveReports.Rendering.GraphicalRenderers.BorderType.Top:
                    isTerminalPoint |= area.IsLastHorizontally;
                    isInitialPoint |= area.IsFirstHorizontally;
                    start = isInitialPoint ? shape.GetCornerRounding(Corner.TopLeft, defaultValue) : 0f;
                    end = isTerminalPoint ? shape.GetCornerRounding(Corner.TopRight, defaultValue) : 0f;
                    break;
                case GrapeCity.ActiveReports.Rendering.GraphicalRenderers.BorderType.Left:
                    isTerminalPoint |= area.IsLastVertically;
                    isInitialPoint |= area.IsFirstVertically;
                    start = isTerminalPoint ? shape.GetCornerRounding(Corner.BottomLeft, defaultValue) : 0f;
                    end = isInitialPoint ? shape.GetCornerRounding(Corner.TopLeft, defaultValue) : 0f;
                    break;
                case GrapeCity.ActiveReports.Rendering.GraphicalRenderers.BorderType.Right:
                    isTerminalPoint |= area.IsLastVertically;
                    isInitialPoint |= area.IsFirstVertically;
                    start = isInitialPoint ? shape.GetCornerRounding(Corner.TopRight, defaultValue) : 0f;
                    end = isTerminalPoint ? shape.GetCornerRounding(Corner.BottomRight, defaultValue) : 0f;
                    break;
                case GrapeCity.ActiveReports.Rendering.GraphicalRenderers.BorderType.Bottom:
                    isTerminalPoint |= area.IsLastHorizontally;
                    isInitialPoint |= area.IsFirstHorizontally;
                    start = isTerminalPoint ? shape.GetCornerRounding(Corner.BottomRight, defaultValue) : 0f;
                    end = isInitialPoint ? shape.GetCornerRounding(Corner.BottomLeft, defaultValue) : 0f;
                    break;
                default:
                    return System.Drawing.SizeF.Empty;
            }

            return new System.Drawing.SizeF(start, end);
        }

        public enum Corner
        {
            TopLeft,
            TopRight,
            BottomRight,
            BottomLeft,
        }

        /// <summary>
        /// Yields a diameter, not a radius, because the undefined-or-twips value is doubled. The
        /// result is floored at 0 and capped by the shape's width and height when those are
        /// positive. For example, a radius of 10 twips on a 15-twip-wide shape gives 20, which is
        /// capped to 15. An undefined corner uses defaultValue, also doubled. An unknown corner
        /// gives 0.
        /// </summary>
        public static float GetCornerRounding(this IShape reportItemShape, Corner corner, float defaultValue)
        {
            PageReportModel.Length cornerRounding;
            switch (corner)
            {
                case Corner.TopLeft:
                    cornerRounding = reportItemShape.RoundingRadius.TopLeft;
                    break;
                case Corner.TopRight:
                    cornerRounding = reportItemShape.RoundingRadius.TopRight;
                    break;
                case Corner.BottomRight:
                    cornerRounding = reportItemShape.RoundingRadius.BottomRight;
                    break;
                case Corner.BottomLeft:
                    cornerRounding = reportItemShape.RoundingRadius.BottomLeft;
                    break;
                default:
                    return 0f;
            }
            var calculatedRounding = (cornerRounding.IsUndefined ? defaultValue : cornerRounding.ToTwips()) * 2;

            calculatedRounding = System.Math.Max(0, calculatedRounding);
            var elementWidth = reportItemShape.Width.ToTwips();
            var elementHeight = reportItemShape.Height.ToTwips();
            // A zero or negative size is skipped so an unsized shape does not cap the rounding
            // down to nothing.
            if (elementWidth > 0)
                calculatedRounding = System.Math.Min(elementWidth, calculatedRounding);
            if (elementHeight > 0)
                calculatedRounding = System.Math.Min(elementHeight, calculatedRounding);

            return calculatedRounding;
        }

        /// <summary>
        /// Header and footer sections always clip to the plain rectangle, and ellipse shapes clip
        /// to the inscribed ellipse. Null means no clipping: the owner is not a shape, or it has no
        /// radius, or it has no rounding and neither Clip nor Scroll overflow.
        /// </summary>
        public static GrapeCity.ActiveReports.Drawing.PathEx GetClipPath(this ILayoutArea area, System.Drawing.RectangleF rect)
        {
            if (area is ILayoutSection section && section.SectionType != GrapeCity.ActiveReports.Extensibility.Layout.Areas.LayoutPageSectionType.SectionBody)
            {
                var path = new GrapeCity.ActiveReports.Drawing.PathEx();
                path.AddRectangle(rect);
                return path;
            }
            var shape = area.ContentRange.Owner as IShape;
            if (shape is null)
                return null;
            if (shape.ShapeStyle == PageReportModel.ShapeStyle.Ellipse)
            {
                var ellipsePath = new GrapeCity.ActiveReports.Drawing.PathEx();
                ellipsePath.AddEllipse(rect.Left, rect.Top, rect.Width, rect.Height);
                return ellipsePath;
            }
            if (shape.RoundingRadius == null)
                return null;

            // With no radius defined anywhere, the area is clipped only when it is a scrollable
            // rectangle whose overflow hides content; otherwise no clip path is returned.
            if (shape.RoundingRadius.TopLeft.IsUndefined && shape.RoundingRadius.TopRight.IsUndefined && shape.RoundingRadius.BottomLeft.IsUndefined && shape.RoundingRadius.BottomRight.IsUndefined
                           && shape.RoundingRadius.Default.IsUndefined)
            {
                if (area.ContentRange.Owner is IScrollableRectangle scrollableRectangle
                    && (scrollableRectangle.Overflow == PageReportModel.Overflow.Clip || scrollableRectangle.Overflow == PageReportModel.Overflow.Scroll))
                {
                    var simplePath = new GrapeCity.ActiveReports.Drawing.PathEx();
                    simplePath.AddRectangle(rect);
                    return simplePath;
                }

                return null;
            }

            // Traces the outline clockwise from the top-left corner. Each corner becomes an arc
            // whose bounding box side is the GetCornerRounding diameter, with angles 180, 270, 0
            // and 90 for top-left, top-right, bottom-right and bottom-left. A corner is only
            // rounded when this area fragment lies on both of that corner's outer edges.
            var path1 = new GrapeCity.ActiveReports.Drawing.PathEx();

            // An undefined Default converts to whatever ToTwips gives for it; per-corner values
            // still take priority inside GetCornerRounding.
            var defValue = shape.RoundingRadius.Default.ToTwips();

            // When the top-left is not rounded, a zero-length line at the corner starts the figure
            // so the later AddLineTo calls have a start point.
            var tmp = area.IsFirstHorizontally && area.IsFirstVertically ? shape.GetCornerRounding(Corner.TopLeft, defValue) : 0f;
            if (tmp > 0)
                path1.AddArc(rect.Left, rect.Top, tmp, tmp, 180, 90);
            else
                path1.AddLine(new System.Numerics.Vector2(rect.Left, rect.Top), new System.Numerics.Vector2(rect.Left, rect.Top));
            tmp = area.IsLastHorizontally && area.IsFirstVertically ? shape.GetCornerRounding(Corner.TopRight, defValue) : 0f;
            if (tmp > 0)
                path1.AddArc(rect.Right - tmp, rect.Top, tmp, tmp, 270, 90);
            else
                path1.AddLineTo(new System.Numerics.Vector2(rect.Right, rect.Top));
            tmp = area.IsLastHorizontally && area.IsLastVertically ? shape.GetCornerRounding(Corner.BottomRight, defValue) : 0f;
            if (tmp > 0)
                path1.AddArc(rect.Right - tmp, rect.Bottom - tmp, tmp, tmp, 0.0f, 90);
            else
                path1.AddLineTo(new System.Numerics.Vector2(rect.Right, rect.Bottom));
            tmp = area.IsFirstHorizontally && area.IsLastVertically ? shape.GetCornerRounding(Corner.BottomLeft, defValue) : 0f;
            if (tmp > 0)
                path1.AddArc(rect.Left, rect.Bottom - tmp, tmp, tmp, 90, 90);
            else
                path1.AddLineTo(new System.Numerics.Vector2(rect.Left, rect.Bottom));
            // Closing the figure joins the bottom-left end back to the top-left start, which draws
            // the left edge.
            path1.CloseFigure();

            return path1;
        }
    }
}
namespace GrapeCity.ActiveReports.Rendering.Components
{
    public static class LayoutAreaExtensionsPublic
    {
        /// <summary>
        /// A RenderedReport answers from its own flag. Any other report counts as fixed-page when
        /// some body item is an IFixedPage. A null report or null body gives false.
        /// </summary>
        public static bool IsFixedPage(this GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport report)
        {
            if (report is GrapeCity.ActiveReports.Core.Rendering.Internal.RenderedReport traits)
                return traits.IsFpl;

            return report?.Body?.ReportItems.FirstOrDefault(a => a is IFixedPage) is not null;
        }

        /// <summary>
        /// Null or empty children give an empty array. Each child is paired with its original index
        /// so equal z-indexes keep their list order, because Array.Sort alone does not preserve the
        /// order of equal keys.
        /// </summary>
        public static IEnumerable<ILayoutArea> SortedChildren(this ILayoutArea area)
        {
            if (area?.Children == null
                    || area.Children.Count == 0)
                return new ILayoutArea[] { };

            var indexedChildren = new KeyValuePair<ILayoutArea, int>[area.Children.Count];
            for (int i = 0; i < area.Children.Count; i++)
            {
                indexedChildren[i] = new KeyValuePair<ILayoutArea, int>(area.Children[i], i);
            }

            System.Array.Sort(indexedChildren, LayoutAreaComparer.Compare);

            var sortedChildren = new ILayoutArea[area.Children.Count];

            for (int i = 0; i < area.Children.Count; i++)
            {
                sortedChildren[i] = indexedChildren[i].Key;
            }

            return sortedChildren;
        }

        /// <summary>
        /// Checks in order: list content has no style; a TOC item uses its own style when set; a
        /// fixed-page range uses the page style, per data scope when the fixed page has one;
        /// section areas use the page header, body or page footer style. Everything else falls back
        /// to the report item's style, then the content owner's style. A section type outside the
        /// three cases also reaches that fallback.
        /// </summary>
        public static IStyle GetStyle(this GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area)
        {
            if (area == null)
                return null;

            if (area.ContentRange?.Owner is IListContent)
                return null;
            if (area.ContentRange?.Owner is ITocItem tocItem && tocItem.Style is not null)
                return tocItem.Style;
            else if (area.ContentRange is GrapeCity.ActiveReports.Core.Rendering.Internal.IFixedPageRange row)
            {
                if (area.ContentRange.Owner is FixedPage fp && fp.DataScope is not null)
                    return row.Page?.GetStyleForDataScope(fp.DataScope);

                return row.Page?.Style;
            }
            else if (area is GrapeCity.ActiveReports.Core.Rendering.Internal.ISectionArea secion)
            {
                switch (secion.SectionType)
                {
                    case GrapeCity.ActiveReports.Extensibility.Layout.Areas.LayoutPageSectionType.SectionHeader:
                        return secion.ReportSection.Page.PageHeader?.Style;
                    case GrapeCity.ActiveReports.Extensibility.Layout.Areas.LayoutPageSectionType.SectionBody:
                        return secion.ReportSection.Body.Style;
                    case GrapeCity.ActiveReports.Extensibility.Layout.Areas.LayoutPageSectionType.SectionFooter:
                        return secion.ReportSection.Page.PageFooter?.Style;
                }
            }

            return area.ReportItem?.Style ?? area.ContentRange?.Owner?.Style;
        }

        /// <summary>
        /// When interactivity areas exist, only they are searched, so the result is null if none
        /// carries an action, even if the report item has one. The report item's action is used
        /// only when that list is null or empty.
        /// </summary>
        public static IAction GetAction(this GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area)
        {
            var areas = area.InteractivityAreas;
            if (areas is not null && areas.Count > 0)
                return area.InteractivityAreas.FirstOrDefault(a => a.Action != null)?.Action;
            else return area.ReportItem?.Action;
        }

        private static class LayoutAreaComparer
        {
            /// <summary>
            /// Null areas sort before non-null ones, and two nulls compare equal.
            /// </summary>
            public static int Compare(KeyValuePair<ILayoutArea, int> xkvp, KeyValuePair<ILayoutArea, int> ykvp)
            {
                if (xkvp.Key != null)
                {
                    if (ykvp.Key == null)
                    {
                        return 1;
                    }
                    return CompareZIndex(xkvp, ykvp);
                }

                return (ykvp.Key != null) ? -1 : 0;
            }

            /// <summary>
            /// Sorts ascending by ZIndex, with null report items first. At equal z-index a
            /// cumulative text box sorts after a non-cumulative item. Remaining ties fall back to
            /// the original child index, which makes the order total and stable.
            /// </summary>
            private static int CompareZIndex(KeyValuePair<ILayoutArea, int> xkvp, KeyValuePair<ILayoutArea, int> ykvp)
            {
                var x = xkvp.Key.ReportItem;
                var y = ykvp.Key.ReportItem;

                if (x != null)
                {
                    if (y == null)
                    {
                        return 1;
                    }

                    var dc = x.ZIndex.CompareTo(y.ZIndex);
                    if (dc == 0 && IsCumulativeItem(x) && !IsCumulativeItem(y))
                    {
                        return 1;
                    }

                    if (dc == 0 && IsCumulativeItem(y) && !IsCumulativeItem(x))
                    {
                        return -1;
                    }

                    return dc != 0 ? dc : xkvp.Value.CompareTo(ykvp.Value);
                }

                return (y != null) ? -1 : 0;
            }

            /// <summary>
            /// True only for text boxes whose Characteristics include the IsCumulative flag.
            /// </summary>
            private static bool IsCumulativeItem(IReportItem x)
            {
                return x is ITextBox && (((ITextBox)x).Characteristics & Characteristics.IsCumulative) == Characteristics.IsCumulative;
            }
        }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Body component for rendering: it holds the body's definition parts and creates its style and
    /// report items through the rendering context within the parent merge scope.
    /// </summary>
    internal sealed class RenderedBody : RenderComponentBase, IBody, IReportItemContainer
    {
        private readonly PageReportModel.Body _definition;
        private readonly PageReportModel.ReportItemCollection _reportItems;
        private readonly PageReportModel.Style _styleDefinition;
        private readonly PageReportModel.Length _height;
        private readonly bool _isLastFixedPageLayout;
        private readonly GrapeCity.ActiveReports.Rendering.Components.Interfaces.IReportRenderingContext _context;
        private readonly GrapeCity.ActiveReports.Rendering.IDataScopeInternal _parentMergeScope;
        private IStyle _style;
        private int _columns;
        private PageReportModel.Length _columnSpacing;

        /// <summary>
        /// Takes items, style and height from a full body definition, which Definition then
        /// exposes. This path never marks fixed pages as last.
        /// </summary>
        public RenderedBody(PageReportModel.Body definition, GrapeCity.ActiveReports.Rendering.Components.Interfaces.IReportRenderingContext context, GrapeCity.ActiveReports.Rendering.IDataScopeInternal parentMergeScope, int columns, PageReportModel.Length columnSpacing)
        {
            if (definition == null)
                throw new System.ArgumentNullException("bodyDefinition");
            if (context == null)
                throw new System.ArgumentNullException(nameof(context));
            if (parentMergeScope is null)
                throw new System.ArgumentNullException("dataScope");

            _parentMergeScope = parentMergeScope;
            _definition = definition;
            _reportItems = definition.ReportItems;
            _styleDefinition = definition.Style;
            _height = definition.Height;
            _context = context;
            _columns = columns;
            _columnSpacing = columnSpacing;
        }

        /// <summary>
        /// Builds a body from separate parts with no Definition, which stays null. isLastFpl makes
        /// ReportItems mark fixed pages as the last layout.
        /// </summary>
        public RenderedBody(PageReportModel.ReportItemCollection reportItems, PageReportModel.Style styleDefinition, PageReportModel.Length heightDefinition, GrapeCity.ActiveReports.Rendering.Components.Interfaces.IReportRenderingContext context, GrapeCity.ActiveReports.Rendering.IDataScopeInternal parentMergeScope, int columns, PageReportModel.Length columnSpacing, bool isLastFpl)
        {
            if (context == null)
                throw new System.ArgumentNullException(nameof(context));
            if (parentMergeScope is null)
                throw new System.ArgumentNullException("dataScope");

            _parentMergeScope = parentMergeScope;
            _reportItems = reportItems;
            _styleDefinition = styleDefinition;
            _height = heightDefinition;
            _isLastFixedPageLayout = isLastFpl;
            _context = context;
            _columns = columns;
            _columnSpacing = columnSpacing;
        }

        public override object GetService(System.Type serviceType)
        {
            return _context.GetService(serviceType);
        }

        public PageReportModel.Body Definition => _definition;

        /// <summary>
        /// Spacing used when the configured column spacing is undefined.
        /// </summary>
        private static readonly PageReportModel.Length ColumnSpacingLength = new PageReportModel.Length("0.5in");

        PageReportModel.Length IBody.Height => _height;

        int IBody.Columns => _columns;
        PageReportModel.Length IBody.ColumnSpacing => !_columnSpacing.IsUndefined ? _columnSpacing : ColumnSpacingLength;

        /// <summary>
        /// The style is created on first access and reused afterwards, so later changes to the
        /// merge scope do not rebuild it.
        /// </summary>
        IStyle IBody.Style => _style ?? (_style = _context.CreateStyle(_styleDefinition, _parentMergeScope));
        /// <summary>
        /// Each access asks the context for a fresh set of report items, so callers should not
        /// expect the same instances across reads. For the last fixed-page layout, every FixedPage
        /// among them is marked as the last page before return.
        /// </summary>
        public IEnumerable<IReportItem> ReportItems
        {
            get
            {
                var items = _context.CreateReportItems(_reportItems, _parentMergeScope);


                if (_isLastFixedPageLayout)
                {
                    foreach (var ri in items)
                    {
                        if (ri is GrapeCity.ActiveReports.Rendering.Components.FixedPage fixedPage)
                            fixedPage.MarkAsLastFplPage();
                    }
                }

                return items;
            }
        }
    }
}
