using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Body glyph for a report component. It owns a SelectionFrame that supplies the dotted frame,
	/// eight grab handles and an optional move handle, and it maps hits on them to cursors and
	/// resize points.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ControlBodyGlyph : Glyph
	{
		/// <summary>
		/// Constructs a new instance of the ControlBodyGlyph class.
		/// </summary>
		/// <param name="behaviorService">Reference to the BehaviorService instance that created this ControlBodyGlyph.</param>
		/// <param name="reportComponentDesigner">Reference to the control's designer.</param>
		public ControlBodyGlyph(BehaviorService behaviorService, ReportComponentDesigner reportComponentDesigner, Behavior behavior = null) : base(behavior ?? new DefaultControlBehavior())
		{
			_behaviorService = behaviorService;
			_reportComponentDesigner = reportComponentDesigner;
			_selectionFrame = new SelectionFrame(this);
		}

		internal override bool CanBeTransparent => true;

		protected BehaviorService BehaviorService => _behaviorService;

		/// <summary>
		/// Gets a reference to the designer control associated with this ControlBodyGlyph.
		/// </summary>
		public override Control ComponentDesigner => _reportComponentDesigner;

		/// <summary>
		/// Performs a hit test on this glyph.
		/// </summary>
		/// <param name="point">A Point containing the screen position of the mouse cursor.</param>
		/// <returns>If the glyph intersects with the mouse pointer, this method will return a Cursor representing the cursor that should be displayed.</returns>
		public override Cursor GetHitTest(Point point)
		{
			Cursor cursor = null;

			// Frame and handles win over the body only while the component is selected. A miss on
			// them falls through to the plain bounds test.
			if (_reportComponentDesigner.IsComponentSelected)
			{
				switch (_selectionFrame.HitTest(point))
				{
					case SelectionFrame.HitResult.Frame:
						cursor = Cursors.SizeAll;
						break;
					case SelectionFrame.HitResult.GrabHandleLeft:
					case SelectionFrame.HitResult.GrabHandleRight:
						cursor = Cursors.SizeWE;
						break;
					case SelectionFrame.HitResult.GrabHandleTop:
					case SelectionFrame.HitResult.GrabHandleBottom:
						cursor = Cursors.SizeNS;
						break;
					case SelectionFrame.HitResult.GrabHandleLowRight:
					case SelectionFrame.HitResult.GrabHandleTopLeft:
						cursor = Cursors.SizeNWSE;
						break;
					case SelectionFrame.HitResult.GrabHandleLowLeft:
					case SelectionFrame.HitResult.GrabHandleTopRight:
						cursor = Cursors.SizeNESW;
						break;
				}

				if (cursor != null)
					return cursor;
			}

			if (this.Bounds.Contains(point))
				cursor = this.Behavior.Cursor;

			return cursor;
		}

		/// <summary>
		/// Unlike GetHitTest, this does not check selection state, so it reports frame hits even
		/// for an unselected component.
		/// </summary>
		internal override HitTestPoints GetHitTestPoints(Point p)
		{
			switch (_selectionFrame.HitTest(p))
			{
				case SelectionFrame.HitResult.Frame:
					return HitTestPoints.HitBorder;
				case SelectionFrame.HitResult.GrabHandleLeft:
					return HitTestPoints.HitLeft;
				case SelectionFrame.HitResult.GrabHandleRight:
					return HitTestPoints.HitRight;
				case SelectionFrame.HitResult.GrabHandleBottom:
					return HitTestPoints.HitBottom;
				case SelectionFrame.HitResult.GrabHandleTop:
					return HitTestPoints.HitTop;
				case SelectionFrame.HitResult.GrabHandleTopLeft:
					return HitTestPoints.HitUpperLeft;
				case SelectionFrame.HitResult.GrabHandleLowRight:
					return HitTestPoints.HitLowerRight;
				case SelectionFrame.HitResult.GrabHandleTopRight:
					return HitTestPoints.HitUpperRight;
				case SelectionFrame.HitResult.GrabHandleLowLeft:
					return HitTestPoints.HitLowerLeft;
				default:
					return HitTestPoints.HitNull;
			}
		}

		/// <summary>
		/// Paints this glyph.
		/// </summary>
		/// <param name="eventArgs">Provides common graphic renderings utilities.</param>
		public override void Paint(PaintEventArgs eventArgs)
		{
			RenderSelectionAndBorders(eventArgs, null);
		}

		/// <summary>
		/// This method draws the selection and control borders if needed.
		/// </summary>
		protected void RenderSelectionAndBorders(PaintEventArgs eventArgs, ColorMatrix colorMatrix)
		{
			if (eventArgs == null)
				throw new ArgumentNullException(nameof(eventArgs));

			bool flag = false;
			Graphics graphics = eventArgs.Graphics;
			// An infinite clip has no usable bounds, so an empty rectangle is stored and ResetClip
			// is used later instead of restoring it.
			bool clipIsNotEmpty = !graphics.Clip.IsInfinite(graphics);
			RectangleF clipBounds = clipIsNotEmpty ? graphics.ClipBounds : new RectangleF();
			// The frame is drawn before the borders, and is skipped for items whose parent is a
			// grid.
			if (_reportComponentDesigner.IsComponentSelected && !_reportComponentDesigner.IsParentGrid)
			{
				DrawSelectionFrame(graphics);
				flag = true;
			}
			if (!PaintSelectionOnly(eventArgs))
			{
				try
				{
					// Once a frame has been drawn, borders are clipped to the component's outer
					// client area so they do not paint over the frame. The original clip is put
					// back in finally.
					if (flag)
						graphics.SetClip(DesignerHelpers.GetOuterClientRectangle(_reportComponentDesigner), CombineMode.Intersect);

					// Only the alpha entry of the color matrix is used, as border opacity; with no
					// matrix the borders are fully opaque.
					RenderBorders(graphics, colorMatrix?.Matrix33 ?? 1);
				}
				finally
				{
					if (flag)
					{
						if (clipIsNotEmpty)
							graphics.SetClip(clipBounds);
						else
							graphics.ResetClip();
					}
				}
			}
		}

		/// <summary>
		/// Gets the location and dimensions of this glyph.
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				// A designer with no parent is not placed on the surface, so its bounds are empty.
				if (_reportComponentDesigner == null || _reportComponentDesigner.Parent == null)
					return new Rectangle();

				if (_behaviorService == null)
					return _reportComponentDesigner.Bounds;

				return _behaviorService.ControlRectInAdornerWindow(_reportComponentDesigner);
			}
		}

		/// <summary>
		/// Gets a reference to the component associated with this GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph instance.
		/// </summary>
		public override System.ComponentModel.IComponent Component { get => _reportComponentDesigner.Component; }

		/// <summary>
		/// Determines whether the glyph's ControlDesigner is now or is about to become visible on the screen.
		/// </summary>
		/// <returns>True, if the glyph is now or is about to become visible on the screen; otherwise, false.</returns>
		internal bool IsVisible(Graphics graphics)
		{
			// A selected component counts as visible when any part of its frame is visible, not
			// just its body.
			if ((this.ComponentDesigner as ReportComponentDesigner)?.IsComponentSelected == true)
			{
				_selectionFrame.CalculateInternalRectangle();
				return graphics.IsVisible(_selectionFrame.OutsideRect);
			}

			var bounds = Bounds;
			// Widened by one pixel so the right and bottom edges of an outline drawn on these
			// bounds still count as visible.
			bounds.Width++;
			bounds.Height++;

			return graphics.IsVisible(bounds);
		}

		/// <summary>
		/// Draws this GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph's selection frame.
		/// </summary>
		public void DrawSelectionFrame(Graphics graphics)
		{
			if (!ControlIsBound)
			{
				// Primary state is refreshed only for movable glyphs; a bound glyph keeps its last
				// value.
				_selectionFrame.IsPrimary = _behaviorService.GetPrimarySelection() == this.Component;
			}

			if (_reportComponentDesigner != null)
			{
				// Overlapped components fill the band between the dotted frame and the body in
				// red.
				if (_reportComponentDesigner.IsOverlapped)
				{
					_selectionFrame.Draw(graphics, Color.Red);
					return;
				}
			}
			_selectionFrame.Draw(graphics);
		}

		public virtual Region GetSelectionFrameBounds()
		{
			if (_selectionFrame == null)
				return new Region();

			return _selectionFrame.GetBounds();
		}

		/// <summary>
		/// Gets the rectangle inside the GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ControlBodyGlyph.SelectionFrame
		/// </summary>
		internal Rectangle GetRectangleInsideSelection()
		{
			return _selectionFrame.CalculateInternalRectangle();
		}

		/// <summary>
		///     Calls UpdateChildrenSelection defined in Behavior to force update selection for all child components
		/// </summary>
		/// <param name="graphics"></param>
		public void DoParentSelection(Graphics graphics)
		{
			// Only glyphs that their behavior cannot move hand selection updates to the parent
			// glyph.
			if (!ControlIsBound)
				return;
			if (this.ComponentDesigner == null)
				return;

			if (this.ComponentDesigner.Parent is ReportComponentDesigner parent)
			{
				if (parent.ControlGlyph != null && parent.ControlGlyph.Behavior != null)
				{
					parent.ControlGlyph.Behavior.UpdateChildrenSelection(parent.ControlGlyph, this, graphics);
				}
			}
		}

		public override Guid UIContext
		{
			get
			{
				// Bound glyphs take their UI context from the parent component's glyph when one
				// exists.
				if (ControlIsBound)
				{
					if (ComponentDesigner != null)
					{
						if (ComponentDesigner.Parent is ReportComponentDesigner parent)
						{
							if (parent.ControlGlyph != null)
							{
								return parent.ControlGlyph.UIContext;
							}
						}
					}
				}
				return base.UIContext;
			}
		}

		/// <summary>
		/// Determines whether or not the specified point hit test on the move or size handle of the Component.
		/// </summary>
		/// <param name="p">The Point that represent the Cursor location.</param>
		/// <returns>True, if the specified point hit test on the move or size handle of the Component; otherwise, false.</returns>
		internal override bool HitTestMoveOrSizeHandle(Point p)
		{
			// True for any handle, for the frame band, for the move handle, and for the body when
			// FullControlDrag is set.
			return _selectionFrame != null && _selectionFrame.HitTest(p) != SelectionFrame.HitResult.Nothing;
		}

		protected virtual bool FullControlDrag => false;

		/// <summary>
		/// Gets a value indicating whether the glyph cannot be moved by its behavior.
		/// </summary>
		protected bool ControlIsBound => this.Behavior == null || !this.Behavior.CanMoveGlyph(this);

		public static Size GrabHandleSize => SelectionFrame.GrabHandleSize;

		public static Size SelectionFrameSize => SelectionFrame.FrameSize;
		public static Size ThinSelectionFrameSize => SelectionFrame.ThinFrameSize;

		/// <summary>
		/// This method draws borders for control designers in region outside normal drawing process.
		///     This method is important for Panel-containers, group-boxes all components that have
		///     borders relative to normal non-decorator property of the control.
		/// </summary>
		protected void RenderBorders(Graphics graphics, float opacity)
		{
			DesignerHelpers.RenderBorders(graphics, _reportComponentDesigner, opacity);
		}

		/// <summary>
		/// Draws a grab handle.
		/// </summary>
		/// <param name="graphics">Graphics context to paint with.</param>
		/// <param name="rectangle">Handle rectangle.</param>
		/// <param name="isPrimary">Flag indicating whether the component is in the selection list and is primary selection.</param>
		protected static void DrawGrabHandle(Graphics graphics, Rectangle rectangle, bool isPrimary)
		{
			ControlPaint.DrawGrabHandle(graphics, rectangle, isPrimary, true);
		}

		/// <summary>
		/// This function is used to get parent renderer to fill controls' background 
		/// if IsTransparent property is true.
		///     Walk up the hierarchy of parents looking for the first one who has 
		///     a background color (e.g. not transparent).
		/// </summary>
		protected static Brush GetParentBrush(ReportComponentDesigner itemDesigner)
		{
			while (itemDesigner != null)
			{
				if (itemDesigner is SectionDesigner)
					return (itemDesigner.BackgroundBrush ?? SystemBrushes.Window);

				if (itemDesigner.IsTransparent)
				{
					itemDesigner = (ReportComponentDesigner)itemDesigner.Parent;
				}
				else
				{
					return (itemDesigner.BackgroundBrush ?? SystemBrushes.Window);
				}
			}
			return SystemBrushes.Window;
		}

		private readonly BehaviorService _behaviorService;
		private readonly ReportComponentDesigner _reportComponentDesigner;
		private readonly SelectionFrame _selectionFrame;

		private sealed class SelectionFrame
		{
			public SelectionFrame(ControlBodyGlyph glyph)
			{
				controlGlyph = glyph;
				IsPrimary = true;
				CalculateGeometry();
			}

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
			/// These sizes are scaled once, at the DPI in effect when the class is first used.
			/// </summary>
			public static readonly Size FrameSize = DpiScaler.ScaleToCurrentDpi(new Size(6, 6));
			public static readonly Size GrabHandleSize = DpiScaler.ScaleToCurrentDpi(new Size(6, 6));
			public static readonly Size ThinFrameSize = DpiScaler.ScaleToCurrentDpi(new Size(4, 4));
			private bool _showMoveHandle;
			private readonly int _moveHandleOffset = DpiScaler.Scale(6, DpiScaler.ScalingFactor.Width);

			private System.Drawing.Rectangle MiddleRect
			{
				get
				{
					return DesignerHelpers.MiddleRect(InsideRect, OutsideRect);
				}
			}

			#region MoveHandle

			/// <summary>
			/// The image is shared by all frames and created lazily on first use.
			/// </summary>
			private static Image _moveHandleImage;

			private static Image MoveHandleImage
			{
				get
				{
					return _moveHandleImage ?? (_moveHandleImage = DpiScaler.ScaleToCurrentDpi(ImageHelper2.MakeTransparentCopy(Resources.CommonResources.BandedListSelection), new Size(15, 15)));
				}
			}

			private Point MoveHandleLocation
			{
				// Sits to the right of the top-left handle, vertically centred on the top edge of
				// the dotted frame.
				get { return new Point(GrabTopLeft.Right + _moveHandleOffset, MiddleRect.Top - MoveHandleImage.Height / 2); }
			}

			private Rectangle MoveHandleRectangle
			{
				get { return new Rectangle(MoveHandleLocation, MoveHandleImage.Size); }
			}
			#endregion
			public void Draw(Graphics graphics)
			{
				Draw(graphics, Color.Transparent);
			}

			public void Draw(Graphics graphics, Color fillColor)
			{
				// Bound glyphs draw no selection frame at all.
				if (controlGlyph.ControlIsBound)
					return;

				// Geometry is recalculated on every draw and hit test, so it always follows the
				// current bounds and in-place editor state.
				CalculateGeometry();
				System.Drawing.Rectangle middleRect = MiddleRect;
				// The fill is shrunk by one pixel on the top-left and right/bottom edges so it
				// stays inside the dotted outline drawn next. The XOR with the inside rectangle
				// leaves only the band.
				middleRect.Offset(1, 1);
				middleRect.Size += new Size(-1, -1);
				var middleRectRegion = new Region(middleRect);
				middleRectRegion.Xor(InsideRect);
				using (Brush brush = new SolidBrush(fillColor))
				{
					graphics.FillRegion(brush, middleRectRegion);
				}

				using (Pen pen = new Pen(Color.Black) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
				{
					graphics.DrawRectangle(pen, MiddleRect);
				}

				if (_showMoveHandle)
				{
					graphics.DrawImageUnscaled(MoveHandleImage, MoveHandleLocation);
				}
				ControlBodyGlyph.DrawGrabHandle(graphics, GrabTop, IsPrimary);
				ControlBodyGlyph.DrawGrabHandle(graphics, GrabLeft, IsPrimary);
				ControlBodyGlyph.DrawGrabHandle(graphics, GrabRight, IsPrimary);
				ControlBodyGlyph.DrawGrabHandle(graphics, GrabBottom, IsPrimary);
				ControlBodyGlyph.DrawGrabHandle(graphics, GrabLowLeft, IsPrimary);
				ControlBodyGlyph.DrawGrabHandle(graphics, GrabLowRight, IsPrimary);
				ControlBodyGlyph.DrawGrabHandle(graphics, GrabTopLeft, IsPrimary);
				ControlBodyGlyph.DrawGrabHandle(graphics, GrabTopRight, IsPrimary);
			}

			public HitResult HitTest(Point point)
			{
				if (controlGlyph.ControlIsBound)
					return HitResult.Nothing;

				CalculateGeometry();
				// The move handle lies outside OutsideRect, so it must be tested before the
				// outside check rejects the point. A hit on it counts as the frame, which means
				// move.
				if (_showMoveHandle)
				{
					if (MoveHandleRectangle.Contains(point))
						return HitResult.Frame;
				}

				if (!OutsideRect.Contains(point))
					return HitResult.Nothing;

				// Points inside the body only start a drag when FullControlDrag is set.
				if (InsideRect.Contains(point))
				{
					return controlGlyph.FullControlDrag ? HitResult.Frame : HitResult.Nothing;
				}

				// Edge handles are tested before corner handles. A point in the band that misses
				// every handle counts as the frame.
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

			public Region GetBounds()
			{
				CalculateGeometry();

				Region result = new Region(OutsideRect);
				result.Xor(InsideRect);
				// The move handle rectangle is always included, even when the handle is hidden
				// during in-place editing.
				result.Union(MoveHandleRectangle);
				return result;
			}

			/// <summary>
			/// Calculates the internal rectangle of the SelectionFrame
			/// </summary>
			internal Rectangle CalculateInternalRectangle()
			{
				CalculateGeometry();
				return InsideRect;
			}

			/// <summary>
			///     This function calculates the coordinates of all the handles based on
			///     the current object size.
			/// </summary>
			private void CalculateGeometry()
			{
				// The move handle is hidden while an in-place editor is open for this component.
				_showMoveHandle = controlGlyph.BehaviorService.CoreUIService.GetInPlaceEditor(controlGlyph.ComponentDesigner as ReportComponentDesigner) == null;
				InsideRect = controlGlyph.ClipBounds;

				if (controlGlyph.ControlIsBound)
				{
					// A bound glyph gets only a thin frame centred on the clip bounds. With a thin
					// size of 4, the inside shrinks by 2 on each side and the outside grows by 4,
					// giving a band that straddles the edge. The grab rectangles are not
					// recalculated in this case.
					InsideRect = Rectangle.Inflate(InsideRect, -ThinFrameSize.Width / 2, -ThinFrameSize.Height / 2);
					OutsideRect = Rectangle.Inflate(InsideRect, ThinFrameSize.Width, ThinFrameSize.Height);
					return;
				}
				else
				{
					OutsideRect = Rectangle.Inflate(InsideRect, FrameSize.Width, FrameSize.Height);
				}

				// Handles are one frame thick and sit in the band, so the top and left handles
				// start at OutsideRect and the bottom and right handles start at InsideRect's far
				// edges. With a width of 100 and a size of 6, the top handle starts 47 pixels into
				// the body.
				GrabTop = new Rectangle(InsideRect.Left + InsideRect.Width / 2 - GrabHandleSize.Width / 2, OutsideRect.Top, GrabHandleSize.Width, GrabHandleSize.Height);
				GrabBottom = new Rectangle(InsideRect.Left + InsideRect.Width / 2 - GrabHandleSize.Width / 2, InsideRect.Bottom, GrabHandleSize.Width, GrabHandleSize.Height);

				GrabLeft = new Rectangle(OutsideRect.Left, OutsideRect.Top + (OutsideRect.Height / 2 - GrabHandleSize.Height / 2), GrabHandleSize.Width, GrabHandleSize.Height);
				GrabRight = new Rectangle(InsideRect.Right, OutsideRect.Top + (OutsideRect.Height / 2 - GrabHandleSize.Height / 2), GrabHandleSize.Width, GrabHandleSize.Height);

				GrabTopLeft = new Rectangle(OutsideRect.Left, OutsideRect.Top, GrabHandleSize.Width, GrabHandleSize.Height);
				GrabLowLeft = new Rectangle(OutsideRect.Left, InsideRect.Bottom, GrabHandleSize.Width, GrabHandleSize.Height);
				GrabTopRight = new Rectangle(InsideRect.Right, OutsideRect.Top, GrabHandleSize.Width, GrabHandleSize.Height);
				GrabLowRight = new Rectangle(InsideRect.Right, InsideRect.Bottom, GrabHandleSize.Width, GrabHandleSize.Height);

			}


		}

	}
}
