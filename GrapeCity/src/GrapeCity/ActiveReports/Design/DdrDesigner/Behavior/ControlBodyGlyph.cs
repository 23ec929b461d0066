using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Image = System.Drawing.Image;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// This is the glyph for a report item's body. It hit-tests and draws the selection frame with
	/// eight grab handles and an optional move handle, and renders the item's borders.
	/// </summary>
	public class ControlBodyGlyph : Glyph
	{
		private readonly BehaviorService _behaviorService;
		private readonly ReportComponentDesigner _reportComponentDesigner;
		private readonly SelectionFrame2 _selectionFrame;

		/// <summary>
		/// Constructs a basic ControlBodyGlyph.
		/// </summary>
		public ControlBodyGlyph(BehaviorService behaviorService, ReportComponentDesigner reportComponentDesigner, Behavior behavior = null)
			: base(behavior ?? new DefaultControlBehavior())
		{
			_behaviorService = behaviorService;
			_reportComponentDesigner = reportComponentDesigner;
			// The frame computes its geometry from this glyph, so it must be created after the
			// designer and behavior service fields are set.
			_selectionFrame = new SelectionFrame2(this);
		}

		internal override bool CanBeTransparent { get { return true; } }

		/// <summary>
		/// 	Gets the behavior service
		/// </summary>
		protected BehaviorService BehaviorService { get { return _behaviorService; } }

		/// <summary>
		/// Gets the <see cref="T:System.Windows.Forms.Control"/> associated with this <see cref="T:System.Windows.Forms.Design.Behavior.Behavior"/>.
		/// </summary>
		public override Control ComponentDesigner { get { return _reportComponentDesigner; } }

		/// <summary>
		/// 	Performs hit testing at the specified point.
		/// </summary>
		/// <param name="point"> The point to test. </param>
		public override Cursor GetHitTest(Point point)
		{
			Cursor cursor = null;
			// Resize and move cursors apply only to a selected item. Otherwise, or when the frame
			// reports nothing, the behavior's cursor is used inside the bounds and null outside.
			if (_reportComponentDesigner.IsComponentSelected)
			{
				switch (_selectionFrame.HitTest(point))
				{
					case SelectionFrame2.HitResult.Frame:
						cursor = Cursors.SizeAll;
						break;

					case SelectionFrame2.HitResult.GrabHandleLeft:
					case SelectionFrame2.HitResult.GrabHandleRight:
						cursor = Cursors.SizeWE;
						break;

					case SelectionFrame2.HitResult.GrabHandleTop:
					case SelectionFrame2.HitResult.GrabHandleBottom:
						cursor = Cursors.SizeNS;
						break;

					case SelectionFrame2.HitResult.GrabHandleLowRight:
					case SelectionFrame2.HitResult.GrabHandleTopLeft:
						cursor = Cursors.SizeNWSE;
						break;

					case SelectionFrame2.HitResult.GrabHandleLowLeft:
					case SelectionFrame2.HitResult.GrabHandleTopRight:
						cursor = Cursors.SizeNESW;
						break;
				}
			}

			if (cursor != null)
			{
				return cursor;
			}

			if (this.Bounds.Contains(point))
			{
				cursor = this.Behavior.Cursor;
			}
			return cursor;
		}

		/// <summary>
		/// 	Gets the hit test.
		/// </summary>
		/// <param name="point"> The point to test. </param>
		internal override HitTestPoints GetHitTestPoints(Point point)
		{
			switch (_selectionFrame.HitTest(point))
			{
				case SelectionFrame2.HitResult.Frame:
					return HitTestPoints.HitBorder;
				case SelectionFrame2.HitResult.GrabHandleLeft:
					return HitTestPoints.HitLeft;
				case SelectionFrame2.HitResult.GrabHandleRight:
					return HitTestPoints.HitRight;
				case SelectionFrame2.HitResult.GrabHandleBottom:
					return HitTestPoints.HitBottom;
				case SelectionFrame2.HitResult.GrabHandleTop:
					return HitTestPoints.HitTop;
				case SelectionFrame2.HitResult.GrabHandleTopLeft:
					return HitTestPoints.HitUpperLeft;
				case SelectionFrame2.HitResult.GrabHandleLowRight:
					return HitTestPoints.HitLowerRight;
				case SelectionFrame2.HitResult.GrabHandleTopRight:
					return HitTestPoints.HitUpperRight;
				case SelectionFrame2.HitResult.GrabHandleLowLeft:
					return HitTestPoints.HitLowerLeft;
				default:
					return HitTestPoints.HitNull;
			}
		}

		/// <summary>
		/// Called when the System.Windows.Forms.PaintEventArgs is being changed.
		/// </summary>
		/// <param name="eventArgs">The <see cref="T:System.Windows.Forms.PaintEventArgs"/> is being changed.</param>
		public override void Paint(PaintEventArgs eventArgs)
		{
			RenderSelectionAndBorders(eventArgs, null);
		}

		/// <summary>
		/// 	Renders the selection and borders.
		/// </summary>
		/// <param name="eventArgs"> The <see cref = "T:System.Windows.Forms.PaintEventArgs" /> instance containing the event data. </param>
		/// <param name="colorMatrix"> Color matrix </param>
		/// <exception cref = "ArgumentNullException">Thrown when <paramref name="eventArgs" /> is null.</exception>
		protected void RenderSelectionAndBorders(PaintEventArgs eventArgs, ColorMatrix colorMatrix)
		{
			if (eventArgs == null) throw new ArgumentNullException("eventArgs");

			var clipModified = false;

			var graphics = eventArgs.Graphics;
			// When a finite clip is in force, its bounds are saved so they can be restored after
			// borders are clipped. Otherwise the clip is simply reset afterwards.
			var emptyClip = !graphics.Clip.IsInfinite(graphics);
			var oldClip = emptyClip ? graphics.ClipBounds : new RectangleF();

			// Items whose parent is a grid get no selection frame here. The clip is only narrowed
			// when a frame was drawn.
			if (_reportComponentDesigner.IsComponentSelected)
				if (!this._reportComponentDesigner.IsParentGrid)
				{
					DrawSelectionFrame(graphics);
					clipModified = true;
				}

			if (!PaintSelectionOnly(eventArgs))
			{
				try
				{
					// Clipping to the outer client rectangle keeps border rendering from painting
					// over the selection frame just drawn.
					if (clipModified)
						graphics.SetClip(
							ReportDesignHelpers.GetOuterClientRectangle(this._reportComponentDesigner),
							CombineMode.Intersect);

					// Only the alpha scale of the colour matrix is used, as border opacity.
					// Without a matrix the borders are fully opaque.
					RenderBorders(graphics, colorMatrix == null ? 1 : colorMatrix.Matrix33);
				}
				finally
				{
					if (clipModified)
						if (emptyClip)
							graphics.SetClip(oldClip);
						else
							graphics.ResetClip();
				}
			}
		}

		/// <summary>
		/// 	Gets the bounds.
		/// </summary>
		/// <value> The bounds. </value>
		public override Rectangle Bounds
		{
			get
			{
				// An item with no parent designer has empty bounds.
				if (_reportComponentDesigner == null || _reportComponentDesigner.Parent == null)
					return new Rectangle();

				if (this._behaviorService == null)
				{
					return this._reportComponentDesigner.Bounds;
				}

				// Bounds are in adorner-window coordinates when a behavior service exists, and in
				// the designer's own coordinates otherwise.
				return this._behaviorService.ControlRectInAdornerWindow(this._reportComponentDesigner);
			}
		}

		/// <summary>
		/// 	Gets the designer component.
		/// </summary>
		/// <value> The component. </value>
		public override IComponent Component { get { return _reportComponentDesigner.Component; } }

		internal bool IsVisible(Graphics g)
		{
			var reportComponentDesigner = ComponentDesigner as ReportComponentDesigner;
			if (reportComponentDesigner != null && reportComponentDesigner.IsComponentSelected)
			{
				_selectionFrame.CalculateInternalRectangle();
				return g.IsVisible(_selectionFrame.OutsideRect);
			}
			Rectangle bounds = Bounds;
			// Growing the size by one includes the right and bottom edge pixels that an outlined
			// rectangle of these bounds touches.
			bounds.Width++;
			bounds.Height++;
			return g.IsVisible(bounds);
		}

		/// <summary>
		/// 	Draws the selection frame.
		/// </summary>
		/// <param name="graphics"> The graphics. </param>
		public void DrawSelectionFrame(Graphics graphics)
		{
			// Primary status is refreshed only for movable items; bound items never draw a frame.
			if (!this.ControlIsBound)
			{
				this._selectionFrame.IsPrimary = this._behaviorService.GetPrimarySelection() == this.Component;
			}

			if (this._reportComponentDesigner != null)
			{
				// Overlapped items fill the frame band in red instead of leaving it transparent.
				if (this._reportComponentDesigner.IsOverlapped)
				{
					this._selectionFrame.Draw(graphics, Color.Red);
					return;
				}
			}

			_selectionFrame.Draw(graphics);
		}

		/// <summary>
		/// 	Gets the selection frame bounds.
		/// </summary>
		public virtual Region GetSelectionFrameBounds()
		{
			return _selectionFrame == null ? new Region() : _selectionFrame.GetBounds();
		}

		internal Rectangle GetRectangleInsideSelection()
		{
			return this._selectionFrame.CalculateInternalRectangle();
		}

		/// <summary>
		/// 	Does the parent selection.
		/// </summary>
		/// <param name="graphics"> The graphics. </param>
		public void DoParentSelection(Graphics graphics)
		{
			// Only bound items defer selection drawing to their parent's behavior.
			if (!this.ControlIsBound || this.ComponentDesigner == null)
			{
				return;
			}

			var reportComponentDesigner = this.ComponentDesigner.Parent as ReportComponentDesigner;
			if (reportComponentDesigner != null)
			{
				if (reportComponentDesigner.ControlGlyph != null
					&& reportComponentDesigner.ControlGlyph.Behavior != null)
				{
					reportComponentDesigner.ControlGlyph.Behavior.UpdateChildrenSelection(reportComponentDesigner.ControlGlyph, this, graphics);
				}
			}
		}

		public override Guid UIContext
		{
			get
			{
				// Bound items share the UI context of their parent's glyph, so commands follow the
				// containing item.
				if (this.ControlIsBound)
				{
					if (this.ComponentDesigner != null)
					{
						var reportComponentDesigner = this.ComponentDesigner.Parent as ReportComponentDesigner;
						if (reportComponentDesigner != null && reportComponentDesigner.ControlGlyph != null)
						{
							return reportComponentDesigner.ControlGlyph.UIContext;
						}
					}
				}

				return base.UIContext;
			}
		}

		/// <summary>
		/// 	Hits the test.
		/// </summary>
		/// <param name="point"> The point to test. </param>
		internal override bool HitTestMoveOrSizeHandle(Point point)
		{
			// True for the frame band, any grab handle or the move handle. Always false for bound
			// items.
			return this._selectionFrame != null && this._selectionFrame.HitTest(point) != SelectionFrame2.HitResult.Nothing;
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="ControlBodyGlyph"/> has a full control drag.
		/// </summary>
		/// <value><c>true</c> if this instance has a full control drag; otherwise, <c>false</c>.</value>
		protected virtual bool FullControlDrag { get { return false; } }

		/// <summary>
		/// Gets a value indicating whether this instance is constrained to it's bound control.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is controla bound; otherwise, <c>false</c>.
		/// </value>
		protected bool ControlIsBound { get { return this.Behavior == null || !this.Behavior.CanMoveGlyph(this); } }

		/// <summary>
		/// 	A constant size of the grab handle.
		/// </summary>
		public static Size GrabHandleSize => SelectionFrame2.GrabHandleSize;

		/// <summary>
		/// 	A constant size of the selection frame.
		/// </summary>
		public static Size SelectionFrameSize => SelectionFrame2.FrameSize;

		/// <summary>
		/// 	A constant size of the selection frame when component is bound to it's cell.
		/// </summary>
		public static Size ThinSelectionFrameSize => SelectionFrame2.ThinFrameSize;

		/// <summary>
		/// 	Renders the borders.
		/// </summary>
		/// <param name="graphics"> The graphics. </param>
		/// <param name="opacity"> Opacity. </param>
		protected void RenderBorders(Graphics graphics, float opacity)
		{
			ReportDesignHelpers.RenderBorders(graphics, _reportComponentDesigner, opacity);
		}

		/// <summary>
		/// 	Helper method which draw 'grab' handle.
		/// </summary>
		/// <param name="graphics"> The graphics. </param>
		/// <param name="rectangle"> The rectangle. </param>
		/// <param name="isPrimary"> if set to <c>true</c> [is primary]. </param>
		protected static void DrawGrabHandle(Graphics graphics, Rectangle rectangle, bool isPrimary)
		{
			ControlPaint.DrawGrabHandle(graphics, rectangle, isPrimary, true);
		}

		/// <summary>
		/// 	Gets the parent brush.
		/// </summary>
		/// <param name="itemDesigner"> The item designer. </param>
		protected static Brush GetParentBrush(ReportComponentDesigner itemDesigner)
		{
			while (itemDesigner != null)
			{
				if (itemDesigner is SectionDesigner)
					return itemDesigner.BackgroundBrush ?? SystemBrushes.Window;

				if (itemDesigner.IsTransparent)
					itemDesigner = itemDesigner.Parent;
				else
					return itemDesigner.BackgroundBrush ?? SystemBrushes.Window;
			}
			return SystemBrushes.Window;
		}

		/// <summary>
		/// 	Selection Frame implementation for ControlBody Glyph.
		/// </summary>
		private sealed class SelectionFrame2
		{
			/// <summary>
			/// 	The grab handle size.
			/// </summary>
			public static readonly Size GrabHandleSize = DpiScaler.ScaleToCurrentDpi(new Size(6, 6));

			/// <summary>
			/// 	The selection frame size.
			/// </summary>
			public static readonly Size FrameSize = DpiScaler.ScaleToCurrentDpi(new Size(6, 6));

			/// <summary>
			/// 	Thin selection frame size for bounderd components.
			/// </summary>
			public static readonly Size ThinFrameSize = DpiScaler.ScaleToCurrentDpi(new Size(4, 4));

			private static Image _moveHandleImage;

			private readonly ControlBodyGlyph controlGlyph;
			public bool IsPrimary;
			public Rectangle InsideRect;
			public Rectangle OutsideRect;
			public Rectangle GrabTop;
			public Rectangle GrabLeft;
			public Rectangle GrabRight;
			public Rectangle GrabBottom;
			public Rectangle GrabLowLeft;
			public Rectangle GrabLowRight;
			public Rectangle GrabTopLeft;
			public Rectangle GrabTopRight;

			/// <summary>
			/// This is the horizontal gap between the top-left grab handle and the move handle,
			/// scaled for DPI.
			/// </summary>
			private readonly int _moveHandleOffset = DpiScaler.Scale(6, DpiScaler.ScalingFactor.Width);
			private bool _showMoveHandle;

			public SelectionFrame2(ControlBodyGlyph glyph)
			{
				controlGlyph = glyph;
				IsPrimary = true;
				CalculateGeometry();
			}

			private Rectangle MiddleRect { get { return ReportDesignHelpers.MiddleRect(InsideRect, OutsideRect); } }

			private static Image MoveHandleImage
			{
				get
				{
					// The image is created once, lazily, and shared by all frames. It is scaled to
					// the DPI that is current at first use.
					return _moveHandleImage ?? (_moveHandleImage = DpiScaler.ScaleToCurrentDpi(ImageHelper2.MakeTransparentCopy(GrapeCity.ActiveReports.Design.Resources.CommonResources.BandedListSelection), new Size(15, 15)));
				}
			}

			/// <summary>
			/// The move handle sits right of the top-left grab handle, vertically centred on the
			/// frame's middle line.
			/// </summary>
			private Point MoveHandleLocation { get { return new Point(GrabTopLeft.Right + _moveHandleOffset, MiddleRect.Top - MoveHandleImage.Height / 2); } }

			private Rectangle MoveHandleRectangle { get { return new Rectangle(MoveHandleLocation, MoveHandleImage.Size); } }

			/// <summary>
			/// 	Draws the specified graphics.
			/// </summary>
			/// <param name="graphics"> The graphics. </param>
			public void Draw(Graphics graphics)
			{
				Draw(graphics, Color.Transparent);
			}

			public void Draw(Graphics graphics, Color color)
			{
				// Bound items never draw a frame.
				if (controlGlyph.ControlIsBound)
				{
					return;
				}

				// Geometry is recomputed on every draw because the item's bounds and in-place
				// editor state can change between paints.
				CalculateGeometry();

				var middle = MiddleRect;
				// The fill is shrunk by one pixel at the top-left and inset one at the
				// bottom-right, so it stays inside the dotted outline drawn on the same middle
				// rectangle.
				middle.Offset(1, 1);
				middle.Size += new Size(-1, -1);
				var frame = new Region(middle);
				// XOR with the inside rectangle leaves only the band between the middle line and
				// the item.
				frame.Xor(InsideRect);

				using (var brush = new SolidBrush(color))
				{
					graphics.FillRegion(brush, frame);
				}

				using (var pen = new Pen(Color.Black) { DashStyle = DashStyle.Dot })
				{
					graphics.DrawRectangle(pen, MiddleRect);
				}

				if (_showMoveHandle)
				{
					graphics.DrawImageUnscaled(MoveHandleImage, MoveHandleLocation);
				}

				DrawGrabHandle(graphics, GrabTop, IsPrimary);
				DrawGrabHandle(graphics, GrabLeft, IsPrimary);
				DrawGrabHandle(graphics, GrabRight, IsPrimary);
				DrawGrabHandle(graphics, GrabBottom, IsPrimary);
				DrawGrabHandle(graphics, GrabLowLeft, IsPrimary);
				DrawGrabHandle(graphics, GrabLowRight, IsPrimary);
				DrawGrabHandle(graphics, GrabTopLeft, IsPrimary);
				DrawGrabHandle(graphics, GrabTopRight, IsPrimary);
			}

			public HitResult HitTest(Point point)
			{
				if (controlGlyph.ControlIsBound)
					return HitResult.Nothing;

				CalculateGeometry();

				// The move handle is tested first because it can lie outside the outer rectangle.
				if (_showMoveHandle)
				{
					if (MoveHandleRectangle.Contains(point))
						return HitResult.Frame;
				}

				if (!OutsideRect.Contains(point))
					return HitResult.Nothing;

				// The inside counts as a move area only for full-control-drag glyphs.
				if (InsideRect.Contains(point))
					return controlGlyph.FullControlDrag ? HitResult.Frame : HitResult.Nothing;

				// Handles are tested before the band default, so any point on a handle resizes.
				// Any other point in the band moves the item.
				if (GrabTop.Contains(point))
					return HitResult.GrabHandleTop;

				if (GrabLeft.Contains(point))
					return HitResult.GrabHandleLeft;

				if (GrabRight.Contains(point))
					return HitResult.GrabHandleRight;

				if (GrabBottom.Contains(point))
					return HitResult.GrabHandleBottom;

				if (GrabLowLeft.Contains(point))
					return HitResult.GrabHandleLowLeft;

				if (GrabLowRight.Contains(point))
					return HitResult.GrabHandleLowRight;

				if (GrabTopLeft.Contains(point))
					return HitResult.GrabHandleTopLeft;

				if (GrabTopRight.Contains(point))
					return HitResult.GrabHandleTopRight;

				return HitResult.Frame;
			}

			public Region GetBounds()
			{
				CalculateGeometry();

				var result = new Region(OutsideRect);
				result.Xor(InsideRect);
				// The move handle is always included in the region, even when it is hidden.
				result.Union(MoveHandleRectangle);
				return result;
			}

			internal Rectangle CalculateInternalRectangle()
			{
				CalculateGeometry();
				return this.InsideRect;
			}

			private void CalculateGeometry()
			{
				// The move handle is hidden while an in-place editor is open for this item.
				_showMoveHandle = controlGlyph.BehaviorService.CoreUIService.GetInPlaceEditor(controlGlyph.ComponentDesigner as ReportComponentDesigner) == null;
				InsideRect = controlGlyph.ClipBounds;

				if (controlGlyph.ControlIsBound)
				{
					// With a thin frame of 4, the inside shrinks by 2 per side and the outside
					// grows by 4 from that. A 40×20 item at a scale of 1 gives an inside of 36×16
					// and an outside of 44×24.
					InsideRect = Rectangle.Inflate(InsideRect, -ThinFrameSize.Width / 2, -ThinFrameSize.Height / 2);
					OutsideRect = Rectangle.Inflate(InsideRect, ThinFrameSize.Width, ThinFrameSize.Height);
				}
				else
				{
					// At a scale of 1, an inside of (100,100,40,20) gives an outside of
					// (94,94,52,32). GrabTop is then at (117,94) and GrabBottom at (117,120), each
					// 6×6.
					OutsideRect = Rectangle.Inflate(InsideRect, FrameSize.Width, FrameSize.Height);

					GrabTop = new Rectangle(InsideRect.Left + (InsideRect.Width / 2) - (GrabHandleSize.Width / 2), OutsideRect.Top, GrabHandleSize.Width, GrabHandleSize.Height);
					GrabBottom = new Rectangle(InsideRect.Left + (InsideRect.Width / 2) - (GrabHandleSize.Width / 2), InsideRect.Bottom, GrabHandleSize.Width, GrabHandleSize.Height);
					GrabLeft = new Rectangle(OutsideRect.Left, OutsideRect.Top + (OutsideRect.Height / 2) - (GrabHandleSize.Height / 2), GrabHandleSize.Width, GrabHandleSize.Height);
					GrabRight = new Rectangle(InsideRect.Right, OutsideRect.Top + (OutsideRect.Height / 2) - (GrabHandleSize.Height / 2), GrabHandleSize.Width, GrabHandleSize.Height);
					GrabTopLeft = new Rectangle(OutsideRect.Left, OutsideRect.Top, GrabHandleSize.Width, GrabHandleSize.Height);
					GrabLowLeft = new Rectangle(OutsideRect.Left, InsideRect.Bottom, GrabHandleSize.Width, GrabHandleSize.Height);
					GrabTopRight = new Rectangle(InsideRect.Right, OutsideRect.Top, GrabHandleSize.Width, GrabHandleSize.Height);
					GrabLowRight = new Rectangle(InsideRect.Right, InsideRect.Bottom, GrabHandleSize.Width, GrabHandleSize.Height);
				}
			}

			public enum HitResult
			{
				Nothing,
				Frame,
				GrabHandleTop,
				GrabHandleLeft,
				GrabHandleRight,
				GrabHandleBottom,
				GrabHandleLowLeft,
				GrabHandleLowRight,
				GrabHandleTopLeft,
				GrabHandleTopRight
			}
		}
	}
}
