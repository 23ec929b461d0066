/*
 * Draws a fixed 90 by 300 pixel panel to the right of the map designer's client area and turns
 * mouse input on it into map navigation and zoom requests. The panel holds four arrow buttons,
 * plus and minus buttons and a vertical zoom slider, all kept in one list. Painting sets each
 * control's bounds, and later mouse events that the behavior forwards are hit-tested against those
 * bounds. Control clicks raise CenterMoved with a direction, and slider changes raise ZoomChanged
 * with a model zoom. The slider works on a 0 to 100 scale that maps logarithmically onto the
 * viewport's minimum and maximum zoom.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	/// <summary>
	/// Glyph whose controls exist only as painted regions; they have no window handles, so all hit
	/// testing and repainting goes through the glyph and the designer's behavior service.
	/// </summary>
	internal class MapViewGlyph : Glyph
	{
		#region public

		/// <summary>
		/// Builds the controls immediately, so the designer must already have a report item,
		/// because the slider's first value is read from its map viewport.
		/// </summary>
		public MapViewGlyph(MapUi mapUi) :
			base(new MapViewGlyphBehavior())
		{
			this._mapUi = mapUi;
			InitializeControls();
		}

		public event Action<MapDesigner.MoveDirection> CenterMoved;
		/// <summary>
		/// Raised with the model zoom from GetModelZoomValue, not the slider's 0 to 100 position,
		/// so the value may be NaN when the viewport has no map view.
		/// </summary>
		public event Action<double> ZoomChanged;

		public override IComponent Component => _mapUi.Designer.Component;

		public override Rectangle Bounds
		{
			get
			{
				// With no designer there is nowhere to place the panel, so an empty rectangle is
				// returned and GetHitTest never matches.
				if (_mapUi.Designer == null)
					return new Rectangle();
				var clientRectangle = DesignerHelpers.GetClientRectangle(_mapUi.Designer);
				return new Rectangle(clientRectangle.Right, clientRectangle.Top, Width, Height);
			}
		}

		/// <summary>
		/// Returns the behavior's cursor inside the panel and null outside, which leaves the point
		/// to other glyphs.
		/// </summary>
		public override Cursor GetHitTest(Point p)
		{
			return Bounds.Contains(p) ? Behavior.Cursor : (Cursor) null;
		}

		public override Control ComponentDesigner => _mapUi.Designer;

		public override void Paint(PaintEventArgs pe)
		{
			var savedGraphicsState = pe.Graphics.Save();
			try
			{
				// Limits drawing to the area both the event and the current clip allow; the saved
				// state is restored in finally so the clip does not leak to later glyphs.
				pe.Graphics.SetClip(RectangleF.Intersect(pe.ClipRectangle, pe.Graphics.ClipBounds));

				var bounds = Bounds;
				// Order matters: the background is filled first so the slider and arrows are drawn
				// on top of it.
				DrawBackground(pe.Graphics, bounds);
				DrawZoomSlider(pe.Graphics, bounds);
				DrawNavigationPane(pe.Graphics, bounds);
			}
			finally
			{
				pe.Graphics.Restore(savedGraphicsState);
			}
		}

		#endregion

		private void OnCenterMoved(MapDesigner.MoveDirection direction)
		{
			if (CenterMoved != null)
				CenterMoved(direction);
		}

		/// <summary>
		/// Converts the slider's visual position into a model zoom before notifying listeners.
		/// </summary>
		private void OnZoomChanged(double zoomValue)
		{
			if (ZoomChanged != null)
				ZoomChanged(GetModelZoomValue(zoomValue));
		}

		/// <summary>
		/// Border thickness is 3pt turned into display pixels; DrawBackground insets the fill by
		/// half of it because the pen is centered on the rectangle edge.
		/// </summary>
		private static readonly int BorderWidth = Tools.ConversionService.ToDisplayWidthUnscaled(new Length("3pt"));
		private static readonly Pen BorderPen = new Pen(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), (float) BorderWidth);
		private static readonly Brush BackgroundBrush =
			new SolidBrush(Color.FromKnownColor(KnownColor.Window));

		#region Types

		private enum MapViewControlType
		{
			ButtonUp,
			ButtonLeft,
			ButtonRight,
			ButtonDown,
			ZoomPlusButton,
			ZoomMinusButton,
			ZoomTrackBar
		}

		/// <summary>
		/// Forwards every mouse event to all controls and always reports it handled; each control
		/// decides from its own bounds whether the event concerns it.
		/// </summary>
		private class MapViewGlyphBehavior : DdrDesigner.Behavior.Behavior
		{
			#region Methods

			public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLocation)
			{
				var mapViewGlyph = (MapViewGlyph) glyph;
				CollectionHelper.ForEach(mapViewGlyph.Controls, control => control.OnMouseDown(mouseLocation));
				return true;
			}

			public override bool OnMouseUp(Glyph glyph, MouseButtons button)
			{
				var mapViewGlyph = (MapViewGlyph)glyph;
				CollectionHelper.ForEach(mapViewGlyph.Controls, control => control.OnMouseUp());
				return true;
			}

			public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point point)
			{
				var mapViewGlyph = (MapViewGlyph)glyph;
				CollectionHelper.ForEach(mapViewGlyph.Controls, control => control.OnMouseMove(point));
				return true;
			}

			#endregion
		}

		/// <summary>
		/// Shared state machine for panel controls: hover and pressed flags that ask for repaint
		/// when they change, plus a click that repeats while the button is held.
		/// </summary>
		private abstract class MapViewControl
		{
			#region public

			protected MapViewControl(MapViewControlType type)
			{
				Type = type;
			}
			
			public MapViewControlType Type { get; private set; }

			public Action<MapViewControl, Rectangle> InvalidationRequired;
			public Action<MapViewControl> Click;

			/// <summary>
			/// A press inside the last painted bounds starts a 300 ms timer whose every tick fires
			/// Click, so holding a button keeps scrolling or zooming until release.
			/// </summary>
			public virtual void OnMouseDown(Point point)
			{
				IsMouseDown = Bounds.Contains(point);
				if (IsMouseDown)
				{
					_clickTimer = new Timer() { Interval = 300 };
					_clickTimer.Tick += delegate { OnClick(); };
					_clickTimer.Start();
				}
			}

			/// <summary>
			/// Stopping the timer first prevents a late tick; then a press that is still active
			/// yields one more Click, so a short tap clicks exactly once.
			/// </summary>
			public virtual void OnMouseUp()
			{
				if (_clickTimer != null)
					_clickTimer.Stop();
				if (IsMouseDown)
				{
					IsMouseDown = false;
					OnClick();
				}
			}

			public virtual void OnMouseMove(Point point)
			{
				IsHovered = Bounds.Contains(point);
			}

			/// <summary>
			/// Painting is the only place bounds are set, so a control receives no hits until it
			/// has been drawn once.
			/// </summary>
			public virtual void Paint(Graphics g, Rectangle bounds)
			{
				Bounds = bounds;
			}

			#endregion

			protected Rectangle Bounds { get; private set; }

			/// <summary>
			/// Changing either flag repaints the control's whole bounds so the state-specific image
			/// or colors appear.
			/// </summary>
			protected virtual bool IsHovered
			{
				get { return _isHovered; }
				set
				{
					if (_isHovered != value)
					{
						_isHovered = value;
						OnInvalidate();
					}
				}
			}

			protected virtual bool IsMouseDown
			{
				get { return _isMouseDown; }
				set
				{
					if (_isMouseDown != value)
					{
						_isMouseDown = value;
						OnInvalidate();
					}
				}
			}

			protected virtual void OnInvalidate()
			{
				OnInvalidate(Bounds);
			}

			protected virtual void OnInvalidate(Rectangle rectangle)
			{
				if (InvalidationRequired != null)
					InvalidationRequired(this, rectangle);
			}

			protected virtual void OnClick()
			{
				if (Click != null)
					Click(this);
			}

			#region Private

			private bool _isHovered;
			private bool _isMouseDown;
			private Timer _clickTimer;

			#endregion
		}

		/// <summary>
		/// Arrow button whose look comes entirely from a bitmap chosen by direction and state,
		/// stretched to the bounds given by GetButtonBounds.
		/// </summary>
		private class NavigationButton : MapViewControl
		{
			public NavigationButton(MapViewControlType type) : base(type)
			{ }

			#region public

			public override void Paint(Graphics g, Rectangle bounds)
			{
				base.Paint(g, bounds);
				var image = GetImage();
				g.DrawImage(image, bounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
			}

			#endregion

			/// <summary>
			/// Pressed takes priority over hovered, so a button held while under the cursor shows
			/// its pressed image.
			/// </summary>
			private Image GetImage()
			{
				if (IsMouseDown)
					return GetMouseDownImage();
				return IsHovered ? GetHoveredImage() : GetOrdinalImage();
			}

			private Image GetOrdinalImage()
			{
				switch (Type)
				{
					case MapViewControlType.ButtonDown:
						return MapUI.down_navigation_arrow;
					case MapViewControlType.ButtonLeft:
						return MapUI.left_navigation_arrow;
					case MapViewControlType.ButtonRight:
						return MapUI.right_navigation_arrow;
					case MapViewControlType.ButtonUp:
						return MapUI.up_navigation_arrow;
					default:
						// Only the four arrow types are valid here; other types throw.
						throw new InvalidOperationException();
				}
			}

			private Image GetHoveredImage()
			{
				switch (Type)
				{
					case MapViewControlType.ButtonDown:
						return MapUI.down_navigation_arrow_hover;
					case MapViewControlType.ButtonLeft:
						return MapUI.left_navigation_arrow_hover;
					case MapViewControlType.ButtonRight:
						return MapUI.right_navigation_arrow_hover;
					case MapViewControlType.ButtonUp:
						return MapUI.up_navigation_arrow_hover;
					default:
						throw new InvalidOperationException();
				}
			}

			private Image GetMouseDownImage()
			{
				switch (Type)
				{
					case MapViewControlType.ButtonDown:
						return MapUI.down_navigation_arrow_pressed;
					case MapViewControlType.ButtonLeft:
						return MapUI.left_navigation_arrow_pressed;
					case MapViewControlType.ButtonRight:
						return MapUI.right_navigation_arrow_pressed;
					case MapViewControlType.ButtonUp:
						return MapUI.up_navigation_arrow_pressed;
					default:
						throw new InvalidOperationException();
				}
			}
		}

		/// <summary>
		/// Round zoom button drawn as a shaded ellipse with a centered plus or minus icon.
		/// </summary>
		private class StyledButton : MapViewControl
		{
			public StyledButton(MapViewControlType type) : base(type)
			{ }

			#region public

			public override void Paint(Graphics g, Rectangle bounds)
			{
				base.Paint(g, bounds);
				using (var brush = new SolidBrush(Color.FromKnownColor(KnownColor.Window)))
				{
					g.FillRectangle(brush, bounds);
				}

				// The ellipse's gradient runs top to bottom and is reversed while pressed, giving
				// a sunken look.
				var gradientColors = GetGradientColors();
				DrawBackground(g, gradientColors, bounds);

				using (var borderPen = new Pen(GetBorderColor()))
				{
					// One pixel is taken off width and height so the outline's right and bottom
					// edges stay inside the bounds.
					var borderBounds = bounds;
					--borderBounds.Width;
					--borderBounds.Height;
					var savedGraphicsState = g.Save();
					g.SmoothingMode = SmoothingMode.AntiAlias;
					g.DrawEllipse(borderPen, borderBounds);
					g.Restore(savedGraphicsState);
				}
				// Centers the icon; for example 16 wide bounds and a 10 wide image give an offset
				// of round(8 - 5) = 3 pixels.
				var imageLocation = new Point(
					bounds.X + (int) Math.Round(bounds.Width/2f - Image.Width/2f),
					bounds.Y + (int) Math.Round(bounds.Height/2f - Image.Height/2f));
				g.DrawImage(Image, imageLocation);
			}

			#endregion

			private static void DrawBackground(Graphics g, GradientColors gradientColors, Rectangle bounds)
			{
				// A gradient brush cannot be built on an empty rectangle, so zero-sized bounds
				// skip the fill.
				if (bounds.Width <= 0 || bounds.Height <= 0)
					return;
				using (var brush = new LinearGradientBrush(bounds, gradientColors.Start, gradientColors.End, 
					LinearGradientMode.Vertical))
				{
					brush.SetSigmaBellShape(0.9f);
					g.FillEllipse(brush, bounds);
				}
			}

			private Image Image => Type == MapViewControlType.ZoomMinusButton ? CommonResources.Minus : CommonResources.Plus;

			private static readonly Color BorderColor = SystemColors.ControlDark;

			/// <summary>
			/// Hovered and not pressed gives the lightest border, pressed gives a lighter one, and
			/// otherwise the plain dark control color is used.
			/// </summary>
			private Color GetBorderColor()
			{
				return (IsHovered && !IsMouseDown)
					? ControlPaint.LightLight(BorderColor)
					: IsMouseDown ? ControlPaint.Light(BorderColor) : BorderColor;
			}

			private struct GradientColors
			{
				public readonly Color Start;
				public readonly Color End;

				public GradientColors(Color start, Color end)
				{
					this.Start = start;
					this.End = end;
				}
			}

			private static readonly Color NormalEndColor = Color.Silver;
			private static readonly Color NormalStartColor = SystemColors.Control;

			private GradientColors GetGradientColors()
			{
				return IsMouseDown
					? new GradientColors(NormalEndColor, NormalStartColor)
					: new GradientColors(NormalStartColor, NormalEndColor);
			}
		}

		/// <summary>
		/// Vertical slider whose value grows from bottom to top; it handles its own hover and drag
		/// and repaints only the area around the thumb.
		/// </summary>
		private class TrackBar : MapViewControl
		{
			#region public

			public TrackBar(MapViewControlType type) : base(type)
			{
			}

			public event Action<double> ValueChanged;

			private void OnValueChanged()
			{
				if (ValueChanged != null)
					ValueChanged(Value);
			}

			public double MaximumValue
			{
				get { return _maxValue; }
				set
				{
					if (Math.Abs(_maxValue - value) > double.Epsilon)
					{
						_maxValue = value;
						OnInvalidate();
					}
				}
			}

			public double MinimumValue
			{
				get { return _minValue; }
				set
				{
					if (Math.Abs(_minValue - value) > double.Epsilon)
					{
						_minValue = value;
						OnInvalidate();
					}
				}
			}

			/// <summary>
			/// The setter does not clamp; callers keep the value within the minimum and maximum
			/// themselves.
			/// </summary>
			public double Value
			{
				get { return _value; }
				set
				{
					if (Math.Abs(_value - value) > double.Epsilon)
					{
						// Both the old and new thumb rectangles are computed before the value
						// changes, so the repaint covers where the thumb was and where it goes.
						var trackerRect = GetTrackerRect(Value, MaximumValue, MinimumValue);
						var targetTrackerRect = GetTrackerRect(value, MaximumValue, MinimumValue);

						var union = Rectangle.FromLTRB(
							Math.Min(trackerRect.Left, targetTrackerRect.Left),
							Math.Min(trackerRect.Top, targetTrackerRect.Top),
							Math.Max(trackerRect.Right, targetTrackerRect.Right),
							Math.Max(trackerRect.Bottom, targetTrackerRect.Bottom));

						_value = value;
						// Repaints the union grown by 5 pixels on each side, then raises
						// ValueChanged with the new value.
						OnInvalidate(GetTrackerInvalidationRect(union));
						OnValueChanged();
					}
				}
			}

			/// <summary>
			/// Pressing on the thumb starts a drag without moving it; pressing elsewhere on the
			/// slider jumps the value straight to the clicked height.
			/// </summary>
			public override void OnMouseDown(Point point)
			{
				if (!Bounds.Contains(point))
					return;

				_mouseLocation = point;
				var trackerRect = GetTrackerRect(Value, MaximumValue, MinimumValue);
				if (trackerRect.Contains(point) && !_leftButtonDown)
				{
					_leftButtonDown = true;
					return;
				}

				var valueFromOffset = GetOffsetValue(point);
				Value = MinimumValue + valueFromOffset;
			}

			/// <summary>
			/// Moves of 5 pixels or less vertically from the last handled point are ignored, which
			/// also limits how often hover and value are updated.
			/// </summary>
			public override void OnMouseMove(Point point)
			{
				if (_mouseLocation != null)
				{
					if (Math.Abs(_mouseLocation.Value.Y - point.Y) <= TrackerSmallChange)
						return;
				}
				_mouseLocation = point;

				var trackerRect = GetTrackerRect(Value, MaximumValue, MinimumValue);
				if (trackerRect.Contains(point))
				{
					if (!IsHovered)
					{
						IsHovered = true;
						OnInvalidate(GetTrackerInvalidationRect(trackerRect));
					}
				}
				else if (IsHovered)
				{
					IsHovered = false;
					OnInvalidate(GetTrackerInvalidationRect(trackerRect));
				}
				// Only a drag begun on the thumb changes the value; plain movement just updates
				// hover.
				if (!_leftButtonDown)
					return;
				var scrollValue = GetOffsetValue(point);
				Value = MinimumValue + scrollValue;
			}

			public override void OnMouseUp()
			{
				_leftButtonDown = false;
				_mouseLocation = null;
			}

			#endregion

			/// <summary>
			/// Replaced by plain auto properties, so setting these flags does not repaint the whole
			/// bounds; the slider invalidates the thumb area itself.
			/// </summary>
			protected override bool IsHovered { get; set; }

			protected override bool IsMouseDown { get; set; }

			private const int TrackerSmallChange = 5;

			private double _value;
			private double _maxValue;
			private double _minValue;
			private bool _leftButtonDown;
			private Point? _mouseLocation;

			private static readonly Size TrackerSize = new Size(9, 16);

			/// <summary>
			/// Maps a point's height above the bottom edge to an offset from the minimum, clamped
			/// to 0 and to the full range; for a 127 pixel slider with range 100, a point 63.5
			/// pixels up gives 50.
			/// </summary>
			private double GetOffsetValue(PointF point)
			{
				double value;
				var diff = Bounds.Bottom - point.Y;
				if (diff <= 0)
				{
					value = 0;
				}
				else if (diff >= Bounds.Height)
				{
					value = MaximumValue - MinimumValue;
				}
				else
				{
					var relation = (MaximumValue - MinimumValue)/(double) Bounds.Height;
					value = diff*relation;
				}
				return value;
			}


			private static Rectangle GetTrackerInvalidationRect(Rectangle trackerRect)
			{
				return Rectangle.Inflate(trackerRect, TrackerSmallChange, TrackerSmallChange);
			}

			/// <summary>
			/// The thumb is 16 wide and 9 tall and travels over the height minus 9; with height 127
			/// and value 50 of 0 to 100 its top sits 59 + 9 = 68 pixels above the bottom.
			/// </summary>
			private Rectangle GetTrackerRect(double value, double maxValue, double minValue)
			{
				double rectValue = Math.Abs(maxValue - minValue) < double.Epsilon
					? Bounds.Top
					: (Bounds.Height - TrackerSize.Width)*(value - minValue)/(maxValue - minValue);

				return new Rectangle(Bounds.X, (int)(Bounds.Bottom - rectValue - TrackerSize.Width), TrackerSize.Height, TrackerSize.Width);
			}

			public override void Paint(Graphics g, Rectangle bounds)
			{
				base.Paint(g, bounds);

				// The 3 pixel track line is centered under the 16 pixel thumb, starting 7 pixels
				// in from the left.
				var trackLineRect = new RectangleF(
					(float)(bounds.X + TrackerSize.Height/2 - 1),
					(float)bounds.Top, 
					TrackLineWidth,
					(float)bounds.Height);
				DrawTrackLine(g, trackLineRect);
				
				// With an empty range there is no meaningful position, so only the track line is
				// drawn.
				if (Math.Abs(MaximumValue - MinimumValue) > double.Epsilon)
					DrawTracker(g, GetTrackerRect(Value, MaximumValue, MinimumValue));
			}

			#region Graphic constants

			private static readonly Color TrackLineColor = Color.FromArgb(90, 93, 90);

			private static readonly Color TrackerBorderColor = SystemColors.ControlDark;
			private static readonly Color TrackerHotColor = SystemColors.Control;
			private static readonly Color TrackerColor = SystemColors.Control;
			private static readonly Color TrackerGradientColor = Color.Silver;
			private static readonly Color TrackerHotGradientColor = SystemColors.GradientActiveCaption;
			private static readonly Color TrackerBorderHotColor = Color.SteelBlue;

			#endregion

			/// <summary>
			/// Draws the thumb as a shadow shifted right by 1 and down by 0.5, then a gradient fill
			/// and outline; hover switches to the hot colors.
			/// </summary>
			private void DrawTracker(Graphics g, RectangleF rect)
			{
				var state = g.Save();
				g.SmoothingMode = SmoothingMode.AntiAlias;
				var trackerPath = BuildTrackerPath(rect);
				// The shifted rectangle also sizes the gradient brush, while the fill and outline
				// use the unshifted path.
				rect.Offset(1, 0.5f);
				var shadowPath = BuildTrackerPath(rect);
				using (var shadow = new SolidBrush(ControlPaint.Light(TrackerBorderColor)))
				{
					g.FillPath(shadow, shadowPath);
				}

				var topColor = IsHovered ? TrackerHotColor : TrackerColor;
				var bottomColor = IsHovered ? TrackerHotGradientColor : TrackerGradientColor;
				using (var brush = new LinearGradientBrush(rect, topColor, bottomColor, LinearGradientMode.Vertical))
				{
					brush.SetSigmaBellShape(0.9f);
					g.FillPath(brush, trackerPath);
				}
				using (var colors = new Pen(IsHovered ? TrackerBorderHotColor : TrackerBorderColor))
				{
					g.DrawPath(colors, trackerPath);
				}
				g.Restore(state);
			}

			private static GraphicsPath BuildTrackerPath(RectangleF trackerRect)
			{
				var path = new GraphicsPath();

				path.AddLines(new PointF[]
				{
					new PointF(trackerRect.Left, trackerRect.Top),
					new PointF(trackerRect.Right, trackerRect.Top),
					new PointF(trackerRect.Right, trackerRect.Bottom),
					new PointF(trackerRect.Left, trackerRect.Bottom),
					new PointF(trackerRect.Left, trackerRect.Top)
				});

				path.CloseFigure();

				return path;
			}

			#region Track line constants

			private static readonly float TrackLineWidth = 3;

			#endregion
			/// <summary>
			/// Draws the track as a rounded bar: a circle of the line's width at each end joined by
			/// a rectangle, all filled with a left-to-right gradient that gets lighter in three
			/// steps.
			/// </summary>
			private static void DrawTrackLine(Graphics g, RectangleF bounds)
			{
				var mainAxisBrushColor1 = TrackLineColor;
				var mainAxisBrushColor2 = ControlPaint.Light(mainAxisBrushColor1);
				var mainAxisBrushColor3 = ControlPaint.Light(mainAxisBrushColor2);
				var mainAxisBrushColor4 = ControlPaint.Light(mainAxisBrushColor3);

				var mainAxisBrush = new LinearGradientBrush(new Point((int) bounds.Left, (int) bounds.Top),
					new Point((int) bounds.Left + (int) bounds.Width, (int) bounds.Top),
					mainAxisBrushColor1, mainAxisBrushColor4)
					{
						InterpolationColors = new ColorBlend
						{
							Colors = new[]
							{
								mainAxisBrushColor1,
								mainAxisBrushColor2,
								mainAxisBrushColor3,
								mainAxisBrushColor4
							},
							Positions = new[]
							{
								0f, 0.25f, 0.65f, 1
							}
						}
					};
				var state = g.Save();
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.FillEllipse(mainAxisBrush, new RectangleF(bounds.Left, bounds.Top, bounds.Width, bounds.Width));
				g.FillEllipse(mainAxisBrush, new RectangleF(bounds.Left, bounds.Top + bounds.Height - bounds.Width, bounds.Width,
					bounds.Width));
				// The middle rectangle runs from the center of the top circle through a height
				// reduced by one width, so it meets both end circles.
				var trackY = bounds.Top + bounds.Width /2;
				var trackHeight = bounds.Height - bounds.Width;
				g.FillRectangle(mainAxisBrush, new RectangleF(bounds.Left, trackY, bounds.Width, trackHeight));
				g.Restore(state);
			}
		}
		#endregion

		#region Size/location constants

		/// <summary>
		/// Panel size in pixels; the slider occupies the top two thirds and the arrow grid the
		/// bottom third.
		/// </summary>
		private const int Width = 90;
		private const int Height = 300;
		private const double MinTrackValue = 0d;
		private const double MaxTrackValue = 100d;
		/// <summary>
		/// Full span of the slider scale, used as the exponent divisor when converting a slider
		/// position back to a model zoom.
		/// </summary>
		private const double TrackRange = 100d;
		private readonly MapUi _mapUi;
		private TrackBar _trackBar;

		#endregion

		/// <summary>
		/// Only constant expressions are evaluated; missing or data-bound expressions fall back to
		/// the default, since no data is available at design time.
		/// </summary>
		private double Eval(ExpressionInfo info, double defaultValue)
		{
			if (info == null || !info.IsConstant)
				return defaultValue;
			return Convert.ToDouble(_mapUi.Designer.Evaluator.Evaluate(info), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Places the model zoom on a log scale between the viewport's minimum and maximum; with
		/// defaults 20 and 20000 and zoom 100, the result is log10(5) / log10(1000) * 100, about
		/// 23.3.
		/// </summary>
		private double GetVisualZoomValue()
		{
			var viewport = _mapUi.Designer.ReportItem.MapViewport;
			var mapView = viewport?.MapView;
			if (mapView == null)
				return 20;
			double minValue = Eval(viewport.MinimumZoom, 20);
			double maxValue = Eval(viewport.MaximumZoom, 20000);
			return Math.Log10(Eval(mapView.Zoom, 100) / minValue) /
				Math.Log10(maxValue / minValue) * 100;
		}

		/// <summary>
		/// Inverse of GetVisualZoomValue: minimum times (maximum / minimum) raised to visual / 100,
		/// so a position of 50 with defaults gives 20 * 1000^0.5, about 632.
		/// </summary>
		private double GetModelZoomValue(double visualValue)
		{
			var viewport = _mapUi.Designer.ReportItem.MapViewport;
			if (viewport?.MapView == null)
				return double.NaN;
			double minValue = Eval(viewport.MinimumZoom, 20);
			double maxValue = Eval(viewport.MaximumZoom, 20000);
			return minValue * Math.Pow(maxValue / minValue, visualValue / TrackRange);
		}

		/// <summary>
		/// Every control repaint request is passed to the designer's behavior service with the
		/// rectangle the control asked for.
		/// </summary>
		private void OnControlInvalidationRequired(MapViewControl control, Rectangle bounds)
		{
			_mapUi.Designer.BehaviorService.Invalidate(bounds);
		}

		/// <summary>
		/// Arrow buttons raise CenterMoved with the matching direction; zoom buttons step the
		/// slider by one unit instead of raising an event directly.
		/// </summary>
		private void OnControlClick(MapViewControl control)
		{
			var navigationButton = control as NavigationButton;
			if (navigationButton != null)
			{
				MapDesigner.MoveDirection direction;
				switch (control.Type)
				{
					case MapViewControlType.ButtonDown:
						direction = MapDesigner.MoveDirection.Down;
						break;
					case MapViewControlType.ButtonLeft:
						direction = MapDesigner.MoveDirection.Left;
						break;
					case MapViewControlType.ButtonRight:
						direction = MapDesigner.MoveDirection.Right;
						break;
					case MapViewControlType.ButtonUp:
						direction = MapDesigner.MoveDirection.Up;
						break;
					default:
						throw new InvalidOperationException();
				}
				OnCenterMoved(direction);
			}

			var zoomButton = control as StyledButton;
			if (zoomButton != null)
			{
				var trackBar = Controls.OfType<TrackBar>().First();
				// Setting the slider value raises ValueChanged, which becomes ZoomChanged, so a
				// held plus or minus button zooms repeatedly through the click timer.
				trackBar.Value = zoomButton.Type == MapViewControlType.ZoomMinusButton
					? Math.Max(trackBar.Value - 1, trackBar.MinimumValue)
					: Math.Min(trackBar.Value + 1, trackBar.MaximumValue);
			}
		}

		private IList<MapViewControl> Controls { get; set; }

		private void InitializeControls()
		{
			// Minimum and maximum are set before Value so the initial thumb position uses the real
			// range, and the handler is attached afterwards so construction raises no ZoomChanged.
			this._trackBar = new TrackBar(MapViewControlType.ZoomTrackBar) 
			{MinimumValue = 0, MaximumValue = 100, Value = GetVisualZoomValue()};
			_trackBar.ValueChanged += OnZoomChanged;

			Controls = new List<MapViewControl>
			{
				new NavigationButton(MapViewControlType.ButtonDown),
				new NavigationButton(MapViewControlType.ButtonUp),
				new NavigationButton(MapViewControlType.ButtonLeft),
				new NavigationButton(MapViewControlType.ButtonRight),
				new StyledButton(MapViewControlType.ZoomPlusButton),
				new StyledButton(MapViewControlType.ZoomMinusButton),
				this._trackBar
			};

			// Wiring happens after the list is built, so each control reports repaints and clicks
			// to this glyph.
			CollectionHelper.ForEach(Controls, control => 
			{
				control.InvalidationRequired += OnControlInvalidationRequired;
				control.Click += OnControlClick;
			});
		}

		/// <summary>
		/// Resyncs the slider with the model; detaching the handler first keeps a model-driven
		/// update from being echoed back as a ZoomChanged.
		/// </summary>
		internal void Invalidate()
		{
			_trackBar.ValueChanged -= OnZoomChanged;
			_trackBar.Value = GetVisualZoomValue();
			_trackBar.ValueChanged += OnZoomChanged;
		}

		/// <summary>
		/// The border pen straddles the outer rectangle, so the background fill is inset by half
		/// the border width to begin at the pen's inner edge.
		/// </summary>
		private static void DrawBackground(Graphics g, Rectangle bounds)
		{
			var backgroundBounds = bounds;
			g.DrawRectangle(BorderPen, backgroundBounds);

			backgroundBounds.Inflate(-BorderWidth/2, -BorderWidth/2);
			g.FillRectangle(BackgroundBrush, backgroundBounds);
		}

		/// <summary>
		/// Lays out the top two thirds: the plus button 20 pixels below the top, the minus button
		/// 20 pixels above the slider area's bottom, and the slider filling the gap between them.
		/// </summary>
		private void DrawZoomSlider(Graphics g, Rectangle bounds)
		{
			var zoomBounds = new Rectangle(
				bounds.X,
				bounds.Y,
				bounds.Width,
				bounds.Height/3*2);
			// Centers the 16 pixel buttons across the panel; with width 90 the shift is 37.
			var xShift = (zoomBounds.Width - 16)/2;
			var zoomPlus = Controls.First(control => control.Type == MapViewControlType.ZoomPlusButton);
			var zoomPlusRect = new Rectangle(
				zoomBounds.X + xShift,
				zoomBounds.Y + 20,
				16,
				16);
			zoomPlus.Paint(g, zoomPlusRect);
			var zoomMinus = Controls.First(control => control.Type == MapViewControlType.ZoomMinusButton);
			var zoomMinusRect = new Rectangle(
				zoomBounds.X + xShift,
				zoomBounds.Y + zoomBounds.Height - 20 - 16,
				16,
				16);
			zoomMinus.Paint(g, zoomMinusRect);
			var trackBar = Controls.First(control => control.Type == MapViewControlType.ZoomTrackBar);
			var trackBarShift = new Size(-1, 0);
			// The slider starts one pixel left of the buttons and, with a 300 pixel panel, runs
			// 164 - 36 - 1 = 127 pixels tall.
			Rectangle trackBarRect = new Rectangle(
				zoomPlusRect.X + 8 - 8 + trackBarShift.Width,
				zoomPlusRect.Y + zoomPlusRect.Height + trackBarShift.Height,
				TrackBarWidth,
				zoomMinusRect.Top - zoomPlusRect.Bottom - 1);
			trackBar.Paint(g, trackBarRect);
		}
		private const int TrackBarWidth = 17;

		/// <summary>
		/// Gets the rectangle corresponding to the specified navigation button type
		/// </summary>
		/// <param name="type">Type of the navigation button</param>
		/// <param name="target">Bounds to search specified navigation button in</param>
		/// <returns>Rectangle corresponding to the specified button type</returns>
		/// <exception cref="InvalidOperationException">Thrown when MapViewControlType corresponding to navigation button was not found</exception>
		private static Rectangle GetButtonBounds(MapViewControlType type, Rectangle target)
		{
			// Splits the area into a 3 by 3 grid and picks the middle cell of the top row, bottom
			// row, left column or right column for each arrow.
			var buttonsSize = new Size(target.Width/3, target.Height/3);
			Point location;
			switch (type)
			{
				case MapViewControlType.ButtonDown:
					location = new Point(
						target.X + buttonsSize.Width,
						target.Y + buttonsSize.Height*2);
					break;
				case MapViewControlType.ButtonLeft:
					location = new Point(
						target.X,
						target.Y + buttonsSize.Height);
					break;
				case MapViewControlType.ButtonRight:
					location = new Point(
						target.X + buttonsSize.Width*2,
						target.Y + buttonsSize.Height);
					break;
				case MapViewControlType.ButtonUp:
					location = new Point(
						target.X + buttonsSize.Width,
						target.Y);
					break;
				default:
					throw new InvalidOperationException();
			}
			var rect = new Rectangle(location, buttonsSize);

			const int imageSize = 24;
			// Centers a 24 pixel square in the chosen cell; for a 90 by 100 pane the cells are 30
			// by 33, so the up arrow lands at an offset of (33, 4).
			rect.Height = (rect.Height - imageSize)/2;
			rect.Width = (rect.Width - imageSize)/2;

			return new Rectangle(rect.Location.X + rect.Width, rect.Location.Y + rect.Height, imageSize, imageSize);
		}

		/// <summary>
		/// The arrow grid takes the bottom third of the panel, starting two thirds of the height
		/// down.
		/// </summary>
		private void DrawNavigationPane(Graphics g, Rectangle bounds)
		{
			var navigationPaneBounds = new Rectangle(
				bounds.X,
				bounds.Y + bounds.Height/3*2,
				bounds.Width,
				bounds.Height/3);
			foreach (var control in Controls.OfType<NavigationButton>())
			{
				var buttonBounds = GetButtonBounds(control.Type, navigationPaneBounds);
				control.Paint(g, buttonBounds);
			}
		}
	}
}
