/*
 * Measures, lays out and draws one chart axis in a 3D viewport: the axis line with an optional
 * arrow, minor and major ticks, tick labels, bracketed multi-level group labels and a title. It
 * also maps data values to world coordinates along the axis. Each render runs Prepare first, which
 * restores the label font, picks the side labels go on and measures the cross-axis width.
 * SetMaxExtent and LayoutLabels then trim or grow that width and choose a label layout, Layout
 * fixes the world range and scale, and Draw renders everything and reports screen bounds to a
 * measure context. An axis built with an Axis2 parent becomes a secondary axis: it registers in
 * the parent's Children and takes the parent's direction, host, extent vector, inside flag and,
 * when marked derived, its Min and Max.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Implements IDeviceTransform through TransformDeviceToUser, which inverts the value-to-world
	/// mapping kept in WorldStart and worldScale.
	/// </summary>
	internal abstract class Axis2 : AxisBase2, IDeviceTransform
	{
		/// <summary>
		/// LayoutLabels picks one of these. Auto starts at Default and moves one way through
		/// Staggered, Angled and Rotated as labels stop fitting their cells. Angled is set directly
		/// for the Angled orientation, and SetByUser for any other explicit orientation.
		/// </summary>
		private enum AxisLabelLayout
		{
			Default,
			Staggered,
			Angled,
			Rotated,
			SetByUser
		}

		/// <summary>
		/// Draws the extra rows of category labels supplied by the label provider. For each level
		/// it keeps the text of the run being built and the point where the run began. When the
		/// text changes, it draws an open bracket and a centred caption over the finished run.
		/// Points must be fed in ascending order, and CloseLastGroup must follow the last one.
		/// </summary>
		private class LabelGroupTracker
		{
			private readonly Axis2 axis;

			private readonly IChartLabelProvider provider;

			private readonly string[] currentLabels;

			private readonly int[] groupStarts;

			private readonly float levelHeight;

			private readonly float baseline;

			private readonly Viewport3D viewport;

			private Polygon3D bracket;

			private TextLabelShape groupLabel;

			/// <summary>
			/// Built once, from a Clone of the axis label font, so changing the caption's anchor,
			/// angle and bounds leaves the axis label font itself untouched.
			/// </summary>
			private TextLabelShape GroupLabel
			{
				get
				{
					if (groupLabel == null)
					{
						TextFont style = (TextFont)axis.LabelFont.Clone();
						style.Anchor = TextAnchor.Center;
						style.Angle = axis.IsVertical ? (-90) : 0;
						style.Alignment = StringAlignmentEx.Center;
						groupLabel = new TextLabelShape(style, PointF.Empty, string.Empty);
					}
					return groupLabel;
				}
			}

			/// <summary>
			/// One open polyline shared by all groups; DrawGroup replaces its points before every
			/// draw.
			/// </summary>
			private Polygon3D Bracket
			{
				get
				{
					if (bracket == null)
					{
						bracket = new Polygon3D(new PointF[0])
						{
							LineStyle = new Pen2(axis.Line.Color, ChartConstants.CLINE_WEIGHT.ToTwips()),
							IsClosed = false
						};
					}
					return bracket;
				}
			}

			/// <summary>
			/// With no levels the constructor returns early and leaves the arrays null, so every
			/// other member tests LevelCount before touching them. Empty text marks a level with no
			/// open run, which keeps the first point from drawing anything.
			/// </summary>
			public LabelGroupTracker(Axis2 owner, Viewport3D target, float height, float bottom)
			{
				axis = owner;
				if (axis.LevelCount == 0)
				{
					return;
				}
				provider = owner.LabelProvider;
				viewport = target;
				levelHeight = height;
				baseline = bottom;
				currentLabels = new string[axis.LevelCount];
				groupStarts = new int[axis.LevelCount];
				int level = 0;
				while (level < axis.LevelCount)
				{
					currentLabels[level] = string.Empty;
					groupStarts[level] = int.MinValue;
					level++;
				}
			}

			/// <summary>
			/// Example for level 0 with labels "A", "A", "B" at points 0, 1, 2. Point 0 opens A at
			/// 0. Point 1 matches and breaks out. Point 2 draws A over points 0..1 and opens B at
			/// 2. The loop stops at the first level whose text is unchanged, so a higher level is
			/// only checked when every lower level changed at this point.
			/// </summary>
			public void ProcessNextPoint(int point)
			{
				if (axis.LevelCount == 0)
				{
					return;
				}
				int level = 0;
				while (level < axis.LevelCount)
				{
					string text = string.Empty;
					// Points past Max get empty text, which differs from any open label and so
					// closes that run.
					if (point <= (int)axis.Max)
					{
						text = provider.GetLabel(point, level + 1);
					}
					if (currentLabels[level] == text)
					{
						break;
					}
					// No run was open at this level, so there is no bracket to draw yet.
					if (currentLabels[level] != string.Empty)
					{
						// Level 0 sits LevelCount rows above the baseline, right after the tick
						// labels; the highest level sits one row above the baseline.
						DrawGroup(groupStarts[level], point - 1, baseline - levelHeight * (float)(axis.LevelCount - level), currentLabels[level]);
					}
					currentLabels[level] = text;
					groupStarts[level] = point;
					level++;
				}
			}

			/// <summary>
			/// Sending the point Max + 1 gives empty text at every level, which flushes every run
			/// still open.
			/// </summary>
			public void CloseLastGroup()
			{
				if (axis.LevelCount != 0)
				{
					ProcessNextPoint((int)axis.Max + 1);
				}
			}

			/// <summary>
			/// The bracket spans from the left edge of the first point to the right edge of the
			/// last, inset by the line weight at each end. Its end ticks are a quarter row long and
			/// point back toward the axis. The caption is centred in the row that starts at top.
			/// </summary>
			private void DrawGroup(double first, double last, float top, string text)
			{
				float left;
				float right;
				float unused;
				float tickHeight = levelHeight / 4f;
				float lineWeight = ChartConstants.CLINE_WEIGHT.ToTwips();
				// GetPointBounds yields zeros unless a derived axis overrides it; the unused
				// outputs just fill the out parameters.
				axis.GetPointBounds((int)first, out left, out unused);
				axis.GetPointBounds((int)last, out unused, out right);
				left += lineWeight;
				right -= lineWeight;
				float lineY = top + ChartConstants.CLINE_WEIGHT.ToTwips();
				Polygon3D polygon = Bracket;
				polygon.Points = new PointF[4]
				{
					new PointF(left, lineY - tickHeight),
					new PointF(left, lineY),
					new PointF(right, lineY),
					new PointF(right, lineY - tickHeight)
				};
				viewport.Draw(polygon);
				TextLabelShape label = GroupLabel;
				TextFont style = label.Style;
				style.Anchor = TextAnchor.Center;
				style.Alignment = StringAlignmentEx.Center;
				// Captions on left or right axes are turned to read along the axis.
				style.Angle = (axis.LabelsPosition == ElementsPosition.Left) ? (-90) : ((axis.LabelsPosition == ElementsPosition.Right) ? 90 : 0);
				// Width and height are swapped for vertical axes, so the wrapping limit follows
				// the span of the group along the axis.
				style.ExternalBounds = (axis.IsVertical ? new SizeF(levelHeight, Math.Abs(right - left)) : new SizeF(Math.Abs(right - left), levelHeight));
				label.TextValue = text;
				label.AnchorPoint = new PointF((right + left) / 2f, top + levelHeight / 2f);
				label.Style = style;
				viewport.Draw(label);
			}
		}

		private const int MAX_NTICKS = 100;

		public const string DEF_LABEL_FORMAT = "{0}";

		/// <summary>
		/// For a secondary axis this is taken from the parent, so all axes in one tree share a
		/// chart area.
		/// </summary>
		protected readonly ChartArea2 Host;

		protected AxisDirection Direction;

		/// <summary>
		/// When IsDerived is set and a placement axis exists, ActualMin returns that axis's Min
		/// instead of Value.
		/// </summary>
		private DerivedValue minValue = new DerivedValue(false, 0.0);

		private DerivedValue maxValue = new DerivedValue(false, 0.0);

		private AutoScaleType autoScale;

		private string title = string.Empty;

		private TextFont titleFont = new TextFont();

		private Pen2 line = new Pen2();

		private ArrowType arrowType = ArrowType.Triangle;

		private bool interlaced;

		private bool staggerLabels;

		private AxisLabelLayout labelLayout;

		/// <summary>
		/// The working font. LayoutLabels and DrawLabels change its angle, anchor and alignment, so
		/// Prepare rebuilds it from labelFontTemplate on every render.
		/// </summary>
		protected TextFont ActiveLabelFont;

		private TextFont labelFontTemplate;

		private bool axisInside;

		/// <summary>
		/// Parent axis for a secondary axis; null marks the primary axis.
		/// </summary>
		private readonly Axis2 placementAxis;

		internal AxisCollection2 Children;

		protected AxisTickSettings MajorTickMark = new AxisTickSettings();

		protected AxisTickSettings MinorTickMark = new AxisTickSettings();

		/// <summary>
		/// NaN means ticks are phased from the axis start; any other value fixes the phase through
		/// GetTickPhase.
		/// </summary>
		private double tickOffset = double.NaN;

		private int labelsGap = 1;

		/// <summary>
		/// Unrotated label widths keyed by text, filled by LayoutLabels. DrawLabels uses them to
		/// shift Rotated90 labels down on horizontal axes.
		/// </summary>
		private Dictionary<string, float> labelWidths;

		private string labelFormat = "{0}";

		private int nTicks = 8;

		private bool axisPositioned;

		/// <summary>
		/// Fraction of the plot width or height that DrawAxisLine moves the line by when
		/// IsAxisPositioned is true.
		/// </summary>
		private double position = double.NaN;

		/// <summary>
		/// NaN makes HoleValue return 0.
		/// </summary>
		protected double HoleRawValue;

		private bool reversed;

		private bool verticalTitle;

		private double placementLocation;

		private double placementLength;

		private AxisTextOrientation fontAngle;

		private AxisLabelOrientation labelsFontAngle;

		private bool hasMargins;

		private IChartLabelProvider labelProvider;

		private Vector3d axisExtentVector = -Vector3d.UnitY;

		private Vector3d axisOriginOrt = -Vector3d.UnitY;

		/// <summary>
		/// Two screen corners of the axis line's box, written by StoreAxisLineBounds and reported
		/// by Draw.
		/// </summary>
		private readonly PointF[] axisLineBounds = new PointF[2];

		private RectangleF titleBounds;

		private float adjacentWallWeight;

		/// <summary>
		/// Total cross-axis size: line weight, tick overhang, labels, gap and title. MeasureExtent
		/// sets it, and SetMaxExtent and LayoutLabels adjust it.
		/// </summary>
		private float width;

		/// <summary>
		/// Includes one labelLineHeight row per label-provider level, on top of the tick labels.
		/// </summary>
		private float labelsExtent;

		private float titleExtent;

		/// <summary>
		/// Set only for vertical axes with a non-vertical title; Layout takes it off WorldEnd so
		/// the title fits beyond the axis end.
		/// </summary>
		private float titleHeight;

		protected float WorldStart;

		protected float WorldEnd;

		/// <summary>
		/// Stored by the three-argument Layout; AxisOffset uses it to move an Opposite axis to the
		/// far side.
		/// </summary>
		private float crossExtent;

		/// <summary>
		/// World units per data unit. It is 0 when the range is empty or not finite, and negative
		/// when Min &gt; Max.
		/// </summary>
		protected double worldScale;

		/// <summary>
		/// Screen rectangles of the labels drawn by the last DrawLabels call; Draw reports them in
		/// pixels.
		/// </summary>
		private readonly List<RectangleF> labelBounds = new List<RectangleF>();

		private float labelLineHeight;

		private ElementsPosition labelsPosition = ElementsPosition.Bottom;

		private TextLabelShape titleLabel;

		/// <summary>
		/// Maps tick index to label text. Built lazily by Labels and cleared in Prepare so it
		/// follows the current range and step.
		/// </summary>
		private Hashtable labelCache;

		public float Offset;

		public bool Opposite;

		protected internal ChartElement Model => Host.Owner;

		public IChartLabelProvider LabelProvider
		{
			get
			{
				return labelProvider;
			}
			set
			{
				labelProvider = value;
			}
		}

		public bool Reversed
		{
			get
			{
				return reversed;
			}
			set
			{
				reversed = value;
			}
		}

		public float AdjacentWallWeight
		{
			get
			{
				return adjacentWallWeight;
			}
			set
			{
				adjacentWallWeight = value;
			}
		}

		/// <summary>
		/// Positioning is ignored whenever multi-level labels are present.
		/// </summary>
		public bool IsAxisPositioned
		{
			get
			{
				if (axisPositioned)
				{
					return LevelCount == 0;
				}
				return false;
			}
			set
			{
				axisPositioned = value;
			}
		}

		public AutoScaleType AutoScale
		{
			get
			{
				return autoScale;
			}
			set
			{
				autoScale = value;
			}
		}

		/// <summary>
		/// A derived Min with no placement axis falls back to the stored value.
		/// </summary>
		public virtual double ActualMin
		{
			get
			{
				if (minValue.IsDerived)
				{
					Axis2 placement = placementAxis;
					if ((object)placement != null)
					{
						return placement.Min;
					}
				}
				return minValue.Value;
			}
			// Setting an explicit value always clears the derived flag.
			set
			{
				minValue.Value = value;
				minValue.IsDerived = false;
			}
		}

		public virtual double ActualMax
		{
			get
			{
				if (maxValue.IsDerived)
				{
					Axis2 placement = placementAxis;
					if ((object)placement != null)
					{
						return placement.Max;
					}
				}
				return maxValue.Value;
			}
			set
			{
				maxValue.Value = value;
				maxValue.IsDerived = false;
			}
		}

		public double Min => ActualMin;

		public double Max => ActualMax;

		public bool IsMinDerived
		{
			get
			{
				return minValue.IsDerived;
			}
			set
			{
				// Derivation needs a parent to derive from, so turning it on for a primary axis
				// throws.
				if (value && placementAxis == null)
				{
					throw new ArgumentException("PlacementAxis is not specified");
				}
				minValue.IsDerived = value;
			}
		}

		public bool IsMaxDerived
		{
			get
			{
				return maxValue.IsDerived;
			}
			set
			{
				if (value && placementAxis == null)
				{
					throw new ArgumentException("PlacementAxis is not specified");
				}
				maxValue.IsDerived = value;
			}
		}

		/// <summary>
		/// Clamps the raw value into the range in either order. With Min 10, Max 0 and a raw value
		/// of 15: Math.Max(15, 0) gives 15, then Math.Min(15, 10) gives 10.
		/// </summary>
		public virtual double HoleValue
		{
			get
			{
				if (double.IsNaN(HoleRawValue))
				{
					return 0.0;
				}
				if (Min < Max)
				{
					return Math.Min(Math.Max(HoleRawValue, Min), Max);
				}
				return Math.Min(Math.Max(HoleRawValue, Max), Min);
			}
			set
			{
				HoleRawValue = value;
			}
		}

		public bool IsPrimary => placementAxis == null;

		/// <summary>
		/// Derived from labelsPosition, which Prepare sets. Before the first Prepare it is Bottom,
		/// so this reads false.
		/// </summary>
		public bool IsVertical
		{
			get
			{
				if (labelsPosition != ElementsPosition.Left)
				{
					return labelsPosition == ElementsPosition.Right;
				}
				return true;
			}
		}

		public AxisTextOrientation FontAngle
		{
			get
			{
				return fontAngle;
			}
			set
			{
				fontAngle = value;
			}
		}

		public AxisLabelOrientation LabelsFontAngle
		{
			get
			{
				return labelsFontAngle;
			}
			set
			{
				labelsFontAngle = value;
			}
		}

		public double Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
			}
		}

		public TextFont TitleFont
		{
			get
			{
				return titleFont;
			}
			set
			{
				titleFont = value;
			}
		}

		public AxisTickSettings MajorTick
		{
			get
			{
				return MajorTickMark;
			}
			set
			{
				MajorTickMark = value;
			}
		}

		public AxisTickSettings MinorTick
		{
			get
			{
				return MinorTickMark;
			}
			set
			{
				MinorTickMark = value;
			}
		}

		public double TickOffset
		{
			get
			{
				return tickOffset;
			}
			set
			{
				tickOffset = value;
			}
		}

		public bool Interlaced
		{
			get
			{
				return interlaced;
			}
			set
			{
				interlaced = value;
			}
		}

		public Pen2 Line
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

		public ArrowType ArrowType
		{
			get
			{
				return arrowType;
			}
			set
			{
				arrowType = value;
			}
		}

		public TextFont LabelFont
		{
			get
			{
				return ActiveLabelFont;
			}
			set
			{
				// Keeps a Clone as the template that Prepare restores from. A null value clears
				// both the template and the active font.
				labelFontTemplate = ((value == null) ? null : ((TextFont)value.Clone()));
				ActiveLabelFont = value;
			}
		}

		public string LabelFormat
		{
			get
			{
				return labelFormat;
			}
			set
			{
				labelFormat = value;
			}
		}

		/// <summary>
		/// A secondary axis always follows its parent's setting and ignores its own field.
		/// </summary>
		public bool IsAxisInside
		{
			get
			{
				if (!IsPrimary)
				{
					return placementAxis.IsAxisInside;
				}
				return axisInside;
			}
			set
			{
				axisInside = value;
			}
		}

		public int LabelsGap
		{
			get
			{
				return labelsGap;
			}
			set
			{
				labelsGap = value;
			}
		}

		public bool IsStaggerLabels
		{
			get
			{
				return staggerLabels;
			}
			set
			{
				staggerLabels = value;
			}
		}

		public Axis2 PlacementAxis => placementAxis;

		public double PlacementLocation
		{
			get
			{
				return placementLocation;
			}
			set
			{
				placementLocation = value;
			}
		}

		/// <summary>
		/// A NaN location falls back to the parent's Min. On a primary axis it stays NaN.
		/// </summary>
		public double ActualPlacementStart
		{
			get
			{
				if (!double.IsNaN(PlacementLocation))
				{
					return PlacementLocation;
				}
				if (placementAxis != null)
				{
					return placementAxis.Min;
				}
				return PlacementLocation;
			}
		}

		/// <summary>
		/// With location 2 and length 3 the end is 5. With a NaN length a secondary axis ends at
		/// its parent's Max.
		/// </summary>
		public double ActualPlacementEnd
		{
			get
			{
				if (!double.IsNaN(PlacementLength))
				{
					return ActualPlacementStart + PlacementLength;
				}
				if (placementAxis != null)
				{
					return placementAxis.Max;
				}
				return ActualPlacementStart + PlacementLength;
			}
		}

		public double PlacementLength
		{
			get
			{
				return placementLength;
			}
			set
			{
				placementLength = value;
			}
		}

		public bool HasMargins
		{
			get
			{
				return hasMargins;
			}
			set
			{
				hasMargins = value;
			}
		}

		public bool VerticalTitle
		{
			get
			{
				return verticalTitle;
			}
			set
			{
				verticalTitle = value;
			}
		}

		public float WorldWidth => WorldEnd - WorldStart;

		public float WorldX1 => WorldStart;

		public float WorldX2 => WorldEnd;

		public int NTicks
		{
			get
			{
				return nTicks;
			}
			set
			{
				// Example: 250 is stored as 100 and -3 as 0.
				nTicks = Math.Min(100, Math.Max(0, value));
			}
		}

		public virtual float CellWidth => 0f;

		public AxisDirection AxisDirection => Direction;

		/// <summary>
		/// Secondary axes always use the parent's vector, so their labels extend the same way.
		/// </summary>
		public Vector3d AxisExtentVector
		{
			get
			{
				if (placementAxis == null)
				{
					return axisExtentVector;
				}
				return placementAxis.AxisExtentVector;
			}
			set
			{
				axisExtentVector = value;
			}
		}

		public Vector3d AxisOriginOrt
		{
			get
			{
				return axisOriginOrt;
			}
			set
			{
				axisOriginOrt = value;
			}
		}

		public Vector3d AxisWorldVector
		{
			get
			{
				switch (Direction)
				{
				case AxisDirection.X:
					return Vector3d.UnitX;
				case AxisDirection.Y:
					return Vector3d.UnitY;
				case AxisDirection.Z:
					return Vector3d.UnitZ;
				default:
					return Vector3d.Zero;
				}
			}
		}

		public float Width => width;

		/// <summary>
		/// An Opposite axis is placed the full cross extent away, in the negative direction. With
		/// crossExtent 5000 and Offset 100 this gives -5100.
		/// </summary>
		private float AxisOffset
		{
			get
			{
				if (!Opposite)
				{
					return Offset;
				}
				return 0f - crossExtent - Offset;
			}
		}

		public ElementsPosition LabelsPosition => labelsPosition;

		/// <summary>
		/// Rotated labels on horizontal axes are aligned toward the axis: Far at the bottom, Near
		/// at the top. Otherwise left-side labels align Far, right-side labels Near, and top or
		/// bottom labels Center.
		/// </summary>
		private StringAlignmentEx LabelAlignment
		{
			get
			{
				if (ActiveLabelFont != null && (double)ActiveLabelFont.Angle != 0.0 && !IsVertical)
				{
					if (LabelsPosition != ElementsPosition.Bottom)
					{
						return StringAlignmentEx.Near;
					}
					return StringAlignmentEx.Far;
				}
				if (LabelsPosition != ElementsPosition.Left)
				{
					if (LabelsPosition != ElementsPosition.Right)
					{
						return StringAlignmentEx.Center;
					}
					return StringAlignmentEx.Near;
				}
				return StringAlignmentEx.Far;
			}
		}

		/// <summary>
		/// Each anchor is chosen so the text grows away from the axis; a left-side label, for
		/// example, is anchored at its middle right. The Angled layout always uses TopRight.
		/// </summary>
		private TextAnchor LabelAnchor
		{
			get
			{
				if (labelLayout == AxisLabelLayout.Angled)
				{
					return TextAnchor.TopRight;
				}
				if (ActiveLabelFont != null && (double)ActiveLabelFont.Angle != 0.0 && !IsVertical)
				{
					if (labelsPosition != ElementsPosition.Bottom)
					{
						return TextAnchor.MiddleLeft;
					}
					return TextAnchor.MiddleRight;
				}
				if (labelsPosition != ElementsPosition.Left)
				{
					if (labelsPosition != ElementsPosition.Right)
					{
						if (labelsPosition != ElementsPosition.Bottom)
						{
							return TextAnchor.BottomMiddle;
						}
						return TextAnchor.TopMiddle;
					}
					return TextAnchor.MiddleLeft;
				}
				return TextAnchor.MiddleRight;
			}
		}

		/// <summary>
		/// Walks the major ticks from Min to Max and keeps every LabelsGap-th index. Example: Min
		/// 0, Max 10, Step 2.5 and LabelsGap 2 give ticks 0, 2.5, 5, 7.5 and 10 at indexes 0 to 4,
		/// and labels only at 0, 2 and 4. Indexes whose FormatLabel text is null or empty get no
		/// entry. When Min &gt; Max the step is negated and the loop runs downward.
		/// </summary>
		private IDictionary Labels
		{
			get
			{
				if (labelCache == null)
				{
					labelCache = new Hashtable();
					if (MajorTickMark.Step <= 0.0)
					{
						return labelCache;
					}
					if (labelsGap <= 0)
					{
						return labelCache;
					}
					double step = MajorTickMark.Step;
					bool descending = false;
					if (Min > Max)
					{
						step = 0.0 - step;
						descending = true;
					}
					int index = 0;
					double value = GetTickPhase(ActualMin, MajorTickMark.Step) + ActualMin;
					while ((!descending && value <= ActualMax) || (descending && value >= ActualMax))
					{
						if (index % LabelsGap == 0)
						{
							string text = FormatLabel(index, value);
							if (text != null && text.Length > 0)
							{
								labelCache[index] = text;
							}
						}
						index++;
						value = NextTickValue(value, index, step);
					}
				}
				return labelCache;
			}
		}

		/// <summary>
		/// Zero without a label provider, which switches off every group-row feature.
		/// </summary>
		private int LevelCount
		{
			get
			{
				if (LabelProvider == null)
				{
					return 0;
				}
				return LabelProvider.LevelCount;
			}
		}

		/// <summary>
		/// A parent that is not an Axis2 is taken as the host chart area, and the axis becomes
		/// primary with the given direction. An Axis2 parent makes this a secondary axis: the
		/// direction argument is ignored and the parent's is used.
		/// </summary>
		public Axis2(AxisBase2 parentElement, AxisDirection direction)
		{
			Axis2 parent = parentElement as Axis2;
			if (parent != null)
			{
				Direction = parent.Direction;
				placementAxis = parent;
				if (parent.Children == null)
				{
					parent.Children = new AxisCollection2();
				}
				parent.Children.Add(this);
				Host = parent.Host;
			}
			else
			{
				Host = parentElement as ChartArea2;
				Direction = direction;
			}
		}

		/// <summary>
		/// A null or empty result leaves that tick index unlabelled.
		/// </summary>
		protected abstract string FormatLabel(int index, double value);

		/// <summary>
		/// Base step hooks add a fixed step; derived axes can override them to vary the step by
		/// tick index.
		/// </summary>
		internal virtual double GetTickValue(int index, double step)
		{
			return step;
		}

		internal virtual double NextTickValue(double value, int index, double step)
		{
			return value + GetTickValue(index, step);
		}

		/// <summary>
		/// Rounding to 10 decimals stops float drift from piling up over many steps; for example,
		/// 0.1 + 0.2 becomes exactly 0.3.
		/// </summary>
		internal virtual double AddRounded(double value, double step)
		{
			return Math.Round(value + step, 10);
		}

		/// <summary>
		/// Used for minor ticks; major ticks use NextTickValue.
		/// </summary>
		internal virtual double AdvanceTickValue(double value, double step)
		{
			return AddRounded(value, step);
		}

		/// <summary>
		/// Both point hooks return zeros unless overridden, which makes group brackets zero-width
		/// in the base class.
		/// </summary>
		public virtual void GetPointsRange(out int first, out int last)
		{
			first = (last = 0);
		}

		public virtual void GetPointBounds(int point, out float left, out float right)
		{
			left = (right = 0f);
		}

		/// <summary>
		/// The order matters. The label font must be restored before measuring. A secondary axis
		/// turns its placement range into world units through the parent's ToWorldFromValue, so the
		/// parent needs its Layout first. The label cache is cleared before MeasureExtent rebuilds
		/// it.
		/// </summary>
		public override void Prepare(IRenderContext2 context)
		{
			if (labelFontTemplate != null)
			{
				ActiveLabelFont = (TextFont)labelFontTemplate.Clone();
			}
			if (placementAxis != null)
			{
				WorldStart = placementAxis.ToWorldFromValue(ActualPlacementStart);
				WorldEnd = placementAxis.ToWorldFromValue(ActualPlacementEnd);
			}
			labelCache = null;
			context.SetPlane(Vector3d.Zero, AxisWorldVector, AxisExtentVector);
			// Unit vectors are projected to screen. An axis running more vertically than
			// horizontally gets its labels on the left or right; otherwise they go top or bottom.
			// Opposite flips the side for vertical axes. The extent points to the labels' side, and screen Y
			// runs down: an extent with a positive Y puts them below.
			PointF[] points = context.TransformPoints(new PointF[3]
			{
				new PointF(0f, 0f),
				new PointF(1f, 0f),
				new PointF(0f, 1f)
			});
			PointVector axisVector = (PointVector)points[1] - (PointVector)points[0];
			PointVector axisNormal = !axisVector;
			PointVector extentVector = ((PointVector)points[2] - (PointVector)points[0]) * axisNormal * axisNormal;
			if (Math.Abs(axisVector.Y) > Math.Abs(axisVector.X))
			{
				labelsPosition = ((extentVector.X < 0f ^ Opposite) ? ElementsPosition.Left : ElementsPosition.Right);
			}
			else
			{
				labelsPosition = ((extentVector.Y > 0f) ? ElementsPosition.Bottom : ElementsPosition.Top);
			}
			// A hidden axis, or one whose host hides walls and axes, keeps its earlier width and
			// extents.
			if (Visible && !Host.HideWallsAndAxes)
			{
				MeasureExtent(context);
			}
		}

		/// <summary>
		/// Only shrinks, and only when width is at least maxExtent. The title is first capped at a
		/// quarter of maxExtent, then the labels absorb the rest, never below zero. Example:
		/// maxExtent 2000, width 3000, titleExtent 800, labelsExtent 1500. The title loses 300
		/// (width 2700), then the labels lose 700, leaving labelsExtent 800 and width 2000.
		/// </summary>
		public void SetMaxExtent(float maxExtent)
		{
			if (!(maxExtent > width))
			{
				float titleExcess = titleExtent - maxExtent * 0.25f;
				if (titleExcess > 0f)
				{
					titleExtent -= titleExcess;
					width -= titleExcess;
				}
				float excess = width - maxExtent;
				if (excess > 0f)
				{
					excess = Math.Min(excess, labelsExtent);
					labelsExtent -= excess;
					width -= excess;
				}
			}
		}

		public void LayoutLabels(IRenderContext2 context, float length, float maxExtent)
		{
			if (MajorTickMark.Step <= 0.0 || labelsGap <= 0 || ActiveLabelFont == null || Labels.Count == 0)
			{
				return;
			}
			// Text is measured unrotated first; any rotation is set below once a layout is chosen.
			ActiveLabelFont.Angle = 0f;
			TextLabelShape label = new TextLabelShape(ActiveLabelFont, PointF.Empty, " ");
			label.Style.Anchor = LabelAnchor;
			labelLineHeight = context.MeasureText(label).Bounds.Height;
			// Room taken by the tick labels alone, without the group rows.
			float labelsOnly = labelsExtent - labelLineHeight * (float)LevelCount;
			// maxExtent now holds the room left for tick labels once the line, ticks, title and
			// group rows are kept.
			maxExtent -= width - labelsOnly;
			// Under three lines of room, the label area is set to exactly that room, which can
			// shrink it, and no layout is chosen.
			if (maxExtent < labelLineHeight * 3f)
			{
				float delta = maxExtent - labelsOnly;
				labelsExtent += delta;
				width += delta;
				return;
			}
			float available = length;
			float plotLeft = Host.PlotBounds.Left;
			if (HasMargins)
			{
				float range = (float)(Max - Min);
				// Reserves 0.99 data units of world width at each end. With a range of 10 and 5000
				// available, each margin is 495.
				float margin = 0.99f / range * available;
				plotLeft += margin;
				available -= margin * 2f;
			}
			// Each label gets an equal share of the available length along the axis.
			float cellWidth = available / (float)Labels.Count;
			float maxHeight = 0f;
			switch (labelsFontAngle)
			{
			default:
				labelLayout = AxisLabelLayout.SetByUser;
				break;
			case AxisLabelOrientation.Auto:
				labelLayout = AxisLabelLayout.Default;
				break;
			case AxisLabelOrientation.Angled:
				labelLayout = AxisLabelLayout.Angled;
				break;
			}
			// Spacing required between labels, scaled from the font size: defaultGap for
			// side-by-side labels, staggeredGap for the staggered and angled checks.
			float defaultGap = label.Style.Font.Size * 1.25f * 20f;
			float staggeredGap = label.Style.Font.Size * 0.8f * 20f;
			float? angledWidth = null;
			labelWidths = new Dictionary<string, float>();
			foreach (string text in Labels.Values)
			{
				label.TextValue = text;
				RectangleF bounds = context.MeasureText(label).Bounds;
				if (!labelWidths.ContainsKey(label.TextValue))
				{
					labelWidths.Add(label.TextValue, bounds.Width);
				}
				// Escalation is one-way, and later labels start at whatever level an earlier one
				// forced. Example with cellWidth 1000 and font size 10 (gaps 250 and 160): a label
				// 800 wide needs 1050, so the layout becomes Staggered; 800 + 160 is under 2000,
				// so it stays there. A label 1900 wide then needs 2060, so it becomes Angled.
				if (labelLayout == AxisLabelLayout.Default && bounds.Width + defaultGap >= cellWidth)
				{
					labelLayout = AxisLabelLayout.Staggered;
				}
				if (labelLayout == AxisLabelLayout.Staggered && bounds.Width + staggeredGap >= cellWidth * 2f)
				{
					labelLayout = AxisLabelLayout.Angled;
				}
				if (labelLayout == AxisLabelLayout.Angled)
				{
					if (!angledWidth.HasValue)
					{
						// Computed once: the width GetRotatedBounds gives for a staggeredGap
						// square at -45 degrees.
						RectangleF rotated = TextContentRangeExtensions.GetRotatedBounds(staggeredGap, staggeredGap, -45f);
						angledWidth = rotated.Width;
					}
					// Breaking out leaves maxHeight covering only the labels seen so far; the
					// Rotated pass below measures them all again.
					if (angledWidth >= cellWidth)
					{
						labelLayout = AxisLabelLayout.Rotated;
						break;
					}
				}
				maxHeight = Math.Max(maxHeight, bounds.Height);
			}
			// Explicit orientations skip the automatic layouts. The angle is set, heights are
			// measured again where rotation changes them, and the area only grows, capped at
			// maxExtent.
			if (labelsFontAngle != AxisLabelOrientation.Auto && labelsFontAngle != AxisLabelOrientation.Angled)
			{
				if (LabelsPosition == ElementsPosition.Bottom)
				{
					label.Style.Alignment = StringAlignmentEx.Far;
				}
				switch (labelsFontAngle)
				{
				case AxisLabelOrientation.Horizontal:
					ActiveLabelFont.Angle = (label.Style.Angle = 0f);
					break;
				case AxisLabelOrientation.Rotated270:
					ActiveLabelFont.Angle = (label.Style.Angle = -90f);
					break;
				case AxisLabelOrientation.Rotated90:
					ActiveLabelFont.Angle = (label.Style.Angle = 90f);
					break;
				case AxisLabelOrientation.Stacked:
					ActiveLabelFont.Angle = (label.Style.Angle = 0f);
					break;
				}
				if (labelsFontAngle == AxisLabelOrientation.Rotated270 || labelsFontAngle == AxisLabelOrientation.Rotated90)
				{
					maxHeight = 0f;
					foreach (string text in Labels.Values)
					{
						label.TextValue = text;
						RectangleF bounds = context.MeasureText(label).Bounds;
						maxHeight = Math.Max(maxHeight, bounds.Height);
					}
				}
				else if (labelsFontAngle == AxisLabelOrientation.Stacked)
				{
					maxHeight = 0f;
					int maxLength = 0;
					foreach (string text in Labels.Values)
					{
						maxLength = Math.Max(maxLength, text.Length);
					}
					// Stacked text shows one character per line, so the height is the longest text
					// length times the line height.
					maxHeight = Math.Max(maxHeight, (float)maxLength * labelLineHeight);
				}
				float growth = Math.Min(maxHeight, maxExtent) - labelsOnly;
				if (growth > 0f)
				{
					labelsExtent += growth;
					// Keeps the Rotated90 anchor shift in DrawLabels within the grown area.
					labelWidths = ClampWidths(labelWidths, labelsExtent);
					width += growth;
				}
				return;
			}
			// Flat labels that fit in three lines set the area to their height, which can shrink
			// it. Staggered adds one more line for the second row.
			if (maxHeight <= labelLineHeight * 3f && labelLayout != AxisLabelLayout.Rotated && labelLayout != AxisLabelLayout.Angled)
			{
				float growth = maxHeight - labelsOnly;
				labelsExtent += growth;
				if (labelLayout == AxisLabelLayout.Staggered)
				{
					labelsExtent += labelLineHeight;
				}
				width += growth;
				return;
			}
			if (LabelsPosition == ElementsPosition.Bottom)
			{
				label.Style.Alignment = StringAlignmentEx.Far;
			}
			// Angled text is measured at -45 degrees. It switches to Rotated when the first label
			// is wider than the plot's left offset, or when, under Auto, it is taller than three
			// lines and a cell fits more than one line. Example: cellWidth 900 and a line height
			// of 200 give floor(4.5 - 0.2) = 4, which is more than 1.
			if (labelLayout == AxisLabelLayout.Angled)
			{
				ActiveLabelFont.Angle = (label.Style.Angle = -45f);
				maxHeight = 0f;
				float? firstWidth = null;
				foreach (string text in Labels.Values)
				{
					label.TextValue = text;
					RectangleF bounds = context.MeasureText(label).Bounds;
					maxHeight = Math.Max(maxHeight, bounds.Height);
					if (!firstWidth.HasValue)
					{
						firstWidth = bounds.Width;
					}
				}
				if ((firstWidth.HasValue && firstWidth > plotLeft) || (labelsFontAngle == AxisLabelOrientation.Auto && maxHeight > labelLineHeight * 3f && Math.Floor(cellWidth / labelLineHeight - 0.2f) > 1.0))
				{
					labelLayout = AxisLabelLayout.Rotated;
				}
				else
				{
					// DrawLabels reads labelLineHeight, so angled labels are then laid out with
					// their full rotated height.
					labelLineHeight = maxHeight;
				}
			}
			if (labelLayout == AxisLabelLayout.Rotated)
			{
				ActiveLabelFont.Angle = (label.Style.Angle = -90f);
				// Width and height of the output region are swapped while measuring at -90
				// degrees, so the wrapping limit follows the rotated text. It is restored
				// afterwards.
				Rectangle outputRegion = context.OutputRegion;
				context.OutputRegion = new Rectangle(0, 0, outputRegion.Height, outputRegion.Width);
				maxHeight = 0f;
				foreach (string text in Labels.Values)
				{
					label.TextValue = text;
					RectangleF bounds = context.MeasureText(label).Bounds;
					maxHeight = Math.Max(maxHeight, bounds.Height);
				}
				context.OutputRegion = outputRegion;
			}
			// Only grows, and never beyond the room left in maxExtent.
			float extentGrowth = Math.Min(maxHeight, maxExtent) - labelsOnly;
			if (extentGrowth > 0f)
			{
				labelsExtent += extentGrowth;
				width += extentGrowth;
			}
		}

		private static Dictionary<string, float> ClampWidths(Dictionary<string, float> widths, float max)
		{
			// Returns a new dictionary in which each width is capped at max.
			return widths.ToDictionary((KeyValuePair<string, float> pair) => pair.Key, (KeyValuePair<string, float> pair) => Math.Min(max, pair.Value));
		}

		/// <summary>
		/// Must run before any value mapping, since it sets WorldStart, WorldEnd and worldScale.
		/// crossExtent is kept for Opposite placement.
		/// </summary>
		public void Layout(float start, float end, float extent)
		{
			crossExtent = extent;
			WorldStart = start;
			if (IsVertical && !VerticalTitle)
			{
				WorldEnd = end - titleHeight;
			}
			else
			{
				WorldEnd = end;
			}
			UpdateWorldScale();
		}

		/// <summary>
		/// Same as the three-argument overload but keeps the previous crossExtent.
		/// </summary>
		public void Layout(float start, float end)
		{
			WorldStart = start;
			if (IsVertical && !VerticalTitle)
			{
				WorldEnd = end - titleHeight;
			}
			else
			{
				WorldEnd = end;
			}
			UpdateWorldScale();
		}

		/// <summary>
		/// Example: Min 0, Max 50 and world range 1000..6000 give 100 world units per data unit.
		/// Min 50 and Max 0 give -100. An infinite or NaN range, or an infinite result, gives 0.
		/// </summary>
		protected virtual void UpdateWorldScale()
		{
			double scale = Max - Min;
			if (double.IsInfinity(scale) || double.IsNaN(scale))
			{
				scale = 0.0;
			}
			if (scale != 0.0)
			{
				scale = (WorldEnd - WorldStart) / scale;
			}
			if (double.IsInfinity(scale) || double.IsNaN(scale))
			{
				scale = 0.0;
			}
			worldScale = scale;
		}

		public virtual float ToWorldFromValue(double value)
		{
			return ToWorldFromValue(value, true);
		}

		/// <summary>
		/// The clamp works for either order of Min and Max. With Min 0, Max 50, scale 100 and world
		/// range 1000..6000, the value 20 maps to 3000, or to 4000 when Reversed. The value 70 is
		/// clamped to 50 and maps to 6000.
		/// </summary>
		public virtual float ToWorldFromValue(double value, bool clamp)
		{
			if (clamp)
			{
				value = ((!(Min > Max)) ? Math.Min(Math.Max(value, Min), Max) : Math.Max(Max, Math.Min(Min, value)));
			}
			float distance = (float)((value - Min) * worldScale);
			if (!Reversed)
			{
				return WorldStart + distance;
			}
			return WorldEnd - distance;
		}

		/// <summary>
		/// An inside axis measures its labels but adds nothing to width. A vertical axis with a
		/// non-vertical title puts the title past the axis end, so only the larger of labels and
		/// title counts. Otherwise labels, a fixed gap of 100 and the title are stacked. That gap
		/// has to match the 100 DrawAxisBody adds before drawing the title.
		/// </summary>
		private void MeasureExtent(IRenderContext2 context)
		{
			width = 0f;
			labelsExtent = MeasureLabels(context);
			if (IsAxisInside)
			{
				return;
			}
			if (line != null)
			{
				width += line.Weight;
			}
			SizeF titleSize = MeasureTitle(context);
			titleExtent = (IsVertical ? titleSize.Width : titleSize.Height);
			if (IsVertical && !VerticalTitle)
			{
				titleHeight = titleSize.Height;
				width += GetTickOverhang();
				width += Math.Max(labelsExtent, titleExtent);
			}
			else
			{
				width += GetTickOverhang();
				width += labelsExtent;
				width += 100f;
				width += titleExtent;
			}
		}

		/// <summary>
		/// Only ticks with the Outside flag stick out past the line, and the longer of major and
		/// minor wins. The result is negative for Opposite axes, which grow the other way.
		/// </summary>
		protected float GetTickOverhang()
		{
			float overhang = 0f;
			if (MajorTickMark != null && (MajorTickMark.TickStyle & TickStyle.Outside) != 0)
			{
				overhang = Math.Max(overhang, MajorTickMark.TickLength);
			}
			if (MinorTickMark != null && (MinorTickMark.TickStyle & TickStyle.Outside) != 0)
			{
				overhang = Math.Max(overhang, MinorTickMark.TickLength);
			}
			if (!Opposite)
			{
				return overhang;
			}
			return 0f - overhang;
		}

		/// <summary>
		/// The axis body is drawn first. Screen bounds of the line, labels and title are then
		/// reported in pixels, using the context's twips-per-pixel factors. Bar and DotPlot charts
		/// swap the X and Y part ids. Axes other than X and Y are drawn but not reported. Each area
		/// is added with the current part count from the measure context.
		/// </summary>
		public override void Draw(Viewport3D viewport, IChartMeasureContext measure)
		{
			float offset = AxisOffset;
			if (!IsAxisInside && IsPrimary)
			{
				// A primary axis outside the plot starts beyond the adjacent wall.
				offset += AdjacentWallWeight;
			}
			DrawAxisBody(viewport, ref offset);
			if (measure == null)
			{
				return;
			}
			float twipsPerPixelX = measure.TwipsPerPixelX;
			float twipsPerPixelY = measure.TwipsPerPixelY;
			bool isBar = Model != null && (Model.Type == ChartType.Bar || Model.Type == ChartType.DotPlot);
			ChartParts majorPart;
			ChartParts minorPart;
			ChartParts titlePart;
			if (AxisDirection == AxisDirection.Y)
			{
				majorPart = (isBar ? ChartParts.AxisXLine : ChartParts.AxisYLine);
				minorPart = (isBar ? ChartParts.AxisXLabel : ChartParts.AxisYLabel);
				titlePart = (isBar ? ChartParts.AxisXTitle : ChartParts.AxisYTitle);
			}
			else
			{
				if (AxisDirection != AxisDirection.X)
				{
					return;
				}
				majorPart = (isBar ? ChartParts.AxisYLine : ChartParts.AxisXLine);
				minorPart = (isBar ? ChartParts.AxisYLabel : ChartParts.AxisXLabel);
				titlePart = (isBar ? ChartParts.AxisYTitle : ChartParts.AxisXTitle);
			}
			List<float> list = new List<float>(4);
			list.Add(axisLineBounds[0].X / twipsPerPixelX);
			list.Add(axisLineBounds[0].Y / twipsPerPixelY);
			list.Add(axisLineBounds[1].X / twipsPerPixelX);
			list.Add(axisLineBounds[1].Y / twipsPerPixelY);
			List<float> lineCoordinates = list;
			int partCount = measure.GetCountPartsChart(majorPart);
			measure.AddMeasure(new ChartPartArea(majorPart, lineCoordinates, partCount));
			IList<RectangleF> pixelBounds = new List<RectangleF>(labelBounds.Count);
			foreach (RectangleF item in labelBounds)
			{
				pixelBounds.Add(ToPixels(item, twipsPerPixelX, twipsPerPixelY));
			}
			IList<RectangleF> source = pixelBounds;
			partCount = measure.GetCountPartsChart(minorPart);
			measure.AddMeasure(new ChartPartArea(minorPart, source, partCount));
			partCount = measure.GetCountPartsChart(titlePart);
			measure.AddMeasure(new ChartPartArea(titlePart, ToPixels(titleBounds, twipsPerPixelX, twipsPerPixelY), partCount));
		}

		private static RectangleF ToPixels(RectangleF rect, float twipsPerPixelX, float twipsPerPixelY)
		{
			return new RectangleF(rect.X / twipsPerPixelX, rect.Y / twipsPerPixelY, rect.Width / twipsPerPixelX, rect.Height / twipsPerPixelY);
		}

		/// <summary>
		/// Draws the line first, which advances offset by its weight, then minor and major ticks at
		/// that offset, then steps over the tick overhang. Labels and the title use a plane whose
		/// origin sits at that offset, so offset restarts at 0 inside the StateScope, which
		/// restores the viewport's plane afterwards. On return offset holds the label-plane value,
		/// not the original one.
		/// </summary>
		protected void DrawAxisBody(Viewport3D viewport, ref float offset)
		{
			if (!Visible)
			{
				return;
			}
			DrawAxisLine(viewport, ref offset);
			DrawTicks(viewport, MinorTickMark, offset);
			DrawTicks(viewport, MajorTickMark, offset);
			offset += GetTickOverhang();
			if (IsVertical)
			{
				// Extra gap of 40, negative for Opposite, between ticks and labels on vertical
				// axes.
				offset += (float)(20 * (Opposite ? (-2) : 2));
			}
			using (new Viewport3D.StateScope(viewport))
			{
				Vector3d origin = viewport.PlaneOrigin + viewport.PlaneAxisY * offset;
				Vector3d labelPlane = GetLabelPlaneVector(viewport);
				if (Opposite)
				{
					labelPlane = new Vector3d(0f - labelPlane.X, labelPlane.Y, labelPlane.Z);
				}
				viewport.SetPlane(origin, viewport.PlaneAxisX, labelPlane);
				offset = 0f;
				DrawLabels(viewport, offset);
				offset += labelsExtent;
				offset += 100f;
				DrawTitle(viewport, offset);
			}
		}

		/// <summary>
		/// With Projection 0 the current plane Y is kept. Otherwise 31 directions in the XZ plane,
		/// from -90 to 90 degrees in 6-degree steps, are tried. The one whose projected unit step
		/// has the smallest screen component along the axis wins, so labels lie as flat to the
		/// screen as possible. The result is scaled so one unit projects to one screen unit. It is
		/// negated when needed to keep the labels on the same side as the old plane Y.
		/// </summary>
		private Vector3d GetLabelPlaneVector(Viewport3D viewport)
		{
			Vector3d best = Vector3d.Zero;
			if ((int)viewport.Projection == 0)
			{
				return viewport.PlaneAxisY;
			}
			using (new Viewport3D.StateScope(viewport))
			{
				float smallest = 1000f;
				for (double angle = -Math.PI / 2.0; angle <= Math.PI / 2.0; angle += Math.PI / 30.0)
				{
					Vector3d candidate = new Vector3d((float)(0.0 - Math.Cos(angle)), 0f, (float)Math.Sin(angle));
					PointF[] points = new PointF[2]
					{
						new PointF(0f, 0f),
						new PointF(0f, 1f)
					};
					viewport.SetPlane(viewport.PlaneOrigin, viewport.PlaneAxisX, candidate);
					points = viewport.TransformPoints(points);
					float size = (IsVertical ? (points[1].Y - points[0].Y) : (points[1].X - points[0].X));
					size = Math.Abs(size);
					if (size < smallest)
					{
						best = candidate;
						smallest = size;
					}
				}
			}
			PointF[] unitPoints = new PointF[3]
			{
				new PointF(0f, 0f),
				new PointF(1f, 0f),
				new PointF(0f, 1f)
			};
			PointF[] before = viewport.TransformPoints(unitPoints);
			// Left set on purpose: DrawAxisBody's StateScope restores the plane, and it sets the
			// final plane itself.
			viewport.SetPlane(viewport.PlaneOrigin, viewport.PlaneAxisX, best);
			PointF[] after = viewport.TransformPoints(unitPoints);
			PointVector oldY = (PointVector)before[2] - (PointVector)before[0];
			PointVector newY = (PointVector)after[2] - (PointVector)after[0];
			PointVector normal = !((PointVector)after[1] - (PointVector)after[0]);
			float scale = ((newY.Length > 0f) ? (1f / newY.Length) : 1f);
			// When the old and new projected Y lie on opposite sides of the axis normal, the sign
			// is flipped so labels do not jump to the other side.
			if (oldY * normal * (newY * normal) < 0f)
			{
				scale = 0f - scale;
			}
			return best * scale;
		}

		protected void DrawAxisLine(Viewport3D viewport, ref float offset)
		{
			if (line != null && line.Style != LineStyle.None)
			{
				// Half the weight, rounded down, goes before the line and the rest after, so
				// offset always advances by the full weight. Weight 15 gives 7 before and 8 after.
				offset += (float)Math.Floor(line.Weight / 2f);
				if (IsAxisPositioned)
				{
					offset -= (float)Position * (IsVertical ? Host.PlotBounds.Width : Host.PlotBounds.Height);
				}
				// Weights up to 20 get a fixed arrow size of 60; heavier lines get three times
				// their weight. Weight 30 gives size 90, gap 36 and head length 135. Without an
				// arrow all three are 0.
				float arrowSize = ((ArrowType == ArrowType.None) ? 0f : ((!(line.Weight <= 20f)) ? (Math.Max(line.Weight, 2f) * 3f) : 60f));
				float arrowGap = arrowSize * 0.4f;
				float arrowLength = arrowSize * 1.5f;
				// The line runs on to the arrow tip, past WorldEnd.
				Polygon3D axisLine = new Polygon3D(line, new PointF(WorldStart, offset), new PointF(WorldEnd + arrowGap + arrowLength, offset));
				viewport.Draw(axisLine);
				StoreAxisLineBounds(offset, arrowGap, arrowLength, viewport);
				if (ArrowType != ArrowType.None)
				{
					PointF[] points = new PointF[3]
					{
						new PointF(WorldEnd + arrowGap, offset + arrowSize / 2f),
						new PointF(WorldEnd + arrowGap + arrowLength, offset),
						new PointF(WorldEnd + arrowGap, offset - arrowSize / 2f)
					};
					switch (ArrowType)
					{
					case ArrowType.Triangle:
						viewport.FillPolygonBackdrop(new BackdropFill(line.Color), points);
						break;
					case ArrowType.Lines:
						viewport.DrawPolygon(new Pen2(line.Color, 1f), points, false);
						break;
					}
				}
				offset += line.Weight - (float)Math.Floor(line.Weight / 2f);
			}
		}

		/// <summary>
		/// The line's ends are transformed to screen space and padded by 20. When ConvertToLTRB has
		/// to reorder them, the corners are stored bottom-left and top-right instead, so the pair
		/// keeps the same diagonal slope as the line.
		/// </summary>
		private void StoreAxisLineBounds(float offset, float arrowGap, float arrowLength, Viewport3D viewport)
		{
			PointF[] points = viewport.TransformPoints(new PointF[2]
			{
				new PointF(WorldStart, offset),
				new PointF(WorldEnd + arrowGap + arrowLength, offset)
			});
			PointF start = points[0];
			PointF end = points[1];
			PointF originalStart = start;
			PointF originalEnd = end;
			RectangleHelper.ConvertToLTRB(ref start, ref end);
			bool unchanged = originalStart == start && originalEnd == end;
			RectangleF bounds = RectangleF.FromLTRB(start.X, start.Y, end.X, end.Y);
			bounds.Inflate(20f, 20f);
			axisLineBounds[0] = (axisLineBounds[1] = PointF.Empty);
			if (unchanged)
			{
				axisLineBounds[0] = new PointF(bounds.Left, bounds.Top);
				axisLineBounds[1] = new PointF(bounds.Right, bounds.Bottom);
			}
			else
			{
				axisLineBounds[0] = new PointF(bounds.Left, bounds.Bottom);
				axisLineBounds[1] = new PointF(bounds.Right, bounds.Top);
			}
		}

		/// <summary>
		/// Only the first access sets the angle, and only for VerticalTitle; it writes straight
		/// into TitleFont. Later accesses refresh the text, and point the style back at TitleFont
		/// when that property has been replaced.
		/// </summary>
		private TextLabelShape TitleLabel
		{
			get
			{
				if (titleLabel == null)
				{
					if (VerticalTitle)
					{
						switch (fontAngle)
						{
						case AxisTextOrientation.Auto:
							TitleFont.Angle = ((LabelsPosition == ElementsPosition.Left) ? (-90) : ((LabelsPosition != ElementsPosition.Right) ? 0 : 90));
							break;
						case AxisTextOrientation.Rotated90:
							TitleFont.Angle = 90f;
							break;
						case AxisTextOrientation.Horizontal:
							TitleFont.Angle = 0f;
							break;
						case AxisTextOrientation.Rotated270:
							TitleFont.Angle = -90f;
							break;
						case AxisTextOrientation.Stacked:
							TitleFont.IsVertical = true;
							break;
						}
					}
					titleLabel = new TextLabelShape(TitleFont, PointF.Empty, string.Empty);
				}
				titleLabel.TextValue = GetTitleText();
				if (titleLabel.Style != TitleFont)
				{
					titleLabel.Style = TitleFont;
				}
				return titleLabel;
			}
		}

		/// <summary>
		/// Measured against the whole output region, so wrapping is bounded by the full output
		/// size. An empty title measures as zero.
		/// </summary>
		protected SizeF MeasureTitle(IRenderContext2 context)
		{
			if (!string.IsNullOrEmpty(GetTitleText()))
			{
				TitleLabel.Style.ExternalBounds = context.OutputRegion.Size;
				return context.MeasureText(TitleLabel).Bounds.Size;
			}
			return SizeF.Empty;
		}

		/// <summary>
		/// A vertical axis with a non-vertical title anchors it BottomRight, 100 past the axis end,
		/// in a box as wide as the axis. Any other title is centred halfway along the axis, in the
		/// band that starts at offset. The box is swapped for turned text so wrapping follows the
		/// reading direction.
		/// </summary>
		protected void DrawTitle(Viewport3D viewport, float offset)
		{
			string text = GetTitleText();
			titleBounds = RectangleF.Empty;
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			TextLabelShape label = TitleLabel;
			if (IsVertical && !VerticalTitle)
			{
				label.Style.Anchor = TextAnchor.BottomRight;
				label.AnchorPoint = new PointF(WorldX1 + WorldWidth + 100f, 0f);
				label.Style.ExternalBounds = new SizeF(width, titleHeight + 100f);
			}
			else
			{
				label.Style.Anchor = TextAnchor.Center;
				label.AnchorPoint = new PointF(WorldX1 + WorldWidth / 2f, offset + titleExtent / 2f);
				if (IsVertical)
				{
					if (Math.Abs(TitleFont.Angle) > 0f || fontAngle == AxisTextOrientation.Stacked)
					{
						label.Style.ExternalBounds = new SizeF(titleExtent, WorldWidth);
					}
					else
					{
						label.Style.ExternalBounds = new SizeF(WorldWidth, titleExtent);
					}
				}
				else if (TitleFont.Angle < 0f)
				{
					label.Style.ExternalBounds = new SizeF(titleExtent, WorldWidth);
				}
				else
				{
					label.Style.ExternalBounds = new SizeF(WorldWidth, titleExtent);
				}
			}
			if (fontAngle == AxisTextOrientation.Stacked)
			{
				// Stacked titles show one character per line.
				label.TextValue = string.Join("\n", text.ToCharArray().Select((char ch) => ch.ToString()).ToArray());
				label.Style.LineAlignment = ToLineAlignment(label.Style.Alignment);
			}
			else if (fontAngle == AxisTextOrientation.Horizontal)
			{
				label.Style.LineAlignment = ToLineAlignment(label.Style.Alignment);
			}
			if (!IsVertical && label.Style.Angle != 0f)
			{
				label.Style.LineAlignment = ToLineAlignment(label.Style.Alignment);
			}
			viewport.Draw(label);
			StoreTitleBounds(label, offset, viewport);
		}

		/// <summary>
		/// Turns text alignment into line alignment, swapping Near and Far; Center and unknown
		/// values map to Center.
		/// </summary>
		private StringLineAlignmentEx ToLineAlignment(StringAlignmentEx alignment)
		{
			switch (alignment)
			{
			case StringAlignmentEx.Center:
				return StringLineAlignmentEx.Center;
			case StringAlignmentEx.Far:
				return StringLineAlignmentEx.Near;
			case StringAlignmentEx.Near:
				return StringLineAlignmentEx.Far;
			default:
				return StringLineAlignmentEx.Center;
			}
		}

		/// <summary>
		/// Stores the drawn title's screen box for Draw. Corners 0 and 2 of the measured text give
		/// its box, which is then clipped to the title area transformed from its external bounds at
		/// offset. For non-centred text it is moved to the aligned end of that area and padded by
		/// 40. Nothing is stored when the measured bounds have fewer than four points.
		/// </summary>
		private void StoreTitleBounds(TextLabelShape label, float offset, Viewport3D viewport)
		{
			PointF[] anchor = viewport.TransformPoints(new PointF[1] { label.AnchorPoint });
			TextLayout2 layout = viewport.MeasureTextEx(label.TextValue, anchor[0], label.Style);
			if (layout.TextBounds == null || layout.TextBounds.Length < 4)
			{
				return;
			}
			PointF[] textBounds = layout.TextBounds;
			PointF topLeft = textBounds[0];
			PointF bottomRight = textBounds[2];
			RectangleHelper.ConvertToLTRB(ref topLeft, ref bottomRight);
			titleBounds = RectangleF.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
			SizeF externalBounds = label.Style.ExternalBounds;
			PointF[] areaPoints = viewport.TransformPoints(new PointF[2]
			{
				new PointF(0f, offset),
				new PointF(externalBounds.Width, offset + externalBounds.Height)
			});
			topLeft = areaPoints[0];
			bottomRight = areaPoints[1];
			RectangleHelper.ConvertToLTRB(ref topLeft, ref bottomRight);
			RectangleF area = RectangleF.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
			if (LabelsPosition == ElementsPosition.Left || LabelsPosition == ElementsPosition.Right)
			{
				if (titleBounds.Height > area.Width && (double)label.Style.Angle == 0.0)
				{
					titleBounds.Height = area.Width;
					titleBounds.Y = area.Y + area.Height - area.Width;
				}
				else if (titleBounds.Width > area.Height && ((double)label.Style.Angle == 90.0 || (double)label.Style.Angle == -90.0))
				{
					titleBounds.Width = area.Height;
					if (LabelsPosition == ElementsPosition.Left)
					{
						titleBounds.X = area.X + area.Width - area.Height;
					}
					if (LabelsPosition == ElementsPosition.Right)
					{
						titleBounds.X = area.X;
					}
				}
			}
			if (titleBounds.Width > area.Width && (LabelsPosition == ElementsPosition.Top || LabelsPosition == ElementsPosition.Bottom))
			{
				titleBounds.Width = area.Width;
				titleBounds.X = area.X;
			}
			if (label.Style.Alignment != StringAlignmentEx.Center)
			{
				PointF location = PointF.Empty;
				if (LabelsPosition == ElementsPosition.Left || LabelsPosition == ElementsPosition.Right)
				{
					if (LabelsPosition == ElementsPosition.Left)
					{
						area.X = area.X + area.Width - titleBounds.Width;
					}
					if ((double)label.Style.Angle == 90.0 || (double)label.Style.Angle == -90.0)
					{
						if (label.Style.Alignment == StringAlignmentEx.Near ^ ((double)label.Style.Angle == -90.0))
						{
							location = new PointF(area.X, area.Y + area.Height - area.Width);
						}
						else if (label.Style.Alignment == StringAlignmentEx.Far ^ ((double)label.Style.Angle == -90.0))
						{
							location = new PointF(area.X, area.Y + area.Height - titleBounds.Height);
						}
					}
					else if (label.Style.Alignment == StringAlignmentEx.Near)
					{
						location = new PointF(area.X, area.Y + area.Height - titleBounds.Height);
					}
					else if (label.Style.Alignment == StringAlignmentEx.Far)
					{
						location = new PointF(area.X, area.Y + area.Height - area.Width);
					}
				}
				if (LabelsPosition == ElementsPosition.Top || LabelsPosition == ElementsPosition.Bottom)
				{
					if ((double)label.Style.Angle == 90.0 || (double)label.Style.Angle == -90.0)
					{
						if (label.Style.Alignment == StringAlignmentEx.Near ^ ((double)label.Style.Angle == -90.0))
						{
							location = new PointF(area.X, titleBounds.Y);
						}
						else
						{
							location = new PointF(area.X + area.Width - titleBounds.Width, titleBounds.Y);
						}
					}
					else if (label.Style.Alignment == StringAlignmentEx.Near)
					{
						location = new PointF(area.X, titleBounds.Y);
					}
					else
					{
						location = new PointF(area.X + area.Width - titleBounds.Width, titleBounds.Y);
					}
				}
				titleBounds = new RectangleF(location.X, location.Y, titleBounds.Width, titleBounds.Height);
			}
			titleBounds.Inflate(40f, 40f);
		}

		/// <summary>
		/// Also sets labelLineHeight. The result is the largest label width (vertical axes) or
		/// height, doubled for staggering, plus one line per group level. Example: labels 200 high,
		/// staggered, 2 levels with a line height of 200 give 400 + 400 = 800.
		/// </summary>
		private float MeasureLabels(IRenderContext2 context)
		{
			if (MajorTickMark.Step <= 0.0 || labelsGap <= 0 || ActiveLabelFont == null)
			{
				return 0f;
			}
			TextLabelShape label = new TextLabelShape(ActiveLabelFont, PointF.Empty, " ");
			label.Style.Anchor = LabelAnchor;
			labelLineHeight = context.MeasureText(label).Bounds.Height;
			bool stagger = IsStaggerLabels && (double)ActiveLabelFont.Angle == 0.0;
			float extent = 0f;
			foreach (string text in Labels.Values)
			{
				label.TextValue = text;
				RectangleF bounds = context.MeasureText(label).Bounds;
				extent = Math.Max(extent, IsVertical ? bounds.Width : bounds.Height);
			}
			if (stagger)
			{
				extent *= 2f;
			}
			return extent + labelLineHeight * (float)LevelCount;
		}

		private void DrawLabels(Viewport3D viewport, float offset)
		{
			if (MajorTickMark.Step <= 0.0 || labelsGap <= 0 || ActiveLabelFont == null)
			{
				return;
			}
			// The same font object as ActiveLabelFont, so the anchor and alignment set here stay
			// on it.
			TextFont style = ActiveLabelFont;
			style.Anchor = LabelAnchor;
			style.Alignment = LabelAlignment;
			TextLabelShape label = new TextLabelShape(style, PointF.Empty, string.Empty);
			double step = MajorTickMark.Step;
			bool descending = false;
			if (Min > Max)
			{
				step = 0.0 - step;
				descending = true;
			}
			bool stagger = (IsStaggerLabels || labelLayout == AxisLabelLayout.Staggered) && ActiveLabelFont.Angle == 0f;
			GetFirstTick(MajorTickMark, out var value, out var index);
			bool checkOverlap = false;
			float boundsWidth;
			float boundsHeight;
			RectangleF labelRect = RectangleF.Empty;
			if (IsVertical)
			{
				boundsWidth = labelsExtent - (float)LevelCount * labelLineHeight;
				// Each label gets the distance between consecutive ticks, but at least one line;
				// vertical labels are checked for overlap.
				boundsHeight = Math.Abs(ToWorldCoordinate(value) - ToWorldCoordinate(value + step));
				boundsHeight = Math.Max(boundsHeight, labelLineHeight);
				checkOverlap = true;
				labelRect.Size = new SizeF(labelLineHeight, boundsWidth);
			}
			else if (labelLayout == AxisLabelLayout.Angled)
			{
				boundsHeight = labelsExtent - (float)LevelCount * labelLineHeight;
				boundsHeight = Math.Max(boundsHeight, labelLineHeight);
				boundsWidth = boundsHeight;
				labelRect.Size = new SizeF(boundsWidth, boundsHeight);
			}
			else
			{
				// The world width of one major step, which is one label cell.
				float cellWidth = Math.Abs(ToWorldFromValue(Min + step) - ToWorldFromValue(Min));
				if (labelLayout == AxisLabelLayout.Default)
				{
					boundsWidth = cellWidth;
				}
				else if (labelLayout == AxisLabelLayout.Staggered)
				{
					boundsWidth = cellWidth * 2f;
				}
				else
				{
					boundsWidth = Math.Max(cellWidth, labelLineHeight);
					checkOverlap = true;
				}
				// Staggered reserves one more line for the lower row.
				boundsHeight = labelsExtent - (float)(LevelCount + ((labelLayout == AxisLabelLayout.Staggered) ? 1 : 0)) * labelLineHeight;
				labelRect.Size = new SizeF(labelLineHeight, boundsHeight);
			}
			label.Style.ExternalBounds = new SizeF(boundsWidth, boundsHeight);
			// MeasureLabels doubled the extent for staggering, so half of it moves every second
			// label into the second row.
			float staggerOffset = labelsExtent / 2f;
			bool shifted = false;
			// The baseline is the far edge of the label area, below which the group rows are
			// drawn.
			LabelGroupTracker groups = new LabelGroupTracker(this, viewport, labelLineHeight, offset + labelsExtent);
			labelBounds.Clear();
			RectangleF lastRect = RectangleF.Empty;
			while ((!descending && value <= Max) || (descending && value >= Max))
			{
				if (Labels.Contains(index))
				{
					PointF anchor = new PointF(ToWorldCoordinate(value), offset);
					if (stagger)
					{
						anchor.Y += (shifted ? staggerOffset : 0f);
						shifted = !shifted;
					}
					labelRect.Location = anchor;
					// Under overlap checking, a label whose box meets the last drawn one is
					// skipped. Its tick still feeds the group tracker.
					if (!checkOverlap || !lastRect.IntersectsWith(labelRect))
					{
						label.AnchorPoint = anchor;
						label.TextValue = (string)Labels[index];
						label.Style.VerticalLabelAxis = IsVertical;
						if (labelsFontAngle == AxisLabelOrientation.Stacked)
						{
							label.TextValue = string.Join("\n", label.TextValue.ToCharArray().Select((char ch) => ch.ToString()).ToArray());
						}
						if (labelsFontAngle == AxisLabelOrientation.Rotated90)
						{
							label.Style.Angle = 90f;
							if (!IsVertical && labelWidths != null)
							{
								// Rotated90 text on a horizontal axis is moved down by its
								// unrotated width, so it lies within the label area.
								label.AnchorPoint = new PointF(label.AnchorPoint.X, label.AnchorPoint.Y + labelWidths[label.TextValue]);
							}
						}
						else if (labelsFontAngle == AxisLabelOrientation.Rotated270)
						{
							label.Style.Angle = -90f;
						}
						viewport.Draw(label);
						AddLabelBounds(label, viewport);
						lastRect = labelRect;
					}
					// The tick value is cast to a point index, which is how the tracker and
					// GetPointBounds address points.
					groups.ProcessNextPoint((int)value);
				}
				index++;
				value = NextTickValue(value, index, step);
			}
			groups.CloseLastGroup();
		}

		/// <summary>
		/// Saves the drawn label's screen box for Draw, padded by 20 on each side. For side anchors
		/// the box is shifted by 20 and joined with a copy one box-width further away from the
		/// anchor side. Labels whose measured bounds have fewer than four points are skipped.
		/// </summary>
		private void AddLabelBounds(TextLabelShape label, Viewport3D viewport)
		{
			PointF anchor = viewport.TransformPoints(new PointF[1] { label.AnchorPoint })[0];
			TextLayout2 layout = viewport.MeasureTextEx(label.TextValue, anchor, label.Style);
			PointF[] textBounds = layout.TextBounds;
			if (layout.TextBounds == null || layout.TextBounds.Length < 4)
			{
				return;
			}
			PointF topLeft = textBounds[0];
			PointF bottomRight = textBounds[2];
			RectangleHelper.ConvertToLTRB(ref topLeft, ref bottomRight);
			float margin = 20f;
			RectangleF bounds = RectangleF.FromLTRB(topLeft.X - margin, topLeft.Y, bottomRight.X + margin, bottomRight.Y);
			if (label.Style.Anchor == TextAnchor.MiddleRight || label.Style.Anchor == TextAnchor.MiddleLeft)
			{
				bounds = RectangleF.FromLTRB(topLeft.X - margin, topLeft.Y, bottomRight.X - margin, bottomRight.Y);
				float x = ((label.Style.Anchor == TextAnchor.MiddleRight) ? (bounds.X - bounds.Width) : (bounds.X + bounds.Width));
				bounds = RectangleF.Union(new RectangleF(x, bounds.Y, bounds.Width, bounds.Height), bounds);
			}
			labelBounds.Add(bounds);
		}

		/// <summary>
		/// Example with Min 1 and step 2.5: with no TickOffset the phase is 1.5, the index is
		/// ceil(-1.5 / 2.5) = 0 and the first tick is 2.5. With TickOffset 0.5 the first tick is
		/// 1.5. A step of 0 or less returns a value past Max, so ascending tick loops draw nothing.
		/// </summary>
		internal void GetFirstTick(AxisTickSettings tick, out double first, out int index)
		{
			index = 0;
			if (ActualMin <= Min && tick.Step > 0.0)
			{
				double phase = GetTickPhase(ActualMin, tick.Step);
				index = (int)Math.Ceiling((Min - ActualMin - phase) / tick.Step);
				first = ActualMin + phase + (double)index * tick.Step;
			}
			else
			{
				first = ((Max > Min) ? (Max + 1.0) : (Min + 1.0));
			}
		}

		/// <summary>
		/// With no TickOffset the phase is the distance from start up to the next multiple of step,
		/// so ticks land on multiples of step. IEEERemainder can be negative, hence the shift into
		/// [0, step). Logarithmic axes always get 0.
		/// </summary>
		internal double GetTickPhase(double start, double step)
		{
			double phase = 0.0;
			if (step > 0.0)
			{
				phase = (double.IsNaN(TickOffset) ? (0.0 - start) : TickOffset);
				phase = Math.IEEERemainder(phase, step);
				if (phase < 0.0)
				{
					phase += step;
				}
			}
			if (this is LogarithmicAxis)
			{
				return 0.0;
			}
			return phase;
		}

		/// <summary>
		/// Cross doubles the tick length. Ticks that reach inward (outward on Opposite axes) start
		/// one TickLength back. A wall weight lengthens ticks across the wall. Only ascending
		/// ranges are walked. Major ticks use NextTickValue with their index; minor ticks use the
		/// rounded AdvanceTickValue.
		/// </summary>
		private void DrawTicks(Viewport3D viewport, AxisTickSettings tick, float offset)
		{
			if (!tick.IsVisible)
			{
				return;
			}
			Polygon3D polygon = new Polygon3D(tick.Line, PointF.Empty, PointF.Empty);
			float length = tick.TickLength;
			if (tick.TickStyle == TickStyle.Cross)
			{
				length += tick.TickLength;
			}
			if ((!Opposite && (tick.TickStyle & TickStyle.Inside) != 0) || (Opposite && (tick.TickStyle & TickStyle.Outside) != 0))
			{
				offset -= tick.TickLength;
			}
			if (AdjacentWallWeight > 0f)
			{
				length += AdjacentWallWeight;
				offset -= AdjacentWallWeight;
			}
			GetFirstTick(tick, out var value, out var index);
			bool isMajor = tick == MajorTickMark;
			while (value <= Max)
			{
				// Rounded to whole world units so ticks line up with the pixel grid.
				float x = (float)Math.Round(ToWorldFromValue(value));
				polygon.Points[0] = new PointF(x, offset);
				polygon.Points[1] = new PointF(x, offset + length);
				viewport.Draw(polygon);
				value = (isMajor ? NextTickValue(value, index, tick.Step) : AdvanceTickValue(value, tick.Step));
				index++;
			}
		}

		/// <summary>
		/// Label positions go through this hook so derived axes can place labels apart from the
		/// plain value mapping.
		/// </summary>
		protected virtual float ToWorldCoordinate(double value)
		{
			return ToWorldFromValue(value);
		}

		/// <summary>
		/// A null or empty result means no title is measured or drawn.
		/// </summary>
		protected virtual string GetTitleText()
		{
			return title;
		}

		/// <summary>
		/// Inverts ToWorldFromValue without clamping or Reversed. Both coordinates use this axis's
		/// start and scale. With worldScale 0 the division gives infinity or NaN.
		/// </summary>
		public PointF TransformDeviceToUser(PointF point)
		{
			return new PointF((float)((point.X - WorldStart) / worldScale + Min), (float)((point.Y - WorldStart) / worldScale + Min));
		}
	}
}
