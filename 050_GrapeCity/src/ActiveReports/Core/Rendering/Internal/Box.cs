/*
 * Builds and measures layout boxes for a parsed HTML content tree and locates page-break positions
 * inside them. The static Create factory picks a concrete box type from the element's computed CSS
 * display value, then from its local name, and returns PlaceholderBox, TextBox2 or
 * EntityReferenceBox for other content. Each box keeps its container, render context, element
 * name, class and id, and a computed style that is cached per pseudo state. Measure stores the
 * subclass's MeasureContent result before calling the OnMeasured hook. ContainerBox walks its
 * SortedChildren to build hyperlink interactivity maps and to resolve where a page break can fall.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.FormattedText.Layout;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.Rendering.Bidi;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class LayoutBox2 : System.IComparable
    {
        protected const int NotSet = -1;

        private float _baseline;
        private ContentNode _content;
        private ILayoutBox _container;
        private SizeF _size = SizeF.Empty;
        private PointF _location = PointF.Empty;
        private BoxType _displayType = BoxType.Inline;
        private FloatLocation _floatSide = FloatLocation.None;
        private Clearance _clearSide;
        private bool _isFloated;
        private bool _isPositioned;
        private string _localName = string.Empty;
        private string _id = string.Empty;
        private string _class = string.Empty;
        private bool _isVisible = true;
        private RenderContext _context;
        private bool _isBreakBefore;
        private bool _isBreakAfter;
        private string _backgroundImage;
        private ICssStyleDeclaration _computedStyle;
        private int _childIndex;
        private DirectionalOverrideStatus _bidiOverride;

        /// <summary>
        /// One compiled regex shared by all boxes; ApplyBackgroundImage reads group 2 as the
        /// function name and group 3 as the value.
        /// </summary>
        private static readonly Regex URIRegex = new Regex(CssValue.URIPattern, RegexOptions.Compiled);

        protected RenderContext Context
        {
            get { return _context; }
            private set { _context = value; }
        }

        /// <summary>
        /// Returns null when the content is neither text, an ElementNode nor an XmlEntityReference,
        /// and also for a br placed directly in a TableBox or PageFlowBox, so callers must handle a
        /// missing box.
        /// </summary>
        public static LayoutBox2 Create(ContentNode content, ILayoutBox container, RenderContext context)
        {
            // TEXT
            var paragraph = content as TextContent2;
            // TextContent2 is tested before the element checks, so such text never reaches the
            // display-based branches.
            if (paragraph != null)
            {
                return new TextBox2(paragraph, container, context);
            }

            // ELEMENT
            var element = content.Element as ElementNode;
            if (element != null)
            {
                // Display is resolved without any pseudo selector, and TagEquals makes every
                // comparison below case-insensitive.
                var display = element.GetComputedStringValue("display", PseudoSelectors.None);
                var local = content.Element.LocalName;

                if (TagEquals(display, "list-item"))
                {
                    return new ListItemBox(element, container, context);
                }

                if (TagEquals(display, "table"))
                {
                    return new TableBox(element, container, BoxType.Block, context);
                }

                if (TagEquals(display, "inline-table"))
                {
                    return new TableBox(element, container, BoxType.Inline, context);
                }

                if (TagEquals(display, "table-row"))
                {
                    return new PageFlowBox(element, container, context);
                }

                if (TagEquals(display, "table-row-group"))
                {
                    return new FlowBox(element, container, context);
                }

                if (TagEquals(display, "table-header-group"))
                {
                    return new SectionBox(element, container, context);
                }

                if (TagEquals(display, "table-footer-group"))
                {
                    return new ParagraphBox(element, container, context);
                }

                if (TagEquals(display, "table-cell"))
                {
                    return new TableCell2(element, container, context);
                }

                if (TagEquals(display, "table-column"))
                {
                    return new InlineBox(element, container, context);
                }

                if (TagEquals(display, "table-column-group"))
                {
                    return new DomChildrenBox(element, container, context);
                }

                if (TagEquals(display, "table-caption"))
                {
                    return new InlineLayout(element, container, context);
                }

                // Local names are checked only after no table or list display matched, so a body
                // with display "table" still becomes a TableBox.
                if (TagEquals(local, "body"))
                {
                    return new BlockBox(element, container, context);
                }

                if (TagEquals(local, "a"))
                {
                    // Only an exact "block" display gives a block link; for example,
                    // "inline-block" or "flex" gives an inline LinkBox.
                    return new LinkBox(element, container, TagEquals(display, "block") ? BoxType.Block : BoxType.Inline, context);
                }

                // Any element with child nodes becomes a BlockBox here, so the img, br, hr, p, div
                // and pre branches below are reached only by childless elements.
                if (content.Element.ChildNodes.Count > 0)
                {
                    return new BlockBox(element, container, context);
                }

                if (TagEquals(local, "img"))
                {
                    var inlineContent = content as ImageContentRange;
                    // An img becomes an ImageBox only when the content is an ImageContentRange;
                    // any other img content becomes an empty PlaceholderBox.
                    return inlineContent != null ? new ImageBox(inlineContent, container, string.Equals(display, "block", System.StringComparison.InvariantCultureIgnoreCase) ? BoxType.Block : BoxType.Inline, context) : (LayoutBox2)new PlaceholderBox(content, container, context);
                }

                if (TagEquals(local, "br"))
                {
                    return container is TableBox || container is PageFlowBox ? null : new LineBreakBox(content, container, context);
                }

                if (TagEquals(local, "hr"))
                {
                    return new BlockBox(content.Element, container, BoxType.Block, context);
                }

                if (TagEquals(local, "p"))
                {
                    return new BlockBox(content.Element, container, BoxType.Block, context);
                }

                if (TagEquals(local, "div"))
                {
                    return new BlockBox(content.Element, container, BoxType.Block, context);
                }

                if (TagEquals(local, "pre"))
                {
                    return new BlockBox(content.Element, container, BoxType.Block, context);
                }

                // A childless element with no recognised name, such as an empty span, gets a
                // zero-size placeholder.
                return new PlaceholderBox(content, container, context);
            }

            // TEXT
            var inline = content as TextContent;
            // Reached only when content.Element is not an ElementNode.
            if (inline != null)
            {
                return new TextBox2(inline, container, context);
            }

            // ENTITY REFERENCE
            var reference = content.Element as System.Xml.XmlEntityReference;
            if (reference != null)
            {
                return new EntityReferenceBox(reference, container, context);
            }

            return null;
        }

        /// <summary>
        /// Stores the url value only when the regex matches with the function name "url"; a missing
        /// or "none" value returns early without clearing an earlier stored image.
        /// </summary>
        protected void ApplyBackgroundImage(ICssStyleDeclaration style)
        {
            var backgroundImage = style.GetPropertyCssValue("background-image");

            if (backgroundImage == null || backgroundImage.CssText == "none")
            {
                return;
            }

            var match = URIRegex.Match(backgroundImage.CssText);

            if (match.Success)
            {
                if (match.Groups[2].Value == "url")
                {
                    _backgroundImage = match.Groups[3].Value;
                }
            }
        }

        /// <summary>
        /// Class and id stay empty strings when the attribute is absent or the content is not an
        /// XmlElement.
        /// </summary>
        protected LayoutBox2(ContentNode content, ILayoutBox container, BoxType displayType, RenderContext context)
        {
            Context = context;
            _content = content;
            _container = container;

            if (content != null && content.Element != null)
            {
                var element = content.Element as System.Xml.XmlElement;
                if (element != null)
                {
                    _localName = element.LocalName;
                    if (element.HasAttribute("class"))
                    {
                        _class = element.GetAttribute("class");
                    }

                    if (element.HasAttribute("id"))
                    {
                        _id = element.GetAttribute("id");
                    }
                }
            }

            _displayType = displayType;
        }

        public ILayoutBox Container
        {
            get { return _container; }
        }

        protected string BackgroundImage
        {
            get { return _backgroundImage; }
        }

        public ContentNode Content
        {
            get { return _content; }
        }

        internal BoxType DisplayType
        {
            get { return _displayType; }
            set { _displayType = value; }
        }

        internal bool IsFloated
        {
            get { return _isFloated; }
            set { _isFloated = value; }
        }

        internal bool IsPositioned
        {
            get { return _isPositioned; }
            set { _isPositioned = value; }
        }

        /// <summary>
        /// ComputedStyle compares this value with the cached style's PseudoContext, so changing it
        /// forces the style to be resolved again.
        /// </summary>
        internal PseudoSelectors PseudoState { get; set; }

        internal FloatLocation FloatSide
        {
            get { return _floatSide; }
            set { _floatSide = value; }
        }

        internal Clearance ClearSide
        {
            get { return _clearSide; }
            set { _clearSide = value; }
        }

        internal bool IsBreakBefore
        {
            get { return _isBreakBefore; }
            set { _isBreakBefore = value; }
        }

        internal bool IsBreakAfter
        {
            get { return _isBreakAfter; }
            set { _isBreakAfter = value; }
        }

        // This caches the ComputedStyle for the element.
        public virtual ICssStyleDeclaration ComputedStyle()
        {
            // The cached style is reused only while its pseudo context matches PseudoState; if the
            // resolver returns null, the call throws instead of returning null.
            if ((_computedStyle == null) || (PseudoState != _computedStyle.PseudoContext))
            {
                _computedStyle = StyleResolver.ResolveStyle(Content.Element, PseudoState, true);
            }

            if (_computedStyle == null)
            {
                throw new System.InvalidOperationException("could not resolve parent style!");
            }

            return _computedStyle;
        }

        public virtual PointF Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public string LocalName
        {
            get { return _localName; }
        }

        public string Class
        {
            get { return _class; }
        }

        public string Id
        {
            get { return _id; }
        }

        /// <summary>
        /// By default a box cannot split: head is null, tail is the whole box, and the result is
        /// false.
        /// </summary>
        public virtual bool TrySplit(float width, FontInfo font, bool firstBox, out LayoutBox2 head, out LayoutBox2 tail)
        {
            head = null;
            tail = this;
            return false;
        }

        public virtual SizeF Size
        {
            get { return _size; }
        }

        /// <summary>
        /// Defaults to the last measured width, so this is 0 before Measure or SetSize has run.
        /// </summary>
        public virtual float MinimumWidth
        {
            get { return _size.Width; }
        }

        public virtual float MinimumContentWidth
        {
            get { return MinimumWidth; }
        }

        public virtual float MaximumContentWidth
        {
            get { return 0F; }
        }

        public virtual bool HasChildren
        {
            get { return false; }
        }

        public virtual IList<LayoutBox2> Children
        {
            // A new empty array is returned on each call, so adding to it does not change the box.
            get { return new LayoutBox2[0]; }
        }

        public virtual void PrepareToLayout()
        {
        }

        protected void SetSize(System.Drawing.SizeF size)
        {
            _size = size;
        }

        public SizeF Measure(SizeF maxSize)
        {
            // The size is stored before OnMeasured runs, so overrides of that hook already see the
            // new Size.
            _size = MeasureContent(maxSize);
            OnMeasured();
            return _size;
        }

        protected abstract SizeF MeasureContent(SizeF maxSize);

        /// <summary>
        /// Bottom = offset + Location.Y + Size.Height. For offset 10, Y 5 and height 20 the bottom
        /// is 35: a break at 40 returns 35, while a break at 30 returns lastFit unchanged.
        /// </summary>
        internal virtual float ResolveClearance(float breakPosition, float lastFit, float offset)
        {
            float l = offset + Location.Y + Size.Height;

            return l > breakPosition ? lastFit : l;
        }

        protected virtual void OnMeasured()
        {
        }

        public float Baseline
        {
            get { return _baseline; }
            set { _baseline = value; }
        }

        internal bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        internal virtual int ChildIndex
        {
            get { return _childIndex; }
            set { _childIndex = value; }
        }

        internal DirectionalOverrideStatus BidiOverride
        {
            get { return _bidiOverride; }
            set { _bidiOverride = value; }
        }

        public abstract void Draw(GraphicsRenderContext context, IBoxStatusHolder content);

        public virtual bool ForceToSplit(float maxHeight)
        {
            return false;
        }

        // convenient ToString override
        public override string ToString()
        {
            if (Content == null)
            {
                return this.GetType().ToString() + " {Element:No Content}";
            }

            return this.GetType().ToString() + " {Element:" + Content?.ToString() + "}";
        }

        public void Trace()
        {
            TraceBox(this, 0);
        }

        /// <summary>
        /// Walks only BlockBox children depth first, raising level by one for each nesting step.
        /// </summary>
        private static void TraceBox(LayoutBox2 box, int level)
        {
            if (box is BlockBox)
            {
                foreach (var index in ((BlockBox)box).Children)
                {
                    TraceBox(index, level + 1);
                }
            }
        }

        protected void AddInteractiveArea(IHasActionsMap hasActionsMap, ILayoutArea area, System.Drawing.RectangleF bounds)
        {

            // Nothing is recorded unless an actions map is given, the immediate container is a
            // LinkBox and the area has an interactivity list.
            if (hasActionsMap == null || !(Container is LinkBox container) || area.InteractivityAreas == null)
            {
                return;
            }

            var url = container.Href;
            var anchor = new HyperLinkAction2(url);
            var offset = bounds.Location;
            var range = area.ContentRange as FormattedContentRange;
            if (range != null)
            {
                // For formatted ranges the range offset is added, so the region sits at the
                // range's place within the area.
                offset = new System.Drawing.PointF(offset.X + range.Offset.X, offset.Y + range.Offset.Y);
            }

            // Skipped when the range is currently on a different page than the area's page.
            if (range != null && area.Page != null && range.CurrentPageNumber != area.Page.PageNumber)
            {
                return;
            }

            // The rectangle's origin is the shifted offset plus the area's Left and Top, and its
            // size is the size of the given bounds.
            var currentArea = new System.Drawing.RectangleF(offset + new SizeF(area.Left, area.Top), bounds.Size);

            // The id is the area name plus the current area count; for example, "Cell1#2" when two
            // areas are already listed.
            var id = area.Name + "#" + area.InteractivityAreas.Count;

            var interactiveArea = new InteractiveArea(id, RegionEx.CreateRegion(currentArea), new HyperLinkAction2(url), null);
            // The region is listed only when the area has a page, but the action below is
            // registered either way.
            if (area.Page != null)
            {
                area.InteractivityAreas.Add(interactiveArea);
            }

            // The indexer replaces any action already stored under the same id.
            hasActionsMap.Actions[id] = anchor;
        }

        public virtual void FillInteractivityMap(IHasActionsMap hasActionsMap, ILayoutArea area, PointF offset)
        {
        }

        internal virtual bool AllowsBreak(bool strict)
        {
            return false;
        }

        /// <summary>
        /// Returns style width converted into twips units
        /// </summary>
        /// <returns>Style width converted into twips units. Returns null if width is "auto" or a percentage, or if <see cref="Content"/> or its element is null.</returns>
        public float? GetStyleWidthInTwips()
        {
            float? width = null;
            if (Content != null && Content.Element != null)
            {
                ICssValueBase property = ComputedStyle().GetPropertyCssValue("width");

                // A percentage or "auto" width leaves the result null; any other primitive value
                // is converted to twips.
                if (((CssPrimitiveValue)property).PrimitiveType != CssPrimitiveType.Percentage && !"auto".Equals(property.CssText, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    width = ((CssPrimitiveValue)property).ToTwips();
                }
            }

            return width;
        }

        public int CompareTo(object obj)
        {
            // A non-LayoutBox2 argument is treated as null, which returns -1.
            return this.CompareTo(obj as LayoutBox2);
        }

        /// <summary>
        /// Orders boxes top to bottom, then left to right. For example, boxes at (5,10) and (3,10)
        /// have equal Y, so X decides and the result is 1. A null argument returns -1.
        /// </summary>
        public int CompareTo(LayoutBox2 box)
        {
            if (box == null)
            {
                return -1;
            }

            int result = Location.Y.CompareTo(box.Location.Y);

            if (result == 0)
            {
                return this.Location.X.CompareTo(box.Location.X);
            }

            return result;
        }

        internal static bool TagEquals(string left, string right)
        {
            // Uses an invariant, case-insensitive comparison, so "DIV" matches "div" and two nulls
            // are equal.
            return string.Equals(left, right, System.StringComparison.InvariantCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Stands in for content with no dedicated box. It measures as empty, so the blue fill covers a
    /// zero-size rectangle unless a subclass sets a size.
    /// </summary>
    internal class PlaceholderBox : LayoutBox2
    {
        public PlaceholderBox(ContentNode content, ILayoutBox container, RenderContext context)
            : base(content, container, BoxType.Inline, context)
        {
        }

        protected override System.Drawing.SizeF MeasureContent(System.Drawing.SizeF maxSize)
        {
            // nothing to do!
            return SizeF.Empty;
        }

        public override void Draw(GraphicsRenderContext context, IBoxStatusHolder content)
        {
            using (var brush = context.Canvas.CreateSolidBrush(Color.Blue))
            {
                context.Canvas.FillRectangle(brush, new RectangleF(System.Drawing.PointF.Empty, Size));
            }
        }
    }

    /// <summary>
    /// Takes no space and draws nothing.
    /// </summary>
    internal class LineBreakBox : LayoutBox2
    {
        public LineBreakBox(ContentNode content, ILayoutBox container, RenderContext context)
            : base(content, container, BoxType.Inline, context)
        {
        }

        protected override System.Drawing.SizeF MeasureContent(System.Drawing.SizeF maxSize)
        {
            // nothing to do!
            return SizeF.Empty;
        }

        public override void Draw(GraphicsRenderContext context, IBoxStatusHolder content)
        {
            // nothing to do!
        }
    }

    /// <summary>
    /// Base for boxes with children; subclasses supply SortedChildren in the order used for
    /// interactivity and break resolution.
    /// </summary>
    internal abstract class ContainerBox : LayoutBox2
    {
        protected ContainerBox(ContentNode content, ILayoutBox container, BoxType displayType, RenderContext context)
            : base(content, container, displayType, context)
        {
        }

        public abstract List<LayoutBox2> SortedChildren { get; }

        public override void FillInteractivityMap(IHasActionsMap hasActionsMap, ILayoutArea area, System.Drawing.PointF offset)
        {
            base.FillInteractivityMap(hasActionsMap, area, offset);

            foreach (var box in SortedChildren)
            {
                // Each child gets the accumulated offset plus this container's Location, so nested
                // links end up at positions relative to the area.
                var off = new System.Drawing.PointF(offset.X + Location.X, offset.Y + Location.Y);
                box.FillInteractivityMap(hasActionsMap, area, off);
            }
        }

        /// <summary>
        /// Looks for the child that straddles the break and resolves the break inside it, using the
        /// child's top as its new offset. Otherwise the largest child bottom above the break is
        /// returned. For example, with a break at 50, children spanning 0–20 and 20–45 give 45.
        /// </summary>
        internal override float ResolveClearance(float breakPosition, float lastFit, float offset)
        {
            if (HasChildren)
            {
                for (int index = 0; index < SortedChildren.Count; index++)
                {
                    LayoutBox2 box = SortedChildren[index];
                    float num = offset + box.Location.Y;
                    float num2 = num + box.Size.Height;
                    // A list item's marker can reach lower than the item itself, so the lower of
                    // the two bottoms counts.
                    ListItemBox2 marker = (box as ListItemBox)?.Marker;

                    if (marker != null)
                    {
                        num2 = System.Math.Max(num2, num + marker.Location.Y + marker.Size.Height);
                    }

                    // Both comparisons are strict, so a child whose bottom or top lies exactly on
                    // the break neither straddles it nor, at the bottom, raises lastFit.
                    if (num2 > breakPosition && num < breakPosition)
                    {
                        return box.ResolveClearance(breakPosition, lastFit, num);
                    }

                    if (num2 < breakPosition && num2 > lastFit)
                    {
                        lastFit = num2;
                    }
                }

                return lastFit;
            }

            // A container with no children falls back to its own bottom edge.
            return base.ResolveClearance(breakPosition, lastFit, offset);
        }
    }
}
