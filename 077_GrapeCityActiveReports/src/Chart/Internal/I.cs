/*
 * Defines chart layout elements that are measured, placed and drawn in a prepare, arrange, draw
 * sequence, along with style holders for the series types, a series object and a collection that
 * owns series. LayoutElement.Prepare builds minSize from MeasureContent, the DockPanel's minimum
 * and the border. SetBoundRect then passes the final rectangle to the border, the backdrop and the
 * layout, and DrawContent paints the backdrop, then the components, then the border. TextElement2
 * fits into that sequence by overriding MeasureContent and DrawContent, and shrinks its font when
 * its rectangle is smaller than its minimum. The style classes store values and clamp or normalise
 * some of them in their setters, ChartSeries2 resolves per-point styles against its series
 * default, and ChartSeriesCollection keeps each series' Layer set to the layer that owns the
 * collection.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
using LineJoin = GrapeCity.ActiveReports.Drawing.LineJoin;
namespace GrapeCity.ActiveReports.Chart.Internal
{
	using Alignment = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment;
	/// <summary>
	/// An element that can host a DockPanel of child components, an optional backdrop, and a plain
	/// or custom-drawn border. Callers must run Prepare before reading MinSize, and SetBoundRect
	/// before DrawContent, because each step uses values stored by the one before it.
	/// </summary>
	internal class LayoutElement : TextElement, ILayoutConstraints, ICustomBorderHost
	{
	    private LineElement border = null;
        public LineElement Border
		{
			get
			{
                return border;
			}
			set
			{
                border = value;
			}
		}
		/// <summary>
		/// The border actually used for layout and drawing. When CustomBorderDrawer is set, the
		/// BorderElement built from it is returned and Border is ignored. Otherwise Border is
		/// returned, which may be null.
		/// </summary>
		public ChartElement CompositeBorder
		{
			get
			{
				if (CustomBorderDrawer == null)
					return Border;
				return customBorder;
			}
		}
        private BackdropElement backdrop = null;
		public BackdropElement Backdrop
		{
			get
			{
				return backdrop;
			}
			set
			{
                backdrop = value;
			}
		}

		public DockPanel Layout
		{
			get
			{
                return layout;
			}
			set
			{
                layout = value;
			}
		}

        public LayoutElement() { }

		/// <summary>
		/// Drawing order is backdrop, then child components, then border, so the border is painted
		/// over everything else. Hidden children and children with zero width or height are
		/// skipped.
		/// </summary>
		protected override void DrawContent(ProjectionRenderer device)
		{
			if(Visible == false)return;
			if (this.Backdrop != null)
				Backdrop.DrawAll(device);

            // Floating components are collected here and drawn only after every docked component,
            // so they come last in the drawing order.
            ArrayList os = new ArrayList();

			if(Layout != null)
			{
				foreach(TextElement c in Layout.Components)
				{
					if(c.Visible && c.BoundRect.Width > 0 && c.BoundRect.Height > 0)
					{
                        if (Layout.IsFloatingComponent(c))
                        {
                            os.Add(c);
                        }
                        else
                            c.DrawAll(device);
					}
				}

                foreach (TextElement b in os)
                    b.DrawAll(device);

			}
			if(CompositeBorder != null)
                CompositeBorder.DrawAll(device);
        }
		
		/// <summary>
		/// The border receives the full rectangle first. RecalcBoundRect takes rc by reference and
		/// may change it, so the backdrop, the stored boundRect and the layout all use the
		/// rectangle the border leaves. If the border is set after this call, those three will not
		/// match it until SetBoundRect runs again.
		/// </summary>
		public override void SetBoundRect(ProjectionRenderer device, RectangleF rc)
		{
			if(CompositeBorder != null)
			{
                CompositeBorder.SetBoundRect(device, rc);
                CompositeBorder.RecalcBoundRect(ref rc, true);
			}
			if(Backdrop != null)
                Backdrop.SetBoundRect(device, rc);
			boundRect = rc;
			if(Layout != null)
                Layout.RecalcLayout(device, boundRect);
		}

		/// <summary>
		/// The minimum size is the larger of the floored content size and the layout's minimum on
		/// each axis, then grown or shrunk by the border. Example: content 10.7 x 5.2 floors to 10
		/// x 5, and a layout minimum of 40 x 20 makes it 40 x 20 before the border is applied.
		/// </summary>
		public override void Prepare(ProjectionRenderer device)
		{
            SizeF size = MeasureContent(device);
            size.Width = (float)Math.Floor(size.Width);
            size.Height = (float)Math.Floor(size.Height);

            if (Layout != null)
			{
                // Layout.Prepare has to run before Layout.MinSize is read, because the layout's
                // minimum is computed by that call.
                Layout.Prepare(device);
                SizeF c = Layout.MinSize;
                size.Width = Math.Max(size.Width, c.Width);
                size.Height = Math.Max(size.Height, c.Height);
            }
			if (CompositeBorder != null)
            {
            	// The border adjustment is worked out on a rectangle at the origin, because only
            	// the resulting size is kept.
            	RectangleF rc = new RectangleF(
            				new PointF(0, 0),
            				size);
            	CompositeBorder.RecalcBoundRect(ref rc,false);
                size = rc.Size;
			}
			minSize = size;
		}
        /// <summary>
        /// Default content size of 10 x 10 for elements with no content of their own. Subclasses
        /// override this to report the real size.
        /// </summary>
        protected virtual SizeF MeasureContent(ProjectionRenderer device)
        {
            return new SizeF(10, 10);
        }

        /// <summary>
        /// Elasticity tells the layout how willing the element is to stretch. With no layout it is
        /// 0 on both axes.
        /// </summary>
        public virtual float VerticalElasticity
        {
            get { return (Layout == null) ? 0 : Layout.VerticalElasticity; }
        }

        public virtual float HorizontalElasticity
        {
            get { return (Layout == null) ? 0 : Layout.HorizontalElasticity; }
        }
        private ICustomBorderDrawer2 customBorderDrawer;
        BorderElement customBorder = null;

        /// <summary>
        /// Setting a drawer builds a new BorderElement around it, and CompositeBorder returns that
        /// instead of Border. Setting null drops the custom border, and Border is used again.
        /// </summary>
        public ICustomBorderDrawer2 CustomBorderDrawer
        {
            get
            {
                return customBorderDrawer;
            }
            set
            {
                customBorderDrawer = value;
                if (customBorderDrawer != null)
                {
                    customBorder = new BorderElement(customBorderDrawer);
                    return;
                }
                customBorder = null;
            }
        }
        private SizeF minSize = SizeF.Empty;
        DockPanel layout = null;


        public virtual SizeF MinSize
        {
            get { return minSize; }
        }
    }
    /// <summary>
    /// A filler element. Its MinSize is always empty, so it claims no space of its own and only
    /// takes space through its elasticity. The default elasticity is 1 on both axes.
    /// </summary>
    internal class SpacerElement : LayoutElement
    {
        private float verticalElasticity = 1;
        private float horizontalElasticity = 1;
        public SpacerElement()
            : this(1)
        {
        }
        /// <summary>
        /// One value is used for both the vertical and the horizontal elasticity.
        /// </summary>
        public SpacerElement(float elasticity)
        {
            verticalElasticity = horizontalElasticity = elasticity;
        }

        public override float VerticalElasticity
        {
            get
            {
                return verticalElasticity;
            }
        }

        public override float HorizontalElasticity
        {
            get
            {
                return horizontalElasticity;
            }
        }

        /// <summary>
        /// Ignores the minSize that Prepare stores, so a spacer can shrink to nothing.
        /// </summary>
        public override SizeF MinSize
        {
            get
            {
                return SizeF.Empty;
            }
        }
    }
    /// <summary>
    /// Base for all series styles. It holds the legend text and whether the series appears in the
    /// legend.
    /// </summary>
    internal class StyleBase
    {
        private string legendText=string.Empty;
        private bool displayInLegend = true;

		public string LegendText
		{
			get
			{
                return legendText;
			}
			// Null is stored as an empty string, so LegendText never returns null.
			set
			{
				if (null == value)value = "";
                legendText = value;
			}
		}
		public bool DisplayInLegend
		{
			get
			{
                return displayInLegend;
			}
			set
			{
                displayInLegend = value;
			}
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so reference members in subclasses, such as lines
		/// and backdrops, are shared between the original and the clone.
		/// </summary>
		public virtual StyleBase Clone()
		{
			return MemberwiseClone() as StyleBase;
		}
	}
	
	/// <summary>
	/// A style with a line, a fill backdrop and a line join, used as the base for most drawable
	/// series styles.
	/// </summary>
	internal class LineStyle2 : StyleBase
	{
        private Line line = null;
        private BackdropElement backdrop = null;
        private LineJoin lineJoin;

		public Line Line
		{
			get
			{
                return line;
			}
			set
			{
                line = value;
			}
		}
		/// <summary>
		/// Reads and writes the same field as Line, so setting either one changes both.
		/// </summary>
		public Line BorderLine
		{
			get
			{
                return line;
			}
			set
			{
                line = value;
			}
		}
		public BackdropElement Backdrop
		{
			get
			{
                return backdrop;
			}
			set
			{
                backdrop = value;
			}
		}
		public LineJoin LineJoin
		{
			get { return lineJoin; }
			set { lineJoin = value; }
		}

		public LineStyle2() { }
		/// <summary>
		/// Copies only the Line and Backdrop references from s. A null s leaves the defaults in
		/// place, which lets BubbleStyle pass an optional style through.
		/// </summary>
		public LineStyle2(LineStyle2 s)
		{
            if (s != null)
            {
                Line = s.Line;
                Backdrop = s.Backdrop;
                
            }

		}
	}
    /// <summary>
    /// Adds a second backdrop for the line itself, plus a thickness and a width, both clamped so
    /// they are never below 0.
    /// </summary>
    internal class ExtendedLineStyle : LineStyle2
    {
        private BackdropElement lineBackdrop = null;
		public BackdropElement LineBackdrop
		{
			get
			{
                return lineBackdrop;
			}
			set
			{
                lineBackdrop = value;
			}
		}
		public float Thickness
		{
			get
			{
                return thickness;
			}
			set
			{
                // Negative values become 0. The default thickness is 1.
                thickness = Math.Max(0, value);
			}
		}
		public float Width
		{
            get
            {
                return width;
            }
			set
			{
                // Negative values become 0. The default width is 10.
                width = Math.Max(0, value);
			}
		}
        private float thickness = 1f;
        private float width = 10f;
    }
	/// <summary>
	/// Candlestick settings: the wick line, the body border, separate body fills for up and down
	/// swings, and the body width. None of the values are clamped.
	/// </summary>
	internal class CandleStyle : StyleBase
	{
        private Line wickLine = null;
        private Line bodyBorder = null;
        private BackdropElement bodyUpswingBk = null;
        private BackdropElement bodyDownswingBk = null;
        private float bodyWidth;
		public Line WickLine
		{
			get
			{
                return wickLine;
			}
			set
			{
                wickLine = value;
			}
		}

		public BackdropElement BodyUpswingBk
		{
			get
			{
                return bodyUpswingBk;
			}
			set
			{
                bodyUpswingBk = value;
			}
		}
		public BackdropElement BodyDownswingBk
		{
			get
			{
                return bodyDownswingBk;
			}
			set
			{
                bodyDownswingBk = value;
			}
		}
		public Line BodyBorder
		{
			get
			{
                return bodyBorder;
			}
			set
			{
                bodyBorder = value;
			}
		}
		public float BodyWidth
		{
			get
			{
                return bodyWidth;
			}
			set
			{
                bodyWidth = value;
			}
		}
	}
	
	/// <summary>
	/// Open-high-low-close settings: the high-low line, separate open and close tick lines, and the
	/// tick length. None of the values are clamped.
	/// </summary>
	internal class OhlcStyle : StyleBase
	{
        private Line hiloLine = null;
        private Line openLine = null;
        private Line closeLine = null;
        private float tickLen;
		public Line HiloLine
		{
			get
			{ return hiloLine; }
			set
			{ hiloLine = value; }
		}
		public Line OpenLine
		{
			get
			{ return openLine; }
			set
			{ openLine = value;	}
		}
		public Line CloseLine
		{
			get
			{ return closeLine; }
			set
			{ closeLine = value; }
		}
		public float TickLen
		{
			get
			{ return tickLen; }
			set
			{ tickLen = value;	}
		}
	}
	
    /// <summary>
    /// Settings for 3D bars: the shape, the number of polygon sides, the top size in percent, the
    /// rotation and the depth. The setters keep these within ranges.
    /// </summary>
    internal sealed class ThreeDBarStyle : LineStyle2
    {
        private BarStyle barType;
		public BarStyle BarType {
			get { return barType; }
			// Choosing Cone forces BarTopPer to 0. A later BarTopPer assignment can still change
			// it, so the order in which these two are set matters.
			set {
				barType = value;
				if (barType == BarStyle.Cone)
				{
					BarTopPer = 0;
				}
			}
		}
        private int vertexNumber = 3;
		public int VertexNumber {
			get { return vertexNumber; }
			// Clamped to 3..20, for example 25 becomes 20 and 1 becomes 3. The current rotation is
			// then clamped again, because the allowed angle depends on the vertex count.
			set {
				if (value > 20)
					value = 20;
				else if (value < 3)
					value = 3;
				vertexNumber = value;
				rotationAngle = ClampRotation(rotationAngle, value);
			}
		}
        private int barTopPer = 100;
		public int BarTopPer {
			get { return barTopPer; }
			set {
				// Clamped to the 0..100 percent range.
				if(value >100)
					value = 100;
				else if(value <0)
					value = 0;
				barTopPer = value;
			}
		}
		private float rotationAngle = 0;
		public float RotationAngle {
			get { return rotationAngle; }
			// Clamped against the current vertex count by ClampRotation.
			set { rotationAngle = ClampRotation(value, vertexNumber); }
		}
        private float depthPct = 100;
		public float DepthPct {
			get { return depthPct; }
			// Clamped to 0..1000.
			set { depthPct = Math.Min(Math.Max(0, value),1000); }
		}

		/// <summary>
		/// Limits the angle a so that a times b stays within -180..180, with b treated as at least
		/// 3. Example: a = 30 and b = 8 gives 240 &gt; 180, so a becomes 22.5. With a = -30 and b =
		/// 3 the product is -90, so a is returned unchanged.
		/// </summary>
		private static float ClampRotation(float a, int b)
		{
			b = b < 3 ? 3 : b;
			if (a * b > 180)
				a = 180f / b;
			else if (a * b < -180)
				a = -180f / b;
			return a;
		}
	}
	/// <summary>
	/// Pie settings. Explode and hole size are fractions, the start angle is in radians, and radius
	/// is a scale factor.
	/// </summary>
	internal sealed class PieStyle : LineStyle2
	{
		private float explodeFactor;
		public float ExplodeFactor {
			get {
				return explodeFactor;
			}
			set {
				// Clamped to 0..1.
				explodeFactor = Math.Max(0, Math.Min(1, value));
			}
		}
		
		private float startAngle;
		public float StartAngle {
			get {
				return startAngle;
			}
			set {
				// IEEERemainder by 2π brings the angle into -π..π. Example: 4 becomes 4 − 2π ≈
				// −2.283.
				startAngle = (float)(Math.IEEERemainder((double)value , 2.0 * Math.PI));
			}
		}
		

		private bool outsideLabels = true;
		public bool OutsideLabels {
			get { return outsideLabels; }
			set { outsideLabels = value; }
		}
		private float radius = 1;

		public float Radius
		{
			get { return radius; }
			set
			{
				// Values above 2 are capped at 2, and zero or negative values fall back to 1.
				// Example: 3 gives 2, and −0.5 gives 1.
				radius = Math.Min(2, value);
				if (radius <= 0) radius = 1;
			}
		}

		private float holeSize = 0;
		public float HoleSize {
			get {
				return holeSize;
			}
			set {
				// Clamped to 0..1.
				holeSize = Math.Max(0, Math.Min(1, value));
			}
		}
		private bool clockwise = false;
		public bool Clockwise
		{
			get
			{
				return clockwise;
			}
			set
			{
				clockwise = value;
			}
		}
	}
    /// <summary>
    /// Bubble settings. The defaults are a circle shape, a size factor of 0.25, a MaxValue of NaN
    /// and a MinValue of 0.
    /// </summary>
    internal sealed class BubbleStyle : LineStyle2
    {
        private SeriesMarker.MarkerType bubbleShape = SeriesMarker.MarkerType.Circle;
        public SeriesMarker.MarkerType BubbleShape
        {
            get
            {
                return bubbleShape;
            }
            set
            {
                bubbleShape = value;
            }
        }

        private float maxBubbleSizeFactor = 0.25f;
        private double maxValue = double.NaN;
        public float MaxBubbleSizeFactor
        {
            get
            {
                return maxBubbleSizeFactor;
            }
            set
            {
                // Clamped to 0..1.
                maxBubbleSizeFactor = Math.Max(0, Math.Min(1, value));
            }
        }
		public double MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue = value;
			}
		}
		public double MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				minValue = value;
			}
		}
		double minValue;
		public BubbleStyle() {}
		/// <summary>
		/// Initializes a new instance of the BubbleStyle class
		/// </summary>
		/// <param name="seriesStyle">Line style to inherit</param>
		/// <param name="bubbleShape">Bubble shape to use</param>
		public BubbleStyle(LineStyle2 seriesStyle, SeriesMarker.MarkerType bubbleShape):
			base(seriesStyle)
		{
			this.BubbleShape = bubbleShape;
		}

        
    }
    /// <summary>
    /// Funnel settings. Apart from the rotation angle, the setters store values as given with no
    /// range checks.
    /// </summary>
    internal sealed class FunnelSeriesStyle : LineStyle2
    {
		private float minPointHeight = 0f;
		public float MinPointHeight
		{
			get { return minPointHeight; }
			set { minPointHeight = value; }
		}
		private float pointGapPct;
		public float PointGapPct
		{
			get { return pointGapPct; }
			set { pointGapPct = value; }
		}
        private BaseStyle baseStyle = BaseStyle.SquareBase;
		public BaseStyle BaseStyle
		{
			get { return baseStyle; }
			set { baseStyle = value; }
		}
        private LabelsPlacement outsideLabelsPlacement = LabelsPlacement.Right;
		public LabelsPlacement OutsideLabelsPlacement
		{
			get { return outsideLabelsPlacement; }
			set { outsideLabelsPlacement = value; }
		}
        private FunnelStyle funnelStyle = FunnelStyle.YIsHeight;
		public FunnelStyle FunnelStyle
		{
			get { return funnelStyle; }
			set { funnelStyle = value; }
		}
		private float neckWidth = 5f;
		public float NeckWidth
		{
			get { return neckWidth; }
			set { neckWidth = value; }
		}
		private float neckHeight = 5f;
		public float NeckHeight
		{
			get { return neckHeight; }
			set { neckHeight = value; }
		}
		public Line CalloutLine
		{
			get { return calloutLine; }
			set { calloutLine = value; }
		}
		private float rotationAngle = 0;
		public float RotationAngle
		{
			get { return rotationAngle; }
			// Normalised into -π..π with IEEERemainder, the same way as PieStyle.StartAngle.
			set { rotationAngle = (float)(Math.IEEERemainder((double)value, 2.0 * Math.PI)); }
		}

		private bool outsideLabels = true;
		public bool OutsideLabels
		{
			get { return outsideLabels; }
			set { outsideLabels = value; }
		}
        private Line calloutLine = null;
    }
    /// <summary>
    /// Spline line style. Tension defaults to 0.5 and is not clamped.
    /// </summary>
    internal sealed class SplineStyle : LineStyle2
    {
		private float tension = 0.5f;
		public float Tension
		{
			get
			{
				return tension;
			}
			set
			{
				tension = value;
			}
		}
	}
    /// <summary>
    /// Spline variant of ExtendedLineStyle, with the same unclamped tension that defaults to 0.5.
    /// </summary>
    internal sealed class ExtendedSplineStyle : ExtendedLineStyle
    {
		private float tension = 0.5f;
		public float Tension
		{
			get
			{ return tension; }
			set
			{ tension = value; }
		}
	}

	
	/// <summary>
	/// Base for reversal-based stock styles. ReversalType says whether ReversalAmount is a fixed
	/// amount or a percentage, and the defaults are Fixed and 1.
	/// </summary>
	internal class StockStyle : StyleBase
	{
		public ReversalAmountType ReversalType
		{
            get { return reversalType; }
			set { reversalType = value; }
		}
		public float ReversalAmount
		{
			get { return reversalAmount; }
			set { reversalAmount = value; }
		}

        private ReversalAmountType reversalType = ReversalAmountType.Fixed;
        private float reversalAmount = 1;
        private Line upswingLine = null;
        private Line downswingLine = null;

        public Line UpswingLine
        {
            get
            {
                return upswingLine;
            }
            set
            {
                upswingLine = value;
            }
        }

        public Line DownswingLine
        {
            get
            {
                return downswingLine;
            }
            set
            {
                downswingLine = value;
            }
        }

        internal enum ReversalAmountType
		{
			Percentage,
			Fixed
		}
	}

	/// <summary>
	/// Adds a box width, clamped so it is never below 0, and separate box backdrops for up and down
	/// swings.
	/// </summary>
	internal sealed class StockBoxStyle : StockStyle
    {
        private float width = 10;
		public float Width
		{
			get { return width; }
			set { width = Math.Max(0, value); }
		}
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop boxUpswingBackdrop = null;
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop boxDownswingBackdrop = null;

        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop BoxUpswingBackdrop
		{
			get
			{
                return boxUpswingBackdrop;
			}
			set
			{
                boxUpswingBackdrop = value;
			}
		}
        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop BoxDownswingBackdrop
		{
			get
			{
                return boxDownswingBackdrop;
			}
			set
			{
                boxDownswingBackdrop = value;
			}
		}
    }
    /// <summary>
    /// Renko settings. BoxSize defaults to 1 and is not validated.
    /// </summary>
    internal sealed class RenkoStyle : StyleBase
    {
        private float boxSize = 1;
		public float BoxSize
		{
			get { return boxSize; }
			set { boxSize = value; }
		}
        private Line line = null;
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop boxUpswingBackdrop = null;
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop boxDownswingBackdrop = null;
        public Line Line
        {
            get
            {
                return line;
            }
            set
            {
                line = value;
            }
        }

        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop BoxUpswingBackdrop
		{
			get
			{
                return boxUpswingBackdrop;
			}
			set
			{
                boxUpswingBackdrop = value;
			}
		}
        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop BoxDownswingBackdrop
		{
			get
			{
                return boxDownswingBackdrop;
			}
			set
			{
                boxDownswingBackdrop = value;
			}
		}
    }
	/// <summary>
	/// Point-and-figure settings. The defaults are a box size of 1 and a reversal amount of 3, and
	/// neither is validated.
	/// </summary>
	internal sealed class PointFigureStyle : StyleBase
	{
        private float boxSize = 1;
		public float BoxSize
		{
			get { return boxSize; }
			set { boxSize = value; }
		}
        private int reversalAmount = 3;
		public int ReversalAmount
		{
			get { return reversalAmount; }
			set { reversalAmount = value; }
		}
        private Line uptrendLine = null;

		public Line UptrendLine
		{
			get
			{
                return uptrendLine;
			}
			set
			{
                uptrendLine = value;
			}
		}
        private Line downtrendLine;

		public Line DowntrendLine
		{
			get
			{
                return downtrendLine;
			}
			set
			{
                downtrendLine = value;
			}
		}
	}

	/// <summary>
	/// Line-break settings. NewLineBreak defaults to 3 and is not validated.
	/// </summary>
	internal sealed class LineBreakStyle : StyleBase
	{
        private int newLineBreak = 3;
		public int NewLineBreak
		{
			get { return newLineBreak; }
			set { newLineBreak = value; }
		}
        private Line line = null;

		public Line Line
		{
			get
			{
                return line;
			}
			set
			{
                line = value;
			}
		}
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop boxUpswingBackdrop = null;
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop boxDownswingBackdrop = null;

		public GrapeCity.ActiveReports.Chart.Graphics.Backdrop BoxUpswingBackdrop
		{
			get
			{
                return boxUpswingBackdrop;
			}
			set
			{
                boxUpswingBackdrop = value;
			}
		}

		public GrapeCity.ActiveReports.Chart.Graphics.Backdrop BoxDownswingBackdrop
		{
			get
			{
                return boxDownswingBackdrop;
			}
			set
			{
                boxDownswingBackdrop = value;
			}
		}
	}

    /// <summary>
    /// A chart series. It holds one or more data sets, per-point and default styles, a name, legend
    /// options and the layer it belongs to.
    /// </summary>
    internal class ChartSeries2 : ElementBase
	{
        private SeriesDataCollection seriesSet = new SeriesDataCollection();
        private GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler controlMouseHandler = null;
        private DefaultPointStyleSet pointStyles = new DefaultPointStyleSet();
        private IPointNameProvider pointNameProvider = new EmptyPointNameProvider();
        private IDataProvider[] labelsDataProviders = null;
        private bool legendPerPoints = false;
        private string name = null;
        private bool visible = true;
        private SeriesView layer = null;
        public ChartSeries2() { }
        /// <summary>
        /// The provider is wrapped in an AggregatableSeriesData and becomes the first entry of
        /// SeriesSet. The parameterless constructor adds no entry.
        /// </summary>
        public ChartSeries2(IDataProvider seriesData)
        {
            seriesSet.Add(new AggregatableSeriesData(seriesData));
        }
        public GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler ControlMouseHandler
        {
            get
            {
                return controlMouseHandler;
            }
            set
            {
                controlMouseHandler = value;
            }
        }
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

        public SeriesDataCollection SeriesSet
        {
            get
            {
                return seriesSet;
            }
        }
	    public IDataProvider[] LabelsDataProviders 
	    {
			get
			{ return labelsDataProviders; }
			set
			{ 
				labelsDataProviders = value;
			}
	    }


        /// <summary>
        /// Reads index 0 of SeriesSet, so it assumes at least one data set has been added.
        /// </summary>
        public AggregatableSeriesData Series
        {   //quick access to the first series
            get
            {
                return seriesSet[0];
            }
        }

        /// <summary>
        /// The number of points usable across all data sets, which is the smallest Count among
        /// them. Example: counts 5, 3 and 7 give 3. With no data sets it returns 0 instead of
        /// int.MaxValue.
        /// </summary>
        public int PointCount
        {
            get
            {
                if (seriesSet.Count == 0)
                    return 0;
                int n = int.MaxValue;
                foreach (AggregatableSeriesData sd in seriesSet)
                    n = Math.Min(n, sd.Count);
                return n;
            }
        }

        /// <summary>
        /// Marker and Style are stored on the point style set as its defaults, so points without
        /// their own style use them.
        /// </summary>
        public SeriesMarker Marker
        {
            get
            {
                return pointStyles.DefaultMarker;
            }
            set
            {
                pointStyles.DefaultMarker = value;
            }
        }

        public DefaultPointStyleSet Point
        {
            get { return pointStyles; }
        }

        public IPointNameProvider PointNameProvider
        {
            get
            {
                return pointNameProvider;
            }
            set
            {
                pointNameProvider = value;
            }
        }
        public StyleBase Style
        {
            get
            {
                return pointStyles.DefaultSeriesStyle;
            }
            set
            {
                pointStyles.DefaultSeriesStyle = value;
            }
        }

        /// <summary>
        /// DisplayInLegend and LegendText forward to Style, so Style must be non-null when they are
        /// used.
        /// </summary>
        public bool DisplayInLegend
        {
            get
            {
                return Style.DisplayInLegend;
            }
            set
            {
                Style.DisplayInLegend = value;
            }
        }
        public bool LegendPerPoints
        {
            get
            {
                return legendPerPoints;
            }
            set
            {
                legendPerPoints = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string LegendText
        {
            get
            {
                return Style.LegendText;
            }
            set
            {
                Style.LegendText = value;
            }
        }

        /// <summary>
        /// Maintained by ChartSeriesCollection when the series is added to or removed from a
        /// layer's collection.
        /// </summary>
        internal SeriesView Layer
        {
            get
            {
                return layer;
            }
            set
            {
                layer = value;
            }
        }

        /// <summary>
        /// Uses the point's own style when one is specified for pointIndex, and otherwise the
        /// series Style. Styles that do not derive from LineStyle2, such as CandleStyle, give null.
        /// BorderLine is the same value as Line.
        /// </summary>
        public GrapeCity.ActiveReports.Chart.Graphics.Line GetPointBorderStyle(int pointIndex)
        {
            
            LineStyle2 i = (Point != null && Point.IsStyleSpecified(pointIndex) ? Point[pointIndex].SeriesStyle :Style) as LineStyle2;
            return i != null && i.BorderLine != null ?  i.BorderLine :  null;
        }

        /// <summary>
        /// Gets a Backdrop of the point with the specified index.
        /// </summary>
        /// <param name="pointIndex">The index of data point.
        /// </param >
        /// <param name="rectangleToFeet">The size and position of rectangle which will be used to scale the Backdrop. </param >
        /// <param name="invertY">Invert the Y axis position (for backdrops positioned by corners)</param>
        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop GetPointFillStyle(int pointIndex, RectangleF rectangleToFeet, bool invertY)
        {
            // Chooses the style the same way as GetPointBorderStyle.
            LineStyle2 i = (Point != null && Point.IsStyleSpecified(pointIndex) ? Point[pointIndex].SeriesStyle :Style) as LineStyle2;
            if (i != null && i.Backdrop != null)
            {
                // The inversion and the fit to rectangleToFeet are applied to the object
                // GraphicsBackdrop returns. The result may be null when that property returns
                // null.
                GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop = i.Backdrop.GraphicsBackdrop;
                if (backdrop != null)
                {
                    backdrop.IsInvertedY = invertY;
                    backdrop.FitToRectangle(rectangleToFeet);
                }
                return backdrop;
            }

            return null;
        }

        
	}
    /// <summary>
    /// A typed list of ChartSeries2. When it has a parent layer, it keeps each member's Layer
    /// pointing at that layer, and a series inserted here is removed from any other layer it
    /// belonged to. Without a parent layer, Layer is left untouched.
    /// </summary>
    internal class ChartSeriesCollection : System.Collections.CollectionBase
    {
        private SeriesView parentLayer;

        public ChartSeriesCollection()
            : this(null)
        {
            
        }

        public ChartSeriesCollection(SeriesView parentLayer)
        {
            this.parentLayer = parentLayer;
        }
        public int Add(ChartSeries2 anObject)
        {
            return base.List.Add(anObject);
        }

        public void Remove(ChartSeries2 anObject)
        {
            base.List.Remove(anObject);
        }

        public ChartSeries2 this[int index]
        {
            get
            {
                return (ChartSeries2)base.List[index];
            }
        }

        public int IndexOf(ChartSeries2 value)
        {
            return this.List.IndexOf(value);
        }

        /// <summary>
        /// Runs after the item is in the list. A series owned by a different layer is first removed
        /// from that layer's SeriesViews, and Layer is assigned after that removal so it ends up
        /// pointing at this collection's layer.
        /// </summary>
        protected override void OnInsertComplete(int index, object item)
        {
            base.OnInsertComplete(index, item);
            ChartSeries2 value = item as ChartSeries2;
            if (parentLayer != null)
            {
                if (value != null)
                {
                    if (value.Layer != null && value.Layer != parentLayer)
                        value.Layer.SeriesViews.Remove(value);
                    value.Layer = parentLayer;
                }
            }
        }

        /// <summary>
        /// Detaches the removed series from the parent layer.
        /// </summary>
        protected override void OnRemoveComplete(int index, object item)
        {
            base.OnRemoveComplete(index, item);
            ChartSeries2 value = item as ChartSeries2;
            if (parentLayer != null)
            {
                if (value != null)
                {
                    value.Layer = null;
                }
            }
        }

        /// <summary>
        /// CollectionBase calls OnClear before emptying the list, so the items can still be
        /// enumerated here to reset their Layer. Unlike OnRemoveComplete, this also runs when there
        /// is no parent layer.
        /// </summary>
        protected override void OnClear()
        {
            foreach (object o in this)
                ((ChartSeries2)o).Layer = null;
            base.OnClear();
        }
    }
    /// <summary>
    /// A layout element that draws one line of text, optionally with a border and child layout. It
    /// measures the text for its minimum size and aligns it inside its rectangle when drawn.
    /// </summary>
    internal class TextElement2 : LayoutElement
    {
        TextLabel textLabel;

        public TextElement2()
        {

            // The label starts with empty text. Its style and anchor point are set each time it is
            // measured or drawn.
            textLabel = new TextLabel(new TextStyle(), boundRect.Location, "");
        }
        bool isVertical = false;
        /// <summary>
        /// Vertical text stretches vertically and horizontal text stretches horizontally, as the
        /// elasticity overrides below show. IsVertical does not change how the text itself is
        /// drawn.
        /// </summary>
        public bool IsVertical
        {
            get
            {
                return isVertical;
            }
            set
            {
                isVertical = value;
            }
        }

        public string Text
        {
            get { return textLabel.TextValue; }
            set { textLabel.TextValue = value; }
        }
        private Alignment alignment;
        public Alignment Alignment
        {
            get
            {
                return alignment;
            }
            set
            {
                alignment = value;
            }
        }

        /// <summary>
        /// True when a equals any of b, c or d. Used to group the three left, right, top or bottom
        /// alignments.
        /// </summary>
        private static bool IsAnyOf(Alignment a, Alignment b, Alignment c, Alignment d)
        {
            return (a == b || a == c || a == d);
        }
        

        /// <summary>
        /// With a mouse handler set, the device's current render is ended first and the handler is
        /// registered once drawing is finished. The backdrop, children and border are drawn before
        /// the text.
        /// </summary>
        protected override void DrawContent(ProjectionRenderer device)
        {
            if (this.ControlMouseHandler != null)
                device.EndRender();
            base.DrawContent(device);
            if (Text != null && Text.Length > 0)
            {
                LabelFont font = this.Font;
                bool skip = false;

                // The border is added to the stored minimum size so it can be compared with the
                // actual bounds, which include the border.
                RectangleF minBnds = new RectangleF() { Size = MinSize };
                if (base.Border != null)
                    Border.RecalcBoundRect(ref minBnds, true);
                // The font shrinks only when the minimum exceeds the bounds by more than 3 units
                // on either axis. The copy keeps the original font's angle, color and system font.
                if (minBnds.Width > boundRect.Width + 3 ||
                    minBnds.Height > boundRect.Height + 3)
                {
                    font = new LabelFont();
                    font.Angle = Font.Angle;
                    font.Color = Font.Color;
                    font.SysFont = Font.SysFont;
                    // Example: bounds of 100 x 20 and a minimum of 150 x 20 give min(100/151,
                    // 20/21) ≈ 0.662, so a 12-point font becomes about 7.9 points. Font size never
                    // goes below 1.
                    float scale = Math.Min(boundRect.Width / (minBnds.Width + 1), boundRect.Height / (minBnds.Height + 1));
                    var sfo = font.SysFont;
                    if (scale < 1)
                        try
                        {
                            // Prefers the original font name when one is recorded. If building the
                            // smaller font throws, the original font is kept and the text is not
                            // drawn at all.
                            font.SysFont = new GrapeCity.ActiveReports.Chart.Drawing.Font( string.IsNullOrEmpty(sfo.OriginalFontName)?sfo.Name :sfo.OriginalFontName, Math.Max(sfo.Size * scale, 1), sfo.Style, sfo.Unit, sfo.GdiCharSet, sfo.GdiVerticalFont);
                        } catch {
                            font.SysFont = sfo;
                            skip = true;
                        }
                }

                textLabel.Style = font.ToGraphicsTextStyle();
                textLabel.Style.Anchor = TextAnchor.Center;
                RectangleF tBounds;

                // The label's bounding box is measured after the device's transform, so it
                // includes any rotation.
                tBounds = GeometryHelper.GetBoundingRectangle(device.TransformLabel(textLabel, false));
                RectangleF cBounds = BoundRect;
                // The anchor starts at the floored center of the bounds. dx and dy are half of the
                // free space, rounded up.
                PointF ce = new PointF((float)Math.Floor(cBounds.Left + cBounds.Width / 2.0f), (float)Math.Floor(cBounds.Top + cBounds.Height/ 2.0f));

                float dx = (float)Math.Ceiling(cBounds.Width / 2.0f - tBounds.Width / 2.0f);
                float dy = (float)Math.Ceiling(cBounds.Height / 2.0f - tBounds.Height / 2.0f);

                // Example: bounds 200 wide at left L with text 50 wide give dx = ceil(100 − 25) =
                // 75. Left alignment moves the center from L+100 to L+25, which puts the text's
                // left edge at L. Center alignments keep the center on that axis.
                if (IsAnyOf(this.Alignment, Alignment.Left, Alignment.BottomLeft, Alignment.TopLeft))
                {
                    ce.X -= dx;
                }
                else
                    if (IsAnyOf(this.Alignment, Alignment.Right, Alignment.TopRight, Alignment.BottomRight))
                    {
                        ce.X += dx;
                    }
                if (IsAnyOf(this.Alignment, Alignment.Top, Alignment.TopLeft, Alignment.TopRight))
                {
                    ce.Y -= dy;
                }
                else
                    if (IsAnyOf(this.Alignment, Alignment.Bottom, Alignment.BottomLeft, Alignment.BottomRight))
                    {
                        ce.Y += dy;
                    }
                textLabel.AnchorPoint = ce;


                if (skip == false)
                    device.AddItem(textLabel);
            }
            if (this.ControlMouseHandler != null)
                device.RegisterMouseHandler(ControlMouseHandler);
        }

        /// <summary>
        /// Returns the transformed label bounds rounded up to whole units, or 0 x 0 when there is
        /// no text. The base Prepare floors this size afterwards, and that changes nothing because
        /// the values are already whole.
        /// </summary>
        protected override SizeF MeasureContent(ProjectionRenderer device)
        {
            RectangleF s = RectangleF.Empty;
            if (Text != null && Text.Length > 0)
            {
                textLabel.Style = Font.ToGraphicsTextStyle();
                s = GeometryHelper.GetBoundingRectangle(device.TransformLabel(textLabel, false));
            }
            return new SizeF((float)Math.Ceiling(s.Size.Width), (float)Math.Ceiling(s.Size.Height));
        }
        
        public override float VerticalElasticity
        {
            get { return IsVertical ? 1:0; }
        }

        public override float HorizontalElasticity
        {
            get { return IsVertical ? 0 : 1; }
        }
	}
}
