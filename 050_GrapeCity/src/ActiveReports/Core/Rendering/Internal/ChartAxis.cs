/*
 * Lays out and draws one chart axis: its line with an optional arrow, its major and minor ticks,
 * its tick labels, its brackets for multi-level category groups and its title. It also maps data
 * values onto a world-coordinate span along the axis. A secondary axis is built with another
 * ChartAxis as its parent. It registers itself in that axis's childAxes, takes over its direction
 * and owner scene, and can take its Min, Max and world span from it. Calls are expected in this
 * order: Prepare picks the label side and measures the axis thickness into Width; SetMaxExtent and
 * LayoutLabels then fit the labels into the space given; Layout fixes WorldStart, WorldEnd and the
 * scale; Draw comes last. Label texts are built once per Prepare into labelCache and are shared by
 * measuring, layout and drawing. Draw records the screen bounds of the line, labels and title, and
 * reports them in pixels when it is given a measure context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Rendering.Components.DV;
#nullable disable

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class ChartAxis : ChartComponent, IDeviceToUserTransform
	{
		#region Fields

		/// <summary>
		/// Upper limit for the NTicks setter. For example, 250 is stored as 100 and -3 is stored as
		/// 0.
		/// </summary>
		private const int MAX_NTICKS = 100;
		public const string DEF_LABEL_FORMAT = "{0}";
		/// <summary>
		/// When IsDerived is set and there is a placement axis, ActualMin and ActualMax return that
		/// axis's limits instead of the stored Value.
		/// </summary>
		private DerivedValue minValue = new DerivedValue(false, 0);
		private DerivedValue maxValue = new DerivedValue(false, 0);
		private string titleValue = string.Empty;
		private TextStyle2 titleFont = new TextStyle2();
		private Pen2 axisPen = new Pen2();
		private ArrowType arrowType = ArrowType.Triangle;
		protected AxisTickSettings MajorTickSpec = new AxisTickSettings();
		protected AxisTickSettings MinorTickSpec = new AxisTickSettings();
		protected TextStyle2 labelFont;
		/// <summary>
		/// Untouched clone of the font assigned through LabelFont. Prepare clones it again into
		/// labelFont, because LayoutLabels and DrawLabels change labelFont's Angle, Anchor and
		/// Alignment. Each pass therefore starts from the assigned settings.
		/// </summary>
		private TextStyle2 labelFontTemplate;
		/// <summary>
		/// NaN means GetTickPhase aligns ticks to multiples of the step measured from zero. Any
		/// other value is used as an explicit phase.
		/// </summary>
		private double tickOffset = double.NaN;
		private int labelsGap = 1;
		protected readonly ChartScene3D owner;
		private bool axisInside;
		private string labelFormat = ChartAxis.DEF_LABEL_FORMAT;
		private int tickCount = 8;
		/// <summary>
		/// Parent axis of a secondary axis. It is null on a primary axis, and that is exactly what
		/// IsPrimary tests.
		/// </summary>
		private readonly ChartAxis placementAxis;
		private bool verticalTitle;
		private double placementLocation;
		private double placementLength;
		/// <summary>
		/// Fraction of the plot width or height. DrawAxisLine moves the line by this fraction when
		/// IsAxisPositioned is true.
		/// </summary>
		private double position = double.NaN;
		private bool interlaced;
		private bool staggerLabels;
		private AxisLabelLayout labelLayout;
		private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AutoScaleType autoScale;
		protected GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection Direction;
		internal AxisList childAxes;
		private bool axisPositioned;
		protected double HoleBase;
		private bool reversed;
		private GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisTextOrientation fontAngle;
		private GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation labelsFontAngle;
		/// <summary>
		/// Measured width of each distinct label text, filled by LayoutLabels. DrawLabels reads it
		/// to push Rotated90 labels down by their own length.
		/// </summary>
		private Dictionary<string, float> labelWidths = null;
		private bool hasMargins;
		private ICategoryLabelFormatter labelProvider;
		/// <summary>
		/// Direction across the axis, in which labels and title are stacked. A secondary axis
		/// always reads its parent's value through AxisExtentVector.
		/// </summary>
		private GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d axisExtentVector = -GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtY;
		private GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d axisOriginOrt = -GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtY;
		/// <summary>
		/// Two device-space corners of the axis line box, inflated by 20 units. Draw converts them
		/// to pixels for the measure context.
		/// </summary>
		private readonly PointF[] axisLineBounds = new PointF[2] { PointF.Empty, PointF.Empty };
		/// <summary>
		/// Device-space boxes of the labels drawn in the last DrawLabels pass. The list is cleared
		/// at the start of each pass.
		/// </summary>
		private readonly List<RectangleF> labelBounds = new List<RectangleF>();
		private RectangleF titleBounds = RectangleF.Empty;
		private ElementsPosition labelsPosition = ElementsPosition.Bottom;
		private float adjacentWallWeight = 0f;
		/// <summary>
		/// Total thickness across the axis: line weight, tick overhang, labels, a gap and the
		/// title. MeasureExtent builds it, and SetMaxExtent and LayoutLabels trim or grow it.
		/// </summary>
		private float width;
		/// <summary>
		/// Thickness of the label band, including one row of labelHeight for each category group
		/// level.
		/// </summary>
		private float labelsExtent;
		private float titleExtent;
		/// <summary>
		/// Title height kept at the far end of a vertical axis whose title is not vertical. Layout
		/// subtracts it from WorldEnd.
		/// </summary>
		private float titleHeight;
		/// <summary>
		/// World coordinates of the two axis ends. Together with worldScale they map data values
		/// linearly onto the axis.
		/// </summary>
		protected float WorldStart;
		protected float WorldEnd;
		/// <summary>
		/// Set by the three-argument Layout. AxisOffset uses it to move an Opposite axis to the far
		/// side of the plot.
		/// </summary>
		private float oppositeOffset;

		/// <summary>
		/// World units per data unit, computed by UpdateWorldScale. It is 0 when the data range is
		/// empty or not finite.
		/// </summary>
		protected double worldScale;
		private float labelHeight;
		private TextLabel titleLabel;
		/// <summary>
		/// Shifts the whole axis across its direction. Opposite mirrors the side for labels, tick
		/// overhang and the label plane.
		/// </summary>
		public float Offset = 0;
		public bool Opposite = false;
		#endregion

		#region Ictor

		/// <summary>
		/// A ChartAxis parent makes this a secondary axis that copies the parent's direction and
		/// owner, and joins its childAxes list, which is created on first use. Any other parent is
		/// cast to ChartScene3D. If that cast fails, owner stays null.
		/// </summary>
		public ChartAxis(ChartComponent parent, AxisDirection axisDirection)
		{
			ChartAxis axis = parent as ChartAxis;
			if (axis != null)
			{
				Direction = axis.Direction;
				placementAxis = axis;
				if (axis.childAxes == null)
				{
					axis.childAxes = new AxisList();
				}
				axis.childAxes.Add(this);
				owner = axis.owner;
			}
			else
			{
				owner = parent as ChartScene3D;
				Direction = axisDirection;
			}
		}
		#endregion

		#region Members

		protected internal ChartModel ChartDefinition
		{
			get
			{
				return owner.Chart;
			}
		}

		public ICategoryLabelFormatter LabelProvider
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
		/// Reports false whenever the label provider has group levels. Multi-level category axes
		/// are therefore never shifted by Position.
		/// </summary>
		public bool IsAxisPositioned
		{
			get
			{
				return axisPositioned && LabelLevelCount == 0;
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
		/// The derived branch only runs for secondary axes. On a primary axis the IsMinDerived
		/// setter refuses true, so the stored value is returned. Assigning a value clears the
		/// derived flag.
		/// </summary>
		public virtual double ActualMin
		{
			get
			{
				if (minValue.IsDerived)
				{
					if (placementAxis != null)
					{
						return placementAxis.Min;
					}
				}
				return minValue.Value;
			}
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
					if (placementAxis != null)
					{
						return placementAxis.Max;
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

		public double Min
		{
			get
			{
				return ActualMin;
			}
		}

		public double Max
		{
			get
			{
				return ActualMax;
			}
		}

		/// <summary>
		/// Setting true without a placement axis throws ArgumentException. Setting false is always
		/// accepted.
		/// </summary>
		public bool IsMinDerived
		{
			get
			{
				return minValue.IsDerived;
			}
			set
			{
				if (value)
				{
					if (placementAxis == null)
					{
						throw new ArgumentException("PlacementAxis is not specified");
					}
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
				if (value)
				{
					if (placementAxis == null)
					{
						throw new ArgumentException("PlacementAxis is not specified");
					}
				}
				maxValue.IsDerived = value;
			}
		}

		/// <summary>
		/// Clamps HoleBase into the axis range, whichever way the range runs, and turns NaN into 0.
		/// Example: Min 10, Max 0, HoleBase 15 gives Math.Max(15,0)=15, then Math.Min(15,10)=10.
		/// Example: Min 0, Max 100, HoleBase -5 gives 0.
		/// </summary>
		public virtual double HoleValue
		{
			get
			{
				double retVal = double.IsNaN(HoleBase) ? 0 : Min < Max ? Math.Min(Math.Max(HoleBase, Min), Max) : Math.Min(Math.Max(HoleBase, Max), Min);
				return retVal;
			}
			set
			{
				HoleBase = value;
			}
		}

		public bool IsPrimary
		{
			get
			{
				return placementAxis == null;
			}
		}

		/// <summary>
		/// Depends on labelsPosition, which Prepare sets from the screen direction of the axis.
		/// Before Prepare it reports the default, Bottom, which counts as not vertical.
		/// </summary>
		public bool IsVertical
		{
			get
			{
				return labelsPosition == ElementsPosition.Left || labelsPosition == ElementsPosition.Right;
			}
		}

		/// <summary>
		/// Gets or sets an angle of at which the axis title is drawn. 
		/// </summary>
		public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisTextOrientation FontAngle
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


		/// <summary>
		/// Gets or sets an angle of the labels of axis.
		/// </summary>
		public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation LabelsFontAngle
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
				return titleValue;
			}
			set
			{
				titleValue = value;
			}
		}

		public TextStyle2 TitleFont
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
				return MajorTickSpec;
			}
			set
			{
				MajorTickSpec = value;
			}
		}

		public AxisTickSettings MinorTick
		{
			get
			{
				return MinorTickSpec;
			}
			set
			{
				MinorTickSpec = value;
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
				return axisPen;
			}
			set
			{
				axisPen = value;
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
		public TextStyle2 LabelFont
		{
			get
			{
				return labelFont;
			}
			set
			{
				// Keeps a clone as the template that Prepare restores, so later changes to the
				// label font by layout do not leak into the next pass.
				labelFontTemplate = value == null ? null : (TextStyle2)value.Clone();
				labelFont = value;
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

		public bool IsAxisInside
		{
			get
			{
				// A secondary axis follows its primary axis here. Its own axisInside field has no
				// effect.
				if (!IsPrimary)
				{
					return PlacementAxis.IsAxisInside;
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

		public ChartAxis PlacementAxis
		{
			get
			{
				return placementAxis;
			}
		}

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
		/// A secondary axis with a NaN location falls back to the parent's Min. A primary axis
		/// returns PlacementLocation as it is. The backing field starts at 0, not NaN.
		/// </summary>
		public double ActualPlacementStart
		{
			get
			{
				return !double.IsNaN(PlacementLocation) || placementAxis == null ? PlacementLocation : placementAxis.Min;
			}
		}

		/// <summary>
		/// Equals start plus length. For example, location 2 with length 3 gives 5. A secondary
		/// axis with a NaN length uses the parent's Max instead.
		/// </summary>
		public double ActualPlacementEnd
		{
			get
			{
				return !double.IsNaN(PlacementLength) || placementAxis == null ? ActualPlacementStart + PlacementLength : placementAxis.Max;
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

		public float WorldWidth
		{
			get
			{
				return WorldX2 - WorldX1;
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

		public int NTicks
		{
			get
			{
				return tickCount;
			}
			set
			{
				// Stores the value clamped to the range 0 to MAX_NTICKS.
				tickCount = Math.Min(MAX_NTICKS, Math.Max(0, value));
			}
		}

		/// <summary>
		/// The base class reports an empty point range. Overriding types can supply real category
		/// ranges.
		/// </summary>
		public virtual void GetPointsRange(out int startPointIndex, out int pointCount)
		{
			startPointIndex = pointCount = 0;
		}

		/// <summary>
		/// The base class reports zero bounds. LabelGroupPainter.DrawGroup reads these bounds for
		/// the ends of its brackets.
		/// </summary>
		public virtual void GetPointBounds(int pointIndex, out float startX, out float endX)
		{
			startX = endX = 0;
		}

		public virtual float CellWidth
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Unit world vector along the axis direction. A direction other than X, Y or Z yields
		/// Zero.
		/// </summary>
		public GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d AxisWorldVector
		{
			get
			{
				GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d retVal;
				switch (Direction)
				{
					case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.X:
						retVal = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtX;
						break;
					case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.Y:
						retVal = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtY;
						break;
					case GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.Z:
						retVal = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.OrtZ;
						break;
					default:
						retVal = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d.Zero;
						break;
				}
				return retVal;
			}
		}

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection AxisDirection
		{
			get
			{
				return Direction;
			}
		}

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d AxisExtentVector
		{
			get
			{
				// A secondary axis always returns its parent's vector. Assigning the value on a
				// secondary axis has no visible effect.
				return placementAxis == null ? axisExtentVector : placementAxis.AxisExtentVector;
			}
			set
			{
				axisExtentVector = value;
			}
		}

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.Vector3d AxisOriginOrt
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

		public float Width
		{
			get
			{
				return width;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Produces the label text for the tick with the given index and value. LabelTexts drops
		/// null and empty results.
		/// </summary>
		protected abstract string FormatLabel(int index, double val);

		public override void Prepare(ChartMeasureDevice device)
		{
			// Restores the label font from the template before measuring, undoing the angles and
			// anchors set in the previous layout pass.
			if (labelFontTemplate != null)
			{
				labelFont = (TextStyle2)labelFontTemplate.Clone();
			}
			// A secondary axis takes its world span from the parent's value-to-world mapping. The
			// parent must already be laid out for these ends to be meaningful.
			if (placementAxis != null)
			{
				WorldStart = placementAxis.ToWorldFromValue(ActualPlacementStart);
				WorldEnd = placementAxis.ToWorldFromValue(ActualPlacementEnd);
			}
			// Clearing the cache makes LabelTexts rebuild from the current Min, Max, step and gap.
			labelCache = null;
			// Projects unit points of the plane spanned by the axis and its extent vector. This
			// shows how the axis and the side of its labels look on screen.
			device.SetPlane(Vector3d.Zero, AxisWorldVector, AxisExtentVector);
			PointF[] @base = new PointF[3]
			{
				new PointF(0f, 0f),
				new PointF(1f, 0f),
				new PointF(0f, 1f)
			};
			@base = device.TransformPoints(@base);
			// vector is the axis direction as seen on screen. vector2 combines the screen image of
			// the extent direction with the perpendicular ortogonal, and its sign tells which side
			// of the axis the labels fall on.
			PointVector vector = (PointVector)@base[1] - (PointVector)@base[0];
			PointVector ortogonal = !vector;
			PointVector vector2 = ((PointVector)@base[2] - (PointVector)@base[0]) * ortogonal * ortogonal;
			// An axis that runs mostly vertically on screen puts labels Left or Right, and
			// Opposite flips that choice through XOR. Example: vector2.X of -3 gives Left, or
			// Right when Opposite is set. A mostly horizontal axis uses the sign of vector2.Y to
			// choose Bottom or Top.
			if (Math.Abs(vector.Y) > Math.Abs(vector.X))
			{
				labelsPosition = vector2.X < 0f ^ Opposite ? ElementsPosition.Left : ElementsPosition.Right;
			}
			else
			{
				labelsPosition = vector2.Y > 0f ? ElementsPosition.Bottom : ElementsPosition.Top;
			}
			// Hidden axes, and scenes that hide walls and axes, skip measuring. Width then keeps
			// whatever value it had before.
			if (Visible && !owner.HideWallsAndAxes)
			{
				MeasureExtent(device);
			}
		}

		/// <summary>
		/// Shrinks the title and label extents so that the axis fits into the extent passed.
		/// </summary>
		public void SetMaxExtent(float maxExtent)
		{
			//nothing to do here, maxExtent too big
			if (maxExtent > Width)
				return;

			// Shrinks the title first, to a quarter of the allowed extent. Example: Width 1000,
			// maxExtent 800, titleExtent 300 gives spaceAvailable 300-200=100, so titleExtent
			// becomes 200 and width becomes 900.
			float spaceAvailable = titleExtent - maxExtent * 0.25f;//margin Value
			if (spaceAvailable > 0)
			{
				titleExtent -= spaceAvailable;
				width -= spaceAvailable;
			}

			//axis extent needs to be reduced
			float reduceExtent = Width - maxExtent;
			if (reduceExtent > 0)
			{
				// The labels can give up at most their own extent. If the labels are thinner than
				// the excess, Width stays above maxExtent.
				reduceExtent = Math.Min(reduceExtent, labelsExtent);
				labelsExtent -= reduceExtent;
				width -= reduceExtent;
			}
		}

		public void LayoutLabels(ChartMeasureDevice device, float axisLength, float maxExtent)
		{
			// Uses the same guards as MeasureLabels: without a positive step, gap, font and at
			// least one label there is nothing to lay out.
			if (MajorTickSpec.Step <= 0)
				return;
			if (labelsGap <= 0)
				return;
			if (labelFont == null)
				return;
			if (LabelTexts.Count == 0)
				return;

			// Measures a single space at angle 0 to get the height of one text line. Later
			// thresholds are expressed as multiples of that height.
			labelFont.Angle = 0f;
			TextLabel labelText = new TextLabel(labelFont, PointF.Empty, " ");
			labelText.Style.Anchor = LabelAnchor;
			labelHeight = device.MeasureText(labelText).Bounds.Height;
			// plainLabelsExtent leaves out the group-level rows. maxExtent is then reduced to the
			// room left for plain labels. Example: Width 1500, labelsExtent 600, one level and
			// labelHeight 200 give plain 400 and room 1200-(1500-400)=100.
			float plainLabelsExtent = labelsExtent - labelHeight * LabelLevelCount;
			maxExtent -= Width - plainLabelsExtent;
			//too little space for labels with orthogonal strings
			if (maxExtent < labelHeight * 3)
			{
				float actualOffset = maxExtent - plainLabelsExtent;
				labelsExtent += actualOffset;
				width += actualOffset;
				return;
			}
			float availableLength = axisLength;
			RectangleF bounds = owner.PlotBounds;

			float leftMargin = bounds.Left;
			// Leaves a margin of 0.99/(Max-Min) of the length at each end. Example: Max-Min 9 and
			// length 9000 give a margin of 990, leaving 7020 for the labels.
			if (HasMargins)
			{
				float numberLabel = (float)(Max - Min);
				float margin = (0.99f / numberLabel) * availableLength;

				leftMargin += margin;
				availableLength -= (margin * 2);
			}

			// Space along the axis for each label, counting only the labels that LabelTexts keeps.
			float labelSpacing = availableLength / LabelTexts.Count;

			float maxHeight = 0;

			// Auto starts at Default and can move up through Staggered, Angled and Rotated. Angled
			// starts at Angled and can still become Rotated. The other orientations are fixed by
			// the user.
			switch (labelsFontAngle)
			{
				case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Auto:

					labelLayout = AxisLabelLayout.Default;
					break;
				case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Angled:
					labelLayout = AxisLabelLayout.Angled;
					break;
				default:

					labelLayout = AxisLabelLayout.SetByUser;
					break;
			}

			// Both distances grow with the font size. For size 10 they are 250 and 160 units.
			float minStaggerDistance = labelText.Style.Font.Size * 1.25f * 20f;
			float minAngledDistance = labelText.Style.Font.Size * 0.8f * 20f;

			float? rotatedWidth = null;
			labelWidths = new Dictionary<string, float>();
			// Each label can push the layout one stage further. Example with spacing 1000 and font
			// size 10: a label 800 wide gives 800+250 ≥ 1000, so Staggered. Since 800+160 is less
			// than 2000, it stays Staggered. Reaching Rotated stops the loop, so the widths of
			// later labels are not recorded.
			foreach (string label in LabelTexts.Values)
			{
				labelText.TextValue = label;
				RectangleF textBounds = device.MeasureText(labelText).Bounds;

				// A duplicate text keeps the width measured first.
				if (!labelWidths.ContainsKey(labelText.TextValue))
					labelWidths.Add(labelText.TextValue, textBounds.Width);

				if (labelLayout == AxisLabelLayout.Default && textBounds.Width + minStaggerDistance >= labelSpacing)
					labelLayout = AxisLabelLayout.Staggered;
				if (labelLayout == AxisLabelLayout.Staggered && textBounds.Width + minAngledDistance >= labelSpacing * 2)
					labelLayout = AxisLabelLayout.Angled;

				if (labelLayout == AxisLabelLayout.Angled)
				{
					if (!rotatedWidth.HasValue)
					{
						// The rotated width is computed once, from a square whose side is
						// minAngledDistance turned by -45 degrees. It does not depend on any label
						// text.
						System.Drawing.RectangleF rotatedTextBounds = TextContentRangeExtensions.RotatedBounds(minAngledDistance, minAngledDistance, -45f);
						rotatedWidth = rotatedTextBounds.Width;
					}
					if (rotatedWidth.Value >= labelSpacing)
					{
						labelLayout = AxisLabelLayout.Rotated;
						break;
					}
				}

				maxHeight = Math.Max(maxHeight, (float)textBounds.Height);
			}

			// A user-fixed orientation sets its angle on the shared labelFont, measures the
			// resulting height, grows the band and returns without the automatic layout below.
			if (labelsFontAngle != GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Auto && labelsFontAngle != GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Angled)
			{
				if (LabelsPosition == ElementsPosition.Bottom)
					labelText.Style.Alignment = StringAlignmentEx.Far;
				switch (labelsFontAngle)
				{
					case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Horizontal:
						labelFont.Angle = labelText.Style.Angle = 0;
						break;
					case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Rotated270:
						labelFont.Angle = labelText.Style.Angle = -90;
						break;
					case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Rotated90:
						labelFont.Angle = labelText.Style.Angle = 90;
						break;
					case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Stacked:
						labelFont.Angle = labelText.Style.Angle = 0;
						break;
				}

				// Vertical text is measured again at its real angle, because the label height now
				// depends on the text length.
				if (labelsFontAngle == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Rotated270 || labelsFontAngle == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Rotated90)
				{
					maxHeight = 0;
					foreach (string label in LabelTexts.Values)
					{
						labelText.TextValue = label;
						RectangleF textBounds = device.MeasureText(labelText).Bounds;
						maxHeight = Math.Max(maxHeight, (float)textBounds.Height);
					}
				}
				else if (labelsFontAngle == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Stacked)
				{
					// Stacked text puts one character on each line. The height is the longest
					// label length times the line height, for example 6 characters × 200 = 1200.
					maxHeight = 0;
					int maxLenght = 0;
					foreach (string label in LabelTexts.Values)
						maxLenght = Math.Max(maxLenght, label.Length);
					maxHeight = Math.Max(maxHeight, maxLenght * labelHeight);
				}

				// The band grows only up to maxExtent and never shrinks here. Stored widths are
				// capped to the new band, so the Rotated90 shift in DrawLabels stays inside it.
				var actualOffset = Math.Min(maxHeight, maxExtent) - plainLabelsExtent;
				if (actualOffset > 0)
				{
					labelsExtent += actualOffset;
					labelWidths = ReduceTickVaues(labelWidths, labelsExtent);
					width += actualOffset;
				}
				return;
			}

			// Short labels that are neither Angled nor Rotated get a band fitted exactly to the
			// tallest label, which may shrink it. Staggered labels take one extra row.
			if (maxHeight <= labelHeight * 3 && labelLayout != AxisLabelLayout.Rotated && labelLayout != AxisLabelLayout.Angled)
			{
				float actualOffset = (maxHeight - plainLabelsExtent);
				labelsExtent += actualOffset;
				if (labelLayout == AxisLabelLayout.Staggered)
					labelsExtent += labelHeight;
				width += actualOffset;
				return;
			}

			if (LabelsPosition == ElementsPosition.Bottom)
				labelText.Style.Alignment = StringAlignmentEx.Far;

			if (labelLayout == AxisLabelLayout.Angled)
			{
				// Measures at -45 degrees. labelWidth comes from the first label only.
				labelFont.Angle = labelText.Style.Angle = -45;
				maxHeight = 0;
				float? labelWidth = null;
				foreach (string label in LabelTexts.Values)
				{
					labelText.TextValue = label;
					RectangleF textbounds = device.MeasureText(labelText).Bounds;
					maxHeight = Math.Max(maxHeight, (float)textbounds.Height);
					if (!labelWidth.HasValue)
					{
						labelWidth = textbounds.Width;
					}
				}
				// Switches to Rotated when the first angled label is wider than the plot's left
				// margin. In Auto mode it also switches when angled labels are taller than three
				// lines and the spacing is at least 2.2 line heights. Example: labelHeight 200
				// needs a spacing of at least 440.
				if (labelWidth.HasValue && labelWidth.Value > leftMargin || (labelsFontAngle == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Auto && maxHeight > labelHeight * 3 && Math.Floor(labelSpacing / labelHeight - 0.2f) > 1))
				{
					labelLayout = AxisLabelLayout.Rotated;
				}
				else
					labelHeight = maxHeight;
			}
			if (labelLayout == AxisLabelLayout.Rotated)
			{
				labelFont.Angle = labelText.Style.Angle = -90;
				Rectangle outputRegion = device.OutputRegion;
				// Swaps the output region's width and height while measuring at -90 degrees, so
				// the text wraps against the rotated region. The region is restored afterwards.
				device.OutputRegion = new Rectangle(0, 0, outputRegion.Height, outputRegion.Width);
				maxHeight = 0;
				foreach (string label in LabelTexts.Values)
				{
					labelText.TextValue = label;
					RectangleF textBounds = device.MeasureText(labelText).Bounds;
					maxHeight = Math.Max(maxHeight, (float)textBounds.Height);
				}
				device.OutputRegion = outputRegion;
			}

			// As in the other branches, the band grows only up to maxExtent, and only when it was
			// too small.
			float actOffset = (Math.Min(maxHeight, maxExtent) - plainLabelsExtent);
			if (actOffset > 0)
			{
				labelsExtent += actOffset;
				width += actOffset;
			}
		}

		/// <summary>
		/// Returns a new dictionary with the same keys and every width capped at maxValue.
		/// </summary>
		private static Dictionary<string, float> ReduceTickVaues(Dictionary<string, float> tickValues, float maxValue)
		{
			return tickValues.ToDictionary(key => key.Key, v => Math.Min(maxValue, v.Value));
		}

		public void Layout(float x1, float x2, float y2)
		{
			// Stores the far-side distance that AxisOffset uses for an Opposite axis, then
			// performs the normal layout.
			oppositeOffset = y2;
			Layout(x1, x2);
		}

		public void Layout(float x1, float x2)
		{
			WorldStart = x1;
			// A vertical axis with a title that is not vertical keeps titleHeight at its end.
			// DrawTitle anchors that title just past WorldX1 + WorldWidth.
			if (IsVertical && !VerticalTitle)
			{
				WorldEnd = x2 - titleHeight;
			}
			else
			{
				WorldEnd = x2;
			}
			// The scale must be recomputed whenever the ends or the Min/Max change, or
			// ToWorldFromValue maps with stale values.
			UpdateWorldScale();
		}

		public ElementsPosition LabelsPosition
		{
			get { return labelsPosition; }
		}

		/// <summary>
		/// Rotated labels on a horizontal axis align to Far below the axis and Near above it. Other
		/// labels align Far on the left side, Near on the right side, and Center otherwise.
		/// </summary>
		private StringAlignmentEx LabelAlignment
		{
			get
			{
				if (labelFont != null && labelFont.Angle != 0 && !IsVertical)
				{
					if (LabelsPosition == ElementsPosition.Bottom)
						return StringAlignmentEx.Far;
					else
						return StringAlignmentEx.Near;
				}
				else
				{
					if (LabelsPosition == ElementsPosition.Left)
						return StringAlignmentEx.Far;
					else if (LabelsPosition == ElementsPosition.Right)
						return StringAlignmentEx.Near;
					else
						return StringAlignmentEx.Center;
				}
			}
		}

		/// <summary>
		/// Anchors each label on the side that faces the axis, such as TopMiddle for labels below
		/// it. Rotated labels on a horizontal axis use the middle of their side edge. Angled labels
		/// always hang from their top-right corner.
		/// </summary>
		private TextAnchor LabelAnchor
		{
			get
			{
				if (labelLayout == AxisLabelLayout.Angled)
					return TextAnchor.TopRight;

				if ((labelFont == null || labelFont.Angle == 0) || IsVertical)
				{
					if (labelsPosition == ElementsPosition.Top)
						return TextAnchor.BottomMiddle;
					else if (labelsPosition == ElementsPosition.Right)
						return TextAnchor.MiddleLeft;
					else if (labelsPosition == ElementsPosition.Bottom)
						return TextAnchor.TopMiddle;
					else
						return TextAnchor.MiddleRight;
				}
				else
				{
					if (labelsPosition == ElementsPosition.Bottom)
						return TextAnchor.MiddleRight;
					else
						return TextAnchor.MiddleLeft;
				}
			}
		}

		/// <summary>
		/// Converts a dimension measured in data scale to the world scale. 
		/// </summary>
		/// <param name="val">Coordinate on the axis, measured in data scale.</param>
		public virtual float ToWorldFromValue(double val)
		{
			return ToWorldFromValue(val, true);
		}

		/// <summary>
		/// Converts a dimension measured in data scale to the world scale. 
		/// </summary>
		/// <param name="val">Coordinate on the axis, measured in data scale.</param>
		/// <param name="isClipped">if true limit the val value to the range of minimum and maximum values of the axis</param>
		public virtual float ToWorldFromValue(double val, bool isClipped)
		{
			// Clamping works for both directions of the range. Example: Min 0, Max 10, WorldStart
			// 1000, WorldEnd 3000 give a scale of 200. A value of 12 is clamped to 10 and maps to
			// 3000, or to 1000 when Reversed. Unclipped, 12 maps to 3400.
			if (isClipped)
			{
				if (Min > Max)
				{
					val = Math.Max(Max, Math.Min(Min, val));
				}
				else
				{
					val = Math.Min(Math.Max(val, Min), Max);
				}
			}

			float d = (float)((val - Min) * worldScale);
			if (!Reversed)
				return WorldStart + d;
			return WorldEnd - d;
		}

		protected virtual void UpdateWorldScale()
		{
			// Example: Max 10, Min 0 and a world span of 2000 give 200. When Max equals Min, or
			// any value is infinite or NaN, the scale is 0 and every value maps to WorldStart, or
			// to WorldEnd when Reversed.
			double d = Max - Min;
			if (double.IsInfinity(d) || double.IsNaN(d))
				d = 0;
			if (d != 0)
				d = (WorldEnd - WorldStart) / d;
			if (double.IsInfinity(d) || double.IsNaN(d))
				d = 0;
			worldScale = d;
		}

		private void MeasureExtent(ChartMeasureDevice device)
		{
			width = 0;
			// The label band is always measured. An axis drawn inside the plot keeps width 0, so
			// it takes no space beside the plot.
			labelsExtent = MeasureLabels(device);

			if (!IsAxisInside)
			{
				if (axisPen != null)
					width += axisPen.Weight;

				SizeF titleSize = MeasureTitle(device);
				titleExtent = IsVertical ? titleSize.Width : titleSize.Height;

				// A horizontal title beside a vertical axis shares space with the labels, so only
				// the larger of the two counts. Otherwise labels, a fixed gap of 100 and the title
				// are stacked. Example: pen 10, overhang 60, labels 400 and title 300 give 870.
				if (IsVertical && !VerticalTitle)
				{
					titleHeight = titleSize.Height;

					width += TickOverhang();
					width += Math.Max(labelsExtent, titleExtent);
				}
				else
				{
					width += TickOverhang();
					width += labelsExtent;
					width += 100;
					width += titleExtent;
				}
			}
		}

		/// <summary>
		/// Returns the largest length among ticks that stick out of the plot. It is negated for
		/// Opposite axes, so offsets move toward the other side.
		/// </summary>
		protected float TickOverhang()
		{
			float retVal = 0;
			if (MajorTickSpec != null)
				if ((MajorTickSpec.TickStyle & TickStyle.Outside) != 0)
					retVal = Math.Max(retVal, MajorTickSpec.TickLength);

			if (MinorTickSpec != null)
				if ((MinorTickSpec.TickStyle & TickStyle.Outside) != 0)
					retVal = Math.Max(retVal, MinorTickSpec.TickLength);
			return Opposite ? -retVal : retVal;
		}

		public override void Draw(Graphics3DBase device, IChartMeasureContext measurementsContext)
		{
			// A primary axis outside the plot starts past the adjacent wall, so its line is not
			// drawn over the wall.
			float offset = AxisOffset;
			if (!IsAxisInside && IsPrimary)
			{
				offset += AdjacentWallWeight;
			}
			DrawAxisParts(device, ref offset);

			if (measurementsContext == null)
				return;

			//Limits to component are measured in pixels, but parts coordinates are given in twips.
			Func<RectangleF, float, float, RectangleF> horizontalTwipsToPx = (r, tpp, tpp2) =>
				new RectangleF(r.X / tpp, r.Y / tpp2, r.Width / tpp, r.Height / tpp2);


			float TwipsPerPixelX = measurementsContext.TwipsPerPixelX;
			float TwipsPerPixelY = measurementsContext.TwipsPerPixelY;

			// Bar and dot plot charts report the X and Y axes under swapped part ids. Directions
			// other than X and Y report nothing.
			bool isBarChart = ChartDefinition != null && (ChartDefinition.Type == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType.Bar || ChartDefinition.Type == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType.DotPlot);

			//Initialize chart part IDs to measure, depending on coordinate axis
			ChartParts topOrLeftId, middleId, bottomOrRightId;
			if (AxisDirection == AxisDirection.Y)
			{
				topOrLeftId = isBarChart ? ChartParts.PartWallLeft : ChartParts.PartWallBottom;
				middleId = isBarChart ? ChartParts.PartWallLeftMajorGridLines : ChartParts.PartWallBottomMajorGridLines;
				bottomOrRightId = isBarChart ? ChartParts.PartWallLeftMinorGridLines : ChartParts.PartWallBottomMinorGridLines;
			}
			else if (AxisDirection == AxisDirection.X)
			{
				topOrLeftId = isBarChart ? ChartParts.PartWallBottom : ChartParts.PartWallLeft;
				middleId = isBarChart ? ChartParts.PartWallBottomMajorGridLines : ChartParts.PartWallLeftMajorGridLines;
				bottomOrRightId = isBarChart ? ChartParts.PartWallBottomMinorGridLines : ChartParts.PartWallLeftMinorGridLines;
			}
			else
				return;

			//Measure axis line
			List<float> lineWorldLimits = new List<float>(4);
			// Converts the inflated line box to pixels. Each part's instance number is the count
			// of that part already in the context.
			lineWorldLimits.Add(axisLineBounds[0].X / TwipsPerPixelX);
			lineWorldLimits.Add(axisLineBounds[0].Y / TwipsPerPixelY);
			lineWorldLimits.Add(axisLineBounds[1].X / TwipsPerPixelX);
			lineWorldLimits.Add(axisLineBounds[1].Y / TwipsPerPixelY);
			int instance = measurementsContext.GetCountPartsChart(topOrLeftId);
			measurementsContext.AddMeasure(new ChartPartArea(topOrLeftId, lineWorldLimits, instance));

			//Measure major and minor regions
			IList<RectangleF> minorStrips = new List<RectangleF>(labelBounds.Count);
			foreach (RectangleF item in labelBounds)
				minorStrips.Add(horizontalTwipsToPx(item, TwipsPerPixelX, TwipsPerPixelY));

			instance = measurementsContext.GetCountPartsChart(middleId);
			measurementsContext.AddMeasure(new ChartPartArea(middleId, minorStrips, instance));

			instance = measurementsContext.GetCountPartsChart(bottomOrRightId);
			measurementsContext.AddMeasure(new ChartPartArea(bottomOrRightId, horizontalTwipsToPx(titleBounds, TwipsPerPixelX, TwipsPerPixelY), instance));
		}

		protected void DrawAxisParts(Graphics3DBase device, ref float offset)
		{
			if (!Visible)
			{
				return;
			}
			// The order matters. The line advances offset by its weight, ticks start from that
			// point, and then the tick overhang is added. Vertical axes also step a further 40
			// units outward, mirrored for Opposite.
			DrawAxisLine(device, ref offset);
			DrawTicks(device, MinorTickSpec, offset);
			DrawTicks(device, MajorTickSpec, offset);
			offset += TickOverhang();

			if (IsVertical)
			{
				offset += 20f * (Opposite ? -2 : 2);
			}
			// Labels and title are drawn in a separate plane, restored afterwards. Its origin is
			// the current offset and its second axis runs away from the axis on screen. offset
			// restarts at 0 there, followed by labels, a gap of 100 and then the title, matching
			// MeasureExtent.
			using (new Graphics3DBase.StateScope(device))
			{
				Vector3d origin = device.PlaneOrigin + device.PlaneAxisY * offset;
				Vector3d labelAxis = GetLabelPlaneVector(device);
				if (Opposite)
				{
					labelAxis = new Vector3d(-labelAxis.X, labelAxis.Y, labelAxis.Z);
				}
				device.SetPlane(origin, device.PlaneAxisX, labelAxis);
				offset = 0f;
				DrawLabels(device, offset);
				offset += labelsExtent;
				offset += 100f;
				DrawTitle(device, offset);
			}
		}

		private Vector3d GetLabelPlaneVector(Graphics3DBase device)
		{
			Vector3d result = Vector3d.Zero;
			// An orthogonal projection keeps the plane's own second axis.
			if (device.Projection == ProjectionType.Orthogonal)
			{
				result = device.PlaneAxisY;
			}
			else
			{
				using (new Graphics3DBase.StateScope(device))
				{
					// A perspective projection tries 31 directions in the X-Z plane, from -90 to
					// +90 degrees in 6-degree steps. It keeps the direction whose unit step moves
					// least along the axis on screen, so labels do not drift along the axis. If no
					// candidate moves less than 1000, the result stays Zero.
					float minDistance = 1000f;
					double angleStep = Math.PI / 30.0;
					double angle = -1.5707963267948966;
					while (angle <= 1.5707963267948966)
					{
						Vector3d candidate = new Vector3d((float)(-Math.Cos(angle)), 0f, (float)Math.Sin(angle));
						PointF[] points = new PointF[2]
						{
							new PointF(0f, 0f),
							new PointF(0f, 1f)
						};
						device.SetPlane(device.PlaneOrigin, device.PlaneAxisX, candidate);
						points = device.TransformPoints(points);
						float distance;
						if (IsVertical)
						{
							distance = points[1].Y - points[0].Y;
						}
						else
						{
							distance = points[1].X - points[0].X;
						}
						distance = Math.Abs(distance);
						if (distance < minDistance)
						{
							result = candidate;
							minDistance = distance;
						}
						angle += angleStep;
					}
				}
				PointF[] unitPoints = new PointF[3]
				{
					new PointF(0f, 0f),
					new PointF(1f, 0f),
					new PointF(0f, 1f)
				};
				PointF[] @base = device.TransformPoints(unitPoints);
				device.SetPlane(device.PlaneOrigin, device.PlaneAxisX, result);
				PointF[] base2 = device.TransformPoints(unitPoints);
				PointVector vector2 = (PointVector)@base[2] - (PointVector)@base[0];
				PointVector vector3 = (PointVector)base2[2] - (PointVector)base2[0];
				PointVector ortogonal = !((PointVector)base2[1] - (PointVector)base2[0]);
				// Scales the chosen direction so one unit has screen length 1, as in the original
				// plane. The sign is flipped when the chosen direction points to the opposite side
				// of the axis from the original second axis, which keeps labels on the same side.
				float scale = (vector3.Length > 0f) ? (1f / vector3.Length) : 1f;
				if ((vector2 * ortogonal) * (vector3 * ortogonal) < 0f)
				{
					scale = -scale;
				}
				result *= scale;
			}
			return result;
		}

		private float AxisOffset
		{
			get
			{
				// Example: oppositeOffset 5000 and Offset 200 give -5200 for an Opposite axis. A
				// normal axis uses 200.
				return Opposite ? (0 - oppositeOffset) - Offset : Offset;
			}
		}

		protected void DrawAxisLine(Graphics3DBase device, ref float offset)
		{

			// With no pen or an invisible pen, nothing is drawn and offset does not change.
			if (axisPen == null || axisPen.Style == LineStyle.None)
				return;

			// Half the weight, rounded down, is added before drawing and the rest after. Offset
			// therefore advances by the full weight, for example 7 and then 8 for weight 15.
			offset += (float)Math.Floor(axisPen.Weight / 2);

			if (IsAxisPositioned)
			{
				if (IsVertical)
				{
					// The line is moved back by Position times the plot size: the width for a
					// vertical axis, the height otherwise.
					offset -= (float)Position * (float)owner.PlotBounds.Width;
				}
				else
				{
					offset -= (float)Position * owner.PlotBounds.Height;
				}
			}

			// Arrow size: 0 without an arrow, 60 for pens up to 20 wide, and otherwise three times
			// the weight. Example: weight 30 gives height 90, xOffset 36 and arrowWidth 135.
			float arrowHeight;
			if (ArrowType == ArrowType.None)
			{
				arrowHeight = 0;
			}
			else if (axisPen.Weight <= 20)
			{
				arrowHeight = 60;
			}
			else
			{
				arrowHeight = Math.Max(axisPen.Weight, 2) * 3;
			}
			float xOffset = arrowHeight * 0.4f;
			float arrowWidth = arrowHeight * 1.5f;

			// The line runs past WorldEnd to the arrow tip, so the triangle sits on its end.
			Polyline3D line = new Polyline3D(axisPen, new PointF(WorldStart, offset), new PointF(WorldEnd + xOffset + arrowWidth, offset));
			device.Draw(line);

			UpdateAxisLineBounds(offset, xOffset, arrowWidth, device);
			if (ArrowType != ArrowType.None)
			{
				PointF[] points = new PointF[3]
				{
				new PointF(WorldEnd + xOffset, offset + arrowHeight / 2f),
				new PointF(WorldEnd + xOffset + arrowWidth, offset),
				new PointF(WorldEnd + xOffset, offset - arrowHeight / 2f)
				};
				switch (ArrowType)
				{
					case ArrowType.Triangle:
						device.FillPolygon(new ChartBackdrop(axisPen.Color), points);
						break;
					case ArrowType.Lines:
						device.DrawPolygon(new Pen2(axisPen.Color, 1), points, false);
						break;
				}
			}

			offset += axisPen.Weight - (float)Math.Floor(axisPen.Weight / 2);
		}

		private void UpdateAxisLineBounds(float y, float xOffset, float arrowWidth, Graphics3DBase device)
		{
			// Builds a normalised box around the line in device space, inflated by 20 units. If
			// ConvertToLTRB reordered the points, the corners are stored as left-bottom and
			// right-top, so the pair keeps the line's screen direction.
			PointF[] points = device.TransformPoints(new PointF[2]
			{
				new PointF(WorldStart, y),
				new PointF(WorldEnd + xOffset + arrowWidth, y)
			});
			PointF start = points[0];
			PointF end = points[1];
			PointF originalStart = start;
			PointF originalEnd = end;
			RectangleGeometry.ConvertToLTRB(ref start, ref end);
			bool sameOrder = originalStart == start && originalEnd == end;
			RectangleF bounds = RectangleF.FromLTRB(start.X, start.Y, end.X, end.Y);
			bounds.Inflate(20, 20);
			axisLineBounds[0] = (axisLineBounds[1] = PointF.Empty);
			if (sameOrder)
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

		private TextLabel TitleLabel
		{
			get
			{
				// The label and its angle are set up on first access only. Later changes to
				// fontAngle or VerticalTitle do not change the angle. Auto turns the text -90
				// degrees on the left, 90 degrees on the right and 0 elsewhere.
				if (titleLabel == null)
				{
					if (VerticalTitle)
					{
						switch (fontAngle)
						{
							case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisTextOrientation.Auto:
								TitleFont.Angle = LabelsPosition == ElementsPosition.Left ? -90 : LabelsPosition == ElementsPosition.Right ? 90 : 0;
								break;
							case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisTextOrientation.Rotated90:
								TitleFont.Angle = 90;
								break;
							case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisTextOrientation.Horizontal:
								TitleFont.Angle = 0;
								break;
							case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisTextOrientation.Rotated270:
								TitleFont.Angle = -90;
								break;
							case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisTextOrientation.Stacked:
								TitleFont.IsVertical = true;
								break;
						}
					}
					titleLabel = new TextLabel(TitleFont, PointF.Empty, string.Empty);
				}
				// The text is refreshed on every access, and the style is re-pointed if TitleFont
				// was replaced after creation.
				titleLabel.TextValue = GetTitleText();

				if (!ReferenceEquals(titleLabel.Style, TitleFont))
				{
					titleLabel.Style = TitleFont;
				}
				return titleLabel;
			}
		}

		protected SizeF MeasureTitle(ChartMeasureDevice device)
		{
			string title = GetTitleText();
			// An empty title reserves no space. The wrap bounds are the whole output region.
			if (!string.IsNullOrEmpty(title))
			{
				TitleLabel.Style.ExternalBounds = device.OutputRegion.Size;
				return device.MeasureText(TitleLabel).Bounds.Size;
			}
			return SizeF.Empty;
		}

		protected void DrawTitle(Graphics3DBase device, float offset)
		{
			string title = GetTitleText();
			// Reset first, so an empty title reports an empty box to Draw.
			titleBounds = RectangleF.Empty;
			if (!string.IsNullOrEmpty(title))
			{
				TextLabel label = TitleLabel;
				// A horizontal title beside a vertical axis is anchored bottom-right, just past
				// the axis end, in the space Layout reserved with titleHeight.
				if (IsVertical && !VerticalTitle)
				{
					label.Style.Anchor = TextAnchor.BottomRight;
					label.AnchorPoint = new PointF(WorldX1 + WorldWidth + 100, 0);
					label.Style.ExternalBounds = new SizeF(Width, titleHeight + 100);
				}
				else
				{
					// Other titles are centred along the axis and across the title band. The wrap
					// box is swapped to height by width when the text is rotated or stacked.
					label.Style.Anchor = TextAnchor.Center;
					label.AnchorPoint = new PointF(WorldX1 + WorldWidth / 2, offset + titleExtent / 2);
					if (IsVertical)
					{
						if (Math.Abs(TitleFont.Angle) > 0 | fontAngle == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisTextOrientation.Stacked)
							label.Style.ExternalBounds = new SizeF(titleExtent, WorldWidth);
						else
							label.Style.ExternalBounds = new SizeF(WorldWidth, titleExtent);
					}
					else if (TitleFont.Angle < 0)
						label.Style.ExternalBounds = new SizeF(titleExtent, WorldWidth);
					else
						label.Style.ExternalBounds = new SizeF(WorldWidth, titleExtent);
				}

				if (fontAngle == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisTextOrientation.Stacked)
				{
					// Stacked titles put one character on each line, so "Sales" becomes
					// "S\na\nl\ne\ns".
					label.TextValue = string.Join("\n", title.ToCharArray().Select(ch => ch.ToString()).ToArray());
					label.Style.LineAlignment = ToLineAlignment(label.Style.Alignment);
				}
				else if (fontAngle == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisTextOrientation.Horizontal)
					label.Style.LineAlignment = ToLineAlignment(label.Style.Alignment);

				if (!IsVertical && label.Style.Angle != 0)
					label.Style.LineAlignment = ToLineAlignment(label.Style.Alignment);

				device.Draw(label);
				UpdateTitleBounds(label, offset, device);
			}
		}

		/// <summary>
		/// Maps horizontal alignment to the mirrored line alignment: Near becomes Far, Far becomes
		/// Near, and anything else becomes Center.
		/// </summary>
		private StringLineAlignmentEx ToLineAlignment(StringAlignmentEx alignment)
		{
			switch (alignment)
			{
				case StringAlignmentEx.Near:
					return StringLineAlignmentEx.Far;
				case StringAlignmentEx.Center:
					return StringLineAlignmentEx.Center;
				case StringAlignmentEx.Far:
					return StringLineAlignmentEx.Near;
				default:
					return StringLineAlignmentEx.Center;
			}
		}

		private void UpdateTitleBounds(TextLabel label, float offset, Graphics3DBase device)
		{
			// Measures the drawn text in device space. If fewer than 4 corners come back,
			// titleBounds stays empty.
			PointF point = device.TransformPoints(new PointF[1] { label.AnchorPoint })[0];
			MeasuredText measured = device.MeasureTextEx(label.TextValue, point, label.Style);
			if (measured.TextBounds == null || measured.TextBounds.Length < 4)
				return;

			PointF[] textBounds = measured.TextBounds;
			PointF topLeft = textBounds[0];
			PointF bottomRight = textBounds[2];
			RectangleGeometry.ConvertToLTRB(ref topLeft, ref bottomRight);

			titleBounds = RectangleF.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
			SizeF externalBounds = label.Style.ExternalBounds;
			// titleArea is the device box of the title's wrap area at this offset. The measured
			// text box is clipped to it below.
			PointF[] points = device.TransformPoints(new PointF[2]
			{
				new PointF(0f, offset),
				new PointF(externalBounds.Width, offset + externalBounds.Height)
			});
			topLeft = points[0];
			bottomRight = points[1];
			RectangleGeometry.ConvertToLTRB(ref topLeft, ref bottomRight);
			RectangleF titleArea = RectangleF.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);

			if (LabelsPosition == ElementsPosition.Left || LabelsPosition == ElementsPosition.Right)
			{
				// On side axes, upright text taller than the area is cut to the area's width at
				// its bottom. Vertical text wider than the area is cut to its height and placed
				// against the plot side.
				if (titleBounds.Height > titleArea.Width && label.Style.Angle == 0)
				{
					titleBounds.Height = titleArea.Width;
					titleBounds.Y = titleArea.Y + titleArea.Height - titleArea.Width;
				}
				else if (titleBounds.Width > titleArea.Height)
				{
					if (label.Style.Angle == 90 || label.Style.Angle == -90)
					{
						titleBounds.Width = titleArea.Height;
						if (LabelsPosition == ElementsPosition.Left)
							titleBounds.X = titleArea.X + titleArea.Width - titleArea.Height;
						if (LabelsPosition == ElementsPosition.Right)
							titleBounds.X = titleArea.X;
					}
				}
			}
			if (titleBounds.Width > titleArea.Width)
			{
				if (LabelsPosition == ElementsPosition.Top || LabelsPosition == ElementsPosition.Bottom)
				{
					titleBounds.Width = titleArea.Width;
					titleBounds.X = titleArea.X;
				}
			}

			// For text that is not centred, the box is moved to the near or far end of the area.
			// With vertical text the XOR with -90 degrees swaps which end counts as near.
			if (label.Style.Alignment != StringAlignmentEx.Center)
			{
				PointF location = PointF.Empty;
				if (LabelsPosition == ElementsPosition.Left || LabelsPosition == ElementsPosition.Right)
				{
					if (LabelsPosition == ElementsPosition.Left)
						titleArea.X = titleArea.X + titleArea.Width - titleBounds.Width;

					if (label.Style.Angle == 90 || label.Style.Angle == -90)
					{
						if (label.Style.Alignment == StringAlignmentEx.Near ^ label.Style.Angle == -90)
							location = new PointF(titleArea.X, titleArea.Y + titleArea.Height - titleArea.Width);
						else if (label.Style.Alignment == StringAlignmentEx.Far ^ label.Style.Angle == -90)
							location = new PointF(titleArea.X, titleArea.Y + titleArea.Height - titleBounds.Height);
					}
					else
					{
						if (label.Style.Alignment == StringAlignmentEx.Near)
							location = new PointF(titleArea.X, titleArea.Y + titleArea.Height - titleBounds.Height);
						else if (label.Style.Alignment == StringAlignmentEx.Far)
							location = new PointF(titleArea.X, titleArea.Y + titleArea.Height - titleArea.Width);
					}
				}

				if (LabelsPosition == ElementsPosition.Top || LabelsPosition == ElementsPosition.Bottom)
				{
					if (label.Style.Angle == 90 || label.Style.Angle == -90)
					{
						if (label.Style.Alignment == StringAlignmentEx.Near ^ label.Style.Angle == -90)
							location = new PointF(titleArea.X, titleBounds.Y);
						else
							location = new PointF(titleArea.X + titleArea.Width - titleBounds.Width, titleBounds.Y);
					}
					else
					{
						if (label.Style.Alignment == StringAlignmentEx.Near)
							location = new PointF(titleArea.X, titleBounds.Y);
						else
							location = new PointF(titleArea.X + titleArea.Width - titleBounds.Width, titleBounds.Y);
					}
				}
				titleBounds = new RectangleF(location.X, location.Y, titleBounds.Width, titleBounds.Height);
			}
			// Pads the final box by 40 units on every side before it is reported.
			titleBounds.Inflate(40, 40);
		}

		private float MeasureLabels(ChartMeasureDevice device)
		{
			if (MajorTickSpec.Step <= 0 || labelsGap <= 0 || labelFont == null)
				return 0;

			TextLabel labelText = new TextLabel(labelFont, PointF.Empty, " ");
			labelText.Style.Anchor = LabelAnchor;
			labelHeight = device.MeasureText(labelText).Bounds.Height;
			// Staggering only applies to upright labels. It doubles the band, since every second
			// label sits one label further out.
			bool stagger = IsStaggerLabels && labelFont.Angle == 0;

			float maxSize = 0;
			foreach (string label in LabelTexts.Values)
			{
				labelText.TextValue = label;
				RectangleF textBounds = device.MeasureText(labelText).Bounds;
				maxSize = Math.Max(maxSize, (IsVertical) ? textBounds.Width : textBounds.Height);
			}

			if (stagger)
				maxSize *= 2.0f;

			// Example: tallest label 180, staggered, 2 group levels and labelHeight 200 give
			// 360+400=760.
			return maxSize + (labelHeight * LabelLevelCount);
		}

		private int LabelLevelCount
		{
			get
			{
				if (LabelProvider == null)
					return 0;
				return LabelProvider.LevelCount;
			}
		}

		private Hashtable labelCache;

		/// <summary>
		/// Maps each tick index to its text, keeping only every LabelsGap-th tick with non-empty
		/// text. Example: Min 0, Max 10, step 2 and gap 2 give ticks 0 to 5 and labels at indices
		/// 0, 2 and 4, for values 0, 4 and 8. The table is built lazily and cleared by Prepare.
		/// </summary>
		private IDictionary LabelTexts
		{
			get
			{
				if (labelCache == null)
				{
					labelCache = new Hashtable();
					if (MajorTickSpec.Step > 0)
					{
						if (labelsGap > 0)
						{
							double step = MajorTickSpec.Step;
							bool descending = false;
							// A descending axis walks with a negative step and stops once the
							// value drops below ActualMax.
							if (Min > Max)
							{
								step = 0 - step;
								descending = true;
							}
							int index = 0;
							double value = GetTickPhase(ActualMin, MajorTickSpec.Step) + ActualMin;
							while (((!descending && value <= ActualMax)) || (descending && value >= ActualMax))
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
					}
				}

				return labelCache;
			}
		}

		internal virtual double GetTickStep(int index, double step)
		{
			return step;
		}

		internal virtual double NextTickValue(double value, int index, double step)
		{
			return value + GetTickStep(index, step);
		}

		/// <summary>
		/// Rounding to 10 decimals stops fractional steps from collecting float error. For example,
		/// 0.1+0.2 gives 0.30000000000000004, which is stored as 0.3.
		/// </summary>
		internal virtual double AddRounded(double value, double step)
		{
			return Math.Round(value + step, 10);
		}

		internal virtual double AddTickStep(double value, double step)
		{
			return AddRounded(value, step);
		}

		private void DrawLabels(Graphics3DBase device, float offset)
		{
			if (MajorTickSpec.Step <= 0 || labelsGap <= 0 || labelFont == null)
				return;

			// Changes the shared labelFont directly, which is why Prepare restores it from the
			// template.
			TextStyle2 style = labelFont;
			style.Anchor = LabelAnchor;
			style.Alignment = LabelAlignment;
			TextLabel label = new TextLabel(style, PointF.Empty, string.Empty);
			double step = MajorTickSpec.Step;
			bool descending = false;
			if (Min > Max)
			{
				step = 0.0 - step;
				descending = true;
			}
			bool stagger = (IsStaggerLabels || labelLayout == AxisLabelLayout.Staggered) && labelFont.Angle == 0;
			GetFirstTick(MajorTickSpec, out double tickValue, out int tickIndex);
			bool checkOverlap = false;
			float newHeight;
			float newWidth;
			RectangleF textBounds = RectangleF.Empty;
			// Sets each label's wrap box and the box used for overlap tests. Vertical axes use one
			// tick spacing, but at least one line. Angled labels use a square sized to the band.
			// Default labels get one cell, staggered labels two cells, and rotated or user-fixed
			// labels a cell of at least one line with overlap checks.
			if (IsVertical)
			{
				newHeight = labelsExtent - LabelLevelCount * labelHeight;
				newWidth = Math.Abs(ToWorldPosition(tickValue) - ToWorldPosition(tickValue + step));
				newWidth = Math.Max(newWidth, labelHeight);
				checkOverlap = true;
				textBounds.Size = new SizeF(labelHeight, newHeight);
			}
			else if (labelLayout == AxisLabelLayout.Angled)
			{
				newWidth = labelsExtent - LabelLevelCount * labelHeight;
				newWidth = Math.Max(newWidth, labelHeight);
				newHeight = newWidth;
				textBounds.Size = new SizeF(newHeight, newWidth);
			}
			else
			{
				float cellWidth = Math.Abs(ToWorldFromValue(Min + step) - ToWorldFromValue(Min));
				if (labelLayout == AxisLabelLayout.Default)
				{
					newHeight = cellWidth;
				}
				else if (labelLayout == AxisLabelLayout.Staggered)
				{
					newHeight = (cellWidth * 2f);
				}
				else
				{
					newHeight = Math.Max(cellWidth, labelHeight);
					checkOverlap = true;
				}
				newWidth = labelsExtent - (LabelLevelCount + (labelLayout == AxisLabelLayout.Staggered ? 1 : 0)) * labelHeight;
				textBounds.Size = new SizeF(labelHeight, newWidth);
			}
			label.Style.ExternalBounds = new SizeF(newHeight, newWidth);
			float staggerOffset = labelsExtent / 2f;
			bool shifted = false;
			LabelGroupPainter groupPainter = new LabelGroupPainter(this, device, labelHeight, offset + labelsExtent);
			labelBounds.Clear();
			RectangleF oldBounds = RectangleF.Empty;
			// Labels are drawn only at ticks that LabelTexts kept. When checkOverlap is set, a
			// label whose box meets the last drawn label's box is skipped. Every kept tick still
			// goes to the group painter.
			while (((!descending && tickValue <= Max)) || (descending && tickValue >= Max))
			{
				if (LabelTexts.Contains(tickIndex))
				{
					PointF location = new PointF(ToWorldPosition(tickValue), offset);
					if (stagger)
					{
						// Staggered labels alternate between offset and half the band further out.
						location.Y += (shifted ? staggerOffset : 0);
						shifted = !shifted;
					}
					textBounds.Location = location;
					if (!checkOverlap || !oldBounds.IntersectsWith(textBounds))
					{
						label.AnchorPoint = location;
						label.TextValue = (string)LabelTexts[tickIndex];
						label.Style.VerticalLabelAxis = IsVertical;
						if (labelsFontAngle == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Stacked)
						{
							label.TextValue = string.Join("\n", label.TextValue.ToCharArray().Select(ch => ch.ToString()).ToArray());
						}
						if (labelsFontAngle == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Rotated90)
						{
							label.Style.Angle = 90;
							// Rotated90 text on a horizontal axis is anchored lower by its own
							// measured width, so its end lines up with the axis.
							if (!IsVertical && labelWidths != null)
								label.AnchorPoint = new PointF(label.AnchorPoint.X, label.AnchorPoint.Y + labelWidths[label.TextValue]);
						}
						else if (labelsFontAngle == GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.AxisLabelOrientation.Rotated270)
						{
							label.Style.Angle = -90;
						}
						device.Draw(label);
						AddLabelBounds(label, device);
						oldBounds = textBounds;
					}
					groupPainter.ProcessNextPoint((int)tickValue);
				}
				tickIndex++;
				tickValue = NextTickValue(tickValue, tickIndex, step);
			}
			groupPainter.CloseLastGroup();
		}

		private void AddLabelBounds(TextLabel label, Graphics3DBase device)
		{
			PointF point = device.TransformPoints(new PointF[1] { label.AnchorPoint })[0];
			MeasuredText measured = device.MeasureTextEx(label.TextValue, point, label.Style);

			PointF[] textBounds = measured.TextBounds;
			if (measured.TextBounds == null || measured.TextBounds.Length < 4)
				return;

			PointF topLeft = textBounds[0];
			PointF bottomRight = textBounds[2];
			RectangleGeometry.ConvertToLTRB(ref topLeft, ref bottomRight);
			float padding = 20f;
			// Adds 20 units of padding at each side. For side-anchored labels the box is joined
			// with a mirror of itself on the other side of the anchor, so the reported strip
			// covers both sides.
			RectangleF item = RectangleF.FromLTRB(topLeft.X - padding, topLeft.Y, bottomRight.X + padding, bottomRight.Y);
			if (label.Style.Anchor == TextAnchor.MiddleRight || label.Style.Anchor == TextAnchor.MiddleLeft)
			{
				item = RectangleF.FromLTRB(topLeft.X - padding, topLeft.Y, bottomRight.X - padding, bottomRight.Y);
				float mirroredX = label.Style.Anchor == TextAnchor.MiddleRight ? item.X - item.Width : item.X + item.Width;
				item = RectangleF.Union(new RectangleF(mirroredX, item.Y, item.Width, item.Height), item);
			}
			labelBounds.Add(item);
		}

		internal void GetFirstTick(AxisTickSettings tick, out double position, out int baseId)
		{
			baseId = 0;
			if (ActualMin <= Min && tick.Step > 0)
			{
				double phase = GetTickPhase(ActualMin, tick.Step);
				// Since Min returns ActualMin, baseId works out to 0 for any phase from 0 up to
				// the step, so the first tick is ActualMin plus the phase.
				baseId = (int)Math.Ceiling((Min - ActualMin - phase) / tick.Step);
				position = ActualMin + phase + baseId * tick.Step;
			}
			else
			{
				// Without a positive step, the start is set beyond Max, so callers' tick loops do
				// not run. Example: Min 0, Max 10 gives 11.
				position = (Max > Min) ? Max + 1.0 : (Min + 1.0);
			}
		}

		internal double GetTickPhase(double min, double step)
		{
			double result = 0.0;
			if (step > 0.0)
			{
				// Example: min 3, step 5 and a NaN TickOffset give IEEERemainder(-3,5)=2, so ticks
				// start at 5, a multiple of the step. Negative remainders are lifted by one step.
				// A ScaleAxis always gets phase 0 and ticks start at its minimum.
				result = (double.IsNaN(TickOffset) ? (-min) : TickOffset);
				result = Math.IEEERemainder(result, step);
				if (result < 0.0)
				{
					result += step;
				}
			}
			if (!(this is ScaleAxis))
			{
				return result;
			}
			return 0.0;
		}

		private void DrawTicks(Graphics3DBase device, AxisTickSettings tick, float offset)
		{
			if (tick.IsVisible)
			{
				var line = new Polyline3D(tick.Line, PointF.Empty, PointF.Empty);

				float length = tick.TickLength;
				// Cross ticks are twice as long. Inside ticks start one tick length back, as do
				// outside ticks on an Opposite axis, so they cross the line. A positive adjacent
				// wall weight extends ticks back through the wall.
				if (tick.TickStyle == TickStyle.Cross)
					length += tick.TickLength;
				if ((!Opposite && (tick.TickStyle & TickStyle.Inside) != 0) || (Opposite && (tick.TickStyle & TickStyle.Outside) != 0))
					offset -= tick.TickLength;
				if (AdjacentWallWeight > 0)
				{
					length += AdjacentWallWeight;
					offset -= AdjacentWallWeight;
				}

				double tickPosition;
				GetFirstTick(tick, out tickPosition, out int index);

				// Major ticks use NextTickValue, the same stepping LabelTexts uses, so labels line
				// up with them. Minor ticks use the rounded AddTickStep. X positions are rounded
				// to whole units.
				bool major = tick == MajorTickSpec;
				while (tickPosition <= Max)
				{
					float x = (float)Math.Round(ToWorldFromValue(tickPosition), 0);

					line.Points[0] = new PointF(x, offset);
					line.Points[1] = new PointF(x, offset + length);
					device.Draw(line);

					tickPosition = major ? NextTickValue(tickPosition, index, tick.Step) : AddTickStep(tickPosition, tick.Step);
					index++;
				}
			}
		}

		protected virtual float ToWorldPosition(double value)
		{
			return ToWorldFromValue(value);
		}

		protected virtual string GetTitleText()
		{
			return Title;
		}

		#endregion

		/// <summary>
		/// Inverts ToWorldFromValue for an axis that is not reversed, applying the same mapping to
		/// both coordinates. Example: WorldStart 1000, scale 200 and Min 0 turn 3000 into 10.
		/// </summary>
		public PointF TransformDeviceToUser(PointF devicePoints)
		{
			return new PointF((float)((devicePoints.X - WorldStart) / worldScale + Min),
				(float)((devicePoints.Y - WorldStart) / worldScale + Min));
		}
		/// <summary>
		/// Draws a bracket and a centred caption for each run of equal group texts at every
		/// category level. The rows sit between the plain labels and the outer edge of the label
		/// band. With no levels nothing is set up, and each method returns at once.
		/// </summary>
		private class LabelGroupPainter
		{
			private readonly ChartAxis axis;
			private readonly ICategoryLabelFormatter labelProvider;
			private readonly string[] groupTexts;
			private readonly int[] groupStarts;
			private Polyline3D bracketLine;
			private TextLabel groupLabel;
			private readonly float labelHeight;
			private readonly float bottomOffset;
			private readonly Graphics3DBase device;

			public LabelGroupPainter(ChartAxis axis, Graphics3DBase device, float labelFontHeight, float bottomOffset)
			{
				this.axis = axis;
				if (this.axis.LabelLevelCount == 0)
					return;

				labelProvider = axis.LabelProvider;
				this.device = device;
				labelHeight = labelFontHeight;
				this.bottomOffset = bottomOffset;
				groupTexts = new string[this.axis.LabelLevelCount];
				groupStarts = new int[this.axis.LabelLevelCount];

				for (int i = 0; i < this.axis.LabelLevelCount; i++)
				{
					groupTexts[i] = string.Empty;
					groupStarts[i] = int.MinValue;
				}
			}

			/// <summary>
			/// Level 0 is checked first. When its text is unchanged the loop stops, so deeper
			/// levels are left alone. A changed text closes the previous non-empty group at
			/// pointIndex - 1 and starts a new one. Example: level texts "A","A","B" at points 0, 1
			/// and 2 draw "A" over 0 to 1 at point 2.
			/// </summary>
			public void ProcessNextPoint(int pointIndex)
			{
				if (axis.LabelLevelCount == 0)
					return;

				for (int i = 0; i < axis.LabelLevelCount; i++)
				{
					string text = string.Empty;
					// Points beyond Max get empty text, which closes any open group.
					if (pointIndex <= (int)axis.Max)
						text = labelProvider.GetLabel(pointIndex, i + 1);
					if (groupTexts[i] == text)
						break;

					if (groupTexts[i] != string.Empty)
						DrawGroup(groupStarts[i], pointIndex - 1, bottomOffset - labelHeight * (axis.LabelLevelCount - i), groupTexts[i]);

					groupTexts[i] = text;
					groupStarts[i] = pointIndex;
				}
			}

			public void CloseLastGroup()
			{
				if (axis.LabelLevelCount == 0)
					return;

				// Feeds one point past Max, which flushes every open group.
				ProcessNextPoint((int)axis.Max + 1);
			}

			private void DrawGroup(double begin, double end, float y, string text)
			{
				// The bracket runs from the start of the first point to the end of the last one,
				// inset by the line weight. Its ends hook back by a quarter of the label height.
				float tickHeight = labelHeight / 4f;
				float twips = ChartStyleDefaults.CLINE_WEIGHT.ToTwips();

				axis.GetPointBounds((int)begin, out float x, out float _);
				axis.GetPointBounds((int)end, out float _, out float x2);
				float x3 = x + twips;
				float x4 = x2 - twips;

				float y2 = y + ChartStyleDefaults.CLINE_WEIGHT.ToTwips();
				Polyline3D bracket = BracketLine;
				bracket.Points = new PointF[4]
				{
					new PointF(x3, y2 - tickHeight),
					new PointF(x3, y2),
					new PointF(x4, y2),
					new PointF(x4, y2 - tickHeight)
				};
				device.Draw(bracket);

				TextLabel label = GroupLabel;
				TextStyle2 style = label.Style;
				style.Anchor = TextAnchor.Center;
				style.Alignment = StringAlignmentEx.Center;
				// Caption turns -90 degrees on the left side, 90 degrees on the right side, and 0
				// otherwise. It is centred on the bracket and wraps within the bracket length.
				style.Angle = axis.LabelsPosition == ElementsPosition.Left ? -90 : axis.LabelsPosition == ElementsPosition.Right ? 90 : 0;
				style.ExternalBounds = axis.IsVertical ? new SizeF(labelHeight, Math.Abs(x4 - x3)) : new SizeF(Math.Abs(x4 - x3), labelHeight);

				label.TextValue = text;
				label.AnchorPoint = new PointF((x4 + x3) / 2f, y + labelHeight / 2);
				label.Style = style;
				device.Draw(label);
			}

			private TextLabel GroupLabel
			{
				get
				{
					// Created once from a clone of the axis label font, so changes to the caption
					// style do not alter the tick labels.
					if (groupLabel == null)
					{
						TextStyle2 style = (TextStyle2)axis.LabelFont.Clone();
						style.Anchor = TextAnchor.Center;
						style.Angle = axis.IsVertical ? -90 : 0;
						style.Alignment = StringAlignmentEx.Center;
						groupLabel = new TextLabel(style, PointF.Empty, string.Empty);
					}
					return groupLabel;
				}
			}

			private Polyline3D BracketLine
			{
				get
				{
					// Created once with the axis line colour and reused for every bracket. Only
					// its points change.
					if (bracketLine == null)
					{
						bracketLine = new Polyline3D(new PointF[0])
						{
							LineStyle = new Pen2(axis.Line.Color, ChartStyleDefaults.CLINE_WEIGHT.ToTwips()),
							IsClosed = false
						};
					}
					return bracketLine;
				}
			}
		}

		/// <summary>
		/// Automatic layout moves through these stages in order: Default, Staggered, Angled,
		/// Rotated. SetByUser marks the orientations fixed by LabelsFontAngle.
		/// </summary>
		private enum AxisLabelLayout
		{
			Default,
			Staggered,
			Angled,
			Rotated,
			SetByUser
		}
	}
}
