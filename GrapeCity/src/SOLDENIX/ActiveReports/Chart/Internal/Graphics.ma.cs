using System;
using System.Drawing;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Collections;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// A renderable graphical object.
    /// </summary>
    /// <seealso cref="PaintableElementBase" />
    /// <seealso cref="IDimensions" />
    internal class LayoutElement : StyledElementBase, IDimensions, IRegionHolder
    {
        #region Data members

        private LineBorderElement container = null;

        private BackdropElement outline = null;

        private ElementGroup group = null;

        private IRegionLayout source = null;

        private RectangleInsetAdjuster sourceAdjuster = null;

        /// <summary>
        /// The minimum size computed by <see cref="Draw"/>.
        /// </summary>
        private SizeF minimumSize = Size.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes an instance of the <see cref="LayoutElement" /> class.
        /// </summary>
        public LayoutElement()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the container element of this <see cref="LayoutElement"/>.
        /// </summary>
        /// <seealso cref="Outline"/>.
        public LineBorderElement Container
        {
            get { return container; }
            set { container = value; }
        }

        /// <summary>
        /// Gets the element that adjusts the bounds of this <see cref="LayoutElement"/>.
        /// </summary>
        /// <seealso cref="Container"/>.
        public BoundsElement Renderer
        {
            get
            {
                // the source adjuster is used if a source is defined; otherwise, the container

                if (Source == null)
                    return Container;
                return sourceAdjuster;
            }
        }

        /// <summary>
        /// Gets or sets the outline of this <see cref="LayoutElement"/>.
        /// </summary>
        /// <seealso cref="Container"/>.
        public BackdropElement Outline
        {
            get { return outline; }
            set { outline = value; }
        }

        /// <summary>
        /// Gets or sets the group of child elements of this <see cref="LayoutElement"/>.
        /// </summary>
        public ElementGroup Group
        {
            get { return group; }
            set { group = value; }
        }

        /// <summary>
        /// The minimum size of this element.
        /// </summary>
        /// <value>The minimum size.</value>
        public virtual SizeF MinimumSize
        {
            get { return minimumSize; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Draws the content of this <see cref="LayoutElement"/>.
        /// </summary>
        /// <param name="graphics">The graphics state.</param>
        protected override void DrawContent(GraphicsStateBase graphics)
        {
            // A disabled element paints nothing, including its outline and renderer.
            if (!this.Enabled)
            {
                return;
            }

            // 1. paint the outline

            {
                BackdropElement series = this.Outline;
                if (series != null)
                    series.Paint(graphics);
            }

            // 2. paint the group elements, postponing those the group asks for

            if (Group != null)
            {
                ArrayList postponed = new ArrayList();
                foreach (StyledElementBase series in Group.Items)
                {
                    // Children that are disabled or have zero or negative width or height are
                    // skipped entirely, including postponed ones.
                    if (series.Enabled && series.CurrentBounds.Width > 0 && series.CurrentBounds.Height > 0)
                    {
                        // Children the group marks are collected and painted after all the others,
                        // so they appear on top, in their original order.
                        if (Group.IsDocked(series))
                        {
                            postponed.Add(series);
                        }
                        else
                        {
                            series.Paint(graphics);
                        }
                    }
                }

                foreach (StyledElementBase series in postponed)
                    series.Paint(graphics);
            }

            // 3. paint the renderer

            if (this.Renderer != null)
                this.Renderer.Paint(graphics);
        }

        /// <summary>
        /// Called when final size of this <see cref="LayoutElement"/> determined.
        /// </summary>
        /// <param name="graphics">Rendering base.</param>
        /// <param name="bounds">The bounds assigned to this element.</param>
        public override void SetBounds(GraphicsStateBase graphics, RectangleF bounds)
        {
            // 1. setup the renderer

            if (this.Renderer != null)
            {
                // The renderer is placed on the full bounds first. Only after that are the bounds
                // adjusted in place, so the outline, this element and the group all get the
                // adjusted rectangle.
                this.Renderer.SetBounds(graphics, bounds);
                this.Renderer.AdjustBounds(ref bounds, true);
            }

            // 2. setup the outline and itself

            if (this.Outline != null)
                this.Outline.SetBounds(graphics, bounds);
            // The bounds are stored before the group is laid out, because the group is given this
            // stored rectangle.
            this.clientBounds = bounds;

            // 3. setup the group

            if (Group != null)
                Group.Layout(graphics, clientBounds);
        }

        /// <summary>
        /// Computes the minimum size.
        /// </summary>
        /// <param name="graphics">Rendering base.</param>
        public override void Draw(GraphicsStateBase graphics)
        {
            // The default size is floored to whole units before it is compared with the group. For
            // example, 10.7 x 4.2 becomes 10 x 4.
            SizeF size = this.GetDefaultSize(graphics);

            size.Width = (float)Math.Floor(size.Width);
            size.Height = (float)Math.Floor(size.Height);

            // The group's size can only enlarge the default size, never shrink it.
            if (Group != null)
            {
                Group.Measure(graphics);
                SizeF groupSize = this.Group.TotalSize;
                size.Width = Math.Max(size.Width, groupSize.Width);
                size.Height = Math.Max(size.Height, groupSize.Height);
            }

            if (Renderer != null)
            {
                // The renderer adjusts a rectangle at the origin with the flag false, and the
                // adjusted size becomes the minimum. This is the counterpart of the adjustment
                // done in SetBounds with the flag true.
                RectangleF rect = new RectangleF(new PointF(0, 0), size);
                Renderer.AdjustBounds(ref rect, false);
                size = rect.Size;
            }

            // MinimumSize returns this cached value, so it is stale until Draw has run.
            minimumSize = size;
        }

        /// <summary>
        /// Gets the size before any adjusting
        /// </summary>
        /// <param name="graphics">Rendering base.</param>
        protected virtual SizeF GetDefaultSize(GraphicsStateBase graphics)
        {
            return new SizeF(10, 10);
        }
        #endregion

        public virtual float HorizontalScale
        {
            get
            {
                // Without a group the scale is 0.
                return Group != null ? this.Group.TotalOffsetX : 0;
            }
        }

        public virtual float VerticalScale
        {
            get
            {
                return Group != null ? this.Group.TotalOffsetY : 0;
            }
        }

        /// <summary>
        /// Gets or sets the region layout used as the source of this <see cref="LayoutElement"/>.
        /// </summary>
        /// <seealso cref="Renderer"/>
        public IRegionLayout Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
                // The adjuster is rebuilt whenever Source is set, so Renderer always follows the
                // current Source. Setting null drops it.
                if (source != null)
                    sourceAdjuster = new RectangleInsetAdjuster(source);
                else
                    sourceAdjuster = null;
            }
        }
    }

    /// <summary>
    /// Representation of a unit of space.
    /// </summary>
    /// <seealso cref="LayoutElement" />
    internal class ScaledElement : LayoutElement
    {
        // data members

        private float horizontalScale, verticalScale;

#region Constructor

        /// <summary>
        /// Initializes an instance of <see cref="ScaledElement"/>.
        /// </summary>
        public ScaledElement() : this(1)
        { }

        /// <summary>
        /// Initializes an instance of <see cref="ScaledElement"/>.
        /// </summary>
        public ScaledElement(float fNormalizedPadding)
        {
            // The same value is used for both scales. The parameterless constructor passes 1.
            this.horizontalScale = this.verticalScale = fNormalizedPadding;
        }
#endregion

        /// <summary>
        /// Returns the horizontal scale given at construction.
        /// </summary>
        public override float HorizontalScale
        {
            get
            {
                return this.horizontalScale;
            }
        }

        /// <summary>
        /// Returns the vertical scale given at construction.
        /// </summary>
        public override float VerticalScale
        {
            get
            {
                return this.verticalScale;
            }
        }

        /// <summary>
        /// Always returns size with 0 sizes.
        /// </summary>
        public override SizeF MinimumSize
        {
            get
            {
                // Always empty, whatever Draw computes, so this element asks for no space of its
                // own.
                return SizeF.Empty;
            }
        }
    }

    /// <summary>
    /// Provides common graphics properties required for
    /// rendering a <see cref="LayoutElement">graphic element</see>.
    /// </summary>
    internal class ElementStyle
    {
        /// <summary>
        /// Label text.
        /// </summary>
        /// <value>A <see cref="System.String">string</see>; never null.</value>
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                // A null label is stored as an empty string, so the getter never returns null.
                if (value == null)
                    value = string.Empty;
                label = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the element is visible.
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }

        public virtual ElementStyle Clone()
        {
            // MemberwiseClone is a shallow copy. Reference fields in derived styles, such as lines
            // and backdrops, end up shared between the clone and the original.
            return MemberwiseClone() as ElementStyle;
        }

        private string label = string.Empty;
        private bool visible = true;
    }

    /// <summary>
    /// Represents standard graphics properties.
    /// </summary>
    /// <seealso cref="ElementStyle" />
    internal class LineStyle2 : ElementStyle
    {
        // data members
        private GrapeCity.ActiveReports.Chart.Graphics.Line stroke;
        private BackdropElement fill;
        private LineJoin join;

        /// <summary>
        /// The border line.
        /// </summary>
        /// <value>A <see cref="GrapeCity.ActiveReports.Chart.Graphics.Line">line</see> object described the border line.</value>
        /// <seealso cref="Outline"/>
        /// <seealso cref="Fill"/>
        /// <seealso cref="BarElementStyle"/>
        public GrapeCity.ActiveReports.Chart.Graphics.Line Stroke
        {
            get
            {
                return stroke;
            }
            set
            {
                stroke = value;
            }
        }

        /// <summary>
        /// The border line.
        /// </summary>
        /// <value>A <see cref="GrapeCity.ActiveReports.Chart.Graphics.Line">line</see> object described the border line.</value>
        /// <seealso cref="Stroke"/>
        /// <seealso cref="Fill"/>
        /// <seealso cref="BarElementStyle"/>
        public GrapeCity.ActiveReports.Chart.Graphics.Line Outline
        {
            // Outline is another name for Stroke; both read and write the same field.
            get
            {
                return stroke;
            }
            set
            {
                stroke = value;
            }
        }

        /// <summary>
        /// The fill element.
        /// </summary>
        /// <value>A <see cref="BackdropElement" />.</value>
        public BackdropElement Fill
        {
            get
            {
                return fill;
            }
            set
            {
                fill = value;
            }
        }

        /// <summary>
        /// Specifies the border line join.
        /// </summary>
        /// <value>A <see cref="LineJoin">LineJoin</see> object.</value>
        public LineJoin Join
        {
            get { return this.join; }
            set { this.join = value; }
        }

        public LineStyle2()
        { }

        /// <summary>
        /// Only Stroke and Fill are copied from the given style. Join, Label and Visible keep their
        /// defaults. A null style gives a blank style.
        /// </summary>
        public LineStyle2(LineStyle2 style)
        {
            if (style != null)
            {
                this.Stroke = style.Stroke;
                this.Fill = style.Fill;
            }
        }
    }

    /// <summary>
    /// Provides graphics properties for polygons.
    /// </summary>
    /// <seealso cref="LineStyle2" />
    internal class OutlineStyle : LineStyle2
    {
        private BackdropElement highlight;

        /// <summary>
        /// Gets or sets the highlight.
        /// </summary>
        /// <value>The highlight.</value>
        public BackdropElement Highlight
        {
            get { return this.highlight; }
            set { this.highlight = value; }
        }

        public float Thickness
        {
            get { return this.thickness; }
            // Negative thicknesses are stored as 0.
            set { this.thickness = Math.Max(0, value); }
        }

        public float Gap
        {
            get { return this.gap; }
            // Negative gaps are stored as 0.
            set { this.gap = Math.Max(0, value); }
        }

        private float thickness = 1f;
        private float gap = 10f;
    }

    /// <summary>
    /// Provides graphics properties for cones.
    /// </summary>
    /// <seealso cref="ElementStyle" />
    internal class ConnectorStyle : ElementStyle
    {
        private GrapeCity.ActiveReports.Chart.Graphics.Line leader;
        private BackdropElement background, shadow;
        private float offset;

        /// <summary>
        /// The leader line.
        /// </summary>
        /// <seealso cref="Connector"/>
        /// <seealso cref="LineStyle2.Stroke"/>
        public GrapeCity.ActiveReports.Chart.Graphics.Line Leader
        {
            get { return this.leader; }
            set { this.leader = value; }
        }

        /// <summary>
        /// The background fill.
        /// </summary>
        public BackdropElement Background
        {
            get
            {
                return this.background;
            }
            set
            {
                background = value;
            }
        }

        /// <summary>
        /// The shadow fill.
        /// </summary>
        public BackdropElement Shadow
        {
            get
            {
                return this.shadow;
            }
            set
            {
                shadow = value;
            }
        }

        /// <summary>
        /// The connector line.
        /// </summary>
        /// <seealso cref="Leader"/>
        public GrapeCity.ActiveReports.Chart.Graphics.Line Connector
        {
            get { return this.connector; }
            set { this.connector = value; }
        }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>The offset.</value>
        public float Offset
        {
            get { return this.offset; }
            set { this.offset = value; }
        }

        private GrapeCity.ActiveReports.Chart.Graphics.Line connector;
    }

    /// <summary>
    /// Provides graphics properties for prisms.
    /// </summary>
    /// <seealso cref="ElementStyle" />
    internal class LeaderStyle : ElementStyle
    {
        private GrapeCity.ActiveReports.Chart.Graphics.Line firstLine;
        private GrapeCity.ActiveReports.Chart.Graphics.Line secondLine;
        private GrapeCity.ActiveReports.Chart.Graphics.Line thirdLine;
        private float length;

        /// <summary>
        /// The first line.
        /// </summary>
        /// <value>The first line.</value>
        public GrapeCity.ActiveReports.Chart.Graphics.Line FirstLine
        {
            get { return this.firstLine; }
            set { this.firstLine = value; }
        }

        /// <summary>
        /// The second line.
        /// </summary>
        /// <value>The second line.</value>
        public GrapeCity.ActiveReports.Chart.Graphics.Line SecondLine
        {
            get { return this.secondLine; }
            set { this.secondLine = value; }
        }

        /// <summary>
        /// The third line.
        /// </summary>
        /// <value>The third line.</value>
        public GrapeCity.ActiveReports.Chart.Graphics.Line ThirdLine
        {
            get { return this.thirdLine; }
            set { this.thirdLine = value; }
        }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>The length.</value>
        public float Length
        {
            get { return this.length; }
            set { this.length = value; }
        }
    }

    /// <summary>
    /// Provides graphic properties for bars.
    /// </summary>
    /// <seealso cref="LineStyle2" />
    internal sealed class BarElementStyle : LineStyle2
    {
        private BarStyle shape;

        /// <summary>
        /// Gets or sets the bar style.
        /// </summary>
        /// <value>The bar style.</value>
        public BarStyle Shape
        {
            get { return this.shape; }
            set
            {
                // The new shape is stored first. Choosing Cone also forces Opacity to 0, so any
                // earlier Opacity value is lost.
                if ((this.shape = value) == BarStyle.Cone)
                    this.Opacity = 0;
            }
        }

        private int depth = 3;

        /// <summary>
        /// Gets or sets the count sides.
        /// </summary>
        /// <value>The count sides.</value>
        public int Depth
        {
            get { return this.depth; }
            set
            {
                // The side count is clamped to 3..20. For example, 2 becomes 3 and 50 becomes 20.
                if (value > 20)
                    value = 20;
                else if (value < 3)
                    value = 3;
                this.depth = value;
                // Changing the side count can push the stored tilt out of range, so the tilt is
                // filtered again against the new count. For example, a tilt of 40 that was valid
                // for 3 sides becomes 9 when the depth is set to 20.
                this.tilt = filterCone(this.tilt, value);
            }
        }

        private int opacity = 100;

        /// <summary>
        /// Gets or sets the base shape percentage for the Pyramid.
        /// </summary>
        /// <value>The base shape percentage.</value>
        public int Opacity
        {
            get { return this.opacity; }
            set
            {
                // Clamped to 0..100, so 150 is stored as 100 and -5 as 0.
                if (value > 100)
                    value = 100;
                else if (value < 0)
                    value = 0;
                this.opacity = value;
            }
        }

        private float tilt;

        /// <summary>
        /// Gets or sets the tilt angle of a Cone or pyramid.
        /// </summary>
        /// <value>The tilt angle.</value>
        public float Tilt
        {
            get { return this.tilt; }
            set { this.tilt = filterCone(value, this.depth); }
        }

        private float radius = 100f;

        /// <summary>
        /// Gets or sets the max side percentage for the Pyramid.
        /// </summary>
        /// <value>The max side percentage.</value>
        public float Radius
        {
            get { return this.radius; }
            // Clamped to 0..1000. For example, -10 is stored as 0 and 2000 as 1000.
            set { this.radius = Math.Min(Math.Max(0, value), 1000); }
        }

        /// <summary>
        /// Filters the cone.
        /// </summary>
        /// <param name="coneEffect">The cone effect.</param>
        /// <param name="sides">The sides.</param>
        /// <returns></returns>
        private static float filterCone(float coneEffect, int sides)
        {
            if (sides < 3)
                sides = 3;
            // Keeps the total turn over all sides within ±180 degrees. For example, with 6 sides a
            // tilt of 40 gives 240, so the tilt becomes 180 / 6 = 30. With 4 sides, -60 becomes
            // -45.
            if (coneEffect * sides > 180)
                coneEffect = 180f / sides;
            else if (coneEffect * sides < -180)
                coneEffect = -180f / sides;

            return coneEffect;
        }
    }

    /// <summary>
    /// Provides graphic properties for shapes.
    /// </summary>
    /// <seealso cref="LineStyle2" />
    internal sealed class SliceStyle : LineStyle2
    {
        private float alpha, startAngle, brightness;
        private bool shaded = true, exploded;
        private float scale = 1;

        /// <summary>
        /// Gets or sets the brightness.
        /// </summary>
        /// <value>The brightness, between 0 and 1.</value>
        public float Brightness
        {
            get { return this.brightness; }
            // Clamped to 0..1, so 1.5 is stored as 1.
            set { this.brightness = Math.Max(0f, Math.Min(1f, value)); }
        }

        /// <summary>
        /// Gets or sets the radial scale.
        /// </summary>
        /// <value>The radial scale.</value>
        public float Scale
        {
            get { return this.scale; }
            // Values above 2 are capped at 2, and zero or negative values fall back to 1. For
            // example, 5 gives 2, and -1 gives 1.
            set { this.scale = Math.Min(2, value); if (scale <= 0) scale = 1; }
        }

        /// <summary>
        /// Gets or sets the alpha.
        /// </summary>
        /// <value>The alpha, between 0 and 1.</value>
        public float Alpha
        {
            get { return this.alpha; }
            // Clamped to 0..1.
            set { this.alpha = Math.Max(0, Math.Min(1, value)); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SliceStyle" /> is exploded.
        /// </summary>
        /// <value><c>true</c> if exploded; otherwise, <c>false</c>.</value>
        public bool Exploded
        {
            get { return this.exploded; }
            set { this.exploded = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SliceStyle" /> is shaded.
        /// </summary>
        /// <value><c>true</c> if shaded; otherwise, <c>false</c>.</value>
        public bool Shaded
        {
            get { return this.shaded; }
            set { this.shaded = value; }
        }

        /// <summary>
        /// Gets or sets the start angle.
        /// </summary>
        /// <value>The start angle.</value>
        public float StartAngle
        {
            get { return this.startAngle; }
            // IEEERemainder wraps the angle into [-π, π] radians. For example, 4 becomes 4 - 2π,
            // which is about -2.283, and 7 becomes about 0.717.
            set { this.startAngle = (float)Math.IEEERemainder(value, 2 * Math.PI); }
        }
    }

    /// <summary>
    /// Provides graphics properties for markers.
    /// </summary>
    /// <seealso cref="LineStyle2" />
    internal sealed class MarkerStyle2 : LineStyle2
    {
        /// <summary>
        /// Initializes an instance of <see cref="MarkerStyle2"/>.
        /// </summary>
        public MarkerStyle2()
        { }

        /// <summary>
        /// Initializes an instance of <see cref="MarkerStyle2"/> based on
        /// an existing <see cref="LineStyle2"/> and <see cref="SeriesMarker.MarkerType">MarkerType</see>.
        /// </summary>
        public MarkerStyle2(LineStyle2 style, SeriesMarker.MarkerType marker)
            : base(style)
        {
            this.Marker = marker;
        }

        /// <summary>
        /// Gets / Sets the marker type.
        /// </summary>
        /// <seealso cref="SeriesMarker.MarkerType">MarkerType</seealso>
        public SeriesMarker.MarkerType Marker
        {
            get { return this.marker; }
            set { this.marker = value; }
        }

        /// <summary>
        /// Returns / sets a value between 0 and 1.
        /// </summary>
        public float Ratio
        {
            get { return this.ratio; }
            // Clamped to 0..1, so -0.2 is stored as 0.
            set { this.ratio = Math.Max(0, Math.Min(1, value)); }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value; Double.NaN by default.</value>
        public double Value
        {
            get { return this.markerValue; }
            set { this.markerValue = value; }
        }

        public double Limit
        {
            get { return this.limit; }
            set { this.limit = value; }
        }

        private SeriesMarker.MarkerType marker = SeriesMarker.MarkerType.Circle;
        private float ratio = 0.25f;
        private double limit;
        private double markerValue = Double.NaN;
    }

    /// <summary>
    /// Provides graphic properties specific to funnels.
    /// </summary>
    /// <seealso cref="LineStyle2" />
    internal sealed class FunnelSeriesStyle : LineStyle2
    {
        private float gap;
        private float offset;
        private bool outlined = true;
        private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BaseStyle baseShape = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.BaseStyle.SquareBase;
        private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.LabelsPlacement labelPlacement = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.LabelsPlacement.Right;
        private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.FunnelStyle style = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.FunnelStyle.YIsHeight;
        private float width = 5f, height = 5f;
        private GrapeCity.ActiveReports.Chart.Graphics.Line border;
        private float rotation;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FunnelSeriesStyle" /> is outlined.
        /// </summary>
        /// <value><c>true</c> if outlined; otherwise, <c>false</c>.</value>
        public bool Outlined
        {
            get { return this.outlined; }
            set { this.outlined = value; }
        }

        /// <summary>
        /// Gets or sets the gap.
        /// </summary>
        /// <value>The gap.</value>
        public float Gap
        {
            get { return this.gap; }
            set { this.gap = value; }
        }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>The offset.</value>
        public float Offset
        {
            get { return this.offset; }
            set { this.offset = value; }
        }

        /// <summary>
        /// Gets or sets the base style.
        /// </summary>
        /// <value>The base style.</value>
        /// <seealso cref="Style">FunnelStyle</seealso>
        public BaseStyle BaseShape
        {
            get { return this.baseShape; }
            set { this.baseShape = value; }
        }

        /// <summary>
        /// Gets or sets the labels placement.
        /// </summary>
        /// <value>The labels placement.</value>
        public LabelsPlacement LabelPlacement
        {
            get { return this.labelPlacement; }
            set { this.labelPlacement = value; }
        }

        /// <summary>
        /// Gets or sets the funnel style.
        /// </summary>
        /// <value>The funnel style.</value>
        /// <seealso cref="BaseShape">BaseStyle</seealso>
        public FunnelStyle Style
        {
            get { return this.style; }
            set { this.style = value; }
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public float Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        public float Height
        {
            get { return this.height; }
            set { this.height = value; }
        }

        /// <summary>
        /// Gets or sets the border line.
        /// </summary>
        /// <value>The border line.</value>
        public GrapeCity.ActiveReports.Chart.Graphics.Line Border
        {
            get { return this.border; }
            set { this.border = value; }
        }

        /// <summary>
        /// Gets or sets the rotation.
        /// </summary>
        /// <value>The rotation.</value>
        public float Rotation
        {
            get { return this.rotation; }
            // Wrapped into [-π, π] radians in the same way as SliceStyle.StartAngle. For example,
            // 7 becomes about 0.717.
            set { this.rotation = (float)Math.IEEERemainder(value, 2 * Math.PI); }
        }
    }

    /// <summary>
    /// Provides graphic properties specific to donuts.
    /// </summary>
    /// <seealso cref="LineStyle2" />
    internal sealed class DonutStyle : LineStyle2
    {
        private float innerRatio = 0.5F;

        public float InnerRatio
        {
            get { return this.innerRatio; }
            set { this.innerRatio = value; }
        }
    }

    /// <summary>
    /// Provides graphic properties specific to outlined donuts.
    /// </summary>
    /// <seealso cref="OutlineStyle" />
    internal sealed class OutlineDonutStyle : OutlineStyle
    {
        private float outerRatio = 0.5F;

        public float OuterRatio
        {
            get { return this.outerRatio; }
            set { this.outerRatio = value; }
        }
    }

    /// <summary>
    /// Represents properties required for reversals.
    /// </summary>
    /// <seealso cref="ElementStyle" />
    internal class ReversalStyle : ElementStyle
    {
        internal enum ReversalAmountType : int
        {
            Percentage,
            Fixed
        }

        private ReversalAmountType reversalAmount = ReversalAmountType.Fixed;
        private float factor = 1;
        private GrapeCity.ActiveReports.Chart.Graphics.Line increase;
        private GrapeCity.ActiveReports.Chart.Graphics.Line decrease;

        public ReversalAmountType ReversalAmount
        {
            get { return this.reversalAmount; }
            set { this.reversalAmount = value; }
        }

        /// <summary>
        /// Gets or sets the reversal factor.
        /// </summary>
        public float Factor
        {
            get { return this.factor; }
            set { this.factor = value; }
        }

        /// <summary>
        /// Get / set the line for increases.
        /// </summary>
        public GrapeCity.ActiveReports.Chart.Graphics.Line Increase
        {
            get { return this.increase; }
            set { this.increase = value; }
        }

        /// <summary>
        /// Get / set the line for decreases.
        /// </summary>
        public GrapeCity.ActiveReports.Chart.Graphics.Line Decrease
        {
            get { return this.decrease; }
            set { this.decrease = value; }
        }
    }

    /// <summary>
    /// Represents properties required for reversals drawn with backdrops.
    /// </summary>
    /// <seealso cref="ReversalStyle" />
    internal sealed class ReversalBackdropStyle : ReversalStyle
    {
        private float spacing = 10f;
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop positiveBackdrop;
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop negativeBackdrop;

        /// <summary>
        /// Gets or sets the spacing; never negative.
        /// </summary>
        public float Spacing
        {
            get { return this.spacing; }
            // Negative spacings are stored as 0.
            set { this.spacing = Math.Max(0, value); }
        }

        /// <summary>
        /// Get / set the backdrop for positive values.
        /// </summary>
        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop PositiveBackdrop
        {
            get { return this.positiveBackdrop; }
            set { this.positiveBackdrop = value; }
        }

        /// <summary>
        /// Get / set the backdrop for negative values.
        /// </summary>
        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop NegativeBackdrop
        {
            get { return this.negativeBackdrop; }
            set { this.negativeBackdrop = value; }
        }
    }

    /// <summary>
    /// Represents properties required for the plot area.
    /// </summary>
    /// <seealso cref="ElementStyle" />
    internal sealed class PlotAreaStyle : ElementStyle
    {
        private float weight = 1;
        private GrapeCity.ActiveReports.Chart.Graphics.Line baseline;
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop background;
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop foreground;

        /// <summary>
        /// Gets or sets the weight.
        /// </summary>
        public float Weight
        {
            get { return this.weight; }
            set { this.weight = value; }
        }

        /// <summary>
        /// Gets or sets the baseline.
        /// </summary>
        public GrapeCity.ActiveReports.Chart.Graphics.Line Baseline
        {
            get { return this.baseline; }
            set { this.baseline = value; }
        }

        /// <summary>
        /// Gets or sets the background backdrop.
        /// </summary>
        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop Background
        {
            get { return this.background; }
            set { this.background = value; }
        }

        /// <summary>
        /// Gets or sets the foreground backdrop.
        /// </summary>
        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop Foreground
        {
            get { return this.foreground; }
            set { this.foreground = value; }
        }
    }

    /// <summary>
    /// Represents standard properties required for error bars.
    /// </summary>
    /// <seealso cref="ElementStyle" />
    internal sealed class ErrorBarStyle : ElementStyle
    {
        private float spread = 1;
        private int segments = 3;
        private GrapeCity.ActiveReports.Chart.Graphics.Line upperLine;
        private GrapeCity.ActiveReports.Chart.Graphics.Line lowerLine;

        public float Spread
        {
            get { return this.spread; }
            set { this.spread = value; }
        }

        public int Segments
        {
            get { return this.segments; }
            set { this.segments = value; }
        }

        public GrapeCity.ActiveReports.Chart.Graphics.Line UpperLine
        {
            get { return this.upperLine; }
            set { this.upperLine = value; }
        }

        public GrapeCity.ActiveReports.Chart.Graphics.Line LowerLine
        {
            get { return this.lowerLine; }
            set { this.lowerLine = value; }
        }
    }

    /// <summary>
    /// Represents standard properties required for a grid.
    /// </summary>
    /// <seealso cref="ElementStyle" />
    internal sealed class GridStyle : ElementStyle
    {
        private int divisions = 3;
        private GrapeCity.ActiveReports.Chart.Graphics.Line axis;
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop majorBackdrop;
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop minorBackdrop;

        public int Divisions
        {
            get { return this.divisions; }
            set { this.divisions = value; }
        }

        public GrapeCity.ActiveReports.Chart.Graphics.Line Axis
        {
            get { return this.axis; }
            set { this.axis = value; }
        }

        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop MajorBackdrop
        {
            get { return this.majorBackdrop; }
            set { this.majorBackdrop = value; }
        }

        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop MinorBackdrop
        {
            get { return this.minorBackdrop; }
            set { this.minorBackdrop = value; }
        }
    }

    /// <summary>
    /// Describes a series.
    /// </summary>
    /// <seealso cref="ElementBase" />
    internal class SeriesDescriptor : ElementBase
    {
        private GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler mouseHandler;

        private SeriesViewCollection entries = new SeriesViewCollection();

        private IGridSource[] elements;

        private bool selected;

        private string tag;

        private LabelLayer owner;

        private DefaultStyleMap options = new DefaultStyleMap();
        private IValueSource interaction = new DefaultValueProvider();
        private bool enabled = true;

        /// <summary>
        /// Initializes an instance of <see cref="SeriesDescriptor"/>.
        /// </summary>
        public SeriesDescriptor()
        { }

        /// <summary>
        /// Initializes an instance of <see cref="SeriesDescriptor"/>.
        /// </summary>
        /// <param name="source">The <see cref="IGridSource">source</see> of the first entry.</param>
        public SeriesDescriptor(IGridSource source)
        {
            // The parameterless constructor leaves Entries empty; this one starts it with a single
            // view of the given source.
            this.entries.Add(new SeriesView(source));
        }

        /// <summary>
        /// MouseHandler
        /// </summary>
        public GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler MouseHandler
        {
            get
            {
                return mouseHandler;
            }
            set
            {
                mouseHandler = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this descriptor is enabled.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// The collection of entries in this descriptor.
        /// </summary>
        /// <value>A <see cref="SeriesViewCollection">collection</see>.</value>
        public SeriesViewCollection Entries
        {
            get { return entries; }
        }

        /// <summary>
        /// The array of grid sources of this descriptor.
        /// </summary>
        /// <value>An array of <see cref="IGridSource"/>.</value>
        public IGridSource[] Elements
        {
            get { return elements; }
            set { elements = value; }
        }

        /// <summary>
        /// The first entry.
        /// </summary>
        /// <value>A <see cref="SeriesView"/>.</value>
        public SeriesView FirstView
        {
            get
            {
                // This assumes at least one entry. The parameterless constructor does not add one.
                return entries[0];
            }
        }

        /// <summary>
        /// The minimal count over all entries; 0 if there are none.
        /// </summary>
        public int MinimumGap
        {
            get
            {
                // An empty descriptor reports 0 here instead of the int.MaxValue seed below.
                if (entries.Count == 0)
                    return 0;

                // The seed is int.MaxValue, so the first entry's Count always replaces it. For
                // example, entries with counts 5, 3 and 8 give 3.
                int minLines = int.MaxValue;
                foreach (SeriesView floating in entries)
                {
                    minLines = Math.Min(minLines, floating.Count);
                }
                return minLines;
            }
        }

        /// <summary>
        /// The marker kind.
        /// </summary>
        public SeriesMarker MarkerKind
        {
            get { return options.Style; }
            set { options.Style = value; }
        }

        /// <summary>
        /// The style map.
        /// </summary>
        public DefaultStyleMap Options
        {
            get { return options; }
        }

        /// <summary>
        /// The value source used for interaction.
        /// </summary>
        public IValueSource Interaction
        {
            get { return interaction; }
            set { interaction = value; }
        }

        /// <summary>
        /// The default style.
        /// </summary>
        public ElementStyle Style
        {
            get { return this.options.Marker; }
            set { this.options.Marker = value; }
        }

        /// <summary>
        /// Gets or sets the visibility of the default style.
        /// </summary>
        public bool StyleVisible
        {
            // This goes through Style, so it throws NullReferenceException if Style has been set
            // to null.
            get { return Style.Visible; }
            set { Style.Visible = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this descriptor is selected.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// Gets or sets the label of the default style.
        /// </summary>
        public string StyleLabel
        {
            // Reading never gives null while Style is set, because ElementStyle.Label turns null
            // into an empty string.
            get { return Style.Label; }
            set { Style.Label = value; }
        }

        /// <summary>
        /// Gets or sets the owner layer.
        /// </summary>
        internal LabelLayer Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        /// <summary>
        /// Gets the border line for the given entry index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The outline of the style that applies, or null.</returns>
        public GrapeCity.ActiveReports.Chart.Graphics.Line GetLine(int index)
        {
            // A per-index marker in Options takes precedence over the default Style. Styles that
            // are not LineStyle2 have no outline and give null.
            ElementStyle hofParent = (Options != null && Options.HasMarker(index)) ? Options[index].bols : Style;
            LineStyle2 lineStyle = hofParent as LineStyle2;
            if (lineStyle != null && lineStyle.Outline != null)
            {
                return lineStyle.Outline;
            }

            return null;
        }

        /// <summary>
        /// Gets the backdrop for the given entry index, fitted to the given rectangle.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="rect">The constraint rectangle.</param>
        /// <param name="invertedY">if set to <c>true</c> the backdrop is inverted on the Y axis.</param>
        /// <returns>The backdrop of the style that applies, or null.</returns>
        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop GetBackdrop(int index, RectangleF rect, bool invertedY)
        {
            // The style is chosen the same way as in GetLine: a per-index marker first, then the
            // default Style.
            ElementStyle hofParent = (Options != null && Options.HasMarker(index)) ? Options[index].bols : Style;
            LineStyle2 lineStyle = hofParent as LineStyle2;
            if (lineStyle == null || lineStyle.Fill == null)
            {
                return null;
            }

            // The object returned by BackdropSource has InvertedY set and is fitted to rect in
            // place before it is returned.
            var backdrop = lineStyle.Fill.BackdropSource;
            if (backdrop != null)
            {
                backdrop.InvertedY = invertedY;
                backdrop.FitToRectangle(rect);
            }
            return backdrop;
        }
    }

    /// <summary>
    /// Provides standard members for a collection of <see cref="SeriesDescriptor">series descriptors</see>.
    /// </summary>
    /// <seealso cref="System.Collections.CollectionBase" />
    internal class SeriesDescriptorCollection : CollectionBase
    {
        #region Constructor

        public SeriesDescriptorCollection(LabelLayer parent)
        {
            // A null parent makes this collection leave its descriptors' Owner untouched on insert
            // and removal.
            this.owner = parent;
        }

        public SeriesDescriptorCollection()
            : this(null)
        { }

        #endregion

        /// <summary>
        /// Adds an element to this collection.
        /// </summary>
        /// <param name="anObject">A <see cref="SeriesDescriptor"/>.</param>
        /// <returns>The index of the element added.</returns>
        public int Add(SeriesDescriptor anObject)
        {
            return this.List.Add(anObject);
        }

        /// <summary>
        /// Removes an element from this collection.
        /// </summary>
        /// <param name="anObject">The <see cref="SeriesDescriptor"/> to be removed.</param>
        public void Detach(SeriesDescriptor anObject)
        {
            this.List.Remove(anObject);
        }

        /// <summary>
        /// Indexer for this collection.
        /// </summary>
        /// <param name="index">The index of an element.</param>
        /// <returns>The <see cref="SeriesDescriptor"/> at the given index.</returns>
        public SeriesDescriptor this[int index]
        {
            get
            {
                return (SeriesDescriptor)this.List[index];
            }
        }

        /// <summary>
        /// Returns the index of the specified element in this collection.
        /// </summary>
        /// <param name="anObject">The element.</param>
        /// <returns>The index of <paramref name="anObject"/>, or -1 if it is not in this collection.</returns>
        public int IndexOf(SeriesDescriptor anObject)
        {
            return this.List.IndexOf(anObject);
        }

        /// <summary>
        /// Performs additional custom processes after inserting a new element into this instance.
        /// </summary>
        /// <param name="index">The zero-based index at which to insert value.</param>
        /// <param name="value">The new value of the element at index.</param>
        protected override void OnInsertComplete(int index, Object value)
        {
            base.OnInsertComplete(index, value);

            // When this collection has an owner, an inserted descriptor is first detached from the
            // Series of a different previous owner. Its Owner is assigned only after that, so any
            // clearing done during that removal is overwritten. A collection built without an
            // owner never changes the Owner of what it holds.
            if (value is SeriesDescriptor floattingElement && this.owner != null)
            {
                if (floattingElement.Owner != null && floattingElement.Owner != this.owner)
                    floattingElement.Owner.Series.Detach(floattingElement);

                // This runs after the detach above, so the descriptor ends up owned by this
                // collection's layer.
                floattingElement.Owner = this.owner;
            }
        }

        /// <summary>
        /// Performs additional custom processes when removing an element from the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which to remove value.</param>
        /// <param name="value">The value of the element to remove from index.</param>
        protected override void OnRemoveComplete(int index, Object value)
        {
            base.OnRemoveComplete(index, value);

            // Owner is cleared only when this collection has an owner. This matches insertion,
            // which sets Owner only in that case.
            if (value is SeriesDescriptor floattingElement && this.owner != null)
                floattingElement.Owner = null;
        }

        /// <summary>
        /// Performs the core Clear operation.
        /// </summary>
        protected override void OnClear()
        {
            // Owners are cleared before base.OnClear while the items can still be enumerated.
            // Unlike single removal, this happens even when this collection has no owner.
            foreach (SeriesDescriptor floattingElement in this)
                floattingElement.Owner = null;

            base.OnClear();
        }

        /// <summary>
        /// The owner layer.
        /// </summary>
        private LabelLayer owner;
    }
}
