/*
 * Lays out and paints one chart axis, which may own child axes nested under it through the
 * constructor. Values map to pixels through a linear scale between startPosition and endPosition,
 * over the window given by ActualMinimum and ActualMaximum; that window is narrowed by the Layout
 * scroll bar when it is enabled. Draw recomputes positions and scale, recurses into children,
 * syncs the scroll range and then runs Measure. Measure makes a non-drawing label pass that
 * records which tick indices get labels, widens margins and sets requiredSize. DrawContent later
 * paints bands outward from the axis: scroll buttons, line, ticks, the recorded labels, children
 * and title, each band stacked on an AxisExtent. Subclasses supply label text through FormatLabel.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using TextAnchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor;

using Font = GrapeCity.ActiveReports.Chart.Drawing.Font;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class Axis2 : StyledElementBase, IPointTransformer
	{
		/// <summary>
		/// Default for TickCount; the label-skipping step in DrawLabels also subtracts it from
		/// index gaps.
		/// </summary>
		private const int NTICK_DEFAULT = 10;
		private const int MAX_NTICKS = 100;
		/// <summary>
		/// These match the 16 rows (angle sectors) and 4 columns (base anchors) of anchorCalcTable.
		/// </summary>
		private const int CANCHOR_NSECTORS = 16;
		private const int CANCHOR_NCOLS = 4;

		#region Fields
		/// <summary>
		/// Both are set only when the owner is another Axis2; a child takes its direction and its
		/// inherited range from this axis.
		/// </summary>
		private readonly Axis2 masterAxis;
		protected AxisDirection direction;
		private AutoScaleType autoScaleMode;
		private bool wrapLabels;
		protected LabelStyle2 labelFormat = null;
		private bool isVisible;
		private bool labelsOutside;
		private readonly Axis2 parent;
		/// <summary>
		/// Created the first time a child registers in the constructor, so it stays null for an
		/// axis without children.
		/// </summary>
		internal AxisCollection2 childAxes = null;
		/// <summary>
		/// Thickness this axis needs across its length, written by Measure; a parent's Measure
		/// reads its children's values.
		/// </summary>
		internal float requiredSize = 0f;
		/// <summary>
		/// Grown during the measuring label pass so that labels hanging past either end of the axis
		/// get room.
		/// </summary>
		internal Margins2 margins;
		internal bool flipLabels;
		private float labelsSize = 0f;
		protected float startPosition;
		protected float endPosition;
		/// <summary>
		/// Pixels per value unit, set by UpdateScale; it is negative when the range runs from a
		/// larger to a smaller value.
		/// </summary>
		protected double scale = 0;
		internal float baseOffset;
		internal bool isCrossing;
		internal float crossOffset;
		private double ownMinimum;
		/// <summary>
		/// Flag true means the bound is taken from the parent's visible window rather than from
		/// Value.
		/// </summary>
		private ChartHelpers.FlaggedValue minimum = new ChartHelpers.FlaggedValue(false, 0d);
		private ChartHelpers.FlaggedValue maximum = new ChartHelpers.FlaggedValue(false, 0d);
		private double rangeSize;

		protected ChartHelpers.StringCollection2 tickLabels = new ChartHelpers.StringCollection2();

		private double offset = double.NaN;

		private string title = string.Empty;

		private LabelStyle2 titleFormat = new LabelStyle2();
		private Line axisLine = new Line();
		private ArrowType arrowStyle = ArrowType.Triangle;
		protected LineSettings majorTicks = new LineSettings();
		protected LineSettings minorTicks = new LineSettings();

		/// <summary>
		/// NaN means ticks are aligned by GetFirstTickOffset as if the origin were -MinimumValue.
		/// </summary>
		private double tickOrigin = double.NaN;

		private int labelInterval = 1; // show every
		private double minLabelDistance;
		protected string fallbackText = ResourceStringTable.GetResourceString(31921);

		private int tickCount = NTICK_DEFAULT;
		RangeScrollBar layout = new RangeScrollBar();
		/// <summary>
		/// Tick indices accepted in the measuring pass; the drawing pass labels only these indices.
		/// </summary>
		private readonly System.Collections.Generic.List<int> labelIndices = new System.Collections.Generic.List<int>();
		#endregion

		protected abstract string FormatLabel(int index, double value);

		#region CTR
		/// <summary>
		/// Passing another Axis2 as owner makes this a child axis: it is appended to the owner's
		/// childAxes and its own direction is forced to None.
		/// </summary>
		public Axis2(StyledElementBase owner, AxisDirection axisDirection)
		{
			var ownerAxis = owner as Axis2;
			if (ownerAxis != null)
			{
				masterAxis = ownerAxis;
				direction = AxisDirection.None;
				parent = ownerAxis;
				if (ownerAxis.childAxes == null)
				{
					ownerAxis.childAxes = new AxisCollection2();
				}
				ownerAxis.childAxes.Add(this);
				return;
			}
			direction = axisDirection;
		}
		#endregion
		#region Properties
		public AxisDirection Direction
		{
			get => masterAxis != null ? masterAxis.Direction : direction;
			// A child always follows its master's direction, so setting it on a child throws.
			set => direction = masterAxis != null ? throw new System.InvalidOperationException() : value;
		}

		public void SetPositions(float start, float end)
		{
			startPosition = start;
			endPosition = end;
		}

		public AutoScaleType AutoScaleMode
		{
			get => autoScaleMode;
			set => autoScaleMode = value;
		}

		public bool LabelsOutside
		{
			get => labelsOutside;
			set => labelsOutside = value;
		}

		public double MinimumValue
		{
			// When the override flag is set on a child, the minimum comes from the parent's
			// visible window, and assigning a value clears the flag.
			get => !minimum.Flag ? minimum.Value : parent == null ? minimum.Value : parent.ActualMinimum;
			set
			{
				minimum.Value = value;
				minimum.Flag = false;
			}
		}

		public double MaximumValue
		{
			get => !maximum.Flag ? maximum.Value : parent == null ? maximum.Value : parent.ActualMaximum;
			set
			{
				maximum.Value = value;
				maximum.Flag = false;
			}
		}

		/// <summary>
		/// With the scroll bar enabled, the visible window is the thumb span rather than the full
		/// MinimumValue to MaximumValue range.
		/// </summary>
		public double ActualMinimum => !Layout.Enabled ? MinimumValue : Layout.Position;

		public double ActualMaximum => !Layout.Enabled ? MaximumValue : Layout.ThumbEnd;

		public bool HasMinimumOverride
		{
			get => minimum.Flag;
			set
			{
				bool isSet = value;
				// Only child axes can inherit bounds, so setting the flag on a root axis throws.
				if (isSet && parent == null)
				{
					throw new System.ArgumentException(ResourceStringTable.GetResourceString(31760));
				}
				minimum.Flag = value;
			}
		}

		public bool HasMaximumOverride
		{
			get => maximum.Flag;
			set
			{
				bool isSet = value;
				if (isSet && parent == null)
				{
					throw new System.ArgumentException(ResourceStringTable.GetResourceString(31707));
				}
				maximum.Flag = value;
			}
		}

		public bool IsRoot => parent == null;

		public bool IsVertical => Direction == AxisDirection.Y;

		public double Offset
		{
			get => offset;
			set => offset = value;
		}

		public string Title
		{
			get => title;
			set => title = value;
		}

		public LabelStyle2 TitleFormat
		{
			get => titleFormat;
			set => titleFormat = value;
		}

		public LineSettings MajorTicks
		{
			get => majorTicks;
			set => majorTicks = value;
		}

		public LineSettings MinorTicks
		{
			get => minorTicks;
			set => minorTicks = value;
		}

		public double TickOrigin
		{
			get => tickOrigin;
			set => tickOrigin = value;
		}

		public Line AxisLine
		{
			get => axisLine;
			set => axisLine = value;
		}

		public ArrowType ArrowStyle
		{
			get => arrowStyle;
			set => arrowStyle = value;
		}

		public LabelStyle2 LabelFormat
		{
			get => labelFormat;
			set => labelFormat = value;
		}

		public string FallbackText
		{
			get => fallbackText;
			set => fallbackText = value;
		}

		public bool IsVisible
		{
			// A child reports its parent's value; this flag also picks the label side in
			// GetTextAnchor and in DrawContent.
			get { if (IsRoot) { return isVisible; } else { return Parent.IsVisible; } }
			set => isVisible = value;
		}

		public int LabelInterval
		{
			get => labelInterval;
			set => labelInterval = value;
		}

		public bool WrapLabels
		{
			get => wrapLabels;
			set => wrapLabels = value;
		}

		public Axis2 Parent => parent;

		public double OwnMinimum
		{
			get => ownMinimum;
			set => ownMinimum = value;
		}

		/// <summary>
		/// Falls back to the parent's visible minimum only when OwnMinimum is NaN; the field starts
		/// at 0, not NaN.
		/// </summary>
		public double Minimum => !double.IsNaN(OwnMinimum) ? OwnMinimum : parent == null ? OwnMinimum : parent.ActualMinimum;

		/// <summary>
		/// With a NaN RangeSize a child ends at the parent's visible maximum; otherwise it spans
		/// RangeSize from Minimum.
		/// </summary>
		public double Maximum => !double.IsNaN(RangeSize) ? Minimum + RangeSize : parent == null ? Minimum + RangeSize : parent.ActualMaximum;

		public double RangeSize
		{
			get => rangeSize;
			set => rangeSize = value;
		}

		public float Length => endPosition - startPosition;

		public float StartPosition => startPosition;

		public float EndPosition => endPosition;

		public ChartHelpers.StringCollection2 TickLabels => tickLabels;

		public int TickCount
		{
			get => tickCount;
			// Clamped to 0..100, so an assignment of 250 stores 100 and one of -3 stores 0.
			set => tickCount = System.Math.Min(MAX_NTICKS, System.Math.Max(0, value));
		}

		public RangeScrollBar Layout
		{
			get => layout;
			set => layout = value;
		}

		public bool IsStacked => false;
		#endregion
		#region Apis
		/// <summary>
		/// Example: window 0..100, positions 10..210 give scale 2; value 25 maps to 10 + 25 * 2 =
		/// 60, and 150 is clamped to 100 and maps to 210.
		/// </summary>
		public virtual float ValueToPosition(double value)
		{
			double min = ActualMinimum;
			double max = ActualMaximum;
			// For a reversed window the clamp bounds are swapped, so values still land between the
			// two ends.
			if (min > max)
			{
				value = System.Math.Max(ActualMaximum, System.Math.Min(ActualMinimum, value));
			}
			else
			{
				value = System.Math.Min(System.Math.Max(value, ActualMinimum), ActualMaximum);
			}
			return (float)((value - ActualMinimum) * scale) + startPosition;
		}
		/// <summary>
		/// Same clamp, but measured from ActualMaximum, so the maximum maps to startPosition.
		/// </summary>
		public virtual float ValueToPositionFromMax(double value)
		{
			double min = ActualMinimum;
			double max = ActualMaximum;
			if (min > max)
			{
				value = System.Math.Max(ActualMaximum, System.Math.Min(ActualMinimum, value));
			}
			else
			{
				value = System.Math.Min(System.Math.Max(value, ActualMinimum), ActualMaximum);
			}
			return (float)((value - ActualMaximum) * scale) + startPosition;
		}
		#endregion

		public Vector3 Orientation
		{
			get
			{
				var axisDirection = Direction;
				switch (axisDirection)
				{
					case AxisDirection.X: return Vector3.OrtX;
					case AxisDirection.Y: return Vector3.OrtY;
					case AxisDirection.Z: return Vector3.OrtZ;
					default: return Vector3.Zero;
				}
			}
		}
		/// <summary>
		/// Order matters: a child's ends are taken from the parent's ValueToPosition, so the
		/// parent's scale must be current before the children are drawn.
		/// </summary>
		public override void Draw(GraphicsStateBase graphics)
		{
			if (parent != null)
			{
				startPosition = parent.ValueToPosition(Minimum);
				endPosition = parent.ValueToPosition(Maximum);
			}
			UpdateScale();
			if (childAxes != null)
			{
				foreach (Axis2 child in childAxes)
				{
					child.Draw(graphics);
				}
			}
			// The scroll bar is told the full range only after the scale has been computed from
			// the previous thumb, then the thumb is clamped into that range.
			layout.SetRange(MinimumValue, MaximumValue);
			layout.ClampToRange();
			// A disabled axis keeps the requiredSize of its last Measure.
			if (!Enabled) return;
			Measure(graphics);
		}
		/// <summary>
		/// A NaN, infinite or zero range, or a non-finite quotient, leaves scale at 0, so every
		/// value then maps to startPosition.
		/// </summary>
		protected virtual void UpdateScale()
		{
			double range = ActualMaximum - ActualMinimum;
			double factor = range;
			if (double.IsInfinity(factor) || double.IsNaN(factor))
			{
				factor = 0;
			}
			if (factor != 0)
			{
				factor = (endPosition - startPosition) / factor;
			}
			if (double.IsInfinity(factor) || double.IsNaN(factor))
			{
				factor = 0;
			}
			scale = factor;
		}

		/// <summary>
		/// The children were measured by the recursive Draw first, so their requiredSize values are
		/// current when summed here.
		/// </summary>
		private void Measure(GraphicsStateBase graphics)
		{
			float size = 0f;
			if (IsRoot)
			{
				// The root's base offset is counted even when the axis reserves no space.
				size += baseOffset;
			}
			labelsSize = 0f;
			// The measuring pass also fills labelIndices and margins, which the later drawing pass
			// needs.
			DrawLabels(graphics, ref labelsSize, false);
			if (ReservesSpace)
			{
				if (childAxes != null)
				{
					float childSize = 0f;
					foreach (Axis2 child in childAxes)
					{
						// Children sit side by side along the axis, so only the thickest one adds
						// to the size.
						childSize = System.Math.Max(childSize, child.requiredSize);
					}
					size += childSize;
				}
				if (axisLine != null)
				{
					size += axisLine.Weight;
				}
				size += GetMaxTickLength(graphics);
				size += labelsSize;
				if (layout.ButtonsVisible)
				{
					size += layout.ButtonSize;
				}
				AxisExtent titleExtent = new AxisExtent(size);
				DrawTitle(graphics, ref titleExtent, false);
				size += titleExtent.Size;
			}
			requiredSize = size;
		}

		protected float GetMaxTickLength(GraphicsStateBase graphics)
		{
			float length = 0f;
			if (majorTicks != null)
			{
				length = majorTicks.LineWidth;
			}
			if (minorTicks != null && minorTicks.LineWidth > length)
			{
				length = minorTicks.LineWidth;
			}
			return length;
		}

		/// <summary>
		/// Labels need a positive major tick interval, since it is the label step, and a label
		/// format to build the text style.
		/// </summary>
		private bool CanDrawLabels
		{
			get
			{
				bool enabled = Enabled;
				return enabled && LabelInterval > 0 &&
						majorTicks.Tolerance > 0.0 &&
						labelFormat != null;
			}
		}

		/// <summary>
		/// No space is reserved when IsVisible is true; a crossing axis reserves space only for
		/// labels placed outside.
		/// </summary>
		private bool ReservesSpace
		{
			get
			{
				bool visible = IsVisible;
				return visible ? false : !isCrossing ? true : labelsOutside;
			}
		}

		/// <summary>
		/// A crossing axis starts at crossOffset, negated when IsVisible is false; a non-crossing
		/// root with IsVisible false starts at baseOffset.
		/// </summary>
		protected override void DrawContent(GraphicsStateBase graphics)
		{
			float start = 0f;
			if (isCrossing)
			{
				start = IsVisible ? crossOffset : -crossOffset;
			}
			else if (!IsVisible && IsRoot)
			{
				start = baseOffset;
			}
			AxisExtent axisExtent = new AxisExtent(start);
			AxisExtent labelExtent;
			// AxisExtent is a class, so in this case labels and line grow one shared extent; a
			// crossing axis with outside labels stacks its labels on a separate extent.
			if (!isCrossing || !labelsOutside)
			{
				labelExtent = axisExtent;
			}
			else
			{
				labelExtent = new AxisExtent(!IsVisible && IsRoot ? baseOffset : 0f);
			}
			DrawAxis(graphics, ref axisExtent, ref labelExtent);
		}
		/// <summary>
		/// Each call to DrawObject or DrawTicks places a band at the current extent end and then
		/// grows that extent, so the order of calls sets the order of bands outward.
		/// </summary>
		private void DrawAxis(GraphicsStateBase graphics, ref AxisExtent axisExtent, ref AxisExtent labelExtent)
		{
			if (!Enabled)
			{
				return;
			}

			if (((InteractiveElementBase)this).MouseHandler != null)
			{
				graphics.EndDrawing();
			}

			if (layout.ButtonsVisible)
			{
				System.Drawing.RectangleF scrollBounds = new System.Drawing.RectangleF(startPosition, axisExtent.End, endPosition - startPosition, layout.ButtonSize);
				layout.Paint(graphics, scrollBounds, this);
				axisExtent.Size += layout.ButtonSize;
			}

			DrawAxisLine(graphics, ref axisExtent);
			DrawTicks(graphics, minorTicks, labelExtent.End);
			DrawTicks(graphics, majorTicks, labelExtent.End);

			labelExtent.Size += GetMaxTickLength(graphics);
			float labelPosition = labelExtent.End;
			DrawLabels(graphics, ref labelPosition, true);
			// Grows by the labelsSize stored by Measure, not by the size from this drawing call,
			// so Measure must have run first.
			labelExtent.Size += labelsSize;

			if (childAxes != null)
			{
				if (((InteractiveElementBase)this).MouseHandler != null)
				{
					graphics.DrawMouseHandler(((InteractiveElementBase)this).MouseHandler, new DrawParams(1, this));
				}
				float childSize = 0f;
				foreach (Axis2 child in childAxes)
				{
					// Only children whose span overlaps this axis's full range are drawn; NaN
					// bounds pass this test because both comparisons are false.
					if (!(child.Minimum >= MaximumValue) && !(child.Maximum <= MinimumValue))
					{
						// Each child gets one extent for both its line and its labels, starting
						// past this axis's labels.
						AxisExtent childExtent = new AxisExtent(labelExtent.End);
						child.DrawAxis(graphics, ref childExtent, ref childExtent);
						childSize = System.Math.Max(childSize, childExtent.Size);
					}
				}
				axisExtent.Size += childSize;
				if (((InteractiveElementBase)this).MouseHandler != null)
				{
					graphics.EndDrawing();
				}
			}

			DrawTitle(graphics, ref labelExtent, true);

			if (((InteractiveElementBase)this).MouseHandler != null)
			{
				graphics.DrawMouseHandler(((InteractiveElementBase)this).MouseHandler, new DrawParams(1, this));
			}
		}

		private void DrawAxisLine(GraphicsStateBase graphics, ref AxisExtent extent)
		{
			Line line = axisLine;
			if (line != null)
			{
				// A line style of None draws nothing and adds no thickness.
				if (axisLine.Style == LineStyle.None)
				{
					return;
				}
				float weight = axisLine.Weight;
				float lineWeight = weight;
				float baseY = extent.End + (int)System.Math.Floor(lineWeight / 2);
				float y = baseY; // base line y
				// Example: weight 1 gives arrowSize 6, a gap of 2.4 and an arrow length of 9, so
				// the line runs to endPosition + 11.4 and the arrowhead is 6 high.
				float arrowSize = ArrowStyle != ArrowType.None ? System.Math.Max(axisLine.Weight, 2) * 3 : 0;
				float arrowGap = arrowSize * 0.4F;
				float arrowLength = arrowSize * 1.5F;
				LinePath path = new LinePath(axisLine,
									new System.Drawing.PointF(startPosition, y),
									new System.Drawing.PointF(endPosition + arrowGap + arrowLength, y));
				graphics.DrawObject(path);
				switch (ArrowStyle)
				{
					case ArrowType.Triangle: graphics.DrawBackdropOutline(new Backdrop(axisLine.Color), new System.Drawing.PointF[]
									{
					new System.Drawing.PointF (endPosition + arrowGap, y + arrowSize/2),
					new System.Drawing.PointF (endPosition + arrowGap + arrowLength, y),
					new System.Drawing.PointF (endPosition + arrowGap, y - arrowSize/2),
									}); break;
					case ArrowType.Lines: graphics.DrawLine(new Line(axisLine.Color, 1), new System.Drawing.PointF[]
									{
					new System.Drawing.PointF (endPosition + arrowGap, y + arrowSize/2),
					new System.Drawing.PointF (endPosition + arrowGap + arrowLength, y),
					new System.Drawing.PointF (endPosition + arrowGap, y - arrowSize/2),
									}, false); break;
				}
				extent.Size += weight;
			}
		}
		/// <summary>
		/// With draw false it only adds the title thickness to the extent; Measure uses that to
		/// size the axis.
		/// </summary>
		private void DrawTitle(GraphicsStateBase graphics, ref AxisExtent extent, bool draw)
		{
			string titleText = GetTitle();
			if (!string.IsNullOrEmpty(titleText))
			{
				TextStyle baseStyle = titleFormat.ToTextStyle();
				TextStyle style = baseStyle;
				style.Anchor = TextAnchor.Center;
				TextLabel2 label = new TextLabel2(style, System.Drawing.PointF.Empty, titleText);
				System.Drawing.RectangleF bounds =
						GeometryUtil.GetQuadBounds(graphics.GetPolygon(label, false));
				System.Drawing.SizeF size = bounds.Size;
				if (draw)
				{
					bool failed = false;
					float titleLength = IsVertical ? size.Height : size.Width;
					// Example: on a 100-pixel axis a 150-pixel title gives a ratio of 100 / 151,
					// so a 12-point font shrinks to about 7.9 points, never below 1.
					if (titleLength > Length + 3)
					{
						float ratio = Length / (titleLength + 1);
						Font font = TitleFormat.Font;
						if (ratio < 1)
						{
							try
							{
								Font scaledFont = new Font(
										!string.IsNullOrEmpty(font.OriginalFontName) ?
												font.OriginalFontName : font.Name,
										System.Math.Max(font.Size * ratio, 1),
										font.Style,
										font.Unit,
										font.GdiCharSet,
										font.GdiVerticalFont);
								style.Font = scaledFont;
							}
							catch { failed = true; }
						}
					}
					label.Location = new System.Drawing.PointF(StartPosition + Length / 2,
							extent.End + ((IsVertical ? size.Width : size.Height) / 2));
					// If building the smaller font threw, the title is skipped, but the extent
					// below still grows by the thickness measured with the original font.
					if (!failed)
					{
						graphics.DrawObject(label);
					}
				}
				extent.Size += IsVertical ? size.Width : size.Height;
			}
		}
		/// <summary>
		/// Gives the first tick inside the visible window and its index counted from MinimumValue,
		/// so indices agree with the measuring label pass.
		/// </summary>
		internal void GetFirstTick(LineSettings ticks, out double firstTick, out int tickIndex)
		{
			if (!(MinimumValue <= ActualMinimum) || !(ticks.Tolerance > 0))
			{
				// ActualMaximum + 1 makes the callers' loops, which run while value is at most
				// ActualMaximum, end at once.
				firstTick = ActualMaximum + 1;
				tickIndex = 0;
			}
			else
			{
				double tickOffset = GetFirstTickOffset(ticks);
				firstTick = MinimumValue + tickOffset;
				// Example: MinimumValue 0, offset 0, interval 10 and a window starting at 23 give
				// index ceil(2.3) = 3 and a first tick at 30.
				tickIndex = (int)System.Math.Ceiling((ActualMinimum - MinimumValue - tickOffset) / ticks.Tolerance);
				firstTick += tickIndex * ticks.Tolerance;
			}
		}
		/// <summary>
		/// IEEERemainder can be negative, so the result is shifted into 0 up to the interval.
		/// Example: MinimumValue 3, interval 10, default origin -3 give -3 + 10 = 7, so the first
		/// tick is at 10.
		/// </summary>
		internal double GetFirstTickOffset(LineSettings ticks)
		{
			double tickOffset = 0;
			if (ticks.Tolerance > 0)
			{
				double origin = double.IsNaN(TickOrigin) ? -MinimumValue : TickOrigin;
				tickOffset = System.Math.IEEERemainder(origin, ticks.Tolerance);
				if (tickOffset < 0)
				{
					tickOffset += ticks.Tolerance;
				}
			}
			return tickOffset;
		}

		/// <summary>
		/// Ticks are drawn with the GridLine style as segments LineWidth long, starting at
		/// position.
		/// </summary>
		private void DrawTicks(GraphicsStateBase graphics, LineSettings ticks, float position)
		{
			if (ticks.IsVisible)
			{
				float lastX = float.MinValue;
				double interval = ticks.Tolerance;
				double zero = 0;
				if (!(interval <= zero))
				{
					if (ticks.GridLine != null)
					{
						if (ticks.GridLine.Style != LineStyle.None && !(ticks.LineWidth <= 0))
						{
							LinePath path = new LinePath(ticks.GridLine, System.Drawing.PointF.Empty, System.Drawing.PointF.Empty);
							int tickIndex;
							double value;
							GetFirstTick(ticks, out value, out tickIndex);
							while (value <= ActualMaximum)
							{
								float x = (float)System.Math.Round((double)ValueToPosition(value), 0);
								// Ticks that round to within 2 pixels of the last drawn one are
								// skipped, which thins dense ticks.
								if (!(System.Math.Abs(lastX - x) < 2))
								{
									lastX = x;
									path.Points = new System.Drawing.PointF[]
														{new System.Drawing.PointF (x, position),
														 new System.Drawing.PointF (x, position + ticks.LineWidth)};
									graphics.DrawObject(path);
								}
								value += ticks.Tolerance;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Runs in two passes: with draw false it picks which tick indices get labels and sets
		/// margins and size; with draw true it paints only those indices. Either way position
		/// advances by the label band thickness.
		/// </summary>
		private void DrawLabels(GraphicsStateBase graphics, ref float position, bool draw)
		{
			if (CanDrawLabels)
			{
				float size = 0;
				TextStyle style = labelFormat.ToTextStyle();
				System.Drawing.PointF location = new System.Drawing.PointF(0, position);
				TextLabel2 label = new TextLabel2(style, System.Drawing.PointF.Empty, string.Empty);
				// With flipped labels, the measuring pass temporarily inverts isVisible so the
				// anchor is computed for the opposite side, then restores it.
				if (!draw && flipLabels)
				{
					isVisible = !isVisible;
					label.TextStyle.Anchor = GetTextAnchor(LabelFormat.Angle);
					isVisible = !isVisible;
				}
				else
				{
					label.TextStyle.Anchor = GetTextAnchor(LabelFormat.Angle);
				}
				double step = majorTicks.Tolerance;
				bool reversed = false;
				// On a reversed range the step goes negative and the loops test against the
				// maximum from the other side.
				if (ActualMinimum > ActualMaximum)
				{
					step = -step;
					reversed = true;
				}
				// Staggered labels alternate between two rows, so the band thickness is doubled at
				// the end.
				bool staggered = WrapLabels && labelFormat.Angle == 0;
				if (!draw)
				{
					// Minimum spacing along the axis for rotated labels, 1.6 times the font size
					// in points.
					minLabelDistance = LabelFormat.Font.SizeInPoints * 1.6;
					labelIndices.Clear();
					// First, calc the largest text size.

					int index = 0;
					double lastPixel = double.MinValue;
					System.Drawing.RectangleF lastBounds = System.Drawing.RectangleF.Empty;
					float lastX = float.MinValue;
					// Walks the whole MinimumValue to MaximumValue range, not only the scrolled
					// window, so the chosen indices stay the same while scrolling.
					double value = GetFirstTickOffset(majorTicks) + MinimumValue;
					while ((!reversed && value <= MaximumValue) || (reversed && value >= MaximumValue))
					{
						if (index % LabelInterval == 0)
						{
							location.X = ValueToPixel(value);
							if (!(System.Math.Abs(lastX - location.X) < 2))
							{
								lastX = location.X;
								label.Text = FormatLabel(index, value);
								label.Location = location;
								System.Drawing.RectangleF bounds =
												GeometryUtil.GetQuadBounds(graphics.GetPolygon(label, false));
								// An accepted label's bounds become the reference for the next
								// overlap test.
								if (CanPlaceLabel(lastPixel, value, lastBounds, bounds))
								{
									labelIndices.Add(index);
									if (IsVertical)
									{
										if (location.X - bounds.Bottom < StartPosition)
										{
											margins.Bottom = System.Math.Max(margins.Bottom,
															StartPosition - location.X + bounds.Bottom);
										}
										if (location.X - bounds.Top > EndPosition)
										{
											margins.Right = System.Math.Max(margins.Right,
															location.X - bounds.Top - EndPosition);
										}
									}
									else
									{
										if (bounds.Left < StartPosition)
										{
											margins.Left = System.Math.Max(margins.Left,
															StartPosition - bounds.Left);
										}
										if (bounds.Right > EndPosition)
										{
											margins.Right = System.Math.Max(margins.Right,
															bounds.Right - EndPosition);
										}
									}
									lastPixel = ValueToPixel(value);
									lastBounds = bounds;
									size = System.Math.Max(size, IsVertical ? bounds.Width : bounds.Height);
									if (labelIndices.Count >= 2)
									{
										// Example: accepted labels at indices 0 and 30 give 30 * 4
										// / 5 - 10 = 14 ticks skipped; gaps of 13 or less give no
										// skip.
										int skip = (labelIndices[labelIndices.Count - 1] - labelIndices[labelIndices.Count - 2]) * 4 / 5 - NTICK_DEFAULT;
										if (skip > 0)
										{
											value += step * skip;
											index += skip;
										}
									}
								}
							}
						}
						value += step;
						index++;
					}
				}
				else
				{
					label.TextStyle.Align = GetTextAlign(label.TextStyle.Anchor);
					int index;
					double value;
					// For a numeric axis whose first tick is more than half an interval inside the
					// window, the value is moved back one tick, where ValueToPixel clamps it to
					// the start.
					GetFirstTick(majorTicks, out value, out index);
					// correct axis display begin (case when data doesn't rich)
					if (value < ActualMaximum && (this is NumericAxis) &&
							value - ActualMinimum > 0.5 * majorTicks.Tolerance)
					{
						value -= majorTicks.Tolerance;
					}
					float lineHeight;
					bool alternate = false;
					label.Text = ResourceStringTable.GetResourceString(31475);
					System.Drawing.RectangleF sampleBounds =
									GeometryUtil.GetQuadBounds(graphics.GetPolygon(label, false));
					if (IsVertical)
					{
						lineHeight = sampleBounds.Width;
					}
					else
					{
						lineHeight = sampleBounds.Height;
					}
					while ((!reversed && value <= ActualMaximum) || (reversed && value >= ActualMaximum))
					{
						// Only indices accepted in the measuring pass are drawn, so the two passes
						// must share the same indexing.
						if (index % LabelInterval == 0 && labelIndices.Contains(index))
						{
							if (staggered)
							{
								// lineHeight is the thickness of the sample text measured above,
								// so the second row sits one line further out.
								location.Y = position + (alternate ? lineHeight : 0);
								alternate = !alternate;
							}
							location.X = ValueToPixel(value);
							label.Location = location;
							label.Text = FormatLabel(index, value);
							if (label.Text.Length != 0)
							{
								System.Drawing.RectangleF bounds =
												GeometryUtil.GetQuadBounds(graphics.GetPolygon(label, false));
								if (IsVertical)
								{
									// For a vertical axis the bounds are swapped so that Width
									// stands for the thickness across the axis.
									bounds = new System.Drawing.RectangleF(bounds.X, bounds.Y, bounds.Height, bounds.Width);
								}
								size = System.Math.Max(size, IsVertical ? bounds.Width : bounds.Height);
								graphics.DrawObject(label);
							}
						}
						value += step;
						index++;
					}
				}
				if (staggered)
				{
					size *= 2;
				}
				position = position + size;
			}
		}

		/// <summary>
		/// Example: horizontal axis, angle 90, a 10-point font give minLabelDistance 16, so labels
		/// 20 pixels apart are accepted without a bounds test. At angle 0 the sine is 0 and only
		/// the overlap test applies.
		/// </summary>
		private bool CanPlaceLabel(double lastPixel, double value, System.Drawing.RectangleF lastBounds,
						System.Drawing.RectangleF bounds)
		{
			double sin = System.Math.Sin((LabelFormat.Angle * System.Math.PI / 180) - (IsVertical ? System.Math.PI / 2 : 0));
			double distance = System.Math.Abs(ValueToPixel(value) - lastPixel);
			if (sin != 0 &&
					(System.Math.Abs(minLabelDistance / sin) < distance))
			{
				return true;
			}

			if (!lastBounds.IntersectsWith(bounds))
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// The base anchor picks the column from axis orientation and side; the angle picks one of
		/// 16 rows, two per 45-degree span.
		/// </summary>
		protected TextAnchor GetTextAnchor(float angle)
		{
			TextAnchor[,] table = anchorCalcTable;
			TextAnchor baseAnchor = IsVertical
					? (IsVisible ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight)
					: (IsVisible ? TextAnchor.BottomMiddle : TextAnchor.TopMiddle);
			int column;
			switch (baseAnchor)
			{
				case TextAnchor.MiddleRight:
					column = 0;
					break;
				case TextAnchor.TopMiddle:
					column = 1;
					break;
				case TextAnchor.MiddleLeft:
					column = 2;
					break;
				case TextAnchor.BottomMiddle:
					column = 3;
					break;
				default:
					column = -1;
					break;
			}
			// Brings any angle into 0 up to 360; -45 becomes 315.
			if (angle >= 360)
			{
				angle = angle % 360;
			}
			else if (angle < 0)
			{
				angle = (angle % 360 + 360) % 360;
			}
			// An exact multiple of 45 uses the even row, otherwise the next odd row. Example: 90
			// gives row 4, and a horizontal axis with IsVisible true uses column 3, so the anchor
			// is MiddleRight; 30 gives row 1.
			int sector = (int)System.Math.Floor(angle / 45d);
			sector = sector * 2 +
					(System.Math.IEEERemainder(angle, 45) != 0 ? 1 : 0);
			return table[sector, column];
		}

		/// <summary>
		/// Left anchors align text left, right anchors align it right, and all other anchors center
		/// it.
		/// </summary>
		protected TextAlign GetTextAlign(TextAnchor anchor)
		{
			TextAlign align = TextAlign.Center;
			switch (anchor)
			{
				case TextAnchor.TopLeft:
				case TextAnchor.MiddleLeft:
				case TextAnchor.BottomLeft:
					align = TextAlign.Left;
					break;
				case TextAnchor.TopRight:
				case TextAnchor.MiddleRight:
				case TextAnchor.BottomRight:
					align = TextAlign.Right;
					break;

			}
			return align;
		}

		/// <summary>
		/// Subclasses can override this to place labels differently from the plain value mapping.
		/// </summary>
		protected virtual float ValueToPixel(double value)
		{
			return ValueToPosition(value);
		}

		protected virtual string GetTitle()
		{
			return title;
		}

		private static readonly TextAnchor[,] anchorCalcTable = new TextAnchor[,]
		{
			{ TextAnchor.MiddleRight, TextAnchor.TopMiddle, TextAnchor.MiddleLeft, TextAnchor.BottomMiddle },
			{ TextAnchor.MiddleRight, TextAnchor.TopLeft, TextAnchor.MiddleLeft, TextAnchor.BottomRight },
			{ TextAnchor.MiddleRight, TextAnchor.TopLeft, TextAnchor.MiddleLeft, TextAnchor.BottomRight },
			{ TextAnchor.TopRight, TextAnchor.MiddleLeft, TextAnchor.BottomLeft, TextAnchor.MiddleRight },
			{ TextAnchor.TopMiddle, TextAnchor.MiddleLeft, TextAnchor.BottomMiddle, TextAnchor.MiddleRight },
			{ TextAnchor.TopLeft, TextAnchor.MiddleLeft, TextAnchor.BottomRight, TextAnchor.MiddleRight },
			{ TextAnchor.MiddleLeft, TextAnchor.BottomLeft, TextAnchor.MiddleRight, TextAnchor.TopRight },
			{ TextAnchor.MiddleLeft, TextAnchor.BottomLeft, TextAnchor.MiddleRight, TextAnchor.TopRight },
			{ TextAnchor.MiddleLeft, TextAnchor.BottomMiddle, TextAnchor.MiddleRight, TextAnchor.TopMiddle },
			{ TextAnchor.MiddleLeft, TextAnchor.BottomRight, TextAnchor.MiddleRight, TextAnchor.TopLeft },
			{ TextAnchor.MiddleLeft, TextAnchor.MiddleRight, TextAnchor.MiddleRight, TextAnchor.MiddleLeft },
			{ TextAnchor.BottomLeft, TextAnchor.MiddleRight, TextAnchor.TopRight, TextAnchor.MiddleLeft },
			{ TextAnchor.BottomMiddle, TextAnchor.MiddleRight, TextAnchor.TopMiddle, TextAnchor.MiddleLeft },
			{ TextAnchor.BottomRight, TextAnchor.MiddleRight, TextAnchor.TopLeft, TextAnchor.MiddleLeft },
			{ TextAnchor.MiddleRight, TextAnchor.TopRight, TextAnchor.MiddleLeft, TextAnchor.BottomLeft },
			{ TextAnchor.MiddleRight, TextAnchor.TopRight, TextAnchor.MiddleLeft, TextAnchor.BottomLeft },
		};

		/// <summary>
		/// A band that grows outward from a fixed Start; a reference type, so two variables can
		/// share and grow the same band.
		/// </summary>
		private class AxisExtent
		{
			public readonly float Start;
			public float Size;

			public float End => Start + Size;

			public AxisExtent(float start)
			{
				Start = start;
				Size = 0f;
			}
		}

		#region Conversions
		/// <summary>
		/// Inverts ValueToPosition for both coordinates, with no clamping; when scale is 0 the
		/// division yields infinite or NaN values.
		/// </summary>
		System.Drawing.PointF IPointTransformer.Transform(System.Drawing.PointF point)
		{
			return new System.Drawing.PointF((float)((point.X - startPosition) / scale + ActualMinimum),
					(float)((point.Y - startPosition) / scale + ActualMinimum));
		}
		/// <summary>
		/// The base axis has no padding, offsets or extra space; subclasses may override these.
		/// </summary>
		public virtual void GetPadding(out int before, out int after)
		{
			before = after = 0;
		}
		public virtual void GetOffsets(int index, out float start, out float end)
		{
			start = end = 0;
		}
		public virtual float ExtraSpace => 0f;
		#endregion
	}
}
