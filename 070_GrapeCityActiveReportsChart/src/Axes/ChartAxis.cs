/*
 * Maps data values to world coordinates along one chart direction, measures how much space the
 * axis's line, ticks, labels, group axes and title need, and then draws them. Prepare(device)
 * comes first: it sets the world span of child axes from their placement axis, computes the scale,
 * prepares children recursively and, for visible axes, runs a measuring pass of DrawLabels. That
 * pass records which label indexes fit and sets AxisExtent. DrawAxis(device) then repeats the same
 * sequence with real drawing, moving OffsetCursor objects outward so the scroll bar, line, ticks,
 * labels, groups and title stack one after another. Child axes register with their parent in the
 * constructor, take its direction and can derive their Min and Max from it.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Axes
{
	/// <summary>The base class for an axis.</summary>
	internal abstract class ChartAxis : ChartElement, ICoordinateTransformer
	{
		/// <summary>
		/// Upper bound used by the NTicks setter; values above it are cut to it.
		/// </summary>
		private const int NTICK_DEFAULT = 10;
		private const int MAX_NTICKS = 100;
		/// <summary>
		/// Skip-ahead rule in the measuring pass: once two labels are accepted, jump ahead by 4/5
		/// of their index distance minus 10. For indexes 0 and 20 the jump is 20*4/5-10 = 6 extra
		/// steps; distances of 13 or less give no jump.
		/// </summary>
		private const int SkipAheadNumerator = 4;
		private const int SkipAheadDenominator = 5;
		private const int SkipAheadBackOff = 10;
		/// <summary>
		/// Shape of anchorCalcTable: 16 angle sectors by 4 static anchor columns.
		/// </summary>
		private const int CANCHOR_NSECTORS = 16;
		private const int CANCHOR_NCOLS = 4;

		/// <summary>
		/// Non-null only when the constructor received a ChartAxis parent, which makes this a child
		/// (group) axis.
		/// </summary>
		private readonly ChartAxis mParentAxis;
		protected AxisDirection Direction;
		private AutoScaleType mAutoScale;
		private bool mIsStaggerLabels;
		protected TextFont LabelFontStyle;
		private bool mAxisInside;
		private bool mLabelsAtBottom;
		private readonly ChartAxis mPlacementAxis;
		/// <summary>
		/// NaN means unset; ActualPlacementStart and ActualPlacementEnd then fall back to the
		/// placement axis's Min and Max.
		/// </summary>
		private double mPlacementLocation = double.NaN;
		private double mPlacementLength = double.NaN;
		/// <summary>
		/// Created on demand by the first child axis constructed with this axis as parent.
		/// </summary>
		internal AxisList ChildAxes;
		/// <summary>
		/// Total thickness across the axis, computed by CalculateExtent during Prepare.
		/// </summary>
		internal float AxisExtent;
		/// <summary>
		/// Grown during the measuring pass by how far labels reach past WorldStart and WorldEnd; it
		/// only ever increases there.
		/// </summary>
		internal Margins LabelMargins;
		/// <summary>
		/// When set, the measuring pass computes the label anchor with the inside flag temporarily
		/// inverted.
		/// </summary>
		internal bool AlignLabelsInside;
		/// <summary>
		/// Thickness of the label band found by the measuring pass; drawing uses it to move the
		/// label cursor past the labels.
		/// </summary>
		private float mMaxWidthLabel;
		protected float WorldStart;
		protected float WorldEnd;
		/// <summary>
		/// World units per data unit, set by UpdateScale; 0 when the visible range is empty or not
		/// finite.
		/// </summary>
		protected double WorldPerValue;
		internal float PrimaryOffset;
		internal bool UseSecondaryOffset;
		internal float SecondaryOffset;
		/// <summary>
		/// Approximate label height, 1.6 times the label font size in points, used by canShowLabel.
		/// </summary>
		private double mRectangleHeight;

		private double mPosition = double.NaN;
		protected LabelCollection LabelItems = new LabelCollection();
		/// <summary>
		/// When IsDerived is set, ActualMin and ActualMax read the placement axis instead of Value.
		/// </summary>
		private AxisBound mActualMin = new AxisBound(false, 0d);
		private AxisBound mActualMax = new AxisBound(false, 0d);
		private string mTitle = string.Empty;
		private TextFont mTitleFont = new TextFont();
		private Line mLine = new Line();
		private ArrowType mArrowType = ArrowType.Triangle;
		protected AxisOptions MajorMark = new AxisOptions();
		protected AxisOptions MinorMark = new AxisOptions();
		/// <summary>
		/// NaN aligns ticks to multiples of the step (see GetTickPhase).
		/// </summary>
		private double mTickOffset = double.NaN;
		private int mLabelGap = 1;
		protected string LabelFormatText = "{0}";
		private int mNTicks = NTICK_DEFAULT;
		private ScrollBar mScroll = new ScrollBar();
		/// <summary>
		/// Label indexes accepted by the measuring pass. The drawing pass draws only these, so no
		/// labels appear unless Prepare ran first.
		/// </summary>
		private readonly List<int> mLabelsPosition = new List<int>();

		/// <summary>
		/// Receives the label index, counted from the first tick at ActualMin plus phase, and the
		/// tick value.
		/// </summary>
		protected internal abstract string FormatLabelText(int nTickIndex, double pos);

		/// <summary>
		/// A ChartAxis parent makes this a child axis: its own direction stays None because reads
		/// go to the parent, the parent becomes the placement axis, and the axis is appended to the
		/// parent's ChildAxes. Any other parent makes this a primary axis.
		/// </summary>
		public ChartAxis(ChartElement parent, AxisDirection axisDirection)
		{
			mParentAxis = parent as ChartAxis;

			if (mParentAxis == null)
			{
				Direction = axisDirection;
			}
			else
			{
				Direction = AxisDirection.None;
				mPlacementAxis = mParentAxis;
				if (mParentAxis.ChildAxes == null)
				{
					mParentAxis.ChildAxes = new AxisList();
				}
				mParentAxis.ChildAxes.Add(this);
			}
		}

		/// <summary>
		/// A child axis always reports its parent's direction; setting it on a child throws
		/// InvalidOperationException.
		/// </summary>
		public AxisDirection AxisDirection
		{
			get
			{
				if (mParentAxis != null)
				{
					return mParentAxis.AxisDirection;
				}
				return Direction;
			}
			set
			{
				if (mParentAxis != null)
				{
					throw new System.InvalidOperationException();
				}
				Direction = value;
			}
		}

		public void SetWorldCoords(float x1, float x2)
		{
			WorldStart = x1;
			WorldEnd = x2;
		}

		public AutoScaleType AutoScale
		{
			get
			{
				return mAutoScale;
			}
			set
			{
				mAutoScale = value;
			}
		}

		public bool LabelsAtBottom
		{
			get
			{
				return mLabelsAtBottom;
			}
			set
			{
				mLabelsAtBottom = value;
			}
		}

		/// <summary>
		/// A derived bound reads the placement axis's Min, which follows scrolling. Assigning a
		/// value clears the derived flag.
		/// </summary>
		public double ActualMin
		{
			get
			{
				return mActualMin.IsDerived && PlacementAxis != null ? PlacementAxis.Min : mActualMin.Value;
			}
			set
			{
				mActualMin.Value = value;
				mActualMin.IsDerived = false;
			}
		}

		public double ActualMax
		{
			get
			{
				return mActualMax.IsDerived && PlacementAxis != null ? PlacementAxis.Max : mActualMax.Value;
			}
			set
			{
				mActualMax.Value = value;
				mActualMax.IsDerived = false;
			}
		}

		/// <summary>
		/// With scrolling enabled, the visible window replaces the actual range; all mapping uses
		/// these values.
		/// </summary>
		public double Min
		{
			get
			{
				return Scroll.Enabled ? Scroll.ScrollPos : ActualMin;
			}
		}

		public double Max
		{
			get
			{
				return Scroll.Enabled ? Scroll.ScrollEnd : ActualMax;
			}
		}

		public bool IsMinDerived
		{
			get
			{
				return mActualMin.IsDerived;
			}
			set
			{
				// Only an axis with a placement axis may derive its bounds; a primary axis throws
				// ArgumentException.
				if (value && mPlacementAxis == null)
				{
					throw new System.ArgumentException("PlacementAxis is not specified");
				}
				mActualMin.IsDerived = value;
			}
		}

		public bool IsMaxDerived
		{
			get
			{
				return mActualMax.IsDerived;
			}
			set
			{
				if (value && mPlacementAxis == null)
				{
					throw new System.ArgumentException("PlacementAxis is not specified");
				}
				mActualMax.IsDerived = value;
			}
		}

		public bool IsPrimary
		{
			get
			{
				return mPlacementAxis == null;
			}
		}

		public bool IsVertical
		{
			get
			{
				return AxisDirection == AxisDirection.Y;
			}
		}

		public double Position
		{
			get
			{
				return mPosition;
			}
			set
			{
				mPosition = value;
			}
		}

		public string Title
		{
			get
			{
				return mTitle;
			}
			set
			{
				mTitle = value;
			}
		}

		public TextFont TitleFont
		{
			get
			{
				return mTitleFont;
			}
			set
			{
				mTitleFont = value;
			}
		}

		public AxisOptions MajorTick
		{
			get
			{
				return MajorMark;
			}
			set
			{
				MajorMark = value;
			}
		}

		public AxisOptions MinorTick
		{
			get
			{
				return MinorMark;
			}
			set
			{
				MinorMark = value;
			}
		}

		public double TickOffset
		{
			get
			{
				return mTickOffset;
			}
			set
			{
				mTickOffset = value;
			}
		}

		public Line Line
		{
			get
			{
				return mLine;
			}
			set
			{
				mLine = value;
			}
		}

		public ArrowType ArrowType
		{
			get
			{
				return mArrowType;
			}
			set
			{
				mArrowType = value;
			}
		}

		public TextFont LabelFont
		{
			get
			{
				return LabelFontStyle;
			}
			set
			{
				LabelFontStyle = value;
			}
		}

		public string LabelFormat
		{
			get
			{
				return LabelFormatText;
			}
			set
			{
				LabelFormatText = value;
			}
		}

		/// <summary>
		/// Child axes follow their placement axis; the stored flag is read only for primary axes.
		/// </summary>
		public bool IsAxisInside
		{
			get
			{
				return IsPrimary ? mAxisInside : PlacementAxis.IsAxisInside;
			}
			set
			{
				mAxisInside = value;
			}
		}

		public int LabelsGap
		{
			get
			{
				return mLabelGap;
			}
			set
			{
				mLabelGap = value;
			}
		}

		public bool IsStaggerLabels
		{
			get
			{
				return mIsStaggerLabels;
			}
			set
			{
				mIsStaggerLabels = value;
			}
		}

		public ChartAxis PlacementAxis
		{
			get
			{
				return mPlacementAxis;
			}
		}

		public double PlacementLocation
		{
			get
			{
				return mPlacementLocation;
			}
			set
			{
				mPlacementLocation = value;
			}
		}

		/// <summary>
		/// Explicit location wins; otherwise the placement axis's visible Min. A primary axis with
		/// no location returns NaN.
		/// </summary>
		public double ActualPlacementStart
		{
			get
			{
				if (!double.IsNaN(PlacementLocation))
				{
					return PlacementLocation;
				}
				return PlacementAxis != null ? PlacementAxis.Min : PlacementLocation;
			}
		}

		/// <summary>
		/// With a length set, end is start plus length, e.g. location 2 and length 3 give 5.
		/// Otherwise it is the placement axis's Max, or NaN for a primary axis.
		/// </summary>
		public double ActualPlacementEnd
		{
			get
			{
				ChartAxis placementAxis = PlacementAxis;
				if (!double.IsNaN(PlacementLength))
				{
					return ActualPlacementStart + PlacementLength;
				}

				double result;
				if (placementAxis == null)
				{
					result = ActualPlacementStart + PlacementLength;
				}
				else
				{
					result = placementAxis.Max;
				}
				return result;
			}
		}

		public double PlacementLength
		{
			get
			{
				return mPlacementLength;
			}
			set
			{
				mPlacementLength = value;
			}
		}

		public float WorldWidth
		{
			get
			{
				return WorldEnd - WorldStart;
			}
		}

		public float WorldX1
		{
			get
			{
				return WorldStart;
			}
		}

		public float WorldX2
		{
			get
			{
				return WorldEnd;
			}
		}

		public LabelCollection Labels
		{
			get
			{
				return LabelItems;
			}
		}

		public int NTicks
		{
			get
			{
				return mNTicks;
			}
			set
			{
				// Clamped to 0..100, so 250 becomes 100 and -5 becomes 0.
				mNTicks = System.Math.Min(MAX_NTICKS, System.Math.Max(0, value));
			}
		}

		public ScrollBar Scroll
		{
			get
			{
				return mScroll;
			}
			set
			{
				mScroll = value;
			}
		}

		public bool Reversed
		{
			get
			{
				return false;
			}
		}

		private bool ShowTicks
		{
			get
			{
				// LabelsGap > 0 also keeps the modulo in DrawLabels from dividing by zero.
				return Visible && LabelsGap > 0 && MajorMark.Step > 0.0 && LabelFontStyle != null;
			}
		}

		private bool DrawAxisAsColumn
		{
			get
			{
				// When false, CalculateExtent reserves only the primary offset, so line, ticks,
				// labels, groups and title add nothing to AxisExtent.
				return !IsAxisInside && (UseSecondaryOffset == false || mLabelsAtBottom);
			}
		}

		protected override void DrawAxis(DrawDevice device)
		{
			float relativeX = 0;
			// The secondary offset goes inward for inside axes and outward otherwise; only outside
			// primary axes use PrimaryOffset.
			if (UseSecondaryOffset)
			{
				relativeX = IsAxisInside ? SecondaryOffset : -SecondaryOffset;
			}
			else if (!IsAxisInside && IsPrimary)
			{
				relativeX = PrimaryOffset;
			}

			OffsetCursor gaugeFactors = new OffsetCursor(relativeX);
			OffsetCursor gaugeFactorsForLabel;
			// Labels get their own cursor only when a secondary offset is used with labels at the
			// bottom. Otherwise both names refer to the same OffsetCursor object, so every advance
			// of one also moves the other.
			if (UseSecondaryOffset && mLabelsAtBottom)
			{
				gaugeFactorsForLabel = new OffsetCursor(!IsAxisInside && IsPrimary ? PrimaryOffset : 0F);
			}
			else
			{
				gaugeFactorsForLabel = gaugeFactors;
			}

			Prepare(device, ref gaugeFactors, ref gaugeFactorsForLabel);
		}

		private void Prepare(DrawDevice device, ref OffsetCursor gaugeFactors, ref OffsetCursor gaugeFactorsForLabel)
		{
			if (!Visible)
			{
				return;
			}

			// start a backdrop for the mouse handler
			if (ControlMouseHandler != null)
				device.StartBackdrop();

			// draw scroll, if any
			if (mScroll.Visible)
			{
				// The scroll bar is drawn first, hugging the axis, and pushes later parts out by
				// its width.
				RectangleF rect = new RectangleF(WorldStart, gaugeFactors.AbsOffset, WorldEnd - WorldStart, (float)mScroll.Width);
				mScroll.Draw(device, rect, this);
				gaugeFactors.Offset += mScroll.Width;
			}

			// axis, line
			DrawAxis(device, ref gaugeFactors);

			// draw minor ticks
			DrawTicks(device, MinorMark, gaugeFactorsForLabel.AbsOffset);

			// draw major ticks
			DrawTicks(device, MajorMark, gaugeFactorsForLabel.AbsOffset);

			// Ticks draw from the label cursor, which then skips the longer of the two tick
			// lengths so labels start below them.
			gaugeFactorsForLabel.Offset += GetTickLength(device);

			// draw labels
			float labelY = gaugeFactorsForLabel.AbsOffset;
			DrawLabels(device, ref labelY, true);
			// Advances by the band size from the measuring pass, not by what this pass drew.
			gaugeFactorsForLabel.Offset += mMaxWidthLabel;

			// draw the group labels
			if (ChildAxes != null)
			{
				// attach the mouse handler to the backdrop of the axis
				if (ControlMouseHandler != null)
					device.InvokeMouseHandler(ControlMouseHandler, new DrawParams(1, this));
				// The group band is as thick as the thickest child axis.
				float groupGaugeFactors = 0;
				foreach (ChartAxis axis in ChildAxes)
				{
					// Child axes whose placement range lies wholly outside this axis's actual
					// range are skipped.
					if (axis.ActualPlacementStart >= ActualMax || axis.ActualPlacementEnd <= ActualMin)
						continue;
					// Every child starts at the same offset after this axis's labels and uses one
					// cursor for both its line and its labels.
					OffsetCursor gf = new OffsetCursor(gaugeFactorsForLabel.AbsOffset);
					axis.Prepare(device, ref gf, ref gf);
					groupGaugeFactors = System.Math.Max(groupGaugeFactors, gf.Offset);
				}

				gaugeFactors.Offset += groupGaugeFactors;
				// start a backdrop for the title
				if (ControlMouseHandler != null)
					device.StartBackdrop();
			}
			// The title comes after labels, and after groups when the cursors are shared.
			DrawLabelAndTitle(device, ref gaugeFactorsForLabel, true);

			if (ControlMouseHandler != null)
				device.InvokeMouseHandler(ControlMouseHandler, new DrawParams(1, this));
		}

		private void DrawAxis(DrawDevice device, ref OffsetCursor gaugeFactors)
		{
			if (mLine == null || mLine.Style == LineStyle.None)
				return;

			// The line is centred floor(weight/2) below the cursor. With weight 1 and an arrow,
			// arrowHeight = max(1,2)*3 = 6, the gap is 2.4 and the width is 9, so the line runs to
			// WorldEnd+11.4. With no arrow, the line stops at WorldEnd.
			float axisWeight = mLine.Weight;
			// gauge the middle of the scale-line
			float scaleLineY = gaugeFactors.AbsOffset + (float)System.Math.Floor((double)(axisWeight / 2f));

			// determine arrow size
			float arrowHeight = ArrowType == ArrowType.None ? 0f : System.Math.Max(mLine.Weight, 2f) * 3f;
			float axisArrowGap = arrowHeight * 0.4f;
			float arrowWidth = arrowHeight * 1.5f;

			// draw the axis line
			LineShape axis = new LineShape(mLine, new PointF(WorldStart, scaleLineY), new PointF(WorldEnd + axisArrowGap + arrowWidth, scaleLineY));
			device.Draw(axis);

			if (ArrowType != ArrowType.None)
			{
				// Triangle with its base at WorldEnd plus the gap, spanning half the arrow height
				// on each side, and its tip where the line ends.
				PointF[] arrowPoints = new PointF[] {
					new PointF(WorldEnd + axisArrowGap, scaleLineY + arrowHeight/2),
					new PointF(WorldEnd + axisArrowGap + arrowWidth, scaleLineY),
					new PointF(WorldEnd + axisArrowGap, scaleLineY - arrowHeight/2)};

				switch (ArrowType)
				{
					case ArrowType.Triangle:
						device.FillPath(new Backdrop(mLine.Color), arrowPoints);
						break;
					case ArrowType.Lines:
						device.DrawPath(new Line(mLine.Color, 1), arrowPoints, false);
						break;
				}
			}


			// Reached only when a line is drawn; a missing or None-style line leaves the cursor
			// unchanged.
			gaugeFactors.Offset += axisWeight;
		}

		/// <summary>
		/// Shrinks the title font when the title, measured along the axis, is more than 3 units
		/// longer than the axis. For a title of length 299 on a 150-unit axis, the ratio is 150/300
		/// = 0.5, so a 10pt font becomes 5pt, with a floor of 1. Returns false only if the font
		/// cannot be built.
		/// </summary>
		private bool checkFontSizeForTitleFont(TextStyle style, SizeF titleSize)
		{
			// determine width of axis title 
			var width = IsVertical ? titleSize.Height : titleSize.Width;
			// check if it fits into the available space
			if (width <= WorldWidth + 3f)
				return true; // title fits into the available space and we do not need to do anything

			// determine font width ratio
			float ratio = WorldWidth / (width + 1f);
			// scale the font
			var srcFont = TitleFont.SysFont;
			try
			{
				var font = new GrapeCity.ActiveReports.Chart.Drawing.Font(!string.IsNullOrEmpty(srcFont.OriginalFontName) ? srcFont.OriginalFontName : srcFont.Name, System.Math.Max(srcFont.Size * ratio, 1f), srcFont.Style, srcFont.Unit, srcFont.GdiCharSet, srcFont.GdiVerticalFont);
				style.Font = font; // keep result in case no hints will be added
			}
			catch
			{
				return false;
			}
			return true;
		}

		private void DrawLabelAndTitle(DrawDevice device, ref OffsetCursor gaugeFactors, bool reallyDrawing)
		{
			// No title means no space is reserved.
			string finishTitle = GetTitleText();
			if (string.IsNullOrEmpty(finishTitle))
			{
				return;
			}

			TextStyle titleStyle = mTitleFont.ToGraphicsTextStyle();
			titleStyle.Anchor = TextAnchor.Center;

			TextShape titleLabel = new TextShape(titleStyle, PointF.Empty, finishTitle);
			// The size is measured before any shrinking, and that size is what the cursor advances
			// by below.
			SizeF titleSize = TextMeasure.GetBoundingRectangle(device.MeasureString(titleLabel, false)).Size;

			if (reallyDrawing)
			{
				bool isWrongSize = !checkFontSizeForTitleFont(titleStyle, titleSize);
				// Centred on the axis middle and half the title thickness below the cursor.
				titleLabel.AnchorPoint = new PointF(WorldX1 + WorldWidth / 2, gaugeFactors.AbsOffset + (IsVertical ? titleSize.Width : titleSize.Height) / 2);
				if (!isWrongSize)
				device.Draw(titleLabel);
			}

			// Advances even in the measuring pass, or when the title was not drawn because the
			// font could not be built.
			gaugeFactors.Offset += IsVertical ? titleSize.Width : titleSize.Height;
		}

		/// <summary>
		/// Finds the first tick at or after the visible Min on the grid ActualMin + phase + k*step.
		/// With ActualMin 0, phase 0, step 10 and a scrolled Min of 25, n = ceil(2.5) = 3, giving
		/// value 30 and number 3. A step of 0 or less returns Max+1 so drawing loops exit at once.
		/// </summary>
		internal ChartAxis.TickPosition GetFirstTick(AxisOptions ticks)
		{
			if (ActualMin <= Min && ticks.Step > 0)
			{
				var lableStep = GetTickPhase(ticks);
				int n = (int)System.Math.Ceiling((Min - ActualMin - lableStep) / ticks.Step);

				return new ChartAxis.TickPosition(ActualMin + lableStep + n * ticks.Step, n);
			}

			return new ChartAxis.TickPosition(this.Max + 1, 0);
		}

		/// <summary>
		/// Returns the first tick's offset from ActualMin, in [0, step). With no TickOffset it uses
		/// -ActualMin: for ActualMin 7 and step 5, IEEERemainder(-7,5) = -2, plus 5 gives 3, so the
		/// first tick is at 10.
		/// </summary>
		internal double GetTickPhase(AxisOptions ticks)
		{
			double tickOffset = 0.0;
			if (ticks.Step > 0)
			{
				tickOffset = double.IsNaN(TickOffset) ? -ActualMin : TickOffset;
				tickOffset = System.Math.IEEERemainder(tickOffset, ticks.Step);
				if (tickOffset < 0.0)
				{
					tickOffset += ticks.Step;
				}
			}
			return tickOffset;
		}

		private void DrawTicks(DrawDevice device, AxisOptions tick, float startOffset)
		{
			// Needs a positive step and length and a visible, drawable line style.
			if (tick.Step <= 0 || !tick.Visible || tick.Line == null || tick.Line.Style == LineStyle.None || tick.TickLength <= 0)
				return;

			LineShape line = new LineShape(tick.Line, PointF.Empty, PointF.Empty);
			double pos = GetFirstTick(tick).Value;

			// draw tick marks
			float worldPoint = float.MinValue;
			// Ticks are perpendicular segments of TickLength from startOffset. Any tick less than
			// 2 world units from the last drawn one is skipped, so dense ticks do not smear.
			while (pos <= Max)
			{
				float curWorldPoint = (float)System.Math.Round(ToWorldFromValue(pos), 0);
				if (System.Math.Abs(worldPoint - curWorldPoint) >= 2)
				{
					worldPoint = curWorldPoint;
					line.Points = new PointF[] { new PointF(curWorldPoint, startOffset), new PointF(curWorldPoint, startOffset + tick.TickLength) };
					device.Draw(line);
				}
				pos += tick.Step;
			}
		}

		/// <summary>
		/// Works in one of two modes. Measuring (reallyDrawing false) walks the whole actual range,
		/// picks non-overlapping labels into mLabelsPosition and grows LabelMargins. Drawing walks
		/// from the first visible tick to Max and draws only the recorded indexes. Both modes
		/// advance y by the band thickness.
		/// </summary>
		private void DrawLabels(DrawDevice device, ref float y, bool reallyDrawing)
		{
			if (!ShowTicks)
				return;

			float maxWidthLabel = 0;

			TextStyle textStyle = LabelFontStyle.ToGraphicsTextStyle();
			PointF labelPoint = new PointF(0, y);
			TextShape textLabel = new TextShape(textStyle, PointF.Empty, string.Empty);

			// determine the alignment of the labels
			if (!reallyDrawing && AlignLabelsInside)
			{
				mAxisInside = !mAxisInside;
				textLabel.Style.Anchor = GetLabelAnchor(LabelFont.Angle);
				mAxisInside = !mAxisInside;
			}
			else
			{
				textLabel.Style.Anchor = GetLabelAnchor(LabelFont.Angle);
			}

			double step = MajorMark.Step;
			bool reversed = false;
			// For a reversed range the step is negated and the loop condition flips.
			if (Min > Max)
			{
				step = -step;
				reversed = true;
			}

			// Staggering applies only to unrotated labels.
			bool staggerLabels = mIsStaggerLabels && LabelFontStyle.Angle == 0;

			// loop through the labels
			if (!reallyDrawing)
			{
				mRectangleHeight = LabelFont.SysFont.SizeInPoints * 1.6;
				mLabelsPosition.Clear();
				int labelIndex = 0;
				double previousWorldPos = double.MinValue;
				RectangleF prevRectangle = RectangleF.Empty; // rectangle from previous label
				float previousLabelWorldPos = float.MinValue; // world position from previous label (to check, that we don't moved to the next ticks interval)
				// Starts at the same grid and index numbering as GetFirstTick, so the indexes
				// recorded here match the ones drawn later.
				double cntTick = GetTickPhase(MajorMark) + ActualMin;
				while ((!reversed && cntTick <= ActualMax) || (reversed && cntTick >= ActualMax))
				{
					// LabelsGap keeps every Nth tick's label, e.g. 2 keeps indexes 0, 2, 4.
					if (labelIndex % LabelsGap == 0)
					{
						labelPoint.X = ToWorldPosition(cntTick);
						if (System.Math.Abs(previousLabelWorldPos - labelPoint.X) >= 2)
						{
							previousLabelWorldPos = labelPoint.X;
							textLabel.TextValue = FormatLabelText(labelIndex, cntTick);
							textLabel.AnchorPoint = labelPoint;
							RectangleF rectangle = TextMeasure.GetBoundingRectangle(device.MeasureString(textLabel, false));
							// Each candidate is tested against the last accepted label, not the
							// last tick.
							if (canShowLabel(previousWorldPos, cntTick, prevRectangle, rectangle))
							{
								mLabelsPosition.Add(labelIndex); // mark it as label that we will show
								// For vertical axes the overrun is measured from the anchor to the
								// label's edges; for horizontal axes it is the rectangle's left
								// and right edges against the world ends.
								if (IsVertical)
								{
									if (((labelPoint.X - rectangle.Bottom) < WorldStart))
										LabelMargins.Bottom = System.Math.Max(LabelMargins.Bottom, (WorldStart - labelPoint.X + rectangle.Bottom));
									if (((labelPoint.X - rectangle.Top) > WorldEnd))
										LabelMargins.Top = System.Math.Max(LabelMargins.Top, ((labelPoint.X - rectangle.Top) - WorldEnd));
								}
								else
								{
									if (rectangle.Left < WorldStart)
										LabelMargins.Left = System.Math.Max(LabelMargins.Left, (WorldStart - rectangle.Left));
									if (rectangle.Right > WorldEnd)
										LabelMargins.Right = System.Math.Max(LabelMargins.Right, (rectangle.Right - WorldEnd));
								}

								previousWorldPos = ToWorldPosition(cntTick);
								prevRectangle = rectangle;
								// Band thickness across the axis: width on vertical axes, height
								// on horizontal ones.
								maxWidthLabel = System.Math.Max(maxWidthLabel, IsVertical ? rectangle.Width : rectangle.Height);
								// The skip-ahead step adds to both the value and the index,
								// keeping them in step.
								if (mLabelsPosition.Count >= 2)
								{
									int offset = ((mLabelsPosition[mLabelsPosition.Count - 1] - mLabelsPosition[mLabelsPosition.Count - 2]) * SkipAheadNumerator / SkipAheadDenominator) - SkipAheadBackOff; // Outdent by 80%
									if (offset > 0)
									{
										cntTick += step * offset;
										labelIndex += offset;
									}
								}
							}
						}

					}
					cntTick += step;
					labelIndex++;
				}
			}
			else
			{
				textLabel.Style.Align = GetLabelAlign(textLabel.Style.Anchor);
				var labelIterator = GetFirstTick(MajorMark);
				int labelIndex = labelIterator.Number;
				double cntTick = labelIterator.Value;
				// When a subclass allows it, the first label steps back one major step if the
				// first visible tick is more than half a step past Min. The index is not changed.
				if (cntTick < this.Max && ShiftFirstLabel && cntTick - this.Min > 0.5 * MajorMark.Step)
				{
					cntTick -= MajorMark.Step;
				}
				bool staggerOffsetIsVisible = false;
				// Measures one character to get the row offset used by staggered labels.
				textLabel.TextValue = "1"; // just to calculate the size of vertical text
				RectangleF rectangle = TextMeasure.GetBoundingRectangle(device.MeasureString(textLabel, false));
				float offsetToStaggeredLabel = IsVertical ? rectangle.Width : rectangle.Height;
				while ((!reversed && cntTick <= Max) || (reversed && cntTick >= Max))
				{
					// Only indexes recorded by the measuring pass are drawn.
					if (labelIndex % LabelsGap == 0 && mLabelsPosition.Contains(labelIndex))
					{

						if (staggerLabels)
						{
							// Alternate labels drop by one text row.
							labelPoint.Y = y + (staggerOffsetIsVisible ? offsetToStaggeredLabel : 0);
							staggerOffsetIsVisible = !staggerOffsetIsVisible;
						}

						labelPoint.X = ToWorldPosition(cntTick);
						textLabel.AnchorPoint = labelPoint;
						textLabel.TextValue = FormatLabelText(labelIndex, cntTick);

						if (textLabel.TextValue.Length != 0 && reallyDrawing)
						{
							RectangleF bounds = TextMeasure.GetBoundingRectangle(device.MeasureString(textLabel, false));
							if (IsVertical)
								bounds = new RectangleF(bounds.X, bounds.Y, bounds.Height, bounds.Width);
							// compute the maximum width
							maxWidthLabel = System.Math.Max(maxWidthLabel, IsVertical ? bounds.Width : bounds.Height);
							device.Draw(textLabel);
						}
					}

					cntTick += step;
					labelIndex++;
				}
			}

			// double the textHeight if staggered
			if (staggerLabels)
				maxWidthLabel *= 2;

			// Staggered labels use two rows, so the thickness was doubled above.
			y = y + maxWidthLabel;
		}

		/// <summary>
		/// Labels are far enough apart when the label height divided by |sin| of the angle relative
		/// to the axis is less than their world distance. On a horizontal axis at 90 degrees with
		/// height 16, that means more than 16 units. At sine 0 it falls back to rectangle overlap.
		/// The starting prevPos of double.MinValue makes the distance huge for the first label.
		/// </summary>
		private bool canShowLabel(double prevPos, double curPos, RectangleF prevRectangle, RectangleF curRectangle)
		{
			// compute the sine of the rotation angle and reduce the angle to quadrant 1
			double sina = System.Math.Sin((this.LabelFont.Angle)*System.Math.PI/180.0 - (this.IsVertical ? System.Math.PI/2.0 : 0));
			var posDelta = System.Math.Abs(this.ToWorldPosition(curPos) - prevPos);
			// check if we can show the label, avoiding division by zero
			if (sina != 0 && (System.Math.Abs(mRectangleHeight/sina) < posDelta))
				return true;

			// check rectangles

			if (!prevRectangle.IntersectsWith(curRectangle))
				return true;

			return false;
		}

		/// <summary>Specifies whether the first label may be moved back by one major step.</summary>
		protected virtual bool ShiftFirstLabel
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Rows: angle sectors, two per 45 degrees, one for exact multiples and one for angles
		/// between them. Columns: the static anchor index from GetLabelAnchor.
		/// </summary>
		private static readonly TextAnchor[,] anchorCalcTable =
			new TextAnchor[CANCHOR_NSECTORS, CANCHOR_NCOLS]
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
				{ TextAnchor.MiddleRight, TextAnchor.TopRight, TextAnchor.MiddleLeft, TextAnchor.BottomLeft }
			};

		/// <summary>Returns anchor for text, considering angle, <see cref="ChartAxis.IsAxisInside"/> and <see cref="ChartAxis.AxisDirection"/></summary>
		protected TextAnchor GetLabelAnchor(float angle)
		{
			// The static anchor comes from direction and inside placement and maps to columns 0 to
			// 3. Angles are normalised to [0,360), so -30 becomes 330. The row is
			// 2*floor(angle/45), plus 1 when the angle is not a multiple of 45. A horizontal
			// outside axis (MiddleLeft, column 2) at 90 degrees gives row 4, which is
			// BottomMiddle.
			var staticAnchor = IsVertical ? (IsAxisInside ? TextAnchor.BottomMiddle : TextAnchor.TopMiddle) : (IsAxisInside ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft);

			var x = staticAnchor == TextAnchor.MiddleRight ? 0.0 : staticAnchor == TextAnchor.BottomMiddle ? 3.0 : staticAnchor == TextAnchor.MiddleLeft ? 2.0 : staticAnchor == TextAnchor.TopMiddle ? 1.0 : -1.0;
			int staticAnchorIndex = (int)x;

			if (angle >= 360) // consider angles >= 360
				angle = angle % 360; // make angle from 0 to 360
			else if (angle < 0) // consider negative angles
				angle = (360 - (-angle % 360)) % 360; // add modulo 360

			int dynAnchorIndex = (int)System.Math.Floor(angle / 45);
			dynAnchorIndex = (dynAnchorIndex * 2) + ((System.Math.IEEERemainder(angle, 45) != 0 ? 1 : 0));

			return anchorCalcTable[dynAnchorIndex, staticAnchorIndex];
		}

		/// <summary>Returns align for text considering the anchor</summary>
		protected TextAlign GetLabelAlign(TextAnchor textAnchor)
		{
			// Left-side anchors align left, right-side anchors align right, and the rest are
			// centred.
			TextAlign textAlign = TextAlign.Center;

			switch (textAnchor)
			{
				case TextAnchor.TopLeft:
				case TextAnchor.MiddleLeft:
				case TextAnchor.BottomLeft:
					textAlign = TextAlign.Left;
					break;
				case TextAnchor.TopRight:
				case TextAnchor.MiddleRight:
				case TextAnchor.BottomRight:
					textAlign = TextAlign.Right;
					break;
				default:
					break;
			}

			return textAlign;
		}

		/// <summary>
		/// Labels map through this hook, so subclasses can place them differently from data points.
		/// </summary>
		protected internal virtual float ToWorldPosition(double value)
		{
			return ToWorldFromValue(value);
		}

		protected internal virtual string GetTitleText()
		{
			return this.mTitle;
		}

		/// <summary>Adjust the value, considering the Min and Max of axis </summary>
		protected double ClampToRange(double value)
		{
			// Handles reversed ranges. For Min 0 and Max 10, 15 gives 10; for Min 10 and Max 0, -3
			// gives 0.
			if (Min > Max)
			{
				return System.Math.Max(Max, System.Math.Min(Min, value));
			}
			else
			{
				return System.Math.Min(System.Math.Max(value, Min), Max);
			}
		}

		/// <summary>Get world coordinate of axis value using the current axis length and measures</summary>
		public virtual float ToWorldFromValue(double val)
		{
			// For world 100..300 and range 0..50, WorldPerValue is 4, so 20 maps to 180 and 70
			// clamps to 50, giving 300.
			return (float)((this.ClampToRange(val) - this.Min) * this.WorldPerValue) + this.WorldStart;
		}
		
		/// <summary>Get world coordinate of axis value measured from the axis maximum.</summary>
		public virtual float ToWorldFromValueForSecondAxis(double val)
		{
			// Same scale but measured from Max: in the example above, 20 maps to (20-50)*4+100 =
			// -20.
			return (float)((this.ClampToRange(val) - this.Max) * this.WorldPerValue) + this.WorldStart;
		}

		public AxisVector AxisWorldVector
		{
			get
			{
				switch (AxisDirection)
				{
					case AxisDirection.X:
						return AxisVector.OrtX;
					case AxisDirection.Y:
						return AxisVector.OrtY;
					case AxisDirection.Z:
						return AxisVector.OrtZ;
					default:
						return AxisVector.Zero;
				}
			}
		}

		/// <summary>
		/// Order matters. A child takes its world span from the placement axis's mapping, which is
		/// ready because the parent runs UpdateScale before preparing its children. Children are
		/// prepared before CalculateExtent reads their AxisExtent. An invisible axis keeps its
		/// previous AxisExtent.
		/// </summary>
		public override void Prepare(DrawDevice device)
		{
			if (mPlacementAxis != null)
			{
				WorldStart = mPlacementAxis.ToWorldFromValue(ActualPlacementStart);
				WorldEnd = mPlacementAxis.ToWorldFromValue(ActualPlacementEnd);
			}

			UpdateScale();

			if (ChildAxes != null)
			{
				foreach (ChartAxis a in ChildAxes)
				{
					a.Prepare(device);
				}
			}

			// The scroll bar always covers the actual range, while scaling above used the visible
			// Min and Max.
			mScroll.SetRange(ActualMin, ActualMax);
			mScroll.Validate();

			if (!Visible)
				return;

			CalculateExtent(device);
		}

		protected double ComputeScale(double val)
		{
			// A non-finite span gives 0, and a zero span stays 0 instead of dividing. A span of 50
			// over 200 world units gives 4.
			if (double.IsInfinity(val) || double.IsNaN(val))
			{
				val = 0.0;
			}
			if (val != 0.0)
			{
				val = (WorldEnd - WorldStart) / val;
			}
			return val;
		}

		/// <summary>Calculate the ratio between axis length and the length of the data space</summary>
		protected virtual void UpdateScale()
		{
			// Uses the visible range, so a scrolled window stretches over the whole axis length.
			var val = ComputeScale(Max - Min);

			// check if we divide by 0 or Infinity or NaN
			if (double.IsInfinity(val) || double.IsNaN(val))
			{
				val = 0.0;
			}
			this.WorldPerValue = val;
		}

		/// <summary>
		/// The measuring pass starts at y = 0 with mMaxWidthLabel, so its result is the label
		/// band's thickness. The other parts are then added in the same order as drawing.
		/// </summary>
		private void CalculateExtent(DrawDevice device)
		{
			float gaugeFactors = 0;
			if (IsPrimary)
				gaugeFactors += PrimaryOffset;
			mMaxWidthLabel = 0;
			// determine size that all labels will take up
			DrawLabels(device, ref mMaxWidthLabel, false);
			if (DrawAxisAsColumn)
			{
				if (ChildAxes != null)
				{
					float sizeGroups = 0;
					foreach (ChartAxis a in ChildAxes)
						sizeGroups = System.Math.Max(sizeGroups, a.AxisExtent);
					gaugeFactors += sizeGroups;
				}

				if (mLine != null)
				{
					gaugeFactors += mLine.Weight;
				}

				gaugeFactors += GetTickLength(device);
				gaugeFactors += mMaxWidthLabel;

				if (mScroll.Visible)
				{
					gaugeFactors += mScroll.Width; //scroll
				}
				OffsetCursor gf = new OffsetCursor(gaugeFactors);
				// The cursor's Offset ends up as the title thickness alone, which is then added.
				DrawLabelAndTitle(device, ref gf, false);
				gaugeFactors += gf.Offset;

			}
			AxisExtent = gaugeFactors;
		}

		/// <summary>
		/// The larger of the major and minor tick lengths; a null mark counts as 0.
		/// </summary>
		protected float GetTickLength(DrawDevice device)
		{
			float tickLength = 0;
			if (MajorMark != null)
			{
				tickLength = MajorMark.TickLength;
			}
			if (MinorMark != null && MinorMark.TickLength > tickLength)
			{
				tickLength = MinorMark.TickLength;
			}

			return tickLength;
		}

		/// <summary>
		/// Default is an empty point range; subclasses with discrete points override it.
		/// </summary>
		public virtual void GetPointsRange(out int startPointIndex, out int pointCount)
		{
			// defaults: 
			startPointIndex = 0;
			pointCount = 0;
		}

		public virtual void GetPointBounds(int pointIndex, out float startX, out float endX)
		{
			startX = 0;
			endX = 0;
		}

		public virtual float CellWidth
		{
			get
			{
				return 0;
			}
		}

		PointF ICoordinateTransformer.TransformDeviceToUser(PointF device)
		{
			// Inverse of ToWorldFromValue without clamping: with the example scale, 180 maps back
			// to 20. Y is converted with the same start and scale as X.
			return new PointF((float)((device.X - WorldStart) / WorldPerValue + this.Min), (float)((device.Y - WorldStart) / WorldPerValue + this.Min));
		}

		/// <summary>
		/// A class rather than a struct, so two variables can share one cursor. BaseOffset is the
		/// fixed start; Offset accumulates the advances.
		/// </summary>
		private class OffsetCursor
		{
			public readonly float BaseOffset;
			public float Offset;

			public float AbsOffset
			{
				get
				{
					return BaseOffset + Offset;
				}
			}

			public OffsetCursor(float baseOffset)
			{
				BaseOffset = baseOffset;
				Offset = 0;
			}
		}


		/// <summary>
		/// A tick's value and its index counted from the first grid tick at ActualMin plus phase.
		/// </summary>
		internal struct TickPosition
		{
			public readonly double Value;
			public readonly int Number;
			public TickPosition(double value, int number)
			{
				this.Value = value;
				this.Number = number;
			}
		}
	}
}
