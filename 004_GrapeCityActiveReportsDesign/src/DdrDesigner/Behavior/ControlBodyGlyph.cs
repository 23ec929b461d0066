using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// The <see cref="ControlBodyGlyph"/> class is used to display a
	/// report item control at design-time.
	/// Selection frame drawing is implemented here.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ControlBodyGlyph : Glyph
	{
		#region Private fields

		private readonly BehaviorService _behaviorService;
		private readonly ReportComponentDesigner _reportComponentDesigner;
		private readonly SelectionFrame _selectionFrame;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlBodyGlyph"/> class.
		/// </summary>
		/// <param name="reportComponentDesigner">
		/// The <see cref="Control"/> component that displays the
		/// Report Item at design-time.
		/// </param>
		/// <param name="behavior">
		/// The <see cref="Behavior"/> to use for mouse behavior.
		/// </param>
		public ControlBodyGlyph(BehaviorService behaviorService, ReportComponentDesigner reportComponentDesigner, Behavior behavior = null) : base(behavior ?? new DefaultControlBehavior())
		{
			_behaviorService = behaviorService;
			_reportComponentDesigner = reportComponentDesigner;
			// The frame reads _reportComponentDesigner and computes its geometry while it is being
			// constructed, reaching CoreUIService through the behavior service. Both fields must
			// be assigned before this line.
			_selectionFrame = new SelectionFrame(this);
		}

		#endregion

		#region Public Members

		internal override bool CanBeTransparent
		{
			get
			{
				return true;
			}
		}

		protected BehaviorService BehaviorService 
		{ 
			get
			{
				return _behaviorService;
			} 
		}

		public override Control ComponentDesigner
		{
			get { return _reportComponentDesigner; }
		}

		/// <summary>
		/// Performs a hit test on the grip handles, or if the point is contained inside
		/// the control itself.  If this returns a cursor, it's assumed the behavior
		/// associated with this glyph will handle the mouse message.
		/// </summary>
		/// <param name="point">Point to appy the hit test logic to.</param>
		/// <returns><legacyItalic>null</legacyItalic> if no hit, otherwise <see cref="Cursor"/>.</returns>
		public override Cursor GetHitTest(Point point)
		{
			Cursor cursor = null;

			//check order here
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
			}
			// Handles and the frame ring lie outside Bounds, so they are tested first. A point
			// they miss gets the behavior's cursor only if it is inside Bounds; otherwise the
			// result is null.
			if (cursor != null)
			{
				return cursor;
			}
			
			if ( Bounds.Contains(point))
				cursor = this.Behavior.Cursor;
			return cursor;

		}

		/// <summary>
		/// Performs a hit test on the selection frame and its grab handles.
		/// </summary>
		/// <param name="point">Point to appy the hit test logic to.</param>
		internal override HitTestPoints GetHitTestPoints(Point point)
		{
			// Unlike GetHitTest, this does not check whether the component is selected. A bound
			// glyph always yields HitNull because the frame reports no hit.
			switch (_selectionFrame.HitTest(point))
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
		/// Renders the <see cref="ControlBodyGlyph"/> at the specified
		/// location in its container.
		/// </summary>
		/// <param name="eventArgs">Event args received from an OnPaint event.</param>
		public override void Paint(PaintEventArgs eventArgs)
		{
			RenderSelectionAndBorders(eventArgs, null);
		}

		protected void RenderSelectionAndBorders(PaintEventArgs eventArgs, ColorMatrix colorMatrix)
		{
			if (eventArgs == null)
			{
				throw new ArgumentNullException("eventArgs");
			}

			var outLierPaint = false;
			var graphics = eventArgs.Graphics;

			// The current clip is recorded so it can be put back after the temporary intersection
			// below.
			var clipSet = !graphics.Clip.IsInfinite(graphics);
			var clipBounds = clipSet ? graphics.ClipBounds : new RectangleF();

			// The selection frame is drawn even when only the selection is painted, but not for
			// items whose parent is a grid.
			if (_reportComponentDesigner.IsComponentSelected && !_reportComponentDesigner.IsParentGrid)
			{
				DrawSelectionFrame(graphics);
				outLierPaint = true;
			}

			if (!PaintSelectionOnly(eventArgs))
			{
				try
				{
					if (outLierPaint)
					{
						// Borders are clipped to the item's outer client rectangle so they do not
						// paint over the selection frame drawn just before.
						graphics.SetClip(ReportHelper.GetOuterClientRectangle(_reportComponentDesigner), CombineMode.Intersect);
					}
					// Matrix33 is the alpha scale of the colour matrix. Without a matrix, borders
					// are drawn fully opaque.
					RenderBorders(graphics, colorMatrix == null ? 1 : colorMatrix.Matrix33);
				}
				finally
				{
					if (outLierPaint)
					{
						if (clipSet)
						{
							graphics.SetClip(clipBounds);
						}
						else
						{
							graphics.ResetClip();
						}
					}
				}
			}
		}

		#endregion

		#region Static Members

		/// <summary>
		/// Gets the size of a grab handle.
		/// </summary>
		public static Size GrabHandleSize
		{
			get
			{
				return SelectionFrame.GrabHandleSize;
			}
		}

		/// <summary>
		/// Gets the size of a selection frame.
		/// </summary>
		public static Size SelectionFrameSize
		{
			get
			{
				return SelectionFrame.FrameSize;
			}
		}

		/// <summary>
		/// Gets the size of a thin selection frame.
		/// </summary>
		public static Size ThinSelectionFrameSize
		{
			get
			{
				return SelectionFrame.ThinFrameSize;
			}
		}

		protected void RenderBorders(Graphics graphics, float opacity)
		{
			ReportHelper.RenderBorders(graphics, _reportComponentDesigner, opacity);
		}

		protected static void DrawGrabHandle(Graphics graphics, Rectangle rectangle, bool isPrimary)
		{
			// The last argument draws the handle as enabled.
			ControlPaint.DrawGrabHandle(graphics, rectangle, isPrimary, true);
		}

		/// <summary>
		/// This walk stops at the first section or opaque ancestor, and falls back to
		/// SystemBrushes.Window.
		/// </summary>
		protected static Brush GetParentBrush(ReportComponentDesigner itemDesigner)
		{
			while (itemDesigner != null)
			{
				if (itemDesigner is SectionDesigner)
				{
					return itemDesigner.BackgroundBrush ?? SystemBrushes.Window;
				}
				if (!itemDesigner.IsTransparent)
				{
					return itemDesigner.BackgroundBrush ?? SystemBrushes.Window;
				}
				itemDesigner = itemDesigner.Parent;
			}
			return SystemBrushes.Window;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the bounds of the control.
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				// Without a designer or a parent the bounds are empty. Without a behavior service,
				// the designer's own Bounds are used, in its parent's coordinates rather than the
				// adorner window's.
				if (_reportComponentDesigner == null || _reportComponentDesigner.Parent == null) 
					return new Rectangle();
				if (_behaviorService == null)
					return _reportComponentDesigner.Bounds;

				return _behaviorService.ControlRectInAdornerWindow(_reportComponentDesigner);
			}
		}

		/// <summary>
		/// Gets the <see cref="IComponent"/> to manage.
		/// </summary>
		public override IComponent Component
		{
			get { return _reportComponentDesigner.Component; }
		}


		#endregion

		#region Selection frame drawing

		internal bool IsVisible(Graphics g)
		{
			if (ComponentDesigner is ReportComponentDesigner reportItemDesigner && reportItemDesigner.IsComponentSelected)
			{
				// A selected item counts as visible if any part of its frame, handles included, is
				// visible. The frame is recalculated first so OutsideRect follows the current bounds.
				_selectionFrame.CalculateInternalRectangle();
				return g.IsVisible(_selectionFrame.OutsideRect);
			}
			// Widening by one makes a border on the right and bottom edges count, since a
			// one-pixel pen rectangle covers Width + 1 columns.
			Rectangle rect = this.Bounds;
			rect.Width++;
			rect.Height++;
			return g.IsVisible(rect);
		}

		/// <summary>
		/// Renders the selection frame.
		/// </summary>
		public void DrawSelectionFrame(Graphics graphics)
		{
			// Primary status is refreshed only for movable glyphs.
			if (!ControlIsBound)
			{
				_selectionFrame.IsPrimary = (_behaviorService.GetPrimarySelection() == Component);
			}

			if (_reportComponentDesigner != null)
			{
				if (_reportComponentDesigner.IsOverlapped)
				{
					_selectionFrame.Draw(graphics, Color.Red);
					return;
				}
			}
			_selectionFrame.Draw(graphics);
		}

		/// <summary>
		/// Returns the bounding region of the selection frame. This is
		/// relative to the adorner control.
		/// </summary>
		/// <returns>Selection frame bounding reigon.</returns>
		public virtual Region GetSelectionFrameBounds()
		{
			if (_selectionFrame == null)
			{
				return new Region();
			}
			return _selectionFrame.GetBounds();
		}

		internal Rectangle GetRectangleInsideSelection()
		{
			var rectangle = _selectionFrame.CalculateInternalRectangle();
			return rectangle;
		}

		/// <summary>
		/// Draws selection of the parent control
		/// </summary>
		public void DoParentSelection(Graphics graphics)
		{
			// Only bound glyphs hand their selection drawing to the parent's behavior.
			if (!ControlIsBound)
			{
				return;
			}
			if (this.ComponentDesigner == null)
			{
				return;
			}
			var parentControlGlyph = this.ComponentDesigner.Parent as ReportComponentDesigner;
			if (parentControlGlyph != null)
			{
				if (parentControlGlyph.ControlGlyph != null && parentControlGlyph.ControlGlyph.Behavior != null)
				{
					parentControlGlyph.ControlGlyph.Behavior.UpdateChildrenSelection(parentControlGlyph.ControlGlyph, this, graphics);
				}

			}
		}

		#endregion //Selection frame drawing

		#region Override

		/// <summary>
		/// Gets the UI context, taken from the parent glyph when the control is bound.
		/// </summary>
		public override Guid UIContext
		{
			get
			{
				// A bound glyph shares its parent glyph's UI context. Otherwise, or with no parent
				// glyph, the base value applies.
				if (ControlIsBound)
				{
					if (ComponentDesigner != null)
					{
						var parentControlGlyph = ComponentDesigner.Parent as ReportComponentDesigner;
						if (parentControlGlyph != null && parentControlGlyph.ControlGlyph != null)
							return parentControlGlyph.ControlGlyph.UIContext;
					}
				}
				return base.UIContext;

			}
		}

		/// <summary>
		/// Determines whether the point hits the selection frame or one of its handles.
		/// </summary>
		internal override bool HitTestMoveOrSizeHandle(Point point)
		{
			// Any frame hit counts here, including the move handle and, when FullControlDrag is
			// set, the inside of the control.
			return _selectionFrame != null && (SelectionFrame.HitResult.Nothing != _selectionFrame.HitTest(point));
		}

		#endregion

		#region Properties

		#region Protected Members

		/// <summary>
		/// Specifies whether or not the control has to be dragged completely for behavior to be
		/// initiated.  Most controls will initiate drag behavior if you click and drag on
		/// the inside of the control.  An example of one that needs a full drag is a
		/// side splitter.  If you click within the control, it will not do anything, and
		/// can be used instead to select.  You have to click exactly on the thin line
		/// to initate the splitter drag behavior.
		/// </summary>
		protected virtual bool FullControlDrag
		{
			get { return false; }
		}

		#endregion

		#region Private Members

		protected bool ControlIsBound
		{
			get
			{
				// A glyph is bound when it has no behavior or its behavior refuses to move it.
				// Bound glyphs get a thin frame, no handles and no frame hits.
				return Behavior == null || !Behavior.CanMoveGlyph(this);
			}
		}

		#endregion

		#endregion

		#region Nested Types

		private sealed class SelectionFrame
		{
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
				GrabHandleTopRight,
			}

			public static Size FrameSize = new Size(6, 6);
			public static Size GrabHandleSize = new Size(6, 6);
			/// <summary>
			/// These sizes are static, and ScaleToCurrentDPI overwrites them each time a frame is
			/// built. All glyphs, and the public size properties, therefore use the DPI of the most
			/// recently built frame.
			/// </summary>
			public static Size ThinFrameSize = new Size(4, 4);
			private int _moveHandleOffset = 6;
			private static Image _moveHandleImage;
			private static Size _moveHandleImageSize;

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
			private bool _showMoveHandle;

			public SelectionFrame(ControlBodyGlyph controlGlyph)
			{
				this.controlGlyph = controlGlyph;
				IsPrimary = true;
				ScaleToCurrentDPI(controlGlyph._reportComponentDesigner);
				CalculateGeometry();
			}

			private void ScaleToCurrentDPI(Control c)
			{
				FrameSize = DpiScaler.Scale(c, new Size(6, 6));
				GrabHandleSize = DpiScaler.Scale(c, new Size(6, 6));
				ThinFrameSize = DpiScaler.Scale(c, new Size(4, 4));
				_moveHandleOffset = DpiScaler.Scale(c, 6);
				EnsureMoveHandleImage(c);
			}

			/// <summary>
			/// The move-handle image is shared by all frames and is rebuilt only when the scaled
			/// size changes. The old image is disposed only after the new one is in place.
			/// </summary>
			private static void EnsureMoveHandleImage(Control c)
			{
				var imgSize = new Size(15, 15);
				var scaledSize = DpiScaler.Scale(c, imgSize);
				if ((_moveHandleImage != null) && _moveHandleImageSize == scaledSize)
				{
					return;
				}

				var oldImage = _moveHandleImage;
				using (var moveHandleBitmap = CommonResources.BandedListSelection)
				using (var transparentBitmap = TransparentImageFactory.MakeTransparentCopy(moveHandleBitmap))
				{
					_moveHandleImage = DpiScaler.ScaleImage(c, transparentBitmap, imgSize);
				}
				_moveHandleImageSize = scaledSize;
				oldImage?.Dispose();
			}

			private Rectangle MiddleRect
			{
				get
				{
					return ReportHelper.MiddleRect(InsideRect, OutsideRect);
				}
			}

			private Image MoveHandleImage
			{
				get
				{
					return _moveHandleImage;
				}
			}

			private Point MoveHandleLocation
			{
				get
				{
					// The handle sits _moveHandleOffset to the right of the top-left grab handle
					// and is centred vertically on MiddleRect's top edge. With GrabTopLeft.Right
					// at 20 and an offset of 6, it starts at x 26.
					return new Point(GrabTopLeft.Right + _moveHandleOffset, MiddleRect.Top - MoveHandleImage.Height / 2);
				}
			}

			private Rectangle MoveHandleRectangle
			{
				get
				{
					return new Rectangle(MoveHandleLocation, MoveHandleImage.Size);
				}
			}

			/// <summary>
			/// Renders the selection frame.
			/// </summary>
			/// <param name="graphics"><see cref="Graphics"/> to draw the frame on.</param>
			public void Draw(Graphics graphics)
			{
				Draw(graphics, Color.Transparent);
			}
			/// <summary>
			/// Renders the selection frame.
			/// </summary>
			/// <param name="graphics"><see cref="Graphics"/> to draw the frame on.</param>
			/// <param name="backColor"><see cref="Color"/> to draw back of selection frame.</param>
			public void Draw(Graphics graphics, Color backColor)
			{
				if (controlGlyph.ControlIsBound)
					return;

				//Recalculate on every draw in case our control's size has changed
				CalculateGeometry();

				//The rectangle might be easier, but we need to have the selection frame always
				//appear over the top of our control.  In this case, it might be concealed
				//beneath the control. We could force the control to always be redrawn
				//first, but it's not very efficient.  The method below
				//only works because the selection frame will always appear outside the
				//bounds of the control.

				//Rectangle the size of the whole selection frame.
				var frameRect = MiddleRect;
				// Moving the top-left corner in by one and shrinking by one leaves the right and
				// bottom edges where they were, so the fill stays inside the dotted outline. For
				// example, (10,10,50,20) becomes (11,11,49,19). The XOR with InsideRect then
				// leaves the control's own area unfilled. With the default Transparent colour the
				// fill is invisible; overlapped items get red.
				frameRect.Offset(1, 1);
				frameRect.Size += new Size(-1, -1);
				using (var middle = new Region(frameRect))
				{
					using (var backgroundBack = new SolidBrush(backColor))//note, allow backing of selection frame with color
					{
						middle.Xor(InsideRect);

						//We need to do this first because we have to fill with the
						//back color.  Otherwise we will overwrite the image on the screen.
						graphics.FillRegion(backgroundBack, middle);
						using (var blackPen = new Pen(Color.Black)
						{
							DashStyle = DashStyle.Dot
						})
						{
							graphics.DrawRectangle(blackPen, MiddleRect);
						}
					}
				}
				if (_showMoveHandle)
				{
					graphics.DrawImageUnscaled(MoveHandleImage, MoveHandleLocation);
				}
				// Handles are drawn last so they sit on top of the dotted outline and the move
				// handle.
				DrawGrabHandle(graphics, GrabTop, IsPrimary);
				DrawGrabHandle(graphics, GrabLeft, IsPrimary);
				DrawGrabHandle(graphics, GrabRight, IsPrimary);
				DrawGrabHandle(graphics, GrabBottom, IsPrimary);
				DrawGrabHandle(graphics, GrabLowLeft, IsPrimary);
				DrawGrabHandle(graphics, GrabLowRight, IsPrimary);
				DrawGrabHandle(graphics, GrabTopLeft, IsPrimary);
				DrawGrabHandle(graphics, GrabTopRight, IsPrimary);
			}

			/// <summary>
			/// Performs a hit test on the selection frame.  This is used to determine
			/// if the selection frame was clicked.
			/// </summary>
			/// <param name="point">Point that was clicked.</param>
			/// <returns>
			/// The part of the selection frame that was hit.
			/// </returns>
			public HitResult HitTest(Point point)
			{
				if (controlGlyph.ControlIsBound)
					return HitResult.Nothing;

				CalculateGeometry();

				// The move handle is tested before the OutsideRect check because it is placed
				// relative to MiddleRect, not inside OutsideRect.
				if (_showMoveHandle)
				{
					if (MoveHandleRectangle.Contains(point))
					{
						return HitResult.Frame;
					}
				}
				//Test if we are contained within selection frame, otherwise no hit occurs
				//This must occur or else we will conflict with parent controls, if
				//they contain this control.
				if (!OutsideRect.Contains(point))
				{
					return HitResult.Nothing;
				}

				//Test if the point is conatined in the inside rectangle.
				if (InsideRect.Contains(point))
				{
					//If we need full drags for the control, then return no hit.
					//Otherwise return the frame.
					if (!controlGlyph.FullControlDrag)
					{
						return HitResult.Nothing;
					}
					return HitResult.Frame;
				}
				// Edge handles are tested before corner handles, so on a very small control the
				// edge handle wins where they overlap. With an InsideRect width of 0, GrabTop
				// spans Left-3 to Left+3 and GrabTopLeft spans Left-6 to Left.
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

				//Return that we hit the frame.  This should occur if the point is
				//contained in the selection frame, but not within the inside rectangle.
				return HitResult.Frame;
			}

			/// <summary>
			/// Returns the bounding region of the selection frame. This is
			/// absolute to the control this belongs to, and not relative.
			/// </summary>
			/// <returns>
			/// Selection frame bounding region.
			/// </returns>
			public Region GetBounds()
			{
				CalculateGeometry();

				// The region is the frame ring plus the move-handle rectangle, even while the
				// handle is hidden. The caller owns the returned Region.
				var reg = new Region(OutsideRect);
				reg.Xor(InsideRect);
				reg.Union(MoveHandleRectangle);
				
				return reg;
			}

			/// <summary>
			/// Returns the rectangle of the selection, without its border
			/// </summary>
			internal Rectangle CalculateInternalRectangle()
			{
				CalculateGeometry();
				return InsideRect;
			}

			/// <summary>
			/// Calculates all the points of the selection frame.
			/// </summary>
			private void CalculateGeometry()
			{
				// The move handle is hidden while an in-place editor is open for this designer.
				_showMoveHandle = controlGlyph.BehaviorService.CoreUIService.GetInPlaceEditor(controlGlyph.ComponentDesigner as ReportComponentDesigner) == null;
				InsideRect = controlGlyph.ClipBounds;
				if (controlGlyph.ControlIsBound)
				{
					// A bound glyph gets a thin frame centred on its clip bounds. With a
					// ThinFrameSize of 4, InsideRect shrinks by 2 per side and OutsideRect reaches
					// 2 beyond the original edges. Grab rectangles are not recomputed here; Draw
					// and HitTest return early for bound glyphs.
					InsideRect = Rectangle.Inflate(InsideRect, -ThinFrameSize.Width / 2, -ThinFrameSize.Height / 2);
					OutsideRect = Rectangle.Inflate(InsideRect, ThinFrameSize.Width, ThinFrameSize.Height);
				}
				else
				{
					// The handles sit in the ring between the two rectangles: top and left ones
					// start at OutsideRect, bottom and right ones at InsideRect. For example, with
					// InsideRect (20,20,100,50) and sizes of 6, OutsideRect is (14,14,112,62),
					// GrabTop is at (67,14), GrabRight at (120,42) and GrabLowRight at (120,70).
					OutsideRect = Rectangle.Inflate(InsideRect, FrameSize.Width, FrameSize.Height);
					GrabTop = new Rectangle(
						InsideRect.Left + (InsideRect.Width / 2 - GrabHandleSize.Width / 2),
						OutsideRect.Top,
						GrabHandleSize.Width,
						GrabHandleSize.Height);

					GrabBottom = new Rectangle(
						InsideRect.Left + (InsideRect.Width / 2 - GrabHandleSize.Width / 2),
						InsideRect.Bottom,
						GrabHandleSize.Width,
						GrabHandleSize.Height);

					GrabLeft = new Rectangle(
						OutsideRect.Left,
						OutsideRect.Top + (OutsideRect.Height / 2 - GrabHandleSize.Height / 2),
						GrabHandleSize.Width,
						GrabHandleSize.Height);

					GrabRight = new Rectangle(
						InsideRect.Right,
						OutsideRect.Top + (OutsideRect.Height / 2 - GrabHandleSize.Height / 2),
						GrabHandleSize.Width,
						GrabHandleSize.Height);

					GrabTopLeft = new Rectangle(
						OutsideRect.Left,
						OutsideRect.Top,
						GrabHandleSize.Width,
						GrabHandleSize.Height);

					GrabLowLeft = new Rectangle(
						OutsideRect.Left,
						InsideRect.Bottom,
						GrabHandleSize.Width,
						GrabHandleSize.Height);

					GrabTopRight = new Rectangle(
						InsideRect.Right,
						OutsideRect.Top,
						GrabHandleSize.Width,
						GrabHandleSize.Height);

					GrabLowRight = new Rectangle(
						InsideRect.Right,
						InsideRect.Bottom,
						GrabHandleSize.Width,
						GrabHandleSize.Height);
				}
			}
		}

		#endregion
	}
}
