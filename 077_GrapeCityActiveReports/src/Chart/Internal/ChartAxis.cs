using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using TextAnchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Axis base class.
	/// </summary>
	internal abstract class ChartAxis : TextElement, IDeviceToUserTransform
	{
		private const int NTICK_DEFAULT = 10;
		private const int MAX_NTICKS = 100;
		private const int CANCHOR_NSECTORS = 16;
		private const int CANCHOR_NCOLS = 4;

		private readonly ChartAxis _parent;

		protected AxisDirection ownDirection;
		private AutoScaleType _autoScale;
		private bool _staggerLabels;
		protected LabelFont _labelFont;
		private bool _isAxisInside;
		private bool _labelsAtBottom;
		private readonly ChartAxis _placementAxis;
		private double _placementLocation;
		private double _placementLength;

		internal HamCollection childAxes;
		internal float reservedExtent;
		internal Margins3 labelMargins;
		internal bool flipAnchorOnMeasure;
		private float _labelsExtent;
		protected double _coefficientValueToWorld;
		internal float primaryPadding;
		internal bool hasOuterLabels;
		internal float _axisOffset;
		private double _yStartPosition;

		private string _title = string.Empty;
		private double _position = double.NaN;
		private ChartUtilities.DerivedValue _min = new ChartUtilities.DerivedValue(false, 0d);
		private ChartUtilities.DerivedValue _max = new ChartUtilities.DerivedValue(false, 0d);
		private Line _line = new Line();
		private ArrowType _arrowType = ArrowType.Triangle;
		protected TickSettings majorTickSettings = new TickSettings();
		protected TickSettings minorTickSettings = new TickSettings();
		private double _tickOffset = double.NaN;
		private int _labelsGap = 1; // show each N'th label

		private LabelFont _titleFont = new LabelFont();
		protected string labelFormatText = "{0}";
		private int _nTicks = NTICK_DEFAULT;
		private readonly List<int> _visibleLabelsIndex = new List<int>();

		/// <summary>
		/// Initializes a new instance of the ChartAxis class.
		/// </summary>
		/// <param name="parent">Parent.</param>
		/// <param name="axisDirection">Axis direction.</param>
		public ChartAxis(TextElement parent, AxisDirection axisDirection)
		{
			var ax = parent as ChartAxis;
			if (ax != null)
			{
				_parent = ax;
				ownDirection = AxisDirection.None;
				_placementAxis = ax;

				if (ax.childAxes == null)
				{
					ax.childAxes = new HamCollection();
				}

				ax.childAxes.Add(this);
			}
			else
			{
				ownDirection = axisDirection;
			}
		}

		/// <summary>
		/// Gets or sets direction of the axis.
		/// </summary>
		/// <remarks>
		/// AxisDirection of secondary and connected axis is determined by their parent axis.
		/// </remarks>
		public AxisDirection AxisDirection
		{
			get
			{
				// Child axes always follow their parent's direction. Setting the direction on a
				// child throws.
				return _parent == null ? ownDirection : _parent.AxisDirection;
			}

			set
			{
				if (_parent != null)
					throw new InvalidOperationException();

				ownDirection = value;
			}
		}

		/// <summary>
		/// Sets world coordinates of the axis.
		/// </summary>
		/// <param name="x1">World start.</param>
		/// <param name="x2">World end.</param>
		public void SetWorldCoords(float x1, float x2)
		{
			worldStart = x1;
			worldEnd = x2;
		}

		/// <summary>
		/// Gets or sets the auto scale mode of this <see cref="ChartAxis"/>.
		/// </summary>
		public AutoScaleType AutoScale
		{
			get
			{
				return _autoScale;
			}

			set
			{
				_autoScale = value;
			}
		}

		/// <summary>
		/// Determines whether labels should be drawn at bottom.
		/// </summary>
		public bool LabelsAtBottom
		{
			get
			{
				return _labelsAtBottom;
			}

			set
			{
				_labelsAtBottom = value;
			}
		}

		/// <summary>
		/// Gets Minimum data value, without taking scroll into account.
		/// </summary>
		/// <value>
		/// Minimum data value, without taking scroll into account.
		/// </value>
		public double ActualMin
		{
			get
			{
				// A derived limit is read from the placement axis's visible, scrolled limits.
				// Setting ActualMin or ActualMax clears the derived flag.
				return _min.IsDerived && _placementAxis != null ? _placementAxis.Min : _min.Value;
			}

			set
			{
				_min.Value = value;
				_min.IsDerived = false;
			}
		}

		/// <summary>
		/// Gets Maximum data value, without taking scroll into account.
		/// </summary>
		/// <value>
		/// Maximum data value, without taking scroll into account.
		/// </value>
		public double ActualMax
		{
			get
			{
				return _max.IsDerived && _placementAxis != null ? _placementAxis.Max : _max.Value;
			}

			set
			{
				_max.Value = value;
				_max.IsDerived = false;
			}
		}

		/// <summary>
		/// Gets minimum axis value currently shown.
		/// </summary>
		/// <value>
		/// Minimum axis value currently shown, taking scroll into account.
		/// </value>
		public double Min
		{
			get { return Scroll.Enabled ? Scroll.ScrollPos : ActualMin; }
		}

		/// <summary>
		/// Gets maximum axis value currently shown.
		/// </summary>
		/// <value>
		/// Maximum axis value currently shown, taking scroll into account.
		/// </value>
		public double Max
		{
			get { return Scroll.Enabled ? Scroll.ScrollEnd : ActualMax; }
		}

		/// <summary>
		/// Gets or sets whether the axis min value should be derived from the plotting axis.
		/// </summary>
		public bool IsMinDerived
		{
			get
			{
				return _min.IsDerived;
			}

			set
			{
				if (value)
				{
					// Deriving a limit requires a placement axis, which only child axes have.
					if (_placementAxis == null)
						throw new ArgumentException("PlacementAxis is not specified");
				}
				_min.IsDerived = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the axis max value should be derived from the plotting axis.
		/// </summary>
		public bool IsMaxDerived
		{
			get
			{
				return _max.IsDerived;
			}

			set
			{
				if (value)
				{
					if (_placementAxis == null)
						throw new ArgumentException("PlacementAxis is not specified");
				}
				_max.IsDerived = value;
			}
		}

		/// <summary>
		/// Gets a value whether the axis is primary axis.
		/// </summary>
		public bool IsPrimary
		{
			get { return _placementAxis == null; }
		}

		/// <summary>
		/// Gets a value indicating whether the axis has vertical direction.
		/// </summary>
		public bool IsVertical
		{
			get
			{
				return AxisDirection == AxisDirection.Y;
			}
		}

		/// <summary>
		/// Gets or sets axis position.
		/// </summary>
		public double Position
		{
			get
			{
				return _position;
			}

			set
			{
				_position = value;
			}
		}

		/// <summary>
		/// Gets or sets axis title.
		/// </summary>
		public string Title
		{
			get
			{
				return _title;
			}

			set
			{
				_title = value;
			}
		}

		/// <summary>
		/// Gets or sets the font of Title.
		/// </summary>
		public LabelFont TitleFont
		{
			get
			{
				return _titleFont;
			}

			set
			{
				_titleFont = value;
			}
		}

		/// <summary>
		/// Gets or sets major tick.
		/// </summary>
		public TickSettings MajorTick
		{
			get
			{
				return majorTickSettings;
			}

			set
			{
				majorTickSettings = value;
			}
		}

		/// <summary>
		/// Gets or sets minor tick.
		/// </summary>
		public TickSettings MinorTick
		{
			get
			{
				return minorTickSettings;
			}

			set
			{
				minorTickSettings = value;
			}
		}

		/// <summary>
		/// Gets or sets tick offset.
		/// </summary>
		public double TickOffset
		{
			get
			{
				return _tickOffset;
			}

			set
			{
				_tickOffset = value;
			}
		}

		/// <summary>
		/// Gets or sets axis lines style.
		/// </summary>
		public Line Line
		{
			get
			{
				return _line;
			}

			set
			{
				_line = value;
			}
		}

		public ArrowType ArrowType
		{
			get
			{
				return _arrowType;
			}

			set
			{
				_arrowType = value;
			}
		}

		/// <summary>
		/// Gets or sets the font of Labels.
		/// </summary>
		public LabelFont LabelFont
		{
			get
			{
				return _labelFont;
			}

			set
			{
				_labelFont = value;
			}
		}

		/// <summary>
		/// Gets or sets labels format.
		/// </summary>
		public string LabelFormat
		{
			get
			{
				return labelFormatText;
			}

			set
			{
				labelFormatText = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether axis and labels are drawn inside the plotting area.
		/// </summary>
		public bool IsAxisInside
		{
			get
			{
				// Non-primary axes inherit the inside flag from their placement axis. Their own
				// stored value is still written by the setter.
				return !IsPrimary ? PlacementAxis.IsAxisInside : _isAxisInside;
			}
			set
			{
				_isAxisInside = value;
			}
		}

		/// <summary>
		/// Determines whether every n'th label should be drawn.
		/// </summary>
		public int LabelsGap
		{
			get
			{
				return _labelsGap;
			}

			set
			{
				_labelsGap = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether labels are staggered at intervals.
		/// </summary>
		public bool IsStaggerLabels
		{
			get
			{
				return _staggerLabels;
			}

			set
			{
				_staggerLabels = value;
			}
		}

		/// <summary>
		/// Gets placement axis.
		/// </summary>
		public ChartAxis PlacementAxis
		{
			get { return _placementAxis; }
		}

		/// <summary>
		/// Gets or sets placement location.
		/// </summary>
		public double PlacementLocation
		{
			get
			{
				return _placementLocation;
			}

			set
			{
				_placementLocation = value;
			}
		}

		/// <summary>
		/// Gets placement start without taking scroll into account.
		/// </summary>
		public double ActualPlacementStart
		{
			get { return !double.IsNaN(PlacementLocation) || _placementAxis == null ? PlacementLocation : _placementAxis.Min; }
		}

		/// <summary>
		/// Gets placement end without taking scroll into account.
		/// </summary>
		public double ActualPlacementEnd
		{
			get { return !double.IsNaN(PlacementLength) || _placementAxis == null ? ActualPlacementStart + PlacementLength : _placementAxis.Max; }
		}

		/// <summary>
		/// Gets or sets placement length.
		/// </summary>
		public double PlacementLength
		{
			get
			{
				return _placementLength;
			}

			set
			{
				_placementLength = value;
			}
		}

		/// <summary>
		/// Gets world width of the Axis.
		/// </summary>
		public float WorldWidth { get { return worldEnd - worldStart; } }

		protected float worldStart;

		/// <summary>
		/// Gets World X1 of the Axis.
		/// </summary>
		public float WorldX1 { get { return worldStart; } }

		protected float worldEnd;

		/// <summary>
		/// Gets World X2 of the Axis.
		/// </summary>
		public float WorldX2 { get { return worldEnd; } }

		protected ChartUtilities.StringList _labels = new ChartUtilities.StringList();

		/// <summary>
		/// Gets axis labels.
		/// </summary>
		public ChartUtilities.StringList Labels
		{
			get { return _labels; }
		}

		/// <summary>
		/// Gets or sets number of labels to be drawn when auto step is specified.
		/// </summary>
		public int NTicks
		{
			get
			{
				return _nTicks;
			}

			set
			{
				// The tick count is clamped to the range 0 to MAX_NTICKS.
				_nTicks = Math.Min(MAX_NTICKS, Math.Max(0, value));
			}
		}

		private ScrollBar2 _scroll = new ScrollBar2();

		/// <summary>
		/// Gets or sets scroll.
		/// </summary>
		public ScrollBar2 Scroll
		{
			get { return _scroll; }
			set { _scroll = value; }
		}

		/// <summary>
		/// Gets a value indicating whether Min and Max values are inverted. Always false.
		/// </summary>
		/// <value>
		/// true if Min&gt;Max; otherwise, false.
		/// </value>
		public bool Reversed
		{
			get { return false; }
		}

		/// <summary>
		/// Converts from value to world coordinates.
		/// </summary>
		/// <param name="val">Value to convert.</param>
		/// <returns>Value converted to world coordinates.</returns>
		public virtual float ToWorldFromValue(double val)
		{
			// Values are clamped to the visible range before scaling, so out-of-range data sticks
			// to the axis ends. Both orderings of Min and Max are handled.
			if (Min > Max)
			{
				val = Math.Max(Max, Math.Min(Min, val));
			}
			else
			{
				val = Math.Min(Math.Max(val, Min), Max);
			}
			return (float)(((val - Min) * _coefficientValueToWorld)) + worldStart;
		}

		public virtual float ToWorldFromValueForSecondAxis(double val)
		{
			if (Min > Max)
			{
				val = Math.Max(Max, Math.Min(Min, val));
			}
			else
			{
				val = Math.Min(Math.Max(val, Min), Max);
			}
			// Measures from Max rather than Min, so the result is worldStart minus the distance
			// from Max. For example, a coefficient of 2 and Max 10 maps 7 to worldStart - 6.
			return (float)(((val - Max) * _coefficientValueToWorld)) + worldStart;
		}

		/// <summary>
		/// Gets the vector of 3D world-units to render the axis' tick and lines.
		/// </summary>
		public Vector3d AxisWorldVector
		{
			get
			{
				switch (AxisDirection)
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

		/// <summary>
		/// Prepares axis.
		/// </summary>
		/// <param name="device">Rendering device.</param>
		public override void Prepare(ProjectionRenderer device)
		{
			if (_placementAxis != null)
			{
				// A child axis takes its world span from where its placement range falls on the
				// parent axis. The parent's scale must already be computed, which the recursion
				// below guarantees.
				worldStart = _placementAxis.ToWorldFromValue(ActualPlacementStart);
				worldEnd = _placementAxis.ToWorldFromValue(ActualPlacementEnd);
			}

			ComputeWorldScale();

			// Children are prepared before this axis measures itself, because PrepareMetrics reads
			// each child's reservedExtent.
			if (childAxes != null)
			{
				foreach (ChartAxis sax in childAxes)
				{
					sax.Prepare(device);
				}
			}

			// The scroll range is refreshed on every prepare so Min and Max reflect the current
			// data range.
			_scroll.SetRange(ActualMin, ActualMax);
			_scroll.Validate();

			if (!Visible)
				return;

			PrepareMetrics(device);
		}

		protected virtual void ComputeWorldScale()
		{
			// The scale is world units per data unit. An infinite or NaN span or result becomes 0,
			// so a zero-width range maps every value to worldStart instead of dividing by zero.
			double worldWidth = Max - Min;
			if (double.IsInfinity(worldWidth) || double.IsNaN(worldWidth))
			{
				worldWidth = 0d;
			}

			if (worldWidth != 0)
			{
				worldWidth = (worldEnd - worldStart) / worldWidth;
			}

			if (double.IsInfinity(worldWidth) || double.IsNaN(worldWidth))
			{
				worldWidth = 0d;
			}

			_coefficientValueToWorld = worldWidth;
		}

		/// <summary>
		/// Computes reservedExtent, the total depth the axis needs. It stacks padding, the deepest
		/// child, line weight, the longest tick, labels, the scroll bar and the title, in that
		/// order. Anything not counted here will overlap neighbouring chart parts.
		/// </summary>
		private void PrepareMetrics(ProjectionRenderer device)
		{
			// Calculate height of the axis.
			float height = 0f;
			if (IsPrimary)
			{
				height += primaryPadding;
			}

			// Calculate height of the labels.
			_labelsExtent = 0f;
			// The measure pass also refreshes the visible-label indices and label margins used
			// later when drawing.
			CalculateLabels(device, ref _labelsExtent, false /* Calculate height */);

			if (IsDrawAxisAndLabels)
			{
				if (childAxes != null)
				{
					float h = 0f;
					foreach (ChartAxis child in childAxes)
					{
						h = Math.Max(h, child.reservedExtent);
					}

					// Secondary axes
					height += h;
				}

				// Line.
				if (_line != null)
				{
					height += _line.Weight;
				}

				// Ticks
				height += GetTickLength(device);

				// Labels
				height += _labelsExtent;

				// Axis scroll
				if (_scroll.Visible)
				{
					height += _scroll.Width;
				}

				// The title offset starts after everything stacked so far. In measure mode only
				// its depth is added.
				OffsetCursor titleOffset = new OffsetCursor(height);

				DrawAxisTitle(device, ref titleOffset, false /* Measure only */);

				height += titleOffset.Offset;
			}

			reservedExtent = height;
		}

		protected float GetTickLength(ProjectionRenderer device)
		{
			float ticksExtent = 0f;

			if (majorTickSettings != null)
			{
				ticksExtent = majorTickSettings.TickLength;
			}

			if (minorTickSettings != null && minorTickSettings.TickLength > ticksExtent)
			{
				ticksExtent = minorTickSettings.TickLength;
			}

			return ticksExtent;
		}

		private bool CanDrawLabels
		{
			get { return Visible && LabelsGap > 0 && majorTickSettings.Step > 0 && _labelFont != null; }
		}

		private bool IsDrawAxisAndLabels
		{
			get { return !IsAxisInside && (!hasOuterLabels || _labelsAtBottom); }
		}

		/// <summary>
		/// Draws the <see cref="ChartAxis"/>.
		/// </summary>
		/// <param name="device">Rendering device.</param>
		protected override void DrawContent(ProjectionRenderer device)
		{
			float begin = 0f;

			// With outer labels, the line is moved by _axisOffset: forward when the axis is
			// inside, backward otherwise.
			if (hasOuterLabels)
			{
				begin = IsAxisInside ? _axisOffset : -_axisOffset;
			}
			else if (!IsAxisInside && IsPrimary)
			{
				begin = primaryPadding;
			}

			OffsetCursor offset = new OffsetCursor(begin);

			// With outer labels at the bottom, labels use their own cursor starting at the
			// padding. Otherwise they share the line's cursor.
			OffsetCursor offsetForLabels = hasOuterLabels && _labelsAtBottom ? new OffsetCursor(!IsAxisInside && IsPrimary ? primaryPadding : 0) : offset;
			Draw(device, ref offset, ref offsetForLabels);
		}

		/// <summary>
		/// Draws the axis and its labels.
		/// </summary>
		/// <param name="device">Rendering device.</param>
		/// <param name="offset">Main offset.</param>
		/// <param name="offsetForLabels">Offset to draw labels.</param>
		private void Draw(ProjectionRenderer device, ref OffsetCursor offset, ref OffsetCursor offsetForLabels)
		{
			if (!Visible)
				return;

			// The current render group is closed before drawing so the axis drawing can be
			// registered with the mouse handler as its own group.
			if (ControlMouseHandler != null)
			{
				device.EndRender();
			}

			if (_scroll.Visible)
			{
				RectangleF rect = new RectangleF(worldStart, offset.AbsOffset, worldEnd - worldStart, (float)_scroll.Width);
				_scroll.Draw(device, rect, this);

				offset.Offset += _scroll.Width;
			}

			DrawAxisLine(device, ref offset);

			// Draw the ticks and labels.
			DrawTicks(device, minorTickSettings, offsetForLabels.AbsOffset);
			DrawTicks(device, majorTickSettings, offsetForLabels.AbsOffset);

			// Account for ticks
			offsetForLabels.Offset += GetTickLength(device);

			float labelsOffset = offsetForLabels.AbsOffset;
			CalculateLabels(device, ref labelsOffset, true);
			offsetForLabels.Offset += _labelsExtent;

			if (childAxes != null)
			{
				if (ControlMouseHandler != null)
				{
					var dp = new DrawParams(1, this);
					device.RegisterMouseHandler(ControlMouseHandler, dp);
				}
				float heightChildAxes = 0f;

				foreach (ChartAxis ax in childAxes)
				{
					// Child axes whose placement lies wholly outside this axis's data range are
					// not drawn.
					if (ax.ActualPlacementStart >= ActualMax || ax.ActualPlacementEnd <= ActualMin)
						continue;

					// Each child starts below this axis's labels. The tallest child decides how
					// far the main cursor advances.
					OffsetCursor offsetChildAxis = new OffsetCursor(offsetForLabels.AbsOffset);
					ax.Draw(device, ref offsetChildAxis, ref offsetChildAxis);
					heightChildAxes = Math.Max(heightChildAxes, offsetChildAxis.Offset);
				}

				offset.Offset += heightChildAxes;

				if (ControlMouseHandler != null)
				{
					device.EndRender();
				}
			}

			DrawAxisTitle(device, ref offsetForLabels, true);

			if (ControlMouseHandler != null)
			{
				var dp = new DrawParams(1, this);
				device.RegisterMouseHandler(ControlMouseHandler, dp);
			}
		}

		private void DrawAxisLine(ProjectionRenderer device, ref OffsetCursor offset)
		{
			if (_line == null || _line.Style == LineStyle.None)
				return;

			float lineWeight = _line.Weight;
			// Half the line weight is added so a thick line sits fully below the cursor.
			float offsetLine = offset.AbsOffset + (float)Math.Floor(lineWeight / 2f);

			// The arrow size scales with line weight, with a minimum weight of 2. For example,
			// weight 1 gives an arrow length of 6, a gap of 2.4 and a head length of 9. The line
			// extends under the arrow to its tip.
			float arrowLength = ArrowType != ArrowType.None ? Math.Max((float)_line.Weight, 2f) * 3f : 0f;
			float lineArrowGap = arrowLength * 0.4f;
			float arrowPartLength = arrowLength * 1.5f;

			// Draw the axis line.
			Polyline lineObj = new Polyline(_line, new PointF(worldStart, offsetLine), new PointF(worldEnd + lineArrowGap + arrowPartLength, offsetLine));
			device.AddItem(lineObj);

			if (ArrowType != ArrowType.None)
			{
				PointF[] arrowPoints = new PointF[]
				{
					new PointF(worldEnd + lineArrowGap, offsetLine + arrowLength / 2f),
					new PointF(worldEnd + lineArrowGap + arrowPartLength, offsetLine),
					new PointF(worldEnd + lineArrowGap, offsetLine - arrowLength / 2f),
				};

				switch (ArrowType)
				{
					case ArrowType.Triangle:
						device.FillPolygon(new Backdrop(_line.Color), arrowPoints);
						break;
					case ArrowType.Lines:
						device.DrawPolyline(new Line(_line.Color, 1), arrowPoints, false);
						break;
				}
			}

			offset.Offset += lineWeight;
		}

		private void DrawAxisTitle(ProjectionRenderer device, ref OffsetCursor offset, bool actualDraw)
		{
			String title = GetTitleText();
			if (!String.IsNullOrEmpty(title))
			{
				TextStyle ts = _titleFont.ToGraphicsTextStyle();

				ts.Anchor = TextAnchor.Center;
				TextLabel tobj = new TextLabel(ts, PointF.Empty, title);
				SizeF size = GeometryHelper.GetBoundingRectangle(device.TransformLabel(tobj, false)).Size;

				if (actualDraw)
				{
					bool skipDraw = false;
					float maxWidth = IsVertical ? size.Height : size.Width;
					// When the title is more than 3 units wider than the axis, it is redrawn with
					// a font scaled by WorldWidth/(width+1), at least 1 point. If creating the
					// font fails, the title is not drawn, but its space is still reserved.
					if (maxWidth > WorldWidth + 3)
					{
						float ratio = WorldWidth / (maxWidth + 1);
						Drawing.Font fo = TitleFont.SysFont;
						if (ratio < 1)
						{
							try
							{
								var initFont = new Drawing.Font(!string.IsNullOrEmpty(fo.OriginalFontName) ? fo.OriginalFontName : fo.Name, Math.Max(fo.Size * ratio, 1.0f), fo.Style, fo.Unit, fo.GdiCharSet, fo.GdiVerticalFont);
								ts.Font = initFont;
							}
							catch
							{
								skipDraw = true;
							}
						}
					}
					tobj.AnchorPoint = new PointF(WorldX1 + WorldWidth / 2, offset.AbsOffset + (IsVertical ? size.Width : size.Height) / 2);
					if (!skipDraw)
					{
						device.AddItem(tobj);
					}
				}

				// Vertical axes swap the measured width and height, because the title runs along
				// the axis.
				offset.Offset += IsVertical ? size.Width : size.Height;
			}
		}

		/// <summary>
		/// Calculates the value of the first tick and its index.
		/// </summary>
		/// <param name="tick">Tick.</param>
		/// <param name="firstTickValue">Calculated first tick value.</param>
		/// <param name="firstTickIndex">Calculated first tick index.</param>
		internal void GetFirstTick(TickSettings tick, out double firstTickValue, out int firstTickIndex)
		{
			firstTickIndex = 0;
			firstTickValue = ActualMin;

			if (ActualMin <= Min && tick.Step > 0)
			{
				double firstTickOffset = GetTickPhase(tick);
				// Index of the first tick at or after the visible Min, counted from ActualMin plus
				// the phase. For example, with ActualMin 0, Min 25, phase 0 and step 10, the index
				// is 3 and the first tick value is 30.
				firstTickIndex = (int)Math.Ceiling((Min - ActualMin - firstTickOffset) / tick.Step);
				firstTickValue = ActualMin + firstTickOffset + firstTickIndex * tick.Step;
			}
			else
				firstTickValue = Max + 1;
		}

		internal double GetTickPhase(TickSettings tick)
		{
			double tickOffset = 0;

			if (tick.Step > 0)
			{
				// Without an explicit TickOffset the phase is -ActualMin, which puts ticks at
				// multiples of the step. For example, ActualMin 3 with step 5 gives phase 2, so
				// ticks fall on 5, 10 and so on.
				tickOffset = double.IsNaN(TickOffset) ? -ActualMin : TickOffset;

				tickOffset = Math.IEEERemainder(tickOffset, tick.Step);

				// IEEERemainder can be negative; shifting by one step keeps the phase in [0,
				// step).
				if (tickOffset < 0)
					tickOffset += tick.Step;
			}

			return tickOffset;
		}

		private void DrawTicks(ProjectionRenderer device, TickSettings tick, float offset)
		{
			if (!tick.Visible || tick.Step <= 0 || tick.Line == null || tick.Line.Style == LineStyle.None || tick.TickLength <= 0)
				return;

			Polyline lt = new Polyline(tick.Line, PointF.Empty, PointF.Empty);

			int firstTickIndex;
			double firstTickValue;

			GetFirstTick(tick, out firstTickValue, out firstTickIndex);

			float lastTickX = float.MinValue;

			// Walks tick values from the first visible tick up to Max.
			for (double tval = firstTickValue; tval <= Max; tval += tick.Step)
			{
				// Positions are rounded to whole pixels. A tick less than 2 pixels from the
				// previous drawn one is skipped, so crowded steps do not smear into a solid bar.
				var x = (float)Math.Round(ToWorldFromValue(tval), 0);

				// Don't display if 2 ticks are drawn at the same pixel

				if (Math.Abs(lastTickX - x) < 2)
					continue;

				lastTickX = x;

				lt.Points = new PointF[] { new PointF(x, offset), new PointF(x, offset + tick.TickLength) };

				device.AddItem(lt);
			}
		}

		private void CalculateLabels(ProjectionRenderer device, ref float offset, bool actualDraw)
		{
			const float OFFSET = 0;
			if (!CanDrawLabels)
				return;

			float maxLabelsHeight = 0f;

			TextStyle ts = _labelFont.ToGraphicsTextStyle();
			PointF pt = new PointF(OFFSET, offset);

			TextLabel tobj = new TextLabel(ts, PointF.Empty, string.Empty);

			if (!actualDraw)
			{
				if (flipAnchorOnMeasure)
				{
					// Temporarily inverts the inside flag so the measure pass uses the anchor of
					// the opposite side, then restores it. The two flips must stay paired or the
					// axis side stays changed.
					_isAxisInside = !_isAxisInside;
					tobj.Style.Anchor = GetLabelAnchor(_labelFont.Angle);
					_isAxisInside = !_isAxisInside;
				}
				else
				{
					tobj.Style.Anchor = GetLabelAnchor(_labelFont.Angle);
				}
			}
			else
			{
				tobj.Style.Anchor = GetLabelAnchor(_labelFont.Angle);
			}


			double step = majorTickSettings.Step;
			bool reversed = false;

			if (Min > Max)
			{
				step = -step;
				reversed = true;
			}

			bool oddStep = IsStaggerLabels && _labelFont.Angle == 0;

			if (!actualDraw)
			{
				// Estimates the distance along the axis at which rotated labels stop colliding:
				// 1.6 times the font size in points. AreLabelsOverlapping divides it by the sine
				// of the label angle.
				_yStartPosition = _labelFont.SysFont.SizeInPoints * 1.6;
				_visibleLabelsIndex.Clear();

				int labelsGapCounter = 0;
				double lastLabelLocation = double.MinValue;
				RectangleF lastRect = RectangleF.Empty;
				float lastTickX = float.MinValue;

				double tval = GetTickPhase(majorTickSettings) + ActualMin;

				// Calculate width of top and bottom edges.
				while ((!reversed && tval <= ActualMax) || (reversed && tval >= ActualMax))
				{
					// Draw label if it is not hidden by gap.
					if (labelsGapCounter % LabelsGap == 0)
					{
						pt.X = ToLabelWorld(tval);

						// Don't display if 2 ticks are drawn at the same pixel
						if (!(Math.Abs(lastTickX - pt.X) < 2))
						{
							lastTickX = pt.X;

							tobj.TextValue = FormatLabel(labelsGapCounter, tval);
							tobj.AnchorPoint = pt;

							RectangleF rect = GeometryHelper.GetBoundingRectangle(device.TransformLabel(tobj, false));
							// Despite its name, this returns true when the new label does not
							// collide with the last kept one, and only then is its index recorded
							// as visible. The draw pass later shows only these recorded indices,
							// so the measure pass must run first.
							if (AreLabelsOverlapping(lastLabelLocation, tval, lastRect, rect))
							{
								_visibleLabelsIndex.Add(labelsGapCounter);
								if (IsVertical)
								{
									if (pt.X - rect.Bottom < worldStart)
										labelMargins.Bottom = Math.Max(labelMargins.Bottom, worldStart - pt.X + rect.Bottom);
									if (pt.X - rect.Top > worldEnd)
										labelMargins.Top = Math.Max(labelMargins.Top, pt.X - rect.Top - worldEnd);
								}
								else
								{
									if (rect.Left < worldStart)
										labelMargins.Left = Math.Max(labelMargins.Left, worldStart - rect.Left);
									if (rect.Right > worldEnd)
										labelMargins.Right = Math.Max(labelMargins.Right, rect.Right - worldEnd);
								}
								lastLabelLocation = ToLabelWorld(tval);
								lastRect = rect;

								maxLabelsHeight = Math.Max(maxLabelsHeight, IsVertical ? rect.Width : rect.Height);

								if (_visibleLabelsIndex.Count >= 2)
								{
									// We need to check if we can increase LabelGap.
									const int gap = 4;

									// Widens the skip once two labels have been placed. The
									// increment is four fifths of the index distance between the
									// last two visible labels, minus NTICK_DEFAULT. For example, a
									// distance of 20 gives 20*4/5-10 = 6 extra steps skipped.
									// Distances of 13 or less give no jump.
									int increment = (_visibleLabelsIndex[_visibleLabelsIndex.Count - 1] - _visibleLabelsIndex[_visibleLabelsIndex.Count - 2]) * gap / 5 - NTICK_DEFAULT;
									if (increment > 0)
									{
										tval += step * increment;
										labelsGapCounter += increment;
									}
								}
							}
						}
					}

					tval += step;
					labelsGapCounter++;
				}
			}
			else
			{
				tobj.Style.Align = GetLabelAlign(tobj.Style.Anchor);

				int labelsGapCounter;
				double tval;

				GetFirstTick(majorTickSettings, out tval, out labelsGapCounter);

				// On a category axis, when the first tick lies more than half a step past the
				// visible minimum, the label starts one step earlier so a partly visible category
				// still gets a label.
				if (tval < Max && this is CategoryAxis && tval - Min > 0.5 * majorTickSettings.Step)
				{
					tval -= majorTickSettings.Step;
				}

				bool skip = false;
				tobj.TextValue = "1";
				var demoRect = GeometryHelper.GetBoundingRectangle(device.TransformLabel(tobj, false));

				float height = IsVertical ? demoRect.Width : demoRect.Height;

				// Draw labels.
				while ((!reversed && tval <= Max) || (reversed && tval >= Max))
				{
					// Draw label if it is not hidden by gap.
					if (labelsGapCounter % LabelsGap == 0 && _visibleLabelsIndex.Contains(labelsGapCounter))
					{
						if (oddStep)
						{
							pt.Y = offset + (skip ? height : 0);
							skip = !skip;
						}

						pt.X = ToLabelWorld(tval);
						tobj.AnchorPoint = pt;

						tobj.TextValue = FormatLabel(labelsGapCounter, tval);

						if (tobj.TextValue.Length != 0)
						{
							RectangleF rc = GeometryHelper.GetBoundingRectangle(device.TransformLabel(tobj, false));

							if (IsVertical)
								rc = new RectangleF(rc.X, rc.Y, rc.Height, rc.Width);

							maxLabelsHeight = Math.Max(maxLabelsHeight, IsVertical ? rc.Width : rc.Height);

							device.AddItem(tobj);
						}
					}

					tval += step;
					labelsGapCounter++;
				}


			}

			// Staggered labels use two rows, so twice the tallest label is reserved.
			if (oddStep)
				maxLabelsHeight *= 2;

			offset += maxLabelsHeight;
		}

		private bool AreLabelsOverlapping(double startingLocation, double labelLocation, RectangleF prevLabelRect, RectangleF currentLabelRect)
		{
			// Sine of the label angle relative to the axis direction; vertical axes subtract 90
			// degrees. At an angle of 0 on a horizontal axis this is 0, and only the rectangle
			// test decides.
			double angle = Math.Sin(_labelFont.Angle * Math.PI / 180d - (IsVertical ? Math.PI / 2 : 0));
			double labelCenter = Math.Abs(ToLabelWorld(labelLocation) - startingLocation);

			if (angle != 0d)
			{
				if (Math.Abs(_yStartPosition / angle) < labelCenter)
				{
					return true;
				}
			}

			if (!prevLabelRect.IntersectsWith(currentLabelRect))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Rows are 22.5-degree steps of the label angle: even rows are exact multiples of 45
		/// degrees, odd rows lie between them. Columns follow the base anchor order in
		/// GetLabelAnchor.
		/// </summary>
		private static readonly TextAnchor[,] anchorCalcTable =
		{
			{TextAnchor.MiddleRight, TextAnchor.TopMiddle,    TextAnchor.MiddleLeft,   TextAnchor.BottomMiddle},

			{TextAnchor.MiddleRight, TextAnchor.TopLeft,      TextAnchor.MiddleLeft,   TextAnchor.BottomRight},

			{TextAnchor.MiddleRight, TextAnchor.TopLeft,      TextAnchor.MiddleLeft,   TextAnchor.BottomRight},

			{TextAnchor.TopRight,    TextAnchor.MiddleLeft,   TextAnchor.BottomLeft,   TextAnchor.MiddleRight},

			{TextAnchor.TopMiddle,   TextAnchor.MiddleLeft,   TextAnchor.BottomMiddle, TextAnchor.MiddleRight},
			{TextAnchor.TopLeft,     TextAnchor.MiddleLeft,   TextAnchor.BottomRight, TextAnchor.MiddleRight},
			{TextAnchor.MiddleLeft,  TextAnchor.BottomLeft,   TextAnchor.MiddleRight, TextAnchor.TopRight},
			{TextAnchor.MiddleLeft,  TextAnchor.BottomLeft,   TextAnchor.MiddleRight, TextAnchor.TopRight},

			{TextAnchor.MiddleLeft,  TextAnchor.BottomMiddle, TextAnchor.MiddleRight, TextAnchor.TopMiddle},
			{TextAnchor.MiddleLeft,  TextAnchor.BottomRight,  TextAnchor.MiddleRight, TextAnchor.TopLeft},
			{TextAnchor.MiddleLeft,  TextAnchor.MiddleRight,  TextAnchor.MiddleRight, TextAnchor.MiddleLeft},
			{TextAnchor.BottomLeft,  TextAnchor.MiddleRight,  TextAnchor.TopRight,    TextAnchor.MiddleLeft},

			{TextAnchor.BottomMiddle,TextAnchor.MiddleRight,  TextAnchor.TopMiddle,   TextAnchor.MiddleLeft},
			{TextAnchor.BottomRight, TextAnchor.MiddleRight,  TextAnchor.TopLeft,     TextAnchor.MiddleLeft},
			{TextAnchor.MiddleRight, TextAnchor.TopRight,     TextAnchor.MiddleLeft,  TextAnchor.BottomLeft},
			{TextAnchor.MiddleRight, TextAnchor.TopRight,     TextAnchor.MiddleLeft,  TextAnchor.BottomLeft}
		};

		protected TextAnchor GetLabelAnchor(float angle)
		{
			// The base anchor depends on orientation and side. Labels outside the plot hang away
			// from the axis (right of a vertical axis, top of a horizontal one), and labels inside
			// flip to the opposite edge. The column index follows the order MiddleRight,
			// TopMiddle, MiddleLeft, BottomMiddle used by the table.
			TextAnchor basicFlow = (((IsVertical) ? ((IsAxisInside) ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight) : ((IsAxisInside) ? TextAnchor.BottomMiddle : TextAnchor.TopMiddle)));

			int column;
			switch (basicFlow)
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

			// Normalizes the angle into [0, 360). Math.IEEERemainder can return a negative
			// remainder, so it is shifted up by 360 when needed. For example, 530 gives -190,
			// which becomes 170.
			if (angle >= 360 || angle < 0)
			{
				angle = (float)Math.IEEERemainder(angle, 360f);
				if (angle < 0)
					angle += 360f;
				if (angle >= 360)
					angle = 0f;
			}

			// Angle is now in [0, 360): each 45-degree sector maps to two rows, the even row for
			// an exact multiple of 45 and the odd row for angles between multiples. For example 90
			// gives row 4, 100 gives row 5 and 315 gives row 14.
			int i = (int)Math.Floor(angle / 45d);
			i = i * 2 + ((Math.IEEERemainder(angle, 45d) != 0) ? 1 : 0);

			return anchorCalcTable[i, column];
		}

		protected TextAlign GetLabelAlign(TextAnchor anchor)
		{
			TextAlign textAlign = TextAlign.Center;

			switch (anchor)
			{
				case TextAnchor.TopLeft:
				case TextAnchor.BottomLeft:
				case TextAnchor.MiddleLeft:
					textAlign = TextAlign.Left;
					break;

				case TextAnchor.TopRight:
				case TextAnchor.BottomRight:
				case TextAnchor.MiddleRight:
					textAlign = TextAlign.Right;
					break;
			}

			return textAlign;
		}

		/// <summary>
		/// Converts the value to world coordinates.
		/// </summary>
		/// <param name="val">Value to convert.</param>
		/// <returns>Converted value.</returns>
		protected virtual float ToLabelWorld(double val)
		{
			return ToWorldFromValue(val);
		}

		protected virtual string GetTitleText()
		{
			return _title;
		}

		protected abstract string FormatLabel(int index, double tickVal);

		public virtual void GetPointsRange(out int startPointIndex, out int pointCount)
		{
			startPointIndex = pointCount = 0;
		}

		public virtual void GetPointBounds(int pointIndex, out float startX, out float endX)
		{
			startX = endX = 0;
		}

		public virtual float CellWidth
		{
			get { return 0f; }
		}

		#region IDeviceToUserTransform Members

		PointF IDeviceToUserTransform.TransformDeviceToUser(PointF pt)
		{
			// Inverse of ToWorldFromValue. Both X and Y are measured against worldStart and
			// divided by the same coefficient.
			return new PointF((float)(((pt.X - worldStart) / _coefficientValueToWorld) + Min), (float)(((pt.Y - worldStart) / _coefficientValueToWorld) + Min));
		}

		#endregion

		/// <summary>
		/// Position tracker. BaseOffset is fixed at construction and Offset accumulates what has
		/// been drawn; AbsOffset is their sum.
		/// </summary>
		private class OffsetCursor
		{
			public readonly float BaseOffset;
			public float Offset;

			public float AbsOffset
			{
				get { return BaseOffset + Offset; }
			}

			public OffsetCursor(float baseOffset)
			{
				BaseOffset = baseOffset;
				Offset = 0f;
			}
		}
	}

}
