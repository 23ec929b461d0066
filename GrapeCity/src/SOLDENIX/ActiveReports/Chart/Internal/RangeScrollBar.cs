/*
 * Models a horizontal scrollbar over a numeric range and paints it with a mouse handler bound to
 * each part. SetRange stores the ends in order, and ClampToRange then fits ThumbSize and Position
 * inside them; neither SetRange nor the Position setter clamps on its own. Paint lays out the end
 * buttons, the thumb and the two track pieces from these values, drawing each one after EndDrawing
 * and following it with DrawMouseHandler. The handlers call Scroll or set Position directly,
 * snapping to StepSize multiples counted from minimum, and every change of Position raises
 * PositionChanged.
 */
namespace GrapeCity.ActiveReports.Chart.Internal;

using System;
using System.Drawing;

using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Graphics;

/// <summary>
/// Data model for a scrollbar control.
/// </summary>
/// <remarks>Use <see cref="Paint">Paint</see> to render the control.</remarks>
internal class RangeScrollBar
{
	/// <summary>
	/// Set only by SetRange, which keeps minimum no greater than maximum.
	/// </summary>
	private double minimum;
	private double maximum;
	/// <summary>
	/// In range units, not pixels.
	/// </summary>
	private double position;
	private double thumbSize;
	private double stepSize;
	private bool buttonsVisible;
	private bool enabled;
	/// <summary>
	/// All five handlers are created once in the constructor and reused by every Paint.
	/// </summary>
	private PageScrollHandler pageHandler;
	private TrackScrollHandler trackHandler;
	private LeftScrollHandler leftHandler;
	private RightScrollHandler rightHandler;
	private ThumbDragHandler thumbHandler;
	private Color trackColor = Color.FromArgb(172, 168, 153);
	private Color buttonColor = Color.FromArgb(236, 233, 216);
	private Color borderColor = Color.Black;
	/// <summary>
	/// Sets the pixel size of the end buttons and the thumb height. It also decides whether button
	/// glyphs are drawn.
	/// </summary>
	private int buttonSize = 10;

	/// <summary>
	/// Constructor.
	/// </summary>
	public RangeScrollBar()
	{
		leftHandler = new LeftScrollHandler(this);
		rightHandler = new RightScrollHandler(this);
		pageHandler = new PageScrollHandler(this);
		trackHandler = new TrackScrollHandler(this);
		thumbHandler = new ThumbDragHandler(this);
	}

	/// <summary>
	/// Gets or sets the range control's position.
	/// </summary>
	public double Position
	{
		get
		{
			return position;
		}

		set
		{
			double previous = position;
			position = value;
			// Fires only on a real change; the NaN test is needed because NaN != NaN would
			// otherwise report a change when both values are NaN.
			if (previous != value && !(double.IsNaN(previous) && double.IsNaN(value)) && PositionChanged != null)
			{
				PositionChanged(this, new ScrollPositionEventArgs(Position));
			}
		}
	}

	/// <summary>
	/// Gets or sets the scrollbar's extent.
	/// </summary>
	public double ThumbSize
	{
		get
		{
			return thumbSize;
		}

		set
		{
			// Negative input is stored as its magnitude, as StepSize does.
			thumbSize = System.Math.Abs(value);
		}
	}

	/// <summary>
	/// Gets the position of the thumb's end.
	/// </summary>
	public double ThumbEnd
	{
		get
		{
			return position + thumbSize;
		}
	}

	/// <summary>
	/// Gets or sets the scrollbar's smallchange.
	/// </summary>
	public double StepSize
	{
		get
		{
			return stepSize;
		}

		set
		{
			stepSize = System.Math.Abs(value);
		}
	}

	/// <summary>
	/// Gets or sets whether the scrollbar indicators are visible.
	/// </summary>
	public bool ButtonsVisible
	{
		get
		{
			// Paint draws nothing while this is false, so a disabled bar or a zero ButtonSize
			// leaves the whole control unpainted.
			return Enabled && buttonsVisible && ButtonSize > 0;
		}

		set
		{
			buttonsVisible = value;
		}
	}

	/// <summary>
	/// Gets or sets whether the scrollbar is enabled.
	/// </summary>
	public bool Enabled
	{
		get
		{
			return enabled;
		}

		set
		{
			enabled = value;
		}
	}

	public Color TrackColor
	{
		get
		{
			return trackColor;
		}

		set
		{
			trackColor = value;
		}
	}

	public Color ButtonColor
	{
		get
		{
			return buttonColor;
		}

		set
		{
			buttonColor = value;
		}
	}

	public Color BorderColor
	{
		get
		{
			return borderColor;
		}

		set
		{
			borderColor = value;
		}
	}

	/// <summary>
	/// Gets or sets the width and height of the buttons at the ends of the bar.
	/// </summary>
	public int ButtonSize
	{
		get
		{
			return buttonSize;
		}

		set
		{
			buttonSize = System.Math.Max(0, value);
		}
	}

	public event PositionChangedHandler PositionChanged;

	public void Paint(GraphicsStateBase graphics, RectangleF bounds, IPointTransformer transformer)
	{
		// The !(x > 0) form also rejects NaN sizes.
		if (!(bounds.Width > 0f) || !(bounds.Height > 0f) || !ButtonsVisible)
		{
			return;
		}

		Line line = new Line(borderColor, 1);
		Backdrop track = new Backdrop(trackColor);
		// End buttons need room for more than three buttons. With ButtonSize 10 and width 35 the
		// track becomes 15 wide, starting 10 further right; at width 30 no buttons are drawn and
		// the track keeps the full width.
		if (bounds.Width > ButtonSize * 3)
		{
			RectangleF button = bounds;
			button.Width = button.Height = ButtonSize;
			graphics.EndDrawing();
			DrawButton(graphics, button, ButtonType.Left);
			graphics.DrawMouseHandler(leftHandler);
			button.X = bounds.Right - button.Width;
			graphics.EndDrawing();
			DrawButton(graphics, button, ButtonType.Right);
			graphics.DrawMouseHandler(rightHandler);
			bounds.Width -= ButtonSize * 2;
			bounds.X += ButtonSize;
		}

		// If SetRange has not given a positive span, nothing past the buttons is drawn.
		double range = System.Math.Max(0d, System.Math.Abs(minimum - maximum));
		if (!(range > 0d))
		{
			return;
		}

		RectangleF thumb = bounds;
		// Thumb width and offset scale with the track. For a range of 100, ThumbSize 20, Position
		// 30 above minimum and a track 200 wide, the thumb is 40 wide at X + 60.
		thumb.Width = bounds.Width * (float)(ThumbSize / range);
		thumb.X += bounds.Width * (float)((Position - minimum) / range);
		thumb.Height = ButtonSize;
		graphics.EndDrawing();
		DrawButton(graphics, thumb, ButtonType.Thumb);
		DrawParams drawParams = new DrawParams(-1, transformer);
		graphics.DrawMouseHandler(thumbHandler, drawParams);
		// The track piece before the thumb pages backward and the piece after it pages forward,
		// through their handlers.
		if (thumb.X > bounds.X)
		{
			RectanglePath before = new RectanglePath(line, track, bounds.X, bounds.Y, thumb.X - bounds.X, bounds.Height);
			graphics.EndDrawing();
			graphics.DrawObject(before);
			graphics.DrawMouseHandler(pageHandler);
		}

		if (thumb.Right < bounds.Right)
		{
			RectanglePath after = new RectanglePath(line, track, thumb.Right, bounds.Y, bounds.Right - thumb.Right, bounds.Height);
			graphics.EndDrawing();
			graphics.DrawObject(after);
			graphics.DrawMouseHandler(trackHandler);
		}
	}

	private void DrawButton(GraphicsStateBase graphics, RectangleF bounds, ButtonType type)
	{
		Line line = new Line(borderColor, 1);
		RectanglePath frame = new RectanglePath(line, new Backdrop(buttonColor), bounds.X, bounds.Y, bounds.Width, bounds.Height);
		graphics.DrawObject(frame);
		// The frame is always drawn, but glyphs need buttonSize above 6. This reads the field, so
		// the thumb's grip follows the button size, not the thumb's width.
		if (buttonSize <= 6)
		{
			return;
		}

		float centerX = bounds.X + bounds.Width / 2f;
		float centerY = bounds.Y + bounds.Height / 2f;
		switch (type)
		{
			case ButtonType.Command:
			{
				LinePath bar = new LinePath(line, new PointF(bounds.X + 3f, centerY), new PointF(bounds.Right - 3f, centerY));
				graphics.DrawObject(bar);
				break;
			}

			case ButtonType.Thumb:
			{
				LinePath grip = new LinePath(line, PointF.Empty, PointF.Empty);
				for (int i = 0; i < 3; i++)
				{
					// Three grip lines at centerX - 3, centerX and centerX + 3, each inset 3 from
					// top and bottom.
					float x = centerX + 3 * (i - 1);
					grip.Points = new PointF[] { new PointF(x, bounds.Y + 3f), new PointF(x, bounds.Bottom - 3f) };
					graphics.DrawObject(grip);
				}

				break;
			}

			case ButtonType.Left:
			{
				// Arrow half-width for the chevron. Width 10 gives floor(floor(3) / 2) = 1, so the
				// tip sits 1 left of center and the arms span 2 above and below; width 20 gives 4.
				// The Right case mirrors it.
				float arrow = (float)System.Math.Floor(System.Math.Floor((double)((bounds.Width - 4f) / 2f)) / 2d);
				LinePath path = new LinePath(new PointF[] { new PointF(centerX + arrow, centerY - (2f * arrow)), new PointF(centerX - arrow, centerY), new PointF(centerX + arrow, centerY + (2f * arrow)) });
				path.Line = line;
				graphics.DrawObject(path);
				break;
			}

			case ButtonType.Right:
			{
				float arrow = (float)System.Math.Floor(System.Math.Floor((double)((bounds.Width - 4f) / 2f)) / 2d);
				LinePath path = new LinePath(line, new PointF[] { new PointF(centerX - arrow, centerY - (2f * arrow)), new PointF(centerX + arrow, centerY), new PointF(centerX - arrow, centerY + (2f * arrow)) });
				graphics.DrawObject(path);
				break;
			}
		}
	}

	/// <summary>
	/// Arguments may come in either order, and Position is left untouched; call ClampToRange
	/// afterwards.
	/// </summary>
	public void SetRange(double first, double second)
	{
		minimum = System.Math.Min(first, second);
		maximum = System.Math.Max(first, second);
	}

	/// <summary>
	/// When enabled, the thumb shrinks to fit the range and Position is clamped, upper bound last:
	/// range 0..100, thumb 30, Position 90 becomes 70. When disabled, the thumb covers the whole
	/// range. Each Position assignment may raise PositionChanged.
	/// </summary>
	public void ClampToRange()
	{
		double range = System.Math.Max(0d, System.Math.Abs(minimum - maximum));
		if (Enabled)
		{
			ThumbSize = System.Math.Min(range, ThumbSize);
			Position = System.Math.Max(Position, minimum);
			Position = System.Math.Min(Position, maximum - ThumbSize);
		}
		else
		{
			ThumbSize = range;
			Position = minimum;
		}
	}

	public void Scroll(ScrollCmd command)
	{
		if (!Enabled)
		{
			return;
		}

		double amount;
		// Bit 2 chooses a page (ThumbSize) over a step, and bit 1 chooses forward.
		int page = (int)command & 2;
		amount = page != 0 ? ThumbSize : StepSize;
		int forward = (int)command & 1;
		if (forward != 0)
		{
			Position = System.Math.Min(Position + amount, maximum - ThumbSize);
		}
		else
		{
			Position = System.Math.Max(Position - amount, minimum);
		}

		// Snaps to the StepSize grid from minimum: with minimum 0 and step 10, Position 27 gives
		// remainder -3 and ends at 30, while 23 ends at 20. Position is assigned up to three times
		// in Scroll, and each change raises PositionChanged.
		double remainder = System.Math.IEEERemainder(Position - minimum, StepSize);
		if (remainder > StepSize / 2d)
		{
			Position += StepSize;
		}

		Position -= remainder;
	}

	/// <summary>
	/// Only mouse-down must be overridden; move and up are virtual for thumb dragging, and all
	/// other events are ignored.
	/// </summary>
	private abstract class ScrollMouseHandler: IMouseHandler
	{
		protected RangeScrollBar scrollBar;

		private ScrollMouseHandler()
		{
		}

		public ScrollMouseHandler(RangeScrollBar owner)
		{
			this.scrollBar = owner;
		}

		public abstract void OnMouseDown(GraphMouseEventArgs e);

		public virtual void OnMouseMove(GraphMouseEventArgs e)
		{
		}

		public void OnMouseEnter(GraphMouseEventArgs e)
		{
		}

		public void OnMouseHover(GraphMouseEventArgs e)
		{
		}

		public void OnMouseLeave(GraphMouseEventArgs e)
		{
		}

		public virtual void OnMouseUp(GraphMouseEventArgs e)
		{
		}

		public void OnMouseWheel(GraphMouseEventArgs e)
		{
		}
	}

	/// <summary>
	/// Bound to the track before the thumb; a press pages backward.
	/// </summary>
	private class PageScrollHandler: ScrollMouseHandler
	{
		public PageScrollHandler(RangeScrollBar owner) : base(owner)
		{
		}

		public override void OnMouseDown(GraphMouseEventArgs e)
		{
			this.scrollBar.Scroll(ScrollCmd.Page);
		}
	}

	/// <summary>
	/// Bound to the track after the thumb; a press pages forward.
	/// </summary>
	private class TrackScrollHandler: ScrollMouseHandler
	{
		public TrackScrollHandler(RangeScrollBar owner) : base(owner)
		{
		}

		public override void OnMouseDown(GraphMouseEventArgs e)
		{
			this.scrollBar.Scroll(ScrollCmd.Page | ScrollCmd.Right);
		}
	}

	private class LeftScrollHandler: ScrollMouseHandler
	{
		public LeftScrollHandler(RangeScrollBar owner) : base(owner)
		{
		}

		public override void OnMouseDown(GraphMouseEventArgs e)
		{
			this.scrollBar.Scroll(ScrollCmd.Left);
		}
	}

	private class RightScrollHandler: ScrollMouseHandler
	{
		public RightScrollHandler(RangeScrollBar owner) : base(owner)
		{
		}

		public override void OnMouseDown(GraphMouseEventArgs e)
		{
			this.scrollBar.Scroll(ScrollCmd.Right);
		}
	}

	private class ThumbDragHandler: ScrollMouseHandler
	{
		/// <summary>
		/// Set only by a left-button press on the thumb and cleared on any mouse-up, so moves
		/// without that press do nothing.
		/// </summary>
		private bool isDragging;

		public ThumbDragHandler(RangeScrollBar owner) : base(owner)
		{
		}

		public override void OnMouseDown(GraphMouseEventArgs e)
		{
			this.isDragging = e.IsLeftMouseButton;
		}

		public override void OnMouseMove(GraphMouseEventArgs e)
		{
			if (this.isDragging)
			{
				PointF point = e.UserPoint;
				double target, remainder;
				// Maps the pointer to a target position: with minimum 0, maximum 100, ThumbSize
				// 20, Position 30 and point.X 50, raw is 20 * 100 / 20 + 0 - 10 = 90. Clamping
				// gives 80, and a step of 10 leaves it at 80.
				double raw = ((point.X - this.scrollBar.Position) * (this.scrollBar.maximum - this.scrollBar.minimum) / this.scrollBar.ThumbSize) + this.scrollBar.minimum - (this.scrollBar.ThumbSize / 2d);
				target = raw;
				// Keeps the thumb inside the range; the maximum bound is applied last.
				target = System.Math.Max(this.scrollBar.minimum, target);
				target = System.Math.Min(target, this.scrollBar.maximum - this.scrollBar.ThumbSize);
				remainder = System.Math.IEEERemainder(target - this.scrollBar.minimum, this.scrollBar.StepSize);
				if (remainder > this.scrollBar.StepSize / 2d)
				{
					target += this.scrollBar.StepSize;
				}

				target -= remainder;
				if (this.scrollBar.Position != target)
				{
					this.scrollBar.Position = target;
				}
			}
		}

		public override void OnMouseUp(GraphMouseEventArgs e)
		{
			this.isDragging = false;
		}
	}

	internal class ScrollPositionEventArgs: EventArgs
	{
		/// <summary>
		/// Holds the position at the moment the event was raised; it is read-only.
		/// </summary>
		private double position;

		private ScrollPositionEventArgs()
		{
		}

		internal ScrollPositionEventArgs(double position)
		{
			this.position = position;
		}

		public double Position
		{
			get
			{
				return position;
			}
		}
	}

	internal enum ButtonType
	{
		Command,
		Thumb,
		Left,
		Right
	}

	/// <summary>
	/// Bit 1 is direction and bit 2 is page size; Left and Step are both zero, so flags combine, as
	/// in Page | Right for paging forward.
	/// </summary>
	internal enum ScrollCmd
	{
		Left = 0x0000,
		Right = 0x0001,
		Step = 0x0000,
		Page = 0x0002
	}

	internal delegate void PositionChangedHandler(object sender, ScrollPositionEventArgs e);
}
