/*
 * Draws a 90 by 300 pixel panel beside the map designer's client area and turns mouse input on it
 * into map panning and zoom changes. The upper two thirds hold zoom-in and zoom-out buttons with a
 * vertical slider between them. The lower third holds four arrow buttons. MapViewGlyphBehavior
 * passes each mouse event to every control in Controls, and each control hit-tests against the
 * Bounds it received at its last Paint. Controls report repaint areas through
 * InvalidationRequired, which is forwarded to the behavior service. Their clicks become
 * CenterMoved or one-step slider moves, and slider changes are raised as ZoomChanged, mapped
 * logarithmically onto the model's zoom range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	/// <summary>
	/// The glyph owns its child controls, while the map state is read through _mapUi.Designer on
	/// each call.
	/// </summary>
	internal class MapViewGlyph : Glyph
	{
		public MapViewGlyph(MapUi mapUi)
			: base(new MapViewGlyphBehavior())
		{
			// _mapUi has to be assigned before InitializeControls, because the slider's starting
			// value is read from _mapUi.Designer's report item.
			_mapUi = mapUi;
			InitializeControls();
		}

		public override IComponent Component => _mapUi.Designer.Component;

		public override Rectangle Bounds
		{
			get
			{
				if (_mapUi.Designer == null)
				{
					return new Rectangle();
				}

				// The panel sits flush against the right edge of the designer, top-aligned. For
				// example, a client rectangle with Right 400 and Top 50 gives a panel at (400, 50,
				// 90, 300).
				var componentBounds = DesignerUtilities.GetClientRectangle(_mapUi.Designer);
				return new Rectangle(componentBounds.Right, componentBounds.Top, Width, Height);
			}
		}

		/// <summary>
		/// A null cursor is returned outside the panel, so only points inside Bounds get the
		/// behavior's cursor.
		/// </summary>
		public override Cursor GetHitTest(Point point)
		{
			return Bounds.Contains(point)
				? Behavior.Cursor
				: null;
		}

		public override Control ComponentDesigner => _mapUi.Designer;

		public override void Paint(PaintEventArgs e)
		{
			// The graphics state is saved so that the clip set below does not leak to later
			// painting on the same Graphics.
			var state = e.Graphics.Save();
			try
			{
				e.Graphics.SetClip(RectangleF.Intersect(e.ClipRectangle, e.Graphics.ClipBounds));
				var bounds = Bounds;
				// The background is drawn first so the controls paint over it. Painting also sets
				// each control's Bounds, which their mouse handling relies on.
				DrawBackground(e.Graphics, bounds);
				DrawZoomSlider(e.Graphics, bounds);
				DrawNavigationPane(e.Graphics, bounds);
			}
			finally
			{
				e.Graphics.Restore(state);
			}
		}

		private static void DrawBackground(Graphics g, Rectangle bounds)
		{
			var rect = bounds;
			g.DrawRectangle(BorderPen, rect);
			// The pen stroke is centred on the rectangle's edge, so shrinking by half the width
			// makes the fill start where the stroke's inner half ends.
			rect.Inflate(-BorderWidth / 2, -BorderWidth / 2);
			g.FillRectangle(BackgroundBrush, rect);
		}

		private void DrawZoomSlider(Graphics g, Rectangle bounds)
		{
			// Integer division runs before the multiplication, so a height of 300 gives a zoom
			// area 200 high.
			var rect = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height / 3 * 2);

			// Centres the 16 pixel wide buttons horizontally: (90 - 16) / 2 = 37.
			var leftAlign = (rect.Width - 16) / 2;
			var plusButton = Controls.First(ch => ch.Type == MapViewControlType.ZoomPlusButton);
			var topBounds = new Rectangle(rect.X + leftAlign, rect.Y + 20, 16, 16);
			plusButton.Paint(g, topBounds);

			var minusButton = Controls.First(ci => ci.Type == MapViewControlType.ZoomMinusButton);
			// The minus button is placed 20 pixels above the bottom of the zoom area. With a 200
			// pixel area that is Y + 164, while the plus button's top is at Y + 20.
			var bottomBounds = new Rectangle(rect.X + leftAlign, rect.Y + rect.Height - 20 - 16, 16, 16);
			minusButton.Paint(g, bottomBounds);

			var track = Controls.First(cr => cr.Type == MapViewControlType.ZoomTrackBar);
			var offset = new Size(-1, 0);
			// The -8 and +8 cancel, so the track starts one pixel left of the buttons. It runs
			// from the plus button's bottom (Y + 36) to one pixel above the minus button, a height
			// of 164 - 36 - 1 = 127.
			var trackBounds = new Rectangle(topBounds.X - 8 + 8 + offset.Width, topBounds.Y + topBounds.Height + offset.Height, 17,
				bottomBounds.Top - topBounds.Bottom - 1);
			track.Paint(g, trackBounds);
		}

		private void DrawNavigationPane(Graphics g, Rectangle bounds)
		{
			// The navigation pane is the lower third of the panel. For a 300 high panel that is Y
			// + 200 with a height of 100.
			var rect = new Rectangle(bounds.X, bounds.Y + bounds.Height / 3 * 2, bounds.Width, bounds.Height / 3);
			foreach (var button in Controls.OfType<NavigationButton>())
			{
				var buttonBounds = GetButtonBounds(button.Type, rect);
				button.Paint(g, buttonBounds);
			}
		}

		private static Rectangle GetButtonBounds(MapViewControlType type, Rectangle pane)
		{
			// The pane is split into a 3 by 3 grid, and the arrows take the middle cells of each
			// edge. A 90 by 100 pane gives 30 by 33 cells.
			var size = new Size(pane.Width / 3, pane.Height / 3);

			Point topLeftPoint;
			switch (type)
			{
				case MapViewControlType.ButtonDown:
					topLeftPoint = new Point(pane.X + size.Width, pane.Y + size.Height * 2);
					break;
				case MapViewControlType.ButtonLeft:
					topLeftPoint = new Point(pane.X, pane.Y + size.Height);
					break;
				case MapViewControlType.ButtonRight:
					topLeftPoint = new Point(pane.X + size.Width * 2, pane.Y + size.Height);
					break;
				case MapViewControlType.ButtonUp:
					topLeftPoint = new Point(pane.X + size.Width, pane.Y);
					break;
				default:
					// Only the four arrow types have a cell. DrawNavigationPane only passes
					// NavigationButton types, and those are only created with arrow types.
					throw new InvalidOperationException();
			}

			var cellBounds = new Rectangle(topLeftPoint, size);
			// A fixed 24 by 24 image rectangle is placed inside the cell, offset by half the
			// difference between the cell's size and 24.
			var topOffset = (cellBounds.Height - 24) / 2;
			var leftOffset = (cellBounds.Width - 24) / 2;
			return new Rectangle(cellBounds.Location.X + topOffset, cellBounds.Location.Y + leftOffset, 24, 24);
		}

		public event Action<MapDesigner.MoveDirection> CenterMoved;

		public event Action<double> ZoomChanged;

		private void OnCenterMoved(MapDesigner.MoveDirection moveDirection)
		{
			CenterMoved?.Invoke(moveDirection);
		}

		private void OnZoomChanged(double v)
		{
			// Listeners receive the model zoom rather than the slider position, and they receive
			// NaN when the report item has no map view.
			ZoomChanged?.Invoke(GetModelZoomValue(v));
		}

		/// <summary>
		/// Mouse events reach the controls in the order this list is built.
		/// </summary>
		private IList<MapViewControl> Controls { get; set; }

		private void InitializeControls()
		{
			// Value is set inside the initializer, before ValueChanged is subscribed, so reading
			// the model's zoom at construction raises no ZoomChanged.
			_trackBar = new TrackBar(MapViewControlType.ZoomTrackBar)
			{
				MinimumValue = TrackMinValue,
				MaximumValue = TrackMaxValue,
				Value = GetVisualZoomValue()
			};
			_trackBar.ValueChanged += OnZoomChanged;
			Controls = new List<MapViewControl>
			{
				new NavigationButton(MapViewControlType.ButtonDown),
				new NavigationButton(MapViewControlType.ButtonUp),
				new NavigationButton(MapViewControlType.ButtonLeft),
				new NavigationButton(MapViewControlType.ButtonRight),
				new StyledButton(MapViewControlType.ZoomPlusButton),
				new StyledButton(MapViewControlType.ZoomMinusButton),
				_trackBar
			};

			// Each control's repaint requests and clicks are routed back through the glyph.
			Controls.ForEach(a =>
			{
				a.InvalidationRequired += OnControlInvalidationRequired;
				a.Click += OnControlClick;
			});
		}

		internal void Invalidate()
		{
			// The handler is removed while the slider is re-synced from the model, so the update
			// is not pushed back as a ZoomChanged. The slider still requests its own repaint.
			_trackBar.ValueChanged -= OnZoomChanged;
			_trackBar.Value = GetVisualZoomValue();
			_trackBar.ValueChanged += OnZoomChanged;
		}

		/// <summary>
		/// Only constant expressions are evaluated. Null or non-constant expressions fall back to
		/// defaultValue, and the result is converted with the invariant culture.
		/// </summary>
		private double Eval(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expressionInfo, double defaultValue) =>
			expressionInfo == null || !expressionInfo.IsConstant
				? defaultValue
				: Convert.ToDouble(_mapUi.Designer.Evaluator.Evaluate(expressionInfo), CultureInfo.InvariantCulture);

		private double GetVisualZoomValue()
		{
			var mapViewPort = _mapUi.Designer.ReportItem.MapViewport;
			var mapView = mapViewPort?.MapView;
			if (mapView == null)
			{
				// Without a map view the slider sits at (100 - 0) / 5 = 20.
				return (TrackMaxValue - TrackMinValue) / 5;
			}

			var minZoom = Eval(mapViewPort.MinimumZoom, DefaultMinZoom);
			var maxZoom = Eval(mapViewPort.MaximumZoom, DefaultMaxZoom);
			var mapZoomValue = Eval(mapView.Zoom, DefaultMapViewZoom);
			// The zoom is mapped onto 0 to 100 on a log scale. With the defaults 20 and 20000 and
			// a zoom of 100: log10(5) / log10(1000) * 100 ≈ 23.3.
			return Math.Log10(mapZoomValue / minZoom) / Math.Log10(maxZoom / minZoom) * 100;
		}

		private double GetModelZoomValue(double visVal)
		{
			var mapViewPort = _mapUi.Designer.ReportItem.MapViewport;
			if (mapViewPort?.MapView == null)
			{
				return double.NaN;
			}
			var minZoom = Eval(mapViewPort.MinimumZoom, DefaultMinZoom);
			var maxZoom = Eval(mapViewPort.MaximumZoom, DefaultMaxZoom);
			// This is the inverse of GetVisualZoomValue. Slider 0 gives minZoom, 100 gives
			// maxZoom, and 23.3 gives about 20 * 1000^0.233 ≈ 100. With the defaults, one slider
			// step multiplies the zoom by 1000^0.01 ≈ 1.07.
			return minZoom * Math.Pow(maxZoom / minZoom, visVal / TrackRange);
		}

		private void OnControlInvalidationRequired(MapViewControl control, Rectangle invalidateRect)
		{
			_mapUi.Designer.BehaviorService.Invalidate(invalidateRect);
		}

		private void OnControlClick(MapViewControl control)
		{
			// Arrow clicks are raised as CenterMoved. Because of the base class's click timer,
			// holding a button repeats the move.
			if (control is NavigationButton)
			{
				MapDesigner.MoveDirection moveDirection;
				switch (control.Type)
				{
					case MapViewControlType.ButtonDown:
						moveDirection = MapDesigner.MoveDirection.Down;
						break;
					case MapViewControlType.ButtonLeft:
						moveDirection = MapDesigner.MoveDirection.Left;
						break;
					case MapViewControlType.ButtonRight:
						moveDirection = MapDesigner.MoveDirection.Right;
						break;
					case MapViewControlType.ButtonUp:
						moveDirection = MapDesigner.MoveDirection.Up;
						break;
					default:
						throw new InvalidOperationException();
				}

				OnCenterMoved(moveDirection);
			}

			if (control is StyledButton styledButton)
			{
				// Plus and minus move the slider by one step, clamped to its range. The Value
				// setter then raises ZoomChanged, but only if the value actually changes, so
				// nothing is raised at either end.
				var track = Controls.OfType<TrackBar>().First();
				track.Value = styledButton.Type == MapViewControlType.ZoomMinusButton
					? Math.Max(track.Value - 1, track.MinimumValue)
					: Math.Min(track.Value + 1, track.MaximumValue);
			}
		}

		/// <summary>
		/// The border width comes from converting 3pt to display units. The pen and brushes are
		/// static and shared by all glyph instances.
		/// </summary>
		private static readonly int BorderWidth = ConversionService.ToDisplayWidthUnscaled(new PageReportModel.Length("3pt"));
		private static readonly Pen BorderPen = new Pen(new SolidBrush(Color.FromKnownColor(KnownColor.Control)), BorderWidth);
		private static readonly Brush BackgroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Window));
		private const double TrackMinValue = 0;
		private const double TrackMaxValue = 100;
		private const double DefaultMinZoom = 20;
		private const double DefaultMaxZoom = 20000;
		private const double DefaultMapViewZoom = 100;
		private readonly MapUi _mapUi;
		private TrackBar _trackBar;
		private const int Width = 90;
		private const int Height = 300;
		/// <summary>
		/// TrackRange must equal TrackMaxValue - TrackMinValue, because GetModelZoomValue divides
		/// the slider value by it.
		/// </summary>
		private const double TrackRange = 100;

		/// <summary>
		/// TrackBar overrides the mouse handlers without calling the base class, so it never starts
		/// a click timer or raises Click. It reports changes only through ValueChanged.
		/// </summary>
		private class TrackBar : MapViewControl
		{
			public TrackBar(MapViewControlType type)
				: base(type)
			{
			}

			public double MaximumValue
			{
				get => _maxValue;
				set
				{
					// Changes smaller than double.Epsilon are ignored. Any other change repaints
					// the whole track.
					if (Math.Abs(_maxValue - value) > double.Epsilon)
					{
						_maxValue = value;
						OnInvalidate();
					}
				}
			}

			public double MinimumValue
			{
				get => _minValue;
				set
				{
					if (Math.Abs(_minValue - value) > double.Epsilon)
					{
						_minValue = value;
						OnInvalidate();
					}
				}
			}

			public double Value
			{
				get => _value;
				set
				{
					if (Math.Abs(_value - value) > double.Epsilon)
					{
						// The old tracker position is computed before _value is overwritten. The
						// repaint rectangle is the union of the old and new positions, widened by
						// 5 pixels.
						var sliderPreviousPosition = GetTrackerRect(Value, MaximumValue, MinimumValue);
						var sliderNewPosition = GetTrackerRect(value, MaximumValue, MinimumValue);
						var invalidationRect = Rectangle.FromLTRB(
							Math.Min(sliderPreviousPosition.Left, sliderNewPosition.Left),
							Math.Min(sliderPreviousPosition.Top, sliderNewPosition.Top),
							Math.Max(sliderPreviousPosition.Right, sliderNewPosition.Right),
							Math.Max(sliderPreviousPosition.Bottom, sliderNewPosition.Bottom));
						// Value is not clamped here. Callers keep it within range: GetOffsetValue
						// by construction, and the zoom buttons through Math.Min and Math.Max.
						_value = value;
						OnInvalidate(GetTrackerInvalidationRect(invalidationRect));
						OnValueChanged();
					}
				}
			}

			/// <summary>
			/// This 5 pixel value is used both as the vertical mouse-move threshold and as the
			/// margin around the tracker's repaint area.
			/// </summary>
			private const int TrackerSmallChange = 5;
			private double _value;
			private double _maxValue;
			private double _minValue;
			private bool _leftButtonDown;
			private Point? _mouseLocation;
			/// <summary>
			/// Width 9 is used as the tracker's vertical extent and Height 16 as its horizontal
			/// extent, so the drawn tracker is 16 wide and 9 tall.
			/// </summary>
			private static readonly Size TrackerSize = new Size(9, 16);
			private const int TrackLineHeight = 3;
			private static readonly Color TrackLineColor = Color.FromArgb(90, 93, 90);

			private static readonly Color TrackerBorderColor = SystemColors.ControlDark;
			private static readonly Color TrackerHotColor = SystemColors.Control;
			private static readonly Color TrackerColor = SystemColors.Control;
			private static readonly Color TrackerGradientColor = Color.Silver;
			private static readonly Color TrackerHotGradientColor = SystemColors.GradientActiveCaption;
			private static readonly Color TrackerBorderHotColor = Color.SteelBlue;

			/// <summary>
			/// These auto-properties replace the base setters that raise repaint requests, so hover
			/// changes here are repainted explicitly in OnMouseMove.
			/// </summary>
			protected override bool IsHovered { get; set; }

			protected override bool IsMouseDown { get; set; }

			public event Action<double> ValueChanged;

			private void OnValueChanged()
			{
				ValueChanged?.Invoke(Value);
			}

			public override void OnMouseDown(Point location)
			{
				// Every control receives every event, so presses outside the track are ignored
				// here.
				if (!Bounds.Contains(location))
				{
					return;
				}

				_mouseLocation = location;

				var rect = GetTrackerRect(Value, MaximumValue, MinimumValue);
				// A press on the tracker starts a drag. A press anywhere else on the track jumps
				// the value to that height.
				if (rect.Contains(location) && !_leftButtonDown)
				{
					_leftButtonDown = true;
				}
				else
				{
					var val = GetOffsetValue(location);
					Value = MinimumValue + val;
				}
			}

			public override void OnMouseMove(Point location)
			{
				// Once a location is recorded, moves within 5 pixels vertically of it are dropped.
				// For example, after y 100 a move to y 104 is ignored and a move to y 106 is
				// handled. Horizontal-only movement is ignored as well.
				if (_mouseLocation.HasValue && Math.Abs(_mouseLocation.Value.Y - location.Y) <= TrackerSmallChange)
				{
					return;
				}
				_mouseLocation = location;
				var sliderRect = GetTrackerRect(Value, MaximumValue, MinimumValue);
				if (sliderRect.Contains(location))
				{
					if (!IsHovered)
					{
						IsHovered = true;
						OnInvalidate(GetTrackerInvalidationRect(sliderRect));
					}
				}
				else if (IsHovered)
				{
					IsHovered = false;
					OnInvalidate(GetTrackerInvalidationRect(sliderRect));
				}

				// Hover is tracked without a pressed button, but the value only follows the mouse
				// during a drag that started on the tracker.
				if (!_leftButtonDown)
				{
					return;
				}

				Value = MinimumValue + GetOffsetValue(location);
			}

			public override void OnMouseUp()
			{
				// Clearing the recorded location means the next move is handled whatever its
				// distance.
				_leftButtonDown = false;
				_mouseLocation = null;
			}

			private double GetOffsetValue(PointF location)
			{
				// The value is measured upward from the track's bottom and clamped to 0 at the
				// bottom and to the full range at the top. For a 127 pixel track with a range of
				// 100, a point 60 pixels up gives 60 * 100 / 127 ≈ 47.2.
				var offsetY = Bounds.Bottom - location.Y;

				double val;
				if (offsetY <= 0)
				{
					val = 0;
				}
				else if (offsetY >= Bounds.Height)
				{
					val = MaximumValue - MinimumValue;
				}
				else
				{
					var scale = (MaximumValue - MinimumValue) / Bounds.Height;
					val = offsetY * scale;
				}
				return val;
			}

			private static Rectangle GetTrackerInvalidationRect(Rectangle sliderRect)
			{
				return Rectangle.Inflate(sliderRect, TrackerSmallChange, TrackerSmallChange);
			}

			private Rectangle GetTrackerRect(double val, double maxVal, double minVal)
			{
				// t is how far the tracker's bottom sits above the track's bottom, scaled over the
				// track height minus the tracker's height. For example, a height of 127 at value
				// 50 gives t = 118 * 0.5 = 59, putting the tracker's top at Bottom - 68.
				var t = Math.Abs(maxVal - minVal) < double.Epsilon
					? Bounds.Top
					: (Bounds.Height - TrackerSize.Width) * (val - minVal) / (maxVal - minVal);
				var r = new Rectangle(Bounds.X, (int)(Bounds.Bottom - t - TrackerSize.Width), TrackerSize.Height,
					TrackerSize.Width);
				return r;
			}

			public override void Paint(Graphics g, Rectangle bounds)
			{
				base.Paint(g, bounds);
				// The 3 pixel line is centred under the 16 pixel wide tracker: X + 8 - 1.
				var lineRect = new RectangleF(bounds.X + TrackerSize.Height / 2 - 1, bounds.Top, 3, bounds.Height);
				DrawTrackLine(g, lineRect);
				// With an empty range there is no meaningful position, so only the line is drawn.
				if (Math.Abs(MaximumValue - MinimumValue) > double.Epsilon)
				{
					DrawTracker(g, GetTrackerRect(Value, MaximumValue, MinimumValue));
				}
			}

			private void DrawTracker(Graphics g, RectangleF rect)
			{
				var state = g.Save();
				g.SmoothingMode = SmoothingMode.AntiAlias;
				var path = BuildTrackerPath(rect);
				// The path is built before the offset. The shifted copy becomes a shadow path
				// filled first, and the gradient brush is also built on the shifted rectangle.
				rect.Offset(1f, 0.5f);
				var shadowPath = BuildTrackerPath(rect);
				using (var shadowBrush = new SolidBrush(ControlPaint.Light(TrackerBorderColor)))
				{
					g.FillPath(shadowBrush, shadowPath);
				}
				var start = IsHovered ? TrackerHotColor : TrackerColor;
				var end = IsHovered ? TrackerHotGradientColor : TrackerGradientColor;
				using (var brush = new LinearGradientBrush(rect, start, end, LinearGradientMode.Vertical))
				{
#pragma warning disable CA1416 // This call site is reachable on Win8 only
					brush.SetSigmaBellShape(0.9f);
#pragma warning restore CA1416 // This call site is reachable on Win8 only
					g.FillPath(brush, path);
				}
				var color = IsHovered ? TrackerBorderHotColor : TrackerBorderColor;
				using (var borderPen = new Pen(color))
				{
					g.DrawPath(borderPen, path);
				}
				g.Restore(state);
			}

			/// <summary>
			/// The returned path is a closed rectangle outline.
			/// </summary>
			private static GraphicsPath BuildTrackerPath(RectangleF trackRect)
			{
				var path = new GraphicsPath();
				path.AddLines(new[]
				{
				new PointF(trackRect.Left, trackRect.Top),
				new PointF(trackRect.Right, trackRect.Top),
				new PointF(trackRect.Right, trackRect.Bottom),
				new PointF(trackRect.Left, trackRect.Bottom),
				new PointF(trackRect.Left, trackRect.Top)
			});
				path.CloseFigure();
				return path;
			}

			[SuppressMessage("ReSharper", "PossibleLossOfFraction")]
			private static void DrawTrackLine(Graphics g, RectangleF rect)
			{
				var first = TrackLineColor;
				var second = ControlPaint.Light(first);
				var third = ControlPaint.Light(second);
				var fourth = ControlPaint.Light(third);
				var brush = new LinearGradientBrush(new Point((int)rect.Left, (int)rect.Top), new Point((int)rect.Left + (int)rect.Width, (int)rect.Top), first, fourth)
				{
					InterpolationColors = new ColorBlend
					{
						Colors = new[] { first, second, third, fourth },
						Positions = new[] { 0f, 0.25f, 0.65f, 1f }
					}
				};
				var state = g.Save();
				g.SmoothingMode = SmoothingMode.HighQuality;
				// Caps are circles with the line's width as diameter, placed at both ends. The
				// rectangle between them runs from centre to centre, so a 3 by 127 line gets a 124
				// high middle starting 1.5 pixels down.
				g.FillEllipse(brush, new RectangleF(rect.Left, rect.Top, rect.Width, rect.Width));
				g.FillEllipse(brush, new RectangleF(rect.Left, rect.Top + rect.Height - rect.Width, rect.Width, rect.Width));
				var y = rect.Top + rect.Width / 2;
				var height = rect.Height - rect.Width;
				g.FillRectangle(brush, new RectangleF(rect.Left, y, rect.Width, height));
				g.Restore(state);
			}
		}

		private class NavigationButton : MapViewControl
		{
			public NavigationButton(MapViewControlType type)
				: base(type)
			{
			}

			public override void Paint(Graphics g, Rectangle bounds)
			{
				base.Paint(g, bounds);
				var image = GetImage();
				// The whole image is stretched to fill the 24 by 24 bounds.
				g.DrawImage(image, bounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
			}

			private Image GetImage()
			{
				// The pressed image takes priority over the hovered image, and the hovered image
				// over the normal one.
				return !IsMouseDown ? IsHovered ? GetHoveredImage() : GetOrdinalImage() : GetMouseDownImage();
			}

			private Image GetOrdinalImage()
			{
				switch (Type)
				{
					case MapViewControlType.ButtonDown:
						return Design.Resources.MapUI.down_navigation_arrow;
					case MapViewControlType.ButtonLeft:
						return Design.Resources.MapUI.left_navigation_arrow;
					case MapViewControlType.ButtonRight:
						return Design.Resources.MapUI.right_navigation_arrow;
					case MapViewControlType.ButtonUp:
						return Design.Resources.MapUI.up_navigation_arrow;
					default:
						throw new InvalidOperationException();
				}
			}

			private Image GetHoveredImage()
			{
				switch (Type)
				{
					case MapViewControlType.ButtonDown:
						return Design.Resources.MapUI.down_navigation_arrow_hover;
					case MapViewControlType.ButtonLeft:
						return Design.Resources.MapUI.left_navigation_arrow_hover;
					case MapViewControlType.ButtonRight:
						return Design.Resources.MapUI.right_navigation_arrow_hover;
					case MapViewControlType.ButtonUp:
						return Design.Resources.MapUI.up_navigation_arrow_hover;
					default:
						throw new InvalidOperationException();
				}
			}

			private Image GetMouseDownImage()
			{
				switch (Type)
				{
					case MapViewControlType.ButtonDown:
						return Design.Resources.MapUI.down_navigation_arrow_pressed;
					case MapViewControlType.ButtonLeft:
						return Design.Resources.MapUI.left_navigation_arrow_pressed;
					case MapViewControlType.ButtonRight:
						return Design.Resources.MapUI.right_navigation_arrow_pressed;
					case MapViewControlType.ButtonUp:
						return Design.Resources.MapUI.up_navigation_arrow_pressed;
					default:
						throw new InvalidOperationException();
				}
			}
		}

		private class StyledButton : MapViewControl
		{
			private static readonly Color BorderColor = SystemColors.ControlDark;

			private static readonly Color NormalEndColor = Color.Silver;

			private static readonly Color NormalStartColor = SystemColors.Control;

			public StyledButton(MapViewControlType type)
				: base(type)
			{
			}

			public override void Paint(Graphics g, Rectangle bounds)
			{
				base.Paint(g, bounds);
				using (var brush = new SolidBrush(Color.FromKnownColor(KnownColor.Window)))
				{
					// A square window-coloured fill goes under the round button so the ellipse
					// edges are drawn over a known colour.
					g.FillRectangle(brush, bounds);
				}
				DrawBackground(g, GetGradientColors(), bounds);
				using (var borderPeen = new Pen(GetBorderColor()))
				{
					var ellipseBounds = bounds;
					// The border ellipse is shrunk by one pixel so its right and bottom strokes
					// stay inside the bounds.
					ellipseBounds.Width -= 1;
					ellipseBounds.Height -= 1;
					var state = g.Save();
					g.SmoothingMode = SmoothingMode.AntiAlias;
					g.DrawEllipse(borderPeen, ellipseBounds);
					g.Restore(state);
				}
				// The icon is centred, rounding half-pixel offsets.
				var imageLoc = new Point(bounds.X + (int)Math.Round((bounds.Width / 2f - Image.Width / 2f)), bounds.Y + (int)Math.Round((bounds.Height / 2f - Image.Height / 2f)));
				g.DrawImage(Image, imageLoc);
			}

			[SuppressMessage("ReSharper", "PossibleLossOfFraction")]
			private static void DrawBackground(Graphics g, GradientColors colors, Rectangle bounds)
			{
				// A gradient brush cannot be built on an empty rectangle, so drawing is skipped
				// for zero or negative sizes.
				if (bounds.Width <= 0 || bounds.Height <= 0)
				{
					return;
				}

				using (var brush = new LinearGradientBrush(bounds, colors.Start, colors.End, LinearGradientMode.Vertical))
				{
#pragma warning disable CA1416 // This call site is reachable on Win8 only
					brush.SetSigmaBellShape(0.9f);
#pragma warning restore CA1416 // This call site is reachable on Win8 only
					g.FillEllipse(brush, bounds);
				}
			}

			private Image Image =>
				Type == MapViewControlType.ZoomMinusButton
					? Design.Resources.MapUI.Minus
					: Design.Resources.MapUI.Plus;

			private Color GetBorderColor()
			{
				// Hovered without a press gives the lightest border, pressed gives a lighter one,
				// and otherwise the base colour is used.
				return IsHovered && !IsMouseDown
					? ControlPaint.LightLight(BorderColor)
					: IsMouseDown
						? ControlPaint.Light(BorderColor)
						: BorderColor;
			}

			private GradientColors GetGradientColors()
			{
				// Pressing reverses the gradient direction so the button looks pushed in.
				return IsMouseDown
					? new GradientColors(NormalEndColor, NormalStartColor)
					: new GradientColors(NormalStartColor, NormalEndColor);
			}

			private struct GradientColors
			{
				public readonly Color Start;
				public readonly Color End;

				public GradientColors(Color start, Color end)
				{
					Start = start;
					End = end;
				}
			}
		}

		/// <summary>
		/// Bounds is set only by Paint, so hit tests use the last painted position. Before the
		/// first paint Bounds is empty and contains no point.
		/// </summary>
		private abstract class MapViewControl
		{
			private const int DelayBetweenClicks = 300;
			private bool _isHovered;
			private bool _isMouseDown;
			private Timer _clickTimer;

			protected MapViewControl(MapViewControlType type)
			{
				Type = type;
			}

			public MapViewControlType Type { get; private set; }

			protected Rectangle Bounds { get; private set; }

			protected virtual bool IsHovered
			{
				get => _isHovered;
				set
				{
					// Repaints are requested only on an actual state change.
					if (_isHovered == value)
					{
						return;
					}
					_isHovered = value;
					OnInvalidate();
				}
			}

			protected virtual bool IsMouseDown
			{
				get => _isMouseDown;
				set
				{
					if (_isMouseDown == value)
					{
						return;
					}
					_isMouseDown = value;
					OnInvalidate();
				}
			}

			public virtual void OnMouseDown(Point location)
			{
				// A press outside the control clears IsMouseDown, which is why each control can
				// receive every press.
				IsMouseDown = Bounds.Contains(location);
				if (IsMouseDown)
				{
					// While the button is held, the timer raises Click every 300 ms, giving
					// auto-repeat.
					_clickTimer = new Timer { Interval = DelayBetweenClicks };
					_clickTimer.Tick += (o, e) => OnClick();
					_clickTimer.Start();
				}
			}

			public virtual void OnMouseUp()
			{
				_clickTimer?.Stop();
				// If the press started inside the control, release raises one more click even when
				// the mouse has left it, because moving only updates hover.
				if (IsMouseDown)
				{
					IsMouseDown = false;
					OnClick();
				}
			}

			public virtual void OnMouseMove(Point location)
			{
				IsHovered = Bounds.Contains(location);
			}

			public virtual void Paint(Graphics g, Rectangle bounds)
			{
				Bounds = bounds;
			}

			protected virtual void OnInvalidate()
			{
				OnInvalidate(Bounds);
			}

			protected virtual void OnInvalidate(Rectangle rect)
			{
				InvalidationRequired?.Invoke(this, rect);
			}

			protected virtual void OnClick()
			{
				Click?.Invoke(this);
			}

			/// <summary>
			/// These are public delegate fields rather than events. The glyph attaches to them with
			/// +=.
			/// </summary>
			public Action<MapViewControl, Rectangle> InvalidationRequired;
			public Action<MapViewControl> Click;
		}

		private class MapViewGlyphBehavior : Behavior.Behavior
		{
			/// <summary>
			/// The mouse button is not checked, so any button is passed to the controls as a press.
			/// </summary>
			public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
			{
				var point = mouseLoc;
				((MapViewGlyph)g).Controls.ForEach(by => by.OnMouseDown(point));
				return true;
			}

			public override bool OnMouseUp(Glyph g, MouseButtons button)
			{
				((MapViewGlyph)g).Controls.ForEach(by => by.OnMouseUp());
				return true;
			}

			public override bool OnMouseMove(Glyph g, MouseButtons button, Point mouseLoc)
			{
				var point = mouseLoc;
				((MapViewGlyph)g).Controls.ForEach(by => by.OnMouseMove(point));
				return true;
			}
		}

		/// <summary>
		/// The four arrow values go to NavigationButton and the plus and minus values go to
		/// StyledButton. GetButtonBounds and the click handling only map the arrow values.
		/// </summary>
		private enum MapViewControlType
		{
			ButtonUp,
			ButtonLeft,
			ButtonRight,
			ButtonDown,
			ZoomPlusButton,
			ZoomMinusButton,
			ZoomTrackBar,
		}
	}
}
