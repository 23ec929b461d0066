/*
 * Builds a tree of layout boxes from an HTML DOM node, measures it, and draws it across pages.
 * Each constructor reads the computed CSS style into spacing, a BlockLayoutContext and pagination
 * rules. Children are built lazily by EnsureChildren, which groups inline content into anonymous
 * blocks or runs BuildChildren for first-letter, ::before/::after and bidi splitting.
 * MeasureContent resolves CSS width and height, runs inline or block layout through LayoutEngine2,
 * and then OnMeasured aligns and justifies each line. Draw walks a status tree that mirrors
 * SortedChildren to paint the background, the clipped children and the borders of the part on the
 * current page. Reset clears the cached children, sorted children and size so that the next access
 * rebuilds them from the DOM.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Bidi;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.Xml;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using System.Linq;
using GrapeCity.ActiveReports.FormattedText;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents an inline or block container box.
    /// </summary>
    internal class HtmlBox :
        SortedContainerBox,
        ILineLayoutContext,
        ILayoutBox,
        IPageBreakRules,
        GrapeCity.ActiveReports.FormattedText.Layout.Boxes.IContainingBlock,
        GrapeCity.ActiveReports.FormattedText.Layout.Boxes.ICuttingBlock
    {

        /// <summary>
        /// Tag names that get an accessible structure element while drawing. EndAccessibleElement
        /// closes one element for any name in this list. StartAccessibleElement opens exactly one
        /// element for each of them: a list for ol and ul, a paragraph for p, and a heading for h1
        /// to h6. The two calls therefore stay balanced for every listed tag.
        /// </summary>
        private static readonly string[] accessibleTags = new[]
        {
            "p",
            "h1",
            "h2",
            "h3",
            "h4",
            "h5",
            "h6",
            "ol",
            "ul"
        };

        /// <summary>
        /// Style given to the style-only constructor. When it is set, ComputedStyle returns it
        /// instead of the inherited lookup. CreateAnonymousBlock uses this to give a wrapper block
        /// its parent's declaration even though the wrapper has no DOM node.
        /// </summary>
        private readonly ICssStyleDeclaration customStyle;

        /// <summary>
        /// Absolute offset cached by CurrentOffset. PointF.Empty means "not computed yet", so a box
        /// whose computed offset is exactly (0,0) is recomputed on every read, which gives the same
        /// value.
        /// </summary>
        private PointF currentOffset = Point.Empty;
        /// <summary>
        /// Set by EnsureChildren from ContainsBlockLevel and also settable through
        /// IsBlockContainer. MeasureContent uses block layout when this is true, even if the box
        /// has in-flow children.
        /// </summary>
        private bool isBlockContainer;
        /// <summary>
        /// Margins, paddings and border widths, each indexed 0 top, 1 right, 2 bottom and 3 left,
        /// as the Sum*Spacing helpers read them. It is BoxStyle.Empty for boxes built without a
        /// node. In that case every spacing sum is SizeF.Empty and Draw skips the margin inset.
        /// </summary>
        private BoxStyle spacing;
        /// <summary>
        /// Owns the lines, floats and positioned boxes. Lines, Floats, PositionedBoxes and all
        /// line-box requests from LayoutEngine2 go through it. MeasureContent may replace its
        /// MaxSize when a fixed width or height is set.
        /// </summary>
        private BlockLayoutContext lineLayout;
        /// <summary>
        /// Measured size. It is written by MeasureContent and filled lazily by the Size getter
        /// while it is still (0,0). Reset sets it back to empty.
        /// </summary>
        private SizeF size;
        /// <summary>
        /// Cache behind SortedChildren. It is null until first read and set back to null by Reset,
        /// so the layout lines it comes from must be complete before it is read.
        /// </summary>
        private List<LayoutBox2> sortedChildren;
        /// <summary>
        /// Widest list-marker label found by CreateListMarkers. It only grows during a measure pass
        /// and is zeroed by Reset.
        /// </summary>
        private float maxListMarkerWidth;
        /// <summary>
        /// Count of list-item children. EnsureChildren adds one for each child with display
        /// list-item, and BuildChildren adds one for each ListItemBox. MeasureContent creates
        /// markers only when the count is positive.
        /// </summary>
        private int listLineCount;
        /// <summary>
        /// Orphan and widow minimums default to 2. ReadPaginationRules overrides them only when the
        /// style has a length-typed value.
        /// </summary>
        private int orphans = 2;
        private int widows = 2;
        /// <summary>
        /// Break-before and break-after keep the enum's default value unless ReadPaginationRules
        /// finds a recognised keyword. Break-inside starts at Avoid.
        /// </summary>
        private GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak pageBreakBefore;
        private GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak pageBreakAfter;
        private GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak pageBreakInside = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Avoid;
        /// <summary>
        /// Child boxes. The field is null until EnsureChildren runs, and Reset sets it back to null
        /// so the children are rebuilt from the DOM.
        /// </summary>
        private IList<LayoutBox2> children;

        /// <summary>
        /// Creates a new instance of the <see cref="HtmlBox"/> class.
        /// </summary>
        /// <param name="element">Associated DOM element.</param>
        /// <param name="container">Containing box.</param>
        /// <param name="renderer">Renderer.</param>
        public HtmlBox( StyledElement element, ILayoutBox container, RenderContext renderer )
         : base( element == null ? null : IBoxContent.Create( element ), container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, renderer )
        {
            // With an element, the box starts inline from the base constructor and becomes Block
            // only when display is "block", compared without case. Without an element it is an
            // empty-spacing block whose max size comes from the container alone.
            if ( element != null )
            {
                // The style is read once, here, and used both for the background URL and for
                // spacing. spacing must be assigned before the BlockLayoutContext is built,
                // because ComputeMaxSize adds SumTopLeftSpacing and SumBottomRightSpacing to a
                // fixed CSS width or height.
                ICssStyleDeclaration style = ComputedStyle();
                ExtractBackgroundUrl( style );
                spacing = new BoxStyle( style, ( LayoutBox2 ) this );
                lineLayout = new BlockLayoutContext( this, ComputeMaxSize(), SumTopLeftSpacing( spacing ), SumBottomRightSpacing( spacing ), renderer );
                // Only "block" switches the type here. Other display values such as list-item or
                // table leave the box inline until EnsureChildren, which may promote it to Block
                // when it finds block-level children.
                string display = style.GetPropertyValue( "display" );
                if ( "block".Equals( display, StringComparison.InvariantCultureIgnoreCase ) )
                {
                    BoxType = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block;
                }
                ReadPaginationRules( style );
            }
            else
            {
                // A null element gives zero spacing, so TopLeftOffset, BottomRightOffset and
                // ChildSize add or subtract nothing.
                spacing = BoxStyle.Empty;
                lineLayout = new BlockLayoutContext( this, ComputeMaxSize(), SizeF.Empty, SizeF.Empty, renderer );
                BoxType = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block;
            }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="HtmlBox"/> class.
        /// </summary>
        /// <param name="node">Associated DOM node for anonymous block container.</param>
        /// <param name="container">Containing box.</param>
        /// <param name="type">Formatting type of the element box.</param>
        /// <param name="renderer">Renderer.</param>
        public HtmlBox( System.Xml.XmlNode node, ILayoutBox container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType type, RenderContext renderer )
         : base( node == null ? null : IBoxContent.Create( node ), container, type, renderer )
        {
            // Unlike the element constructor, this one keeps the caller's box type and never reads
            // display. EnsureChildren and CreateAnonymousBlock use it to force a node to Inline or
            // Block.
            if ( node != null )
            {
                ICssStyleDeclaration style = ComputedStyle();
                ExtractBackgroundUrl( style );
                spacing = new BoxStyle( style, ( LayoutBox2 ) this );
                lineLayout = new BlockLayoutContext( this, ComputeMaxSize(), SumTopLeftSpacing( spacing ), SumBottomRightSpacing( spacing ), renderer );
                ReadPaginationRules( style );
            }
            else
            {
                // With no node, spacing is empty and the line layout gets no top-left or
                // bottom-right offsets. The style-only constructor relies on this path.
                spacing = BoxStyle.Empty;
                lineLayout = new BlockLayoutContext( this, ComputeMaxSize(), SizeF.Empty, SizeF.Empty, renderer );
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlBox"/> class.
        /// </summary>
        /// <param name="node">Associated DOM node for anonymous block container.</param>
        /// <param name="container">Containing box.</param>
        /// <param name="renderer">Renderer.</param>
        protected HtmlBox( System.Xml.XmlNode node, ILayoutBox container, RenderContext renderer )
         : base( node == null ? null : IBoxContent.Create( node ), container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block, renderer )
        {
            // Always a block with empty spacing. The node's style is not read here, even when the
            // node is not null, so a single box wrapped by CreateAnonymousBlock gets no margins,
            // padding, borders or pagination rules of its own.
            spacing = BoxStyle.Empty;
            lineLayout = new BlockLayoutContext( this, ComputeMaxSize(), SizeF.Empty, SizeF.Empty, renderer );
        }

        /// <summary>
        /// Chains to the node constructor with a null node, so spacing is empty and the line layout
        /// is created before customStyle is assigned. The given style therefore affects
        /// ComputedStyle, EnsureChildren and drawing, but not spacing or the initial max size.
        /// </summary>
        public HtmlBox( ICssStyleDeclaration style, ILayoutBox container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType type, RenderContext renderer )
            : this( (System.Xml.XmlNode)null, container, type, renderer )
        {
            customStyle = style;
        }

        /// <summary>
        /// Left-side and top-side sum of padding, margin and border width. For example, left
        /// padding 10, margin 20 and border 5 give a width of 35. It is SizeF.Empty when spacing is
        /// empty.
        /// </summary>
        public SizeF TopLeftOffset
        {
            get
            {
                return SumTopLeftSpacing( spacing );
            }
        }

        /// <summary>
        /// Right-side and bottom-side counterpart of TopLeftOffset, read from spacing indexes 1 and
        /// 2.
        /// </summary>
        public SizeF BottomRightOffset
        {
            get
            {
                return SumBottomRightSpacing( spacing );
            }
        }

        /// <summary>
        /// A stored custom style wins over the inherited lookup. ComputeMaxSize, MeasureContent,
        /// Draw and EnsureChildren all read style through this method.
        /// </summary>
        public override ICssStyleDeclaration ComputedStyle()
        {
            if ( customStyle != null )
            {
                return customStyle;
            }
            return base.ComputedStyle();
        }

        /// <summary>
        /// Read by MeasureContent to choose between block and inline layout. EnsureChildren
        /// overwrites it whenever the element has child nodes, so a value set from outside lasts
        /// only for elements without children or after the children are built.
        /// </summary>
        internal bool IsBlockContainer
        {
            get
            {
                return isBlockContainer;
            }

            set
            {
                isBlockContainer = value;
            }
        }

        /// <summary>
        /// Reads orphans and widows only when the value is a CssLengthValue, truncating the float.
        /// For example, 2.9 becomes 2. Break keywords are compared case-sensitively, and any
        /// unrecognised keyword leaves the current field value unchanged.
        /// </summary>
        private void ReadPaginationRules( ICssStyleDeclaration style )
        {
            ICssValue propertyCssValue = style.GetPropertyCssValue( "orphans" );
            if ( propertyCssValue != null && propertyCssValue is CssLengthValue )
            {
                float floatValue = (float) ( ( CssLengthValue ) propertyCssValue ).GetFloatValue( CssPrimitiveType.Number );
                orphans = (int) floatValue;
            }
            propertyCssValue = style.GetPropertyCssValue( "widows" );
            if ( propertyCssValue != null && propertyCssValue is CssLengthValue )
            {
                float floatValue2 = (float) ( ( CssLengthValue ) propertyCssValue ).GetFloatValue( CssPrimitiveType.Number );
                widows = (int) floatValue2;
            }
            // Maps auto, avoid, always, left and right to PageBreak values. Any other string
            // leaves pageBreakBefore as it was.
            string propertyValue = style.GetPropertyValue( "page-break-before" );
            if ( propertyValue != null )
            {
                string key;
                if ( ( key = propertyValue ) != null )
                {
                    if ( !(key == "auto") )
                    {
                        if ( !(key == "avoid") )
                        {
                            if ( !(key == "always") )
                            {
                                if ( !(key == "left") )
                                {
                                    if ( key == "right" )
                                    {
                                        pageBreakBefore = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Right;
                                    }
                                }
                                else
                                {
                                    pageBreakBefore = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Left;
                                }
                            }
                            else
                            {
                                pageBreakBefore = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Always;
                            }
                        }
                        else
                        {
                            pageBreakBefore = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Avoid;
                        }
                    }
                    else
                    {
                        pageBreakBefore = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Auto;
                    }
                }
            }
            // The same keyword mapping as for page-break-before, applied to pageBreakAfter.
            propertyValue = style.GetPropertyValue( "page-break-after" );
            if ( propertyValue != null )
            {
                string key2;
                if ( ( key2 = propertyValue ) != null )
                {
                    if ( !(key2 == "auto") )
                    {
                        if ( !(key2 == "avoid") )
                        {
                            if ( !(key2 == "always") )
                            {
                                if ( !(key2 == "left") )
                                {
                                    if ( key2 == "right" )
                                    {
                                        pageBreakAfter = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Right;
                                    }
                                }
                                else
                                {
                                    pageBreakAfter = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Left;
                                }
                            }
                            else
                            {
                                pageBreakAfter = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Always;
                            }
                        }
                        else
                        {
                            pageBreakAfter = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Avoid;
                        }
                    }
                    else
                    {
                        pageBreakAfter = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Auto;
                    }
                }
            }
            // page-break-inside accepts only auto and avoid. A missing value returns early and
            // keeps the Avoid default.
            propertyValue = style.GetPropertyValue( "page-break-inside" );
            if ( propertyValue == null )
            {
                return;
            }
            string key3;
            if ( ( key3 = propertyValue ) != null )
            {
                if ( key3 == "auto" )
                {
                    pageBreakInside = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Auto;
                    return;
                }
                // Every other keyword returns without a change. Execution falls through to the
                // assignment below only for "avoid".
                if ( key3 != "avoid" )
                {
                    return;
                }
            }
            pageBreakInside = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak.Avoid;
        }

        /// <summary>
        /// Exposes the parsed margins, paddings and border widths to other layout code.
        /// </summary>
        internal BoxStyle Spacing
        {
            get
            {
                return spacing;
            }
        }

        /// <summary>
        /// Space left for children: the max size minus the spacing on both sides. For example,
        /// width 1000 with 50 on the left and 30 on the right leaves 920. Child boxes read this
        /// through their container in ComputeMaxSize.
        /// </summary>
        public virtual SizeF ChildSize
        {
            get
            {
                SizeF maxSize = MaxSize;
                SizeF sizeF = SumTopLeftSpacing( spacing );
                SizeF sizeF2 = SumBottomRightSpacing( spacing );
                maxSize.Height -= sizeF.Height + sizeF2.Height;
                maxSize.Width -= sizeF.Width + sizeF2.Width;
                return maxSize;
            }
        }

        /// <summary>
        /// Not cached: every read re-runs ComputeMaxSize. It therefore follows changes in the
        /// container's ChildSize and in the style.
        /// </summary>
        public virtual SizeF MaxSize
        {
            get
            {
                return ComputeMaxSize();
            }
        }

        /// <summary>
        /// Widest minimum width among the children. -1 marks "no child seen", and then the box's
        /// own Size.Width is returned instead. Reading Children builds the children if they do not
        /// exist yet.
        /// </summary>
        public override float MinimumWidth
        {
            get
            {
                float widest = -1f;
                using ( IEnumerator<LayoutBox2> enumerator = Children.GetEnumerator() )
                {
                    while ( enumerator.MoveNext() )
                    {
                        LayoutBox2 current = enumerator.Current;
                        widest = Math.Max( widest, current.MinimumWidth );
                    }
                }
                if ( widest == -1f )
                {
                    return Size.Width;
                }
                return widest;
            }
        }

        /// <summary>
        /// Largest child MinimumContentWidth. With no children it returns 0, unlike MinimumWidth,
        /// which falls back to Size.Width.
        /// </summary>
        public override float MinimumContentWidth
        {
            get
            {
                float widest = 0f;
                using ( IEnumerator<LayoutBox2> enumerator = Children.GetEnumerator() )
                {
                    while ( enumerator.MoveNext() )
                    {
                        LayoutBox2 current = enumerator.Current;
                        widest = Math.Max( current.MinimumContentWidth, widest );
                    }
                }
                return widest;
            }
        }

        /// <summary>
        /// Reading Children runs EnsureChildren, so this check can build the child boxes as a side
        /// effect.
        /// </summary>
        public override bool HasChildren
        {
            get
            {
                return Children.Count > 0;
            }
        }

        /// <summary>
        /// Forces the SortedChildren cache to be built from the current lines, floats and
        /// positioned boxes.
        /// </summary>
        public bool HasSortedChildren
        {
            get
            {
                return SortedChildren.Count > 0;
            }
        }

        /// <summary>
        /// Starts from the container's ChildSize, or from SizeF.Empty when there is no container,
        /// and adjusts it only for boxes with an element. Absolute and fixed boxes can only shrink
        /// the inherited size. Other boxes replace it with their CSS width or height plus spacing.
        /// Percentages resolve against Container.MaxSize, and lengths are converted from points to
        /// twips through FloatExtensions.
        /// </summary>
        private SizeF ComputeMaxSize()
        {
            SizeF result = SizeF.Empty;
            ILayoutBox containerBlock = Container;
            if ( containerBlock != null )
            {
                result = containerBlock.ChildSize;
            }
            if ( Content != null && Content.Element != null )
            {
                ICssStyleDeclaration style = ComputedStyle();
                string propertyValue = style.GetPropertyValue( "position" );
                // For absolute or fixed boxes, top, bottom, left and right are edge coordinates.
                // Example: top 100 and height 300 give a bottom of
                // 400 and a cap of 300.
                if ( "absolute".Equals( propertyValue, StringComparison.InvariantCultureIgnoreCase ) || "fixed".Equals( propertyValue, StringComparison.InvariantCultureIgnoreCase ) )
                {
                    // Edges default to 0, so a missing top makes a height measure from 0, and a
                    // missing left makes a width measure from 0.
                    float top = 0f;
                    float left = 0f;
                    float right = 0f;
                    float bottom = 0f;
                    ICssValue propertyCssValue = style.GetPropertyCssValue( "top" );
                    if ( propertyCssValue != null && propertyCssValue is CssLengthValue )
                    {
                        if ( ( ( CssNumericValue ) propertyCssValue ).PrimitiveType == CssPrimitiveType.Percentage )
                        {
                            top = (float) ( ( double ) Container.MaxSize.Height * ( double ) ( ( CssNumericValue ) propertyCssValue ).GetFloatValue( CssPrimitiveType.Percentage ) );
                            top /= 100f;
                        }
                        else
                        {
                            top = FloatExtensions.FromPointsToTwips( (float) ( (CssLengthValue) propertyCssValue ).GetFloatValue( CssPrimitiveType.Pt ) );
                        }
                    }
                    propertyCssValue = style.GetPropertyCssValue( "bottom" );
                    if ( propertyCssValue != null && propertyCssValue is CssLengthValue )
                    {
                        if ( ( ( CssNumericValue ) propertyCssValue ).PrimitiveType == CssPrimitiveType.Percentage )
                        {
                            bottom = (float) ( ( double ) Container.MaxSize.Height * ( double ) ( ( CssNumericValue ) propertyCssValue ).GetFloatValue( CssPrimitiveType.Percentage ) );
                            bottom /= 100f;
                        }
                        else
                        {
                            bottom = FloatExtensions.FromPointsToTwips( (float) ( (CssLengthValue) propertyCssValue ).GetFloatValue( CssPrimitiveType.Pt ) );
                        }
                    }
                    else
                    {
                        // Without a bottom edge, the CSS height is turned into a bottom edge by
                        // adding top, so that bottom minus top equals the height.
                        propertyCssValue = style.GetPropertyCssValue( "height" );
                        if ( propertyCssValue != null && propertyCssValue is CssLengthValue )
                        {
                            if ( ( ( CssNumericValue ) propertyCssValue ).PrimitiveType == CssPrimitiveType.Percentage )
                            {
                                bottom = (float) ( ( double ) Container.MaxSize.Height * ( double ) ( ( CssNumericValue ) propertyCssValue ).GetFloatValue( CssPrimitiveType.Percentage ) );
                                bottom /= 100f;
                                bottom += top;
                            }
                            else
                            {
                                bottom = FloatExtensions.FromPointsToTwips( (float) ( (CssLengthValue) propertyCssValue ).GetFloatValue( CssPrimitiveType.Pt ) ) + top;
                            }
                        }
                    }
                    // The horizontal edges follow the same rules as top and bottom: percentages
                    // resolve against the container's max width, and a missing right falls back to
                    // width plus left.
                    propertyCssValue = style.GetPropertyCssValue( "left" );
                    if ( propertyCssValue != null && propertyCssValue is CssLengthValue )
                    {
                        if ( ( ( CssNumericValue ) propertyCssValue ).PrimitiveType == CssPrimitiveType.Percentage )
                        {
                            left = (float) ( ( double ) Container.MaxSize.Width * ( double ) ( ( CssNumericValue ) propertyCssValue ).GetFloatValue( CssPrimitiveType.Percentage ) );
                            left /= 100f;
                        }
                        else
                        {
                            left = FloatExtensions.FromPointsToTwips( (float) ( (CssLengthValue) propertyCssValue ).GetFloatValue( CssPrimitiveType.Pt ) );
                        }
                    }
                    propertyCssValue = style.GetPropertyCssValue( "right" );
                    if ( propertyCssValue != null && propertyCssValue is CssLengthValue )
                    {
                        if ( ( ( CssNumericValue ) propertyCssValue ).PrimitiveType == CssPrimitiveType.Percentage )
                        {
                            right = (float) ( ( double ) Container.MaxSize.Width * ( double ) ( ( CssNumericValue ) propertyCssValue ).GetFloatValue( CssPrimitiveType.Percentage ) );
                            right /= 100f;
                        }
                        else
                        {
                            right = FloatExtensions.FromPointsToTwips( (float) ( (CssLengthValue) propertyCssValue ).GetFloatValue( CssPrimitiveType.Pt ) );
                        }
                    }
                    else
                    {
                        propertyCssValue = style.GetPropertyCssValue( "width" );
                        if ( propertyCssValue != null && propertyCssValue is CssLengthValue )
                        {
                            if ( ( ( CssNumericValue ) propertyCssValue ).PrimitiveType == CssPrimitiveType.Percentage )
                            {
                                right = (float) ( ( double ) Container.MaxSize.Width * ( double ) ( ( CssNumericValue ) propertyCssValue ).GetFloatValue( CssPrimitiveType.Percentage ) );
                                right /= 100f;
                                right += left;
                            }
                            else
                            {
                                right = FloatExtensions.FromPointsToTwips( (float) ( (CssLengthValue) propertyCssValue ).GetFloatValue( CssPrimitiveType.Pt ) ) + left;
                            }
                        }
                    }
                    // The span caps the inherited size only when it is positive and smaller. For
                    // example, an inherited width of 5000 with left 100 and right 1100 becomes
                    // 1000. A zero or negative span, or one wider than the container, keeps the
                    // inherited value.
                    if ( right - left > 0f && result.Width > right - left )
                    {
                        result.Width = right - left;
                    }
                    if ( bottom - top > 0f && result.Height > bottom - top )
                    {
                        result.Height = bottom - top;
                    }
                }
                else
                {
                    // In-flow boxes with an explicit width or height override the inherited value,
                    // even when it is larger than the container.
                    ICssValue propertyCssValue2 = style.GetPropertyCssValue( "width" );
                    if ( propertyCssValue2 != null && propertyCssValue2 is CssLengthValue )
                    {
                        if ( ( ( CssNumericValue ) propertyCssValue2 ).PrimitiveType == CssPrimitiveType.Percentage )
                        {
                            float floatValue = (float) ( ( double ) Container.MaxSize.Width * ( double ) ( ( CssNumericValue ) propertyCssValue2 ).GetFloatValue( CssPrimitiveType.Percentage ) );
                            floatValue /= 100f;
                            result.Width = floatValue;
                        }
                        else
                        {
                            double floatValue2 = ( (CssLengthValue) propertyCssValue2 ).GetFloatValue( CssPrimitiveType.Pt );
                            result.Width = FloatExtensions.FromPointsToTwips( (float) floatValue2 );
                        }
                        // Spacing is added to the CSS width, so the result is the outer size. For
                        // example, 50% of a container max width of 2000 is 1000, and with 20
                        // spacing on each side the result is 1040. ChildSize later subtracts the
                        // spacing again.
                        result.Width = result.Width + SumTopLeftSpacing( spacing ).Width;
                        result.Width = result.Width + SumBottomRightSpacing( spacing ).Width;
                    }
                    propertyCssValue2 = style.GetPropertyCssValue( "height" );
                    if ( propertyCssValue2 != null && propertyCssValue2 is CssLengthValue )
                    {
                        if ( ( ( CssNumericValue ) propertyCssValue2 ).PrimitiveType == CssPrimitiveType.Percentage )
                        {
                            float floatValue3 = (float) ( ( double ) Container.MaxSize.Height * ( double ) ( ( CssNumericValue ) propertyCssValue2 ).GetFloatValue( CssPrimitiveType.Percentage ) );
                            floatValue3 /= 100f;
                            result.Height = floatValue3;
                        }
                        else
                        {
                            double floatValue4 = ( (CssLengthValue) propertyCssValue2 ).GetFloatValue( CssPrimitiveType.Pt );
                            result.Height = FloatExtensions.FromPointsToTwips( (float) floatValue4 );
                        }
                        // The same outer-size rule applies to the height, using the top and bottom
                        // spacing.
                        result.Height = result.Height + SumTopLeftSpacing( spacing ).Height;
                        result.Height = result.Height + SumBottomRightSpacing( spacing ).Height;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns Color.Empty for any value that is not a CssNumericValue, that is not an RGB
        /// primitive, or whose RGB value is null. A null argument throws. Color.Empty has an alpha
        /// of 0, so Draw treats it like transparent and paints no fill.
        /// </summary>
        internal static Color GetColor( ICssValue propertyCssValue )
        {
            if ( propertyCssValue == null )
            {
                throw new ArgumentNullException();
            }
            Color result = Color.Empty;
            if ( !( propertyCssValue is CssNumericValue ) )
            {
                return result;
            }
            if ( ( (CssNumericValue) propertyCssValue ).PrimitiveType == CssPrimitiveType.RgbColor )
            {
                IRgbColorValue rgbColorValue = ( (CssNumericValue) propertyCssValue ).GetRgbColorValue();
                if ( rgbColorValue != null )
                {
                    result = rgbColorValue.Color;
                }
            }
            return result;
        }

        /// <summary>
        /// Entry point for drawing the whole box. It builds a status tree that marks every nested
        /// page-break box as fully laid out, so nothing is trimmed for page splits.
        /// </summary>
        public void Draw( GraphicsRenderContext context )
        {
            Draw( context, new DrawState()
            {
                CurrentBoxStatus = CreateDrawStatus()
            } );
        }

        /// <summary>
        /// Root status with the sorted child count and status All. AddChildStatuses then appends
        /// one nested status for each qualifying child.
        /// </summary>
        private LayoutBox CreateDrawStatus()
        {
            var boxBlockStatus = new LayoutBox( 0, -1, SortedChildren.Count, GrapeCity.ActiveReports.FormattedText.BoxLayoutStatus.All );
            AddChildStatuses( this, boxBlockStatus );
            return boxBlockStatus;
        }

        /// <summary>
        /// Adds statuses only for children that implement IPageBreakRules and have sorted children,
        /// in SortedChildren order. Draw relies on this order, because it steps a statusIndex
        /// through the same children with the same test.
        /// </summary>
        private static void AddChildStatuses( IPageBreakRules parent, LayoutBox parentStatus )
        {
            foreach ( var cb in parent.SortedChildren )
            {
                if ( !( cb is IPageBreakRules ) )
                {
                    continue;
                }
                if ( ( ( IPageBreakRules ) cb ).SortedChildren.Count <= 0 )
                {
                    continue;
                }
                var boxBlockStatus = new LayoutBox( 0, -1, ( ( IPageBreakRules ) cb ).SortedChildren.Count, GrapeCity.ActiveReports.FormattedText.BoxLayoutStatus.All );
                AddChildStatuses( cb as IPageBreakRules, boxBlockStatus );
                parentStatus.Children.Add( boxBlockStatus );
            }
        }

        /// <summary>
        /// Draws the part of this box on the current page. The parts are the background, the
        /// clipped children and then the borders. state.CurrentBoxStatus selects which children are
        /// on the page. A Complete or None status means nothing of this box belongs here, so the
        /// method returns before pushing any canvas state.
        /// </summary>
        public override void Draw( GraphicsRenderContext context, IBoxStatusHolder state )
        {
            if ( state.CurrentBoxStatus.Status == GrapeCity.ActiveReports.FormattedText.BoxLayoutStatus.Complete || state.CurrentBoxStatus.Status == GrapeCity.ActiveReports.FormattedText.BoxLayoutStatus.None )
            {
                return;
            }
            StartAccessibleElement( context );
            LayoutBox currentBoxStatus = state.CurrentBoxStatus;
            // The pushed state is popped at the end of the method. The translation makes this
            // box's Location the origin, so children and the background rectangle use local
            // coordinates.
            context.Canvas.PushState();
            context.Canvas.Transform = MatrixEx.Translate( context.Canvas.Transform, Location.X, Location.Y, MatrixOrderEx.Prepend );
            ICssStyleDeclaration style = ComputedStyle();
            ICssValue propertyCssValue = style.GetPropertyCssValue( "background-color" );
            // The background defaults to Transparent. A missing background-color and a non-RGB
            // value both give an alpha of 0 and skip the fill.
            Color color = Color.Transparent;
            if ( propertyCssValue != null )
            {
                color = GetColor( propertyCssValue );
            }
            // With sorted children, the status decides whether this box starts and ends on this
            // page. A box without sorted children is always treated as whole.
            bool startsOnPage = true;
            bool endsOnPage = true;
            if ( SortedChildren.Count > 0 )
            {
                if ( !BorderPainter.IsLayoutExhausted( this, currentBoxStatus ) )
                {
                    startsOnPage = false;
                }
                if ( !BorderPainter.HasAllBoxesStatus( currentBoxStatus ) )
                {
                    endsOnPage = false;
                }
            }
            RectangleF rect = new RectangleF( 0f, 0f, Size.Width, Size.Height );
            // When the box started on an earlier page, the rectangle begins at the first unlaid
            // child. That child's Y is summed with every container's Y up to, but not including,
            // this box. For example, a child at Y 200 inside a nested box at Y 300 moves the top
            // down by 500.
            if ( !startsOnPage )
            {
                LayoutBox2 boxContent = BorderPainter.FindFirstUnlaidChild( this, currentBoxStatus );
                float offsetY = boxContent.Location.Y;
                boxContent = boxContent.Container as LayoutBox2;
                while ( boxContent != null )
                {
                    if ( boxContent == this )
                    {
                        break;
                    }
                    offsetY += boxContent.Location.Y;
                    boxContent = boxContent.Container as LayoutBox2;
                }
                rect.Y += offsetY;
                rect.Height -= offsetY;
            }
            // When the box continues on a later page, the rectangle ends at the bottom of the last
            // unlaid child in local coordinates. For example, Size.Height 3000 and a child bottom
            // at 1800 reduce the height by 1200.
            if ( !endsOnPage )
            {
                LayoutBox2 boxContent2 = BorderPainter.FindLastUnlaidChild( this, currentBoxStatus );
                float lastChildBottom = boxContent2.Location.Y;
                lastChildBottom += boxContent2.Size.Height;
                boxContent2 = boxContent2.Container as LayoutBox2;
                while ( boxContent2 != null )
                {
                    if ( boxContent2 == this )
                    {
                        break;
                    }
                    lastChildBottom += boxContent2.Location.Y;
                    boxContent2 = boxContent2.Container as LayoutBox2;
                }
                rect.Height -= Size.Height - lastChildBottom;
            }
            // Left and right margins are always excluded. The top margin is excluded only on the
            // page where the box starts, and the bottom margin only on the page where it ends, so
            // split boxes show no margin gap at the cut.
            if ( !spacing.IsEmpty )
            {
                rect.X += spacing.margins[3];
                rect.Y += ( startsOnPage ? spacing.margins[0] : 0f );
                rect.Width -= spacing.margins[1] + spacing.margins[3];
                rect.Height -= ( endsOnPage ? spacing.margins[2] : 0f ) + ( startsOnPage ? spacing.margins[0] : 0f );
            }
            // A background image takes precedence over the background color. The repeat mode is
            // parsed from the background-repeat text and the image is filled into the same trimmed
            // rectangle.
            if ( !string.IsNullOrEmpty( BackgroundImageUrl ) )
            {
                GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService imageService = RenderContext.ImageService;
                var backgroundRepeatOption = BackgroundParser.ParseBackgroundRepeat( style.GetPropertyCssValue( "background-repeat" ).CssText );
                RenderHelpers2.FillBackground( BorderPainter.GetImage( imageService, BackgroundImageUrl ), context.Canvas, rect, backgroundRepeatOption, null, null );
            }
            else if (color.A != Color.Transparent.A)
            {
                using ( GrapeCity.ActiveReports.Drawing.BrushEx brushEx = context.Canvas.CreateSolidBrush( color ) )
                {
                    context.Canvas.FillRectangle( brushEx, rect );
                }
            }
            // For overflow hidden, a second canvas state is pushed, so the clip applies only to
            // the children and is popped before the borders are drawn.
            bool clipped = false;
            string propertyValue = ComputedStyle().GetPropertyValue( "overflow" );
            if ( "hidden".Equals( propertyValue, StringComparison.InvariantCultureIgnoreCase ) )
            {
                clipped = true;
                context.Canvas.PushState();
                context.Canvas.IntersectClip( rect );
            }
            // statusIndex advances only for children that got a nested status in AddChildStatuses,
            // so the i-th such child gets the i-th child status.
            int statusIndex = 0;
            for ( int i = 0; i < SortedChildren.Count; i++ )
            {
                var childRules = SortedChildren[i] as IPageBreakRules;
                // A nested page-break box is drawn with its own status. The shared state is
                // pointed at that status for the call and then restored, so later siblings still
                // see this box's status.
                if ( childRules != null && childRules.SortedChildren.Count > 0 && currentBoxStatus.HasChildren && currentBoxStatus.Children.Count > statusIndex )
                {
                    state.CurrentBoxStatus = state.CurrentBoxStatus.Children[statusIndex];
                    ( (LayoutBox2) childRules ).Draw( context, state );
                    statusIndex++;
                    state.CurrentBoxStatus = currentBoxStatus;
                }
                else if ( i >= currentBoxStatus.StartIndex && ( i <= currentBoxStatus.EndIndex || currentBoxStatus.Status == GrapeCity.ActiveReports.FormattedText.BoxLayoutStatus.All ) )
                {
                    var state2 = new DrawState
                    {
                        CurrentBoxStatus = new LayoutBox( 0, -1, int.MaxValue, GrapeCity.ActiveReports.FormattedText.BoxLayoutStatus.All ),
                        CurrentPageNumber = state.CurrentPageNumber
                    };
                    SortedChildren[i].Draw( context, state2 );
                }
            }
            if ( clipped )
            {
                context.Canvas.PopState();
            }
            // Borders are drawn after the children, outside the overflow clip, around the same
            // trimmed rectangle. startsOnPage and endsOnPage are passed so the border renderer
            // knows whether the box is cut at the top or the bottom on this page.
            BorderRenderer2 borderDrawingContext = new BorderRenderer2( spacing, rect, context.Canvas, startsOnPage, endsOnPage );
            borderDrawingContext.ProcessDrawBorders();
            state.CurrentBoxStatus = currentBoxStatus;
            context.Canvas.PopState();
            EndAccessibleElement( context );
        }

        /// <summary>
        /// Does nothing unless the canvas is an IAccessibleCanvas. Tag names are compared in lower
        /// case. The heading level comes from the text after the first character, so "h3" and "H3"
        /// both give level 3.
        /// </summary>
        private void StartAccessibleElement( GraphicsRenderContext context )
        {
            GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IAccessibleCanvas accessibleCanvas = context.Canvas as GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IAccessibleCanvas;
            if ( accessibleCanvas == null )
            {
                return;
            }
            if ( LocalName.ToLower() == "ol" || LocalName.ToLower() == "ul" )
            {
                accessibleCanvas.StartElement( new GrapeCity.ActiveReports.Rendering.GraphicalRenderers.AccessibleList() );
            }
            if ( LocalName.ToLower() == "p" )
            {
                accessibleCanvas.StartElement( new GrapeCity.ActiveReports.Rendering.GraphicalRenderers.AccessibleParagraph() );
            }
            if ( !LocalName.ToLower().StartsWith( "h" ) || !accessibleTags.Contains( LocalName.ToLower() ) )
            {
                return;
            }
            int result = 1;
            int.TryParse( LocalName.Substring( 1 ), out result );
            accessibleCanvas.StartElement( new GrapeCity.ActiveReports.Rendering.GraphicalRenderers.AccessibleHeading( result ) );
        }

        /// <summary>
        /// Closes the element opened by StartAccessibleElement. It checks the same tag list, so one
        /// EndElement matches one StartElement.
        /// </summary>
        private void EndAccessibleElement( GraphicsRenderContext context )
        {
            GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IAccessibleCanvas accessibleCanvas = context.Canvas as GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IAccessibleCanvas;
            if ( accessibleCanvas == null )
            {
                return;
            }
            string lower = LocalName.ToLower();
            if ( accessibleTags.Contains( lower ) )
            {
                accessibleCanvas.EndElement();
            }
        }

        /// <summary>
        /// If the box's bottom is at or above yMax, that bottom is the cut position. Otherwise
        /// FindFloatBottom chooses the cut from yMax and two zero starting values.
        /// </summary>
        public float CalcCut( float yMax )
        {
            float num = 0f;
            float num2 = Location.Y + Size.Height;
            if ( num2 > yMax )
            {
                return FindFloatBottom( yMax, num, 0f );
            }
            return num2;
        }

        /// <summary>
        /// Resolves CSS width and height into values for lineLayout.CalcSize, where -1 means size
        /// to content. It then builds children and markers, runs inline or block layout, and caps
        /// the measured size by any fixed width or height. Existing lines, floats or positioned
        /// boxes are cleared first, so a repeated measure starts from an empty layout.
        /// </summary>
        protected override SizeF MeasureContent( SizeF availableSize )
        {
            if ( Lines.Count > 0 || Floats.Count > 0 || PositionedBoxes.Count > 0 )
            {
                LineLayout.Reset();
            }
            float width = 0f;
            float height = 0f;
            bool hasFixedWidth = false;
            bool hasFixedHeight = false;
            if ( Content != null && Content.Element != null )
            {
                // The positioned flag changes which container size an auto width or height fills
                // and whether offsets shrink it.
                string position = ComputedStyle().GetPropertyValue( "position" );
                bool isPositioned = "absolute".Equals( position, StringComparison.InvariantCulture ) || "fixed".Equals( position, StringComparison.InvariantCultureIgnoreCase );
                ICssValue sizeValue = ComputedStyle().GetPropertyCssValue( "width" );
                if ( sizeValue != null )
                {
                    CssNumericValue numericWidth = ( CssNumericValue ) sizeValue;
                    // A percentage width resolves against the container's max width and is clamped
                    // so that it plus the spacing fits. For example, 50% of 4000 is 2000, and with
                    // 300 spacing the limit is 3700, so 2000 is kept.
                    if ( numericWidth.PrimitiveType == CssPrimitiveType.Percentage )
                    {
                        width = (float) ( Container.MaxSize.Width * numericWidth.GetFloatValue( CssPrimitiveType.Percentage ) );
                        width /= 100f;
                        if ( !spacing.IsEmpty )
                        {
                            float available = Container.MaxSize.Width - HorizontalSpacing( spacing );
                            width = Math.Min( width, available );
                        }
                    }
                    else if ( "auto".Equals( sizeValue.CssText, StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        // An auto block fills the container less its spacing. A positioned box
                        // uses the container's MaxSize and an in-flow box uses its ChildSize. Left
                        // and right lengths are then subtracted when the parent has a max size. An
                        // auto inline box gets -1, which means size to content.
                        if ( BoxType == GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block )
                        {
                            if ( spacing.IsEmpty )
                            {
                                width = Container.MaxSize.Width;
                            }
                            else if ( isPositioned )
                            {
                                width = Container.MaxSize.Width - HorizontalSpacing( spacing );
                            }
                            else
                            {
                                width = Container.ChildSize.Width - HorizontalSpacing( spacing );
                            }
                            bool hasRight = false;
                            bool hasLeft = false;
                            float left = 0f;
                            float right = 0f;
                            ICssValue offsetValue = ComputedStyle().GetPropertyCssValue( "left" );
                            if ( offsetValue != null && offsetValue is CssLengthValue )
                            {
                                left = FloatExtensions.FromPointsToTwips( (float) ( (CssLengthValue) offsetValue ).GetFloatValue( CssPrimitiveType.Pt ) );
                                hasLeft = true;
                            }
                            offsetValue = ComputedStyle().GetPropertyCssValue( "right" );
                            if ( offsetValue != null && offsetValue is CssLengthValue )
                            {
                                right = FloatExtensions.FromPointsToTwips( (float) ( (CssLengthValue) offsetValue ).GetFloatValue( CssPrimitiveType.Pt ) );
                                hasRight = true;
                            }
                            if ( !Parent.MaxSize.IsEmpty )
                            {
                                if ( hasRight )
                                {
                                    width -= right;
                                }
                                if ( hasLeft )
                                {
                                    width -= left;
                                }
                            }
                        }
                        else
                        {
                            width = -1f;
                        }
                    }
                    else
                    {
                        // A fixed width is marked so the result can be capped after layout. The
                        // line layout's max width becomes the outer width, with the spacing added
                        // when there is any.
                        width = FloatExtensions.FromPointsToTwips( (float) numericWidth.GetFloatValue( CssPrimitiveType.Pt ) );
                        hasFixedWidth = true;
                        float layoutWidth = spacing.IsEmpty ? width : width + HorizontalSpacing( spacing );
                        lineLayout.MaxSize = new SizeF( layoutWidth, lineLayout.MaxSize.Height );
                    }
                }
                sizeValue = ComputedStyle().GetPropertyCssValue( "height" );
                if ( sizeValue != null )
                {
                    CssNumericValue numericHeight = ( CssNumericValue ) sizeValue;
                    if ( numericHeight.PrimitiveType == CssPrimitiveType.Percentage )
                    {
                        // A percentage height resolves against the container's ChildSize, while a
                        // percentage width uses MaxSize.
                        height = (float) ( Container.ChildSize.Height * numericHeight.GetFloatValue( CssPrimitiveType.Percentage ) );
                        height /= 100f;
                    }
                    else if ( "auto".Equals( sizeValue.CssText, StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        // Only positioned blocks fill the container height. The top and bottom
                        // insets are then subtracted when the parent is a LayoutBox2 with a max
                        // size. For example, a container height of 10000, empty spacing, top 1000
                        // and bottom 2000 give 7000. In-flow blocks and inline boxes start at -1.
                        if ( BoxType == GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block )
                        {
                            if ( !isPositioned )
                            {
                                height = -1f;
                            }
                            else if ( spacing.IsEmpty )
                            {
                                height = Container.MaxSize.Height;
                            }
                            else
                            {
                                height = Container.MaxSize.Height - VerticalSpacing( spacing );
                            }
                            bool hasTop = false;
                            bool hasBottom = false;
                            float top = 0f;
                            float bottom = 0f;
                            ICssValue offsetValue = ComputedStyle().GetPropertyCssValue( "top" );
                            if ( offsetValue != null && offsetValue is CssLengthValue )
                            {
                                if ( ( (CssNumericValue) offsetValue ).PrimitiveType == CssPrimitiveType.Percentage )
                                {
                                    top = (float) ( Container.MaxSize.Height * ( (CssNumericValue) offsetValue ).GetFloatValue( CssPrimitiveType.Percentage ) );
                                    top /= 100f;
                                }
                                else
                                {
                                    top = FloatExtensions.FromPointsToTwips( (float) ( (CssLengthValue) offsetValue ).GetFloatValue( CssPrimitiveType.Pt ) );
                                }
                                hasTop = true;
                            }
                            offsetValue = ComputedStyle().GetPropertyCssValue( "bottom" );
                            if ( offsetValue != null && offsetValue is CssLengthValue )
                            {
                                if ( ( (CssNumericValue) offsetValue ).PrimitiveType == CssPrimitiveType.Percentage )
                                {
                                    bottom = (float) ( Container.MaxSize.Height * ( (CssNumericValue) offsetValue ).GetFloatValue( CssPrimitiveType.Percentage ) );
                                    bottom /= 100f;
                                }
                                else
                                {
                                    bottom = FloatExtensions.FromPointsToTwips( (float) ( (CssLengthValue) offsetValue ).GetFloatValue( CssPrimitiveType.Pt ) );
                                }
                                hasBottom = true;
                            }
                            if ( Parent is LayoutBox2 && !Parent.MaxSize.IsEmpty )
                            {
                                if ( hasBottom )
                                {
                                    height -= hasTop ? bottom + top : bottom;
                                }
                                else if ( hasTop )
                                {
                                    height -= top;
                                }
                            }
                        }
                        else
                        {
                            height = -1f;
                        }
                    }
                    else
                    {
                        // Fixed heights are read through GetAbsoluteValue, while fixed widths are
                        // converted from points.
                        height = numericHeight.GetAbsoluteValue();
                        hasFixedHeight = true;
                        // As with the width, the line layout's max height becomes the outer
                        // height, including vertical spacing when there is any.
                        float layoutHeight = spacing.IsEmpty ? height : height + VerticalSpacing( spacing );
                        lineLayout.MaxSize = new SizeF( lineLayout.MaxSize.Width, layoutHeight );
                    }
                }
            }
            // Children must exist before markers are created and before layout. EnsureChildren
            // also sets isBlockContainer and listLineCount, which the next steps read.
            EnsureChildren();
            if ( listLineCount > 0 )
            {
                CreateListMarkers( availableSize );
            }
            // Inline layout is used only when the box is not a block container and has at least
            // one non-floating child. A box with only floats, or with no children, gets block
            // layout.
            bool hasInFlowChild = false;
            foreach ( LayoutBox2 child in Children )
            {
                if ( child.FloatLocation == GrapeCity.ActiveReports.FormattedText.Layout.FloatLocation.None )
                {
                    hasInFlowChild = true;
                    break;
                }
            }
            if ( !isBlockContainer && hasInFlowChild )
            {
                LayoutEngine2.LayoutInline( this );
            }
            else
            {
                LayoutEngine2.LayoutBlock( this );
            }
            // Width or height values of -1 leave that dimension to the laid-out content.
            size = lineLayout.CalcSize( width, height );
            // For blocks, the requested width and height become outer sizes by adding both
            // offsets. They cap the measured size only when they came from a fixed CSS value and
            // are positive. For example, a fixed width of 2000 with 200 spacing on each side gives
            // 2400, and a measured 2600 is cut to 2400.
            if ( BoxType == GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block )
            {
                height += BottomRightOffset.Height + TopLeftOffset.Height;
                width += BottomRightOffset.Width + TopLeftOffset.Width;
                if ( hasFixedWidth && width > 0f && size.Width > width )
                {
                    size.Width = width;
                }
                if ( hasFixedHeight && height > 0f && size.Height > height )
                {
                    size.Height = height;
                }
            }
            return size;
        }

        /// <summary>
        /// Left plus right margin, padding and border width, read from indexes 3 and 1.
        /// </summary>
        private static float HorizontalSpacing( BoxStyle style )
        {
            return style.margins[3] + style.margins[1] + style.paddings[3] + style.paddings[1] + style.borderWidths[3] + style.borderWidths[1];
        }

        /// <summary>
        /// Top plus bottom margin, padding and border width, read from indexes 0 and 2.
        /// </summary>
        private static float VerticalSpacing( BoxStyle style )
        {
            return style.margins[0] + style.margins[2] + style.paddings[0] + style.paddings[2] + style.borderWidths[0] + style.borderWidths[2];
        }

        internal BlockLayoutContext LineLayout
        {
            get
            {
                return lineLayout;
            }
        }

        /// <summary>
        /// Runs after measuring and aligns every line. Only the line equal to the last one is
        /// flagged, so "justify" leaves the final line unjustified. With no lines, nothing happens.
        /// </summary>
        protected override void OnMeasured()
        {
            LineBox lastLine = Lines.LastOrDefault();
            foreach ( LineBox line in Lines )
            {
                AlignLine( line, line.Equals( lastLine ) );
            }
        }

        /// <summary>
        /// Creates the marker of each ListItemBox child, records the widest label in
        /// maxListMarkerWidth, and gives each marker this box's layer so it follows the block's
        /// direction. Items for which CreateMarker yields no marker are skipped.
        /// </summary>
        private void CreateListMarkers( SizeF availableSize )
        {
            foreach ( LayoutBox2 child in Children )
            {
                ListItemBox listItem = child as ListItemBox;
                if ( listItem == null )
                {
                    continue;
                }
                listItem.CreateMarker();
                ListMarkerBox marker = listItem.Marker;
                if ( marker == null )
                {
                    continue;
                }
                SizeF sizeF = marker.GetLabelSize();
                if ( sizeF.Width > maxListMarkerWidth )
                {
                    maxListMarkerWidth = sizeF.Width;
                }
                marker.Layer = Layer;
            }
        }

        /// <summary>
        /// Width adds the left padding, margin and border, and height adds the top ones. An empty
        /// style returns SizeF.Empty, so the callers add nothing.
        /// </summary>
        internal static SizeF SumTopLeftSpacing( BoxStyle style )
        {
            if ( style.IsEmpty )
            {
                return SizeF.Empty;
            }
            SizeF result = SizeF.Empty;
            result.Width = style.paddings[3];
            result.Width += style.margins[3];
            result.Width += style.borderWidths[3];
            result.Height = style.paddings[0];
            result.Height += style.margins[0];
            result.Height += style.borderWidths[0];
            return result;
        }

        /// <summary>
        /// Width adds the right padding, margin and border, and height adds the bottom ones,
        /// mirroring SumTopLeftSpacing.
        /// </summary>
        internal static SizeF SumBottomRightSpacing( BoxStyle style )
        {
            if ( style.IsEmpty )
            {
                return SizeF.Empty;
            }
            SizeF result = SizeF.Empty;
            result.Width = style.paddings[1];
            result.Width += style.margins[1];
            result.Width += style.borderWidths[1];
            result.Height = style.paddings[2];
            result.Height += style.margins[2];
            result.Height += style.borderWidths[2];
            return result;
        }

        /// <summary>
        /// While no line exists yet, the requesting box gets the FirstLine pseudo-context, and the
        /// text-indent of this box's style becomes the minimum left overhang. The flag is checked
        /// again after the request, so the returned line is marked only if the layout still has no
        /// lines.
        /// </summary>
        public virtual LineBox RequestLineBox( LayoutBox2 box )
        {
            var minLeftOverhang = 0f;
            if ( lineLayout.Lines.Count == 0 )
            {
                box.PseudoContext |= PseudoSelectors.FirstLine;
                if ( Content != null && Content.Element != null )
                {
                    minLeftOverhang = BackgroundParser.GetTextIndent( ComputedStyle(), this );
                }
            }
            var lineBox = lineLayout.RequestLineBox( box, minLeftOverhang );
            if ( lineLayout.Lines.Count == 0 )
            {
                lineBox.PseudoContext |= PseudoSelectors.FirstLine;
            }
            return lineBox;
        }

        /// <summary>
        /// Float clearance, line resizing, and float and positioned-box registration all delegate
        /// to the shared BlockLayoutContext, so every box in this block uses the same line state.
        /// </summary>
        public bool RequestFloatClearance( GrapeCity.ActiveReports.FormattedText.Layout.Clearance clearance )
        {
            return lineLayout.RequestFloatClearance( clearance );
        }

        public LineBox ResizeLineBox( LineBox curLine, LayoutBox2 box, SizeF newSize )
        {
            return lineLayout.ResizeLineBox( curLine, box, newSize );
        }

        public void EstablishFloatBox( LayoutBox2 floatBox )
        {
            lineLayout.EstablishFloatBox( floatBox );
        }

        public void EstablishPositionedBox( LayoutBox2 posBox )
        {
            lineLayout.EstablishPositionedBox( posBox );
        }

        public IList<LayoutBox2> PositionedBoxes
        {
            get
            {
                return lineLayout.PositionedBoxes;
            }
        }

        /// <summary>
        /// Remeasures the line, then drops trailing boxes that should break after the line, but
        /// never reduces the line below two boxes. For example, five boxes whose last two break
        /// after end with three. The trimmed line is then committed to the layout.
        /// </summary>
        public void CommitLineBox( LineBox curLine, bool lastLine )
        {
            curLine.Remeasure();
            while ( curLine.Boxes.Count > 2 )
            {
                LayoutBox2 lastBox = curLine.Boxes[curLine.Boxes.Count - 1];
                if ( !lastBox.ShouldBreakAfter( false ) )
                {
                    break;
                }
                curLine.Boxes.RemoveAt( curLine.Boxes.Count - 1 );
            }
            lineLayout.CommitLineBox( curLine );
        }

        /// <summary>
        /// Shifts the boxes of one line horizontally for text-align. Boxes without an element are
        /// left alone. Without a text-align value, the default is "left" when IsVisible is true and
        /// "right" otherwise; EnsureChildren sets IsVisible from the direction of block boxes.
        /// </summary>
        internal void AlignLine( LineBox line, bool isLastLine )
        {
            if ( Content?.Element == null )
            {
                return;
            }
            string propertyValue = ComputedStyle().GetPropertyValue( "text-align" );
            if ( string.IsNullOrEmpty( propertyValue ) )
            {
                propertyValue = ( IsVisible ? "left" : "right" );
            }
            float offset = 0f;
            // Center and right shift by the free width: the line's size minus its measured content
            // against MaxSize. For example, a line width of 5000 with 4000 of content gives 500
            // for center and 1000 for right.
            if ( "center".Equals( propertyValue, StringComparison.InvariantCultureIgnoreCase ) )
            {
                offset = line.Size.Width;
                offset -= line.Measure( MaxSize ).Width;
                offset /= 2f;
            }
            else if ( "right".Equals( propertyValue, StringComparison.InvariantCultureIgnoreCase ) )
            {
                offset = line.Size.Width;
                offset -= line.Measure( MaxSize ).Width;
            }
            else if ( "justify".Equals( propertyValue, StringComparison.InvariantCultureIgnoreCase ) )
            {
                if ( !isLastLine && line.Boxes.Count > 0 )
                {
                    Justify( line );
                }
            }
            else if ( "justify-all".Equals( propertyValue, StringComparison.InvariantCultureIgnoreCase ) )
            {
                Justify( line );
            }
            if ( offset != 0f )
            {
                foreach ( LayoutBox2 current in line.Boxes )
                {
                    current.Location = new PointF( current.Location.X + offset, current.Location.Y );
                }
            }
        }

        /// <summary>
        /// Spreads the free width of the line over its whitespace-collapsing text boxes by widening
        /// them and shifting the boxes after them. Lines without such text are left unchanged.
        /// </summary>
        private void Justify( LineBox line )
        {
            float freeWidth = line.Size.Width;
            freeWidth -= line.Measure( MaxSize ).Width;
            if ( !line.Boxes.OfType<InlineText>().Any( ( InlineText x ) => x.CollapsesWhiteSpace ) )
            {
                return;
            }
            float shift = 0f;
            int textCount = line.Boxes.OfType<InlineText>().Where( ( InlineText x ) => x.CollapsesWhiteSpace ).Count();
            float growth = freeWidth / (float) textCount;
            // When the texts contain whitespace, each text grows by its own whitespace count times
            // the free width per whitespace character. For example, with 600 free and 3 spaces in
            // total, a text with 2 spaces grows by 400, one with 1 space grows by 200, and that
            // second text is shifted right by 400.
            int whitespaceCount = line.Boxes.OfType<InlineText>().Where( ( InlineText x ) => x.CollapsesWhiteSpace ).Select( ( InlineText x ) => x.Text ).Sum( ( string x ) => x.Count( new Func<char, bool>( char.IsWhiteSpace ) ) );
            if ( whitespaceCount > 0 )
            {
                foreach ( LayoutBox2 box in line.Boxes )
                {
                    InlineText text = box as InlineText;
                    if ( text != null && text.CollapsesWhiteSpace )
                    {
                        growth = (float) text.Text.Count( new Func<char, bool>( char.IsWhiteSpace ) ) * ( freeWidth / (float) whitespaceCount );
                        InlineText text2 = text;
                        SizeF sizeF = text.Size;
                        float width = sizeF.Width + growth;
                        sizeF = text.Size;
                        text2.ApplySize( new SizeF( width, sizeF.Height ) );
                    }
                    else
                    {
                        growth = 0f;
                    }
                    box.Location = new PointF( box.Location.X + shift, box.Location.Y );
                    // Only text boxes that grew add to the running shift.
                    shift += growth;
                }
                return;
            }
            // With no whitespace at all, each collapsing text grows by the same share: free width
            // divided by the number of such texts. Each later box shifts by the total growth
            // before it.
            foreach ( LayoutBox2 box2 in line.Boxes )
            {
                InlineText text3 = box2 as InlineText;
                if ( text3 != null && text3.CollapsesWhiteSpace )
                {
                    InlineText text4 = text3;
                    SizeF sizeF = text3.Size;
                    float width = sizeF.Width + growth;
                    sizeF = text3.Size;
                    text4.ApplySize( new SizeF( width, sizeF.Height ) );
                }
                box2.Location = new PointF( box2.Location.X + shift, box2.Location.Y );
                if ( text3 != null && text3.CollapsesWhiteSpace )
                    shift += growth;
            }
        }

        /// <summary>
        /// Falls back to an auto-sized CalcSize whenever the cached size is (0,0). A box measured
        /// to exactly zero size is therefore recalculated on each read.
        /// </summary>
        public override SizeF Size
        {
            get
            {
                if ( size.IsEmpty )
                {
                    size = lineLayout.CalcSize( -1f, -1f );
                }
                return size;
            }
        }

        /// <summary>
        /// Diagnostic text. Reading MaxSize and ChildSize here recomputes them from the style and
        /// the container.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " Size: " + size.ToString() + " MaxSize: " + MaxSize.ToString() + ", ChildSize: " + ChildSize.ToString();
        }

        public IList<LineBox> Lines
        {
            get
            {
                return lineLayout.Lines;
            }
        }

        public IList<LayoutBox2> Floats
        {
            get
            {
                return lineLayout.Floats;
            }
        }

        /// <summary>
        /// Clears the line layout, size and marker width, and drops both child caches. The next
        /// Children or SortedChildren access rebuilds them from the DOM and the new lines.
        /// </summary>
        public void Reset()
        {
            lineLayout.Reset();
            size = SizeF.Empty;
            maxListMarkerWidth = 0f;
            if ( children != null )
            {
                children.Clear();
                children = null;
            }
            if ( sortedChildren != null )
            {
                sortedChildren.Clear();
                sortedChildren = null;
            }
        }

        /// <summary>
        /// Built once from the laid-out lines. When the first box of the first line is a block
        /// implementing IPageBreakRules, the first box of each line is taken instead of the line
        /// itself, and boxes without IPageBreakRules are filtered out. Floats and positioned boxes
        /// are appended, and the whole list is sorted with LayoutBox2's default comparer. Draw and
        /// the status tree depend on this order.
        /// </summary>
        public override List<LayoutBox2> SortedChildren
        {
            get
            {
                if ( sortedChildren == null )
                {
                    sortedChildren = new List<LayoutBox2>();
                    IEnumerable<LayoutBox2> enumerable = ( Lines.Count <= 0 || Lines[0].Boxes.Count <= 0 || Lines[0].Boxes[0].BoxType != GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block || !( Lines[0].Boxes[0] is IPageBreakRules ) ) ? Lines : from box in Lines.Select( ( LineBox line ) => line.Boxes[0] )
                                                                                                                                            where box is IPageBreakRules
                                                                                                                                            select box;
                    sortedChildren.AddRange( enumerable );
                    sortedChildren.AddRange( Floats );
                    sortedChildren.AddRange( PositionedBoxes );
                    sortedChildren.Sort();
                }
                return sortedChildren;
            }
        }

        public float MaxListMarkerWidth
        {
            get
            {
                return maxListMarkerWidth;
            }
        }

        public int ListLineCount
        {
            get
            {
                return listLineCount;
            }
        }

        /// <summary>
        /// Alias for Container, used by the IPageBreakRules and IContainingBlock interfaces.
        /// </summary>
        public ILayoutBox Parent
        {
            get
            {
                return Container;
            }
        }

        public int OrphanMinimum
        {
            get
            {
                return orphans;
            }
        }

        /// <summary>
        /// Always false: this box reports that its content cannot overflow it when paged.
        /// </summary>
        public bool ContentCanOverflow
        {
            get
            {
                return false;
            }
        }

        public int WidowMinimum
        {
            get
            {
                return widows;
            }
        }

        public GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak PageBreakBefore
        {
            get
            {
                return pageBreakBefore;
            }
        }

        public GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak PageBreakAfter
        {
            get
            {
                return pageBreakAfter;
            }
        }

        public GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak PageBreakInside
        {
            get
            {
                return pageBreakInside;
            }
        }

        public IList<LayoutBox2> Children
        {
            get
            {
                EnsureChildren();
                return children;
            }
        }

        /// <summary>
        /// Computed once as the parent's offset plus this box's location. For example, a parent at
        /// (100,200) and a location of (10,20) give (110,220). A later move of the box is not
        /// reflected unless the cached value is (0,0).
        /// </summary>
        public PointF CurrentOffset
        {
            get
            {
                if ( currentOffset.Equals( PointF.Empty ) )
                {
                    currentOffset = new PointF( Parent.CurrentOffset.X + Location.X, Parent.CurrentOffset.Y + Location.Y );
                }
                return currentOffset;
            }
        }

        /// <summary>
        /// Builds the child list once per Reset. children is assigned before any building, so the
        /// Children.Add calls below reach the same list and do not re-enter this method.
        /// </summary>
        protected virtual void EnsureChildren()
        {
            if ( children != null )
            {
                return;
            }
            children = new List<LayoutBox2>();
            // A box without an element keeps an empty child list, which is how anonymous wrappers
            // start before CreateAnonymousBlock fills them.
            if ( Content == null || Content.Element == null )
            {
                return;
            }
            ICssStyleDeclaration style = ComputedStyle();
            // Only blocks set direction state. IsVisible is true for any direction other than
            // "rtl", Layer is 0 or 1 to match, and unicode-bidi "bidi-override" forces the
            // override in that same direction. BuildChildren copies these values onto every child.
            if ( BoxType == GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block )
            {
                string propertyValue = ComputedStyle().GetPropertyValue( "direction" );
                IsVisible = !"rtl".Equals( propertyValue, StringComparison.InvariantCultureIgnoreCase );
                DirectionalOverride = DirectionalOverrideStatus.Neutral;
                if ( IsVisible )
                {
                    Layer = 0;
                    string propertyValue2 = style.GetPropertyValue( "unicode-bidi" );
                    if ( "bidi-override".Equals( propertyValue2, StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        DirectionalOverride = DirectionalOverrideStatus.LeftToRight;
                    }
                }
                else
                {
                    Layer = 1;
                    string propertyValue3 = style.GetPropertyValue( "unicode-bidi" );
                    if ( "bidi-override".Equals( propertyValue3, StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        DirectionalOverride = DirectionalOverrideStatus.RightToLeft;
                    }
                }
            }
            // An element with no child nodes builds its boxes from the element itself. For img
            // elements, false is passed as the third argument of BoxEnumerator.Create.
            if ( Content.Element.FirstChild == null )
            {
                bool replaced = Content.Element.Name.Equals( "img", StringComparison.InvariantCultureIgnoreCase );
                BuildChildren( BoxEnumerator.Create( Content.Element, this, !replaced, RenderContext ) );
                return;
            }
            // When any descendant is block-level, this box becomes a block container. Runs of
            // inline content between block children are then wrapped in anonymous blocks.
            bool hasBlockLevel = ContainsBlockLevel( Content.Element.ChildNodes );
            isBlockContainer = hasBlockLevel;
            if ( hasBlockLevel )
            {
                BoxType = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block;
                LayoutBox2 runInBox = null;
                List<LayoutBox2> list = new List<LayoutBox2>();
                List<System.Xml.XmlNode> childNodes = Content.Element.ChildNodes.Cast<System.Xml.XmlNode>().ToList<System.Xml.XmlNode>();
                // Trailing br elements with empty inner XML are dropped, so a closing line break
                // does not create an extra anonymous block.
                while ( childNodes.Count > 0 && childNodes[childNodes.Count - 1].LocalName == "br" && string.IsNullOrEmpty( childNodes[childNodes.Count - 1].InnerXml ) )
                {
                    childNodes.RemoveAt( childNodes.Count - 1 );
                }
                // Comments and display:none elements produce no boxes. Text and other non-element
                // nodes join the pending inline run.
                foreach ( System.Xml.XmlNode xmlNode in childNodes )
                {
                    if ( xmlNode.NodeType != System.Xml.XmlNodeType.Comment )
                    {
                        if ( xmlNode is StyledElement )
                        {
                            string computedStringValue = ( ( StyledElement ) xmlNode ).GetComputedStringValue( "display", PseudoSelectors.None );
                            if ( "none".Equals( computedStringValue, StringComparison.InvariantCultureIgnoreCase ) )
                            {
                                continue;
                            }
                            // A block child first flushes the pending inline run into an anonymous
                            // block, which keeps the document order of the children.
                            if ( "block".Equals( computedStringValue, StringComparison.InvariantCultureIgnoreCase ) )
                            {
                                if ( list.Count > 0 )
                                {
                                    Children.Add( (LayoutBox2) CreateAnonymousBlock( list, this, style ) );
                                    list.Clear();
                                }
                                // A pending run-in box is inserted as the first child of the next
                                // block child, and the run-in is then cleared. Without a pending
                                // run-in, the block is created normally.
                                if ( runInBox != null )
                                {
                                    HtmlBox block = new HtmlBox( xmlNode, this, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block, RenderContext );
                                    block.Children.Insert( 0, runInBox );
                                    Children.Add( block );
                                    runInBox = null;
                                }
                                else
                                {
                                    AddBox( IBoxContent.Create( xmlNode ), this, RenderContext, Children );
                                }
                            }
                            else
                            {
                                // A run-in whose GetRunInBoxType is Inline is held until the next
                                // block arrives. A run-in of block type falls through to the final
                                // branch and becomes its own block box.
                                if ( "run-in".Equals( computedStringValue, StringComparison.InvariantCultureIgnoreCase ) && GetRunInBoxType( ( StyledElement ) xmlNode ) == GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline )
                                {
                                    runInBox = LayoutBox2.Create( IBoxContent.Create( xmlNode ), this, RenderContext );
                                    if ( list.Count > 0 )
                                    {
                                        Children.Add( (LayoutBox2) CreateAnonymousBlock( list, this, style ) );
                                        list.Clear();
                                    }
                                    continue;
                                }
                                // List items and tables also flush the inline run. Each list item
                                // raises listLineCount so that MeasureContent creates markers.
                                if ( "list-item".Equals( computedStringValue, StringComparison.InvariantCultureIgnoreCase ) )
                                {
                                    if ( list.Count > 0 )
                                    {
                                        Children.Add( (LayoutBox2) CreateAnonymousBlock( list, this, style ) );
                                        list.Clear();
                                    }
                                    AddBox( IBoxContent.Create( xmlNode ), this, RenderContext, Children );
                                    listLineCount++;
                                }
                                else if ( "table".Equals( computedStringValue, StringComparison.InvariantCultureIgnoreCase ) )
                                {
                                    if ( list.Count > 0 )
                                    {
                                        Children.Add( (LayoutBox2) CreateAnonymousBlock( list, this, style ) );
                                        list.Clear();
                                    }
                                    AddBox( IBoxContent.Create( xmlNode ), this, RenderContext, Children );
                                }
                                else
                                {
                                    // Inline elements with no block-level descendants join the
                                    // run. An inline element containing a block, and any other
                                    // display value, becomes a block box.
                                    if ( "inline".Equals( computedStringValue, StringComparison.InvariantCultureIgnoreCase ) && ( !xmlNode.HasChildNodes || !ContainsBlockLevel( xmlNode.ChildNodes ) ) )
                                    {
                                        list.Add( new HtmlBox( xmlNode, this, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, RenderContext ) );
                                        continue;
                                    }
                                    if ( list.Count > 0 )
                                    {
                                        Children.Add( (LayoutBox2) CreateAnonymousBlock( list, this, style ) );
                                        list.Clear();
                                    }
                                    Children.Add( (LayoutBox2) new HtmlBox( xmlNode, this, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block, RenderContext ) );
                                }
                            }
                        }
                        else
                        {
                            list.Add( new HtmlBox( xmlNode, this, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, RenderContext ) );
                        }
                    }
                }
                // A trailing inline run is flushed after the last node.
                if ( list.Count > 0 )
                {
                    Children.Add( (LayoutBox2) CreateAnonymousBlock( list, this, style ) );
                    list.Clear();
                    return;
                }
            }
            else
            {
                // With no block-level descendants, the children are enumerated from the first
                // child node, with false as the third argument.
                BuildChildren( BoxEnumerator.Create( Content.Element.FirstChild, this, false, RenderContext ) );
            }
        }

        /// <summary>
        /// Adds the created box only when LayoutBox2.Create returns one, so content without a box
        /// is skipped silently.
        /// </summary>
        private void AddBox( IBoxContent content, ILayoutBox container, RenderContext renderer, ICollection<LayoutBox2> target )
        {
            LayoutBox2 box = LayoutBox2.Create( content, container, renderer );
            if ( box != null )
            {
                target.Add( box );
            }
        }

        /// <summary>
        /// A single run box is replaced instead of wrapped. An "a" element becomes an inline
        /// LinkBox, and anything else becomes a block with empty spacing over the same node.
        /// Several boxes become one block with the parent's style. Its children are recreated from
        /// each box's content and given container as their containing box, and the original run
        /// boxes are discarded. An empty run returns null.
        /// </summary>
        private HtmlBox CreateAnonymousBlock( IList<LayoutBox2> boxes, ILayoutBox container, ICssStyleDeclaration style )
        {
            if ( boxes.Count == 1 )
            {
                var single = boxes[0] as HtmlBox;
                if ( object.Equals( single.LocalName, "a" ) )
                {
                    return new LinkBox( single.Content.Element as StyledElement, container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline, RenderContext );
                }
                return new HtmlBox( (System.Xml.XmlNode)single.Content.Element, container, RenderContext );
            }
            else
            {
                if ( boxes.Count == 0 )
                {
                    return null;
                }
                HtmlBox block = new HtmlBox( style, container, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block, RenderContext );
                for ( int i = 0; i < boxes.Count; i++ )
                {
                    LayoutBox2 box = boxes[i];
                    if ( box != null )
                    {
                        AddBox( box.Content, container, RenderContext, block.Children );
                    }
                }
                return block;
            }
        }

        /// <summary>
        /// Recursive test. A node counts when it is a non-floated element with display block,
        /// list-item or table, or a run-in that resolves to Block. Child nodes of any node are
        /// searched as well, so a block nested deep inside an inline span still makes the whole
        /// container a block container.
        /// </summary>
        private static bool ContainsBlockLevel( System.Xml.XmlNodeList nodes )
        {
            foreach ( System.Xml.XmlNode xmlNode in nodes )
            {
                if ( xmlNode.NodeType == System.Xml.XmlNodeType.Comment )
                {
                    continue;
                }
                if ( xmlNode is StyledElement )
                {
                    StyledElement element = ( ( StyledElement ) xmlNode );
                    string computedStringValue = element.GetComputedStringValue( "display", PseudoSelectors.None );
                    if ( "block".Equals( computedStringValue, StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        string computedStringValue2 = element.GetComputedStringValue( "float", PseudoSelectors.None );
                        if ( "none".Equals( computedStringValue2, StringComparison.InvariantCultureIgnoreCase ) )
                        {
                            return true;
                        }
                    }
                    else if ( "list-item".Equals( computedStringValue, StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        string computedStringValue3 = element.GetComputedStringValue( "float", PseudoSelectors.None );
                        if ( "none".Equals( computedStringValue3, StringComparison.InvariantCultureIgnoreCase ) )
                        {
                            return true;
                        }
                    }
                    else if ( "table".Equals( computedStringValue, StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        string computedStringValue4 = element.GetComputedStringValue( "float", PseudoSelectors.None );
                        if ( "none".Equals( computedStringValue4, StringComparison.InvariantCultureIgnoreCase ) )
                        {
                            return true;
                        }
                    }
                    else if ( "run-in".Equals( computedStringValue, StringComparison.InvariantCultureIgnoreCase ) && GetRunInBoxType( element ) == GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block )
                    {
                        return true;
                    }
                }
                if ( xmlNode.HasChildNodes && ContainsBlockLevel( xmlNode.ChildNodes ) )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the enumerated boxes as children, then handles first-letter splitting, the ::before
        /// and ::after text, and bidi ordering for block boxes. The enumerator's first box is
        /// consumed early only when the element has a first-letter pseudo-element.
        /// </summary>
        private void BuildChildren( BoxEnumerator boxes )
        {
            StyledElement element = StyleResolver.DetermineStyledElement( Content.Element );
            if ( element != null && element.PseudoElements != PseudoSelectors.None )
            {
                // If the first box is text, it is replaced by a first-letter box and a box for the
                // remaining text, and enumeration continues with the second box. Otherwise the
                // first-letter flag is passed down to the first child element, and the enumerator
                // is reset so the first box is processed normally.
                if ( ( element.PseudoElements & PseudoSelectors.FirstLetter ) != PseudoSelectors.None && boxes.MoveNext() )
                {
                    LayoutBox2 current = boxes.Current;
                    var text = current as InlineText;
                    if ( text != null )
                    {
                        int firstLetterLength = 1;
                        // The first-letter range stretches over leading non-letters, stopping
                        // after the first letter or digit. Example: "\"Hello" gives firstLetterLength 2, so the
                        // range is the quote and H.
                        string textValue = text.Text;
                        // The loop never lets firstLetterLength reach the full length. A text of only
                        // punctuation keeps its last character in firstLetterLength, and then no rest box is
                        // created.
                        while ( textValue.Length > firstLetterLength && !char.IsLetterOrDigit( textValue[firstLetterLength - 1] ) )
                        {
                            firstLetterLength++;
                        }
                        // The first-letter range is a TextContentRange over the same text node, so
                        // its style comes from the element with the FirstLetter pseudo-context. It
                        // takes this box's layer and override.
                        LayoutBox2 firstLetter = LayoutBox2.Create( new TextContentRange( text.Content.Element, 0, firstLetterLength ), text.Container, RenderContext );
                        firstLetter.PseudoContext |= PseudoSelectors.FirstLetter;
                        firstLetter.Layer = Layer;
                        firstLetter.DirectionalOverride = DirectionalOverride;
                        Children.Add( firstLetter );
                        if ( textValue.Length > firstLetterLength )
                        {
                            LayoutBox2 rest = LayoutBox2.Create( new TextContentRange( text.Content.Element, firstLetterLength, textValue.Length - firstLetterLength ), text.Container, RenderContext );
                            rest.Layer = Layer;
                            rest.DirectionalOverride = DirectionalOverride;
                            Children.Add( rest );
                        }
                    }
                    else
                    {
                        System.Xml.XmlNode firstChild = element.FirstChild;
                        if ( firstChild != null )
                        {
                            StyledElement firstChildElement = StyleResolver.DetermineStyledElement( firstChild );
                            if ( firstChildElement != null )
                            {
                                firstChildElement.PseudoElements |= PseudoSelectors.FirstLetter;
                                firstChildElement.SetPseudoParent( PseudoSelectors.FirstLetter, element );
                            }
                        }
                        boxes.Reset();
                    }
                }
            }
            // Marks element boundaries between consecutive boxes with IsFlagOne and IsFlagTwo. The
            // first box gets IsFlagOne and the last gets IsFlagTwo. Every box also takes this
            // box's layer and directional override.
            LayoutBox2 previous = null;
            LayoutBox2 next = null;
            while ( boxes.MoveNext() )
            {
                next = boxes.Current;
                next.IsFlagOne = false;
                if ( previous == null )
                {
                    next.IsFlagOne = true;
                }
                else if ( next.Content.Element != previous.Content.Element )
                {
                    // If the previous box lies inside the next box's element, only the previous
                    // box gets IsFlagTwo. If the next box lies inside the previous box's element,
                    // only the next box gets IsFlagOne. Unrelated elements set both flags.
                    if ( IsInSameInlineScope( previous.Content.Element, next.Content.Element ) )
                    {
                        previous.IsFlagTwo = true;
                    }
                    else if ( IsInSameInlineScope( next.Content.Element, previous.Content.Element ) )
                    {
                        next.IsFlagOne = true;
                    }
                    else
                    {
                        next.IsFlagOne = true;
                        previous.IsFlagTwo = true;
                    }
                }
                if ( next is ListItemBox )
                {
                    listLineCount++;
                }
                next.Layer = Layer;
                next.DirectionalOverride = DirectionalOverride;
                Children.Add( next );
                previous = next;
            }
            if ( previous != null )
            {
                previous.IsFlagTwo = true;
            }
            if ( element != null )
            {
                // ::before text is inserted at index 0, ahead of any first-letter box, and ::after
                // text is appended. Only string content is used. A "normal" value or an empty
                // string adds no box.
                if ( ( element.PseudoElements & PseudoSelectors.Before ) != PseudoSelectors.None )
                {
                    ICssValue propertyCssValue3 = StyleResolver.ResolveStyle( element, PseudoSelectors.Before, true ).GetPropertyCssValue( "content" );
                    if ( propertyCssValue3 != null )
                    {
                        string beforeContent = string.Empty;
                        if ( ( ( CssNumericValue ) propertyCssValue3 ).PrimitiveType == CssPrimitiveType.String )
                        {
                            beforeContent = ( ( CssNumericValue ) propertyCssValue3 ).GetStringValue();
                        }
                        if ( !"normal".Equals( beforeContent, StringComparison.InvariantCultureIgnoreCase ) && beforeContent != null && beforeContent.Length > 0 )
                        {
                            InlineText beforeText = new InlineText( new UnboundTextContentRange( beforeContent, 0, beforeContent.Length, element ), Container, RenderContext );
                            beforeText.Layer = Layer;
                            beforeText.DirectionalOverride = DirectionalOverride;
                            Children.Insert( 0, (LayoutBox2) beforeText );
                        }
                    }
                }
                if ( ( element.PseudoElements & PseudoSelectors.After ) != PseudoSelectors.None )
                {
                    ICssValue propertyCssValue4 = StyleResolver.ResolveStyle( element, PseudoSelectors.After, true ).GetPropertyCssValue( "content" );
                    if ( propertyCssValue4 != null )
                    {
                        string afterContent = string.Empty;
                        if ( ( ( CssNumericValue ) propertyCssValue4 ).PrimitiveType == CssPrimitiveType.String )
                        {
                            afterContent = ( ( CssNumericValue ) propertyCssValue4 ).GetStringValue();
                        }
                        if ( !"normal".Equals( afterContent, StringComparison.InvariantCultureIgnoreCase ) && afterContent != null && afterContent.Length > 0 )
                        {
                            InlineText afterText = new InlineText( new UnboundTextContentRange( afterContent, 0, afterContent.Length, element ), Container, RenderContext );
                            afterText.Layer = Layer;
                            afterText.DirectionalOverride = DirectionalOverride;
                            Children.Add( (LayoutBox2) afterText );
                        }
                    }
                }
            }
            // Only blocks run bidi processing. The text of the whole subtree is flattened with a
            // map entry for each text box. When Helper.GetCodes returns a 4 or a 6 for that text,
            // SplitTextByBidi is used. Otherwise embedding levels are resolved and
            // ApplyBidiOrdering splits the text boxes by level.
            if ( BoxType == GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block )
            {
                List<MapEntry> list = new List<MapEntry>();
                string blockText = string.Empty;
                CollectText( this, list, ref blockText );
                LevelOverride levelOverride = new LevelOverride( Layer, DirectionalOverride );
                List<CharType> charTypeList = Helper.CreateCharTypesFromTextInternal( blockText, levelOverride );
                if ( Helper.GetCodes( blockText ).Any( ( byte code ) => code == 4 || code == 6 ) )
                {
                    int offset = 0;
                    SplitTextByBidi( Children, list, RenderContext, ref blockText, ref offset );
                    return;
                }
                CharType[] charTypes = BiDiHelper.ResolveEmbeddingLevels( charTypeList, levelOverride, list );
                ApplyBidiOrdering( Children, list, charTypes, RenderContext );
            }
        }

        /// <summary>
        /// Walks the boxes depth-first in the same order that CollectText used, taking one map
        /// entry from the front of entries for each InlineText leaf. A text box is replaced when
        /// SplitByLevels returns parts. The index is advanced past the inserted parts, so they are
        /// not visited again.
        /// </summary>
        internal static void ApplyBidiOrdering( IList<LayoutBox2> boxes, IList<MapEntry> entries, CharType[] charTypes, RenderContext renderer )
        {
            for ( int i = 0; i < boxes.Count; i++ )
            {
                LayoutBox2 box = boxes[i];
                if ( box.HasChildren )
                {
                    ApplyBidiOrdering( ( (ILayoutBox) box ).Children, entries, charTypes, renderer );
                }
                else
                {
                    InlineText text = box as InlineText;
                    if ( text != null )
                    {
                        MapEntry entry = entries[0];
                        CharType[] input = SliceCharTypes( charTypes, entry.Start, entry.Length );
                        IList<LayoutBox2> list = SplitByLevels( input, text, renderer );
                        if ( list != null )
                        {
                            boxes.RemoveAt( i );
                            foreach ( LayoutBox2 current in list )
                            {
                                // For example, replacing the box at index 2 with three parts
                                // inserts them at 2, 3 and 4. i becomes 5, the decrement makes it
                                // 4, and the loop continues at 5.
                                boxes.Insert( i++, current );
                            }
                            i--;
                        }
                        entries.RemoveAt( 0 );
                    }
                }
            }
        }

        /// <summary>
        /// Collects CharTypes for a range measured in source code units. start is used directly as
        /// an index into charTypes.
        /// </summary>
        private static CharType[] SliceCharTypes( CharType[] charTypes, int start, int length )
        {
            List<CharType> list = new List<CharType>();
            int units = 0;
            int index = start;
            // units counts source code units and index walks charTypes. A high surrogate counts as
            // two units but yields one CharType. Example: length 3 holding one surrogate pair plus
            // one letter produces 2 CharTypes.
            while ( units < length )
            {
                CharType charType = charTypes[index];
                if ( char.IsHighSurrogate( charType.HighValue ) )
                {
                    units++;
                }
                list.Add( charType );
                units++;
                index++;
            }
            return list.ToArray();
        }

        /// <summary>
        /// Cuts each text box's slice out of the flattened text and turns it into a new text box.
        /// text shrinks with every slice, and offset counts the characters removed, so an original
        /// entry start maps into the remaining text. For example, start 10 with offset 4 reads from
        /// index 6. The traversal order must match CollectText.
        /// </summary>
        internal static void SplitTextByBidi( IList<LayoutBox2> boxes, IList<MapEntry> entries, RenderContext renderer, ref string text, ref int offset )
        {
            for ( int i = 0; i < boxes.Count; i++ )
            {
                LayoutBox2 box = boxes[i];
                if ( box.HasChildren )
                {
                    SplitTextByBidi( ( (ILayoutBox) box ).Children, entries, renderer, ref text, ref offset );
                }
                else if ( box is InlineText )
                {
                    MapEntry mapEntry = entries[0];
                    char[] chars = text.ToCharArray();
                    int sliceLength = mapEntry.Length;
                    int sliceStart = mapEntry.Start - offset;
                    // A directly preceding embedding or override control character is included in
                    // the slice, and a directly following pop character is included too, so each
                    // box carries its own direction controls.
                    if ( sliceStart > 0 )
                    {
                        UnicodeClass unicodeClass = BidiClassTable.GetUnicodeClass( chars[sliceStart - 1] );
                        if ( unicodeClass == UnicodeClass.OverrideRtl || unicodeClass == UnicodeClass.OverrideLtr || unicodeClass == UnicodeClass.EmbedRtl || unicodeClass == UnicodeClass.EmbedLtr )
                        {
                            sliceStart--;
                            sliceLength++;
                        }
                    }
                    int sliceEnd = sliceStart + sliceLength;
                    if ( sliceEnd < chars.Length && BidiClassTable.GetUnicodeClass( chars[sliceEnd] ) == UnicodeClass.Pop )
                    {
                        sliceLength++;
                    }
                    char[] slice = new char[sliceLength];
                    Array.Copy( chars, sliceStart, slice, 0, sliceLength );
                    string str = new string( chars );
                    text = str.Remove( sliceStart, sliceLength );
                    offset = sliceLength + offset;
                    // CreateTextBox always returns a one-item list, so every visited text box is
                    // replaced by a new box over its slice.
                    IList<LayoutBox2> textBoxes = CreateTextBox( (InlineText) box, renderer, slice );
                    if ( textBoxes != null )
                    {
                        boxes.RemoveAt( i );
                        foreach ( LayoutBox2 current in textBoxes )
                        {
                            boxes.Insert( i++, current );
                        }
                        i--;
                    }
                    entries.RemoveAt( 0 );
                }
            }
        }

        /// <summary>
        /// Rebuilds the text from the resolved CharTypes. When the text differs from the source's
        /// prepared text, a replacement box is created. When the levels need splitting, one part is
        /// returned for each range, with the level and override of the range's first character.
        /// Otherwise the replacement is returned alone, or the source's own layer is set and null
        /// is returned, so the caller keeps the source.
        /// </summary>
        private static IList<LayoutBox2> SplitByLevels( CharType[] charTypes, InlineText source, RenderContext renderer )
        {
            InlineText replacement = null;
            string text = Helper.StringFromCharType( charTypes );
            if ( string.Compare( source.PrepareText( null ), text, false, System.Globalization.CultureInfo.InvariantCulture ) != 0 )
            {
                replacement = ( LayoutBox2.Create( new UnboundTextContentRange( text, 0, text.Length, source.Content.Element ), source.Container, renderer ) as InlineText );
                BackgroundParser.CopyLayoutState( replacement, source );
            }
            if ( Helper.NeedsSplit( charTypes ) )
            {
                List<LayoutBox2> list = new List<LayoutBox2>();
                List<MapEntry> splitRanges = Helper.GetSplitRanges( charTypes );
                foreach ( MapEntry mapEntry in splitRanges )
                {
                    text = Helper.StringFromCharType( charTypes, mapEntry.Start, mapEntry.Length );
                    InlineText part = LayoutBox2.Create( new UnboundTextContentRange( text, 0, text.Length, source.Content.Element ), source.Container, renderer ) as InlineText;
                    BackgroundParser.CopyLayoutState( part, source );
                    part.Layer = charTypes[mapEntry.Start].LevelOverride.Level;
                    part.DirectionalOverride = charTypes[mapEntry.Start].LevelOverride.OverrideStatus;
                    list.Add( part );
                }
                return list;
            }
            if ( replacement != null )
            {
                if ( charTypes.Length != 0 )
                {
                    replacement.Layer = charTypes[0].LevelOverride.Level;
                    replacement.DirectionalOverride = charTypes[0].LevelOverride.OverrideStatus;
                }
                return new List<LayoutBox2>
                {
                    replacement
                };
            }
            if ( charTypes.Length != 0 )
            {
                source.Layer = charTypes[0].LevelOverride.Level;
                source.DirectionalOverride = charTypes[0].LevelOverride.OverrideStatus;
            }
            return null;
        }

        /// <summary>
        /// Wraps the characters in a new unbound text box that copies the source's layout state.
        /// The source's layer and override are not set here.
        /// </summary>
        private static IList<LayoutBox2> CreateTextBox( InlineText source, RenderContext renderer, char[] chars )
        {
            InlineText textBox = null;
            string text = new string( chars );
            textBox = ( LayoutBox2.Create( new UnboundTextContentRange( text, 0, text.Length, source.Content.Element ), source.Container, renderer ) as InlineText );
            BackgroundParser.CopyLayoutState( textBox, source );
            return new List<LayoutBox2>
            {
                textBox
            };
        }

        /// <summary>
        /// Flattens the subtree's text. Each InlineText leaf adds a map entry with its start and
        /// length in the running string. A box with children whose unicode-bidi is embed or
        /// bidi-override is wrapped in an opening control character chosen by direction, and in a
        /// closing one after its children. Leaves that are not text add nothing.
        /// </summary>
        private static void CollectText( LayoutBox2 box, IList<MapEntry> entries, ref string text )
        {
            if ( box.HasChildren )
            {
                string propertyValue = box.ComputedStyle().GetPropertyValue( "unicode-bidi" );
                bool isEmbed = "embed".Equals( propertyValue, StringComparison.InvariantCultureIgnoreCase );
                bool isBidiOverride = "bidi-override".Equals( propertyValue, StringComparison.InvariantCultureIgnoreCase );
                string propertyValue2 = box.ComputedStyle().GetPropertyValue( "direction" );
                bool isLeftToRight = !"rtl".Equals( propertyValue2, StringComparison.InvariantCultureIgnoreCase );
                if ( isEmbed )
                {
                    if ( isLeftToRight )
                    {
                        text += char.ConvertFromUtf32( 8234 );
                    }
                    else
                    {
                        text += char.ConvertFromUtf32( 8235 );
                    }
                }
                else if ( isBidiOverride )
                {
                    if ( isLeftToRight )
                    {
                        text += char.ConvertFromUtf32( 8237 );
                    }
                    else
                    {
                        text += char.ConvertFromUtf32( 8238 );
                    }
                }
                foreach ( LayoutBox2 current in ( (ILayoutBox) box ).Children )
                {
                    CollectText( current, entries, ref text );
                }
                if ( isEmbed || isBidiOverride )
                {
                    text += char.ConvertFromUtf32( 8236 );
                    return;
                }
            }
            else if ( box is InlineText )
            {
                string boxText = ( ( InlineText ) box ).PrepareText( null );
                // For example, when the running text is already "ab", a box with the text "cd"
                // records start 2 and length 2.
                entries.Add( new MapEntry( text.Length, boxText.Length ) );
                text += boxText;
            }
        }

        /// <summary>
        /// Walks up from the node's parent, not from the node itself, while each parent belongs to
        /// an HtmlDocument. It returns true when it reaches the styled element of ancestor. A node
        /// is therefore never reported as inside its own element.
        /// </summary>
        internal static bool IsInSameInlineScope( System.Xml.XmlNode node, System.Xml.XmlNode ancestor )
        {
            StyledElement current = StyleResolver.DetermineStyledElement( node.ParentNode );
            StyledElement target = StyleResolver.DetermineStyledElement( ancestor );
            while ( current != null )
            {
                if ( current == target )
                {
                    return true;
                }
                if ( current.ParentNode != null && current.ParentNode.OwnerDocument is HtmlDocument )
                {
                    current = StyleResolver.DetermineStyledElement( current.ParentNode );
                }
                else
                {
                    current = null;
                }
            }
            return false;
        }

        /// <summary>
        /// A run-in is Block when any child element is display block. Otherwise it is Inline only
        /// when its immediate next sibling is a block element, and Block in every other case. A
        /// text node between the run-in and the block is itself the next sibling, so it gives
        /// Block.
        /// </summary>
        internal static GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType GetRunInBoxType( StyledElement element )
        {
            foreach ( System.Xml.XmlNode xmlNode in element.ChildNodes )
            {
                if ( xmlNode is StyledElement && "block".Equals( ( ( StyledElement ) xmlNode ).GetComputedStringValue( "display", PseudoSelectors.None ), StringComparison.InvariantCultureIgnoreCase ) )
                {
                    return GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block;
                }
            }
            if ( element.NextSibling != null && element.NextSibling is StyledElement && "block".Equals( ( ( StyledElement ) element.NextSibling ).GetComputedStringValue( "display", PseudoSelectors.None ), StringComparison.InvariantCultureIgnoreCase ) )
            {
                return GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Inline;
            }
            return GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxType.Block;
        }

        /// <summary>
        /// True only when the measured height is strictly greater than the available height. An
        /// exact fit does not split.
        /// </summary>
        public override bool ForceToSplit( float availableHeight )
        {
            if ( Size.Height > availableHeight )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mutable status holder passed through Draw. CurrentBoxStatus is swapped while nested
        /// page-break boxes are drawn and restored afterwards. CurrentPageNumber is copied into the
        /// fresh states created for leaf children.
        /// </summary>
        private sealed class DrawState : IBoxStatusHolder
        {
            public LayoutBox CurrentBoxStatus
            {
                get;
                set;
            }

            public int CurrentPageNumber
            {
                get;
                set;
            }
        }
    }
}
