using System.Windows.Forms;
using System.Drawing;
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
    /// <summary>
    /// A <see cref="Glyph"/> that represents a <see cref="ReportComponentDesigner"/>'s control body.
    /// </summary>
    public partial class ControlBodyGlyph : Glyph
    {
        /// <summary>
        /// Represents the SelectionFrame of Control.
        /// </summary>
        private sealed partial class SelectionFrame
        {
            /// <summary>
            /// Line where the dotted frame and the move handle's vertical centre sit, between the
            /// inner and outer rectangles.
            /// </summary>
            private Rectangle MiddleRect
            {
                get
                {
                    return DesignerUtilities.MiddleRect(InsideRect, OutsideRect);
                }
            }

            private static Image MoveHandleImage
            {
                get
                {
                    // Built once and cached for all frames; it is scaled to the DPI current at
                    // first use.
                    return _moveHandleImage ?? (_moveHandleImage = DpiScaler.ScaleToCurrentDpi((Image)ImageTools.MakeTransparentCopy(GrapeCity.ActiveReports.Design.Resources.CommonResources.BandedListSelection), new Size(15, 15)));
                }
            }

            private Point MoveHandleLocation
            {
                get
                {
                    // Placed to the right of the top-left handle and vertically centred on the
                    // frame line; a 15 px image lands 7 px above the middle line.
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
            /// Sizes are scaled once per process, so a later DPI change does not resize them.
            /// </summary>
            static SelectionFrame()
            {
                FrameSize = DpiScaler.ScaleToCurrentDpi(new Size(6, 6));
                GrabHandleSize = DpiScaler.ScaleToCurrentDpi(new Size(6, 6));
                ThinFrameSize = DpiScaler.ScaleToCurrentDpi(new Size(4, 4));
            }

            public SelectionFrame(ControlBodyGlyph controlGlyph)
            {
                _moveHandleOffset = DpiScaler.Scale(6, DpiScaler.ScalingFactor.Width);
                this.controlGlyph = controlGlyph;
                IsPrimary = true;
                // Geometry is computed at once so the rectangles are valid before the first draw
                // or hit test.
                CalculateGeometry();
            }

            public void Draw(Graphics graphics)
            {
                Draw(graphics, Color.Transparent);
            }

            public void Draw(Graphics graphics, Color fillColor)
            {
                // A frame that cannot move gets no selection frame or handles drawn.
                if (controlGlyph.ControlIsBound)
                {
                    return;
                }
                // Recompute the selection geometry, allowing the frame to expand/contract as the control is resized and moved.
                CalculateGeometry();
                var frameRegion = MiddleRect;
                // Shrinking by one pixel on the top-left keeps the fill from covering the dotted
                // outline drawn next.
                frameRegion.Offset(1, 1);
                frameRegion.Size += new Size(-1, -1);
                var region = new Region(frameRegion);
                // Xor with the inner rectangle leaves only the ring between frame line and
                // control, so the control itself is not overpainted.
                region.Xor(InsideRect);
                using (var brush = new SolidBrush(fillColor))
                {
                    graphics.FillRegion(brush, region);
                }
                using (var pen = new Pen(Color.Black)
                {
                    DashStyle = DashStyle.Dot
                })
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

            public ControlBodyGlyph.SelectionFrame.HitResult HitTest(Point point)
            {
                if (controlGlyph.ControlIsBound)
                {
                    return ControlBodyGlyph.SelectionFrame.HitResult.Nothing;
                }
                // Recompute the selection geometry, allowing the frame to expand/contract as the control is resized and moved.
                CalculateGeometry();
                // The move handle lies outside the outer rectangle, so it must be tested before
                // the outer-bounds rejection below.
                if (_showMoveHandle)
                {
                    if (MoveHandleRectangle.Contains(point))
                    {
                        return ControlBodyGlyph.SelectionFrame.HitResult.Frame;
                    }
                }
                if (!OutsideRect.Contains(point))
                {
                    return ControlBodyGlyph.SelectionFrame.HitResult.Nothing;
                }
                // The inner rectangle is tested before the handles; handle rectangles partly
                // overlap it along the top and left edges, so those points never count as handles.
                if (InsideRect.Contains(point))
                {
                    if (!controlGlyph.FullControlDrag)
                    {
                        return ControlBodyGlyph.SelectionFrame.HitResult.Nothing;
                    }
                    return ControlBodyGlyph.SelectionFrame.HitResult.Frame;
                }
                else if (GrabTop.Contains(point))
                {
                    return ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleTop;
                }
                else if (GrabLeft.Contains(point))
                {
                    return ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleLeft;
                }
                else if (GrabRight.Contains(point))
                {
                    return ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleRight;
                }
                else if (GrabBottom.Contains(point))
                {
                    return ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleBottom;
                }
                else if (GrabLowLeft.Contains(point))
                {
                    return ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleLowLeft;
                }
                else if (GrabLowRight.Contains(point))
                {
                    return ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleLowRight;
                }
                else if (GrabTopLeft.Contains(point))
                {
                    return ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleTopLeft;
                }
                else if (GrabTopRight.Contains(point))
                {
                    return ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleTopRight;
                }
                else
                {
                    // Any other point in the ring counts as the frame, which moves the control.
                    return ControlBodyGlyph.SelectionFrame.HitResult.Frame;
                }
            }

            /// <summary>
            /// Gets the view of the selection frame's boundaries.
            /// </summary>
            /// <returns>A rectangular view.</returns>
            public Region GetBounds()
            {
                CalculateGeometry();
                var region = new Region(OutsideRect);
                region.Xor(InsideRect);
                // The move handle is added even when hidden, so the region may include its area.
                region.Union(MoveHandleRectangle);
                return region;
            }

            internal Rectangle CalculateInternalRectangle()
            {
                CalculateGeometry();
                return InsideRect;
            }

            private void CalculateGeometry()
            {
                // The move handle is hidden while an in-place editor is open for this designer.
                _showMoveHandle = controlGlyph.BehaviorService.CoreUIService.GetInPlaceEditor(controlGlyph.ComponentDesigner as ReportComponentDesigner) == null;
                InsideRect = controlGlyph.ClipBounds;
                if (controlGlyph.ControlIsBound)
                {
                    // The thin frame straddles the control edge: half inside, the rest outside.
                    // With a 4 px thin size the inside shrinks by 2 and the outside ends 4 beyond
                    // that.
                    InsideRect = Rectangle.Inflate(InsideRect, -ThinFrameSize.Width / 2, -ThinFrameSize.Height / 2);
                    OutsideRect = Rectangle.Inflate(InsideRect, ThinFrameSize.Width, ThinFrameSize.Height);
                }
                else
                {
                    // Handles are only recomputed on this branch; for a control that cannot move
                    // they keep their last values.
                    OutsideRect = Rectangle.Inflate(InsideRect, FrameSize.Width, FrameSize.Height);

                    // Top and bottom handles are centred on the inner width; with width 100 and
                    // handle 6, left is InsideRect.Left + 47.
                    GrabTop = new Rectangle(InsideRect.Left + (InsideRect.Width / 2 - GrabHandleSize.Width / 2),
                                            OutsideRect.Top,
                                            GrabHandleSize.Width, GrabHandleSize.Height);
                    GrabBottom = new Rectangle(InsideRect.Left + (InsideRect.Width / 2 - GrabHandleSize.Width / 2),
                                               InsideRect.Bottom,
                                               GrabHandleSize.Width, GrabHandleSize.Height);

                    // Side handles are centred on the outer height, which is the inner height plus
                    // twice the frame size.
                    GrabLeft = new Rectangle(OutsideRect.Left,
                                             OutsideRect.Top + (OutsideRect.Height / 2 - GrabHandleSize.Height / 2),
                                             GrabHandleSize.Width, GrabHandleSize.Height);
                    GrabRight = new Rectangle(InsideRect.Right,
                                              OutsideRect.Top + (OutsideRect.Height / 2 - GrabHandleSize.Height / 2),
                                              GrabHandleSize.Width, GrabHandleSize.Height);

                    GrabTopLeft = new Rectangle(OutsideRect.Left, OutsideRect.Top, GrabHandleSize.Width, GrabHandleSize.Height);
                    GrabLowLeft = new Rectangle(OutsideRect.Left, InsideRect.Bottom, GrabHandleSize.Width, GrabHandleSize.Height);
                    GrabTopRight = new Rectangle(InsideRect.Right, OutsideRect.Top, GrabHandleSize.Width, GrabHandleSize.Height);
                    GrabLowRight = new Rectangle(InsideRect.Right, InsideRect.Bottom, GrabHandleSize.Width, GrabHandleSize.Height);
                }
            }

            public static readonly Size FrameSize;

            public static readonly Size GrabHandleSize;

            public static readonly Size ThinFrameSize;

            private ControlBodyGlyph controlGlyph;

            private readonly int _moveHandleOffset;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlBodyGlyph"/> class.
        /// </summary>
        /// <param name="behaviorService">The <see cref="BehaviorService"/> object for this glyph.</param>
        /// <param name="reportComponentDesigner">The <see cref="ReportComponentDesigner"/> that is associated with this glyph.</param>
        /// <param name="behavior">The <see cref="Behavior"/> that is associated with this glyph. </param>
        public ControlBodyGlyph(BehaviorService behaviorService, ReportComponentDesigner reportComponentDesigner, Behavior behavior = null)
            : base(behavior ?? new DefaultControlBehavior())
        {
            _behaviorService = behaviorService;
            _reportComponentDesigner = reportComponentDesigner;
            _selectionFrame = new SelectionFrame(this);
        }

        internal override bool CanBeTransparent
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the <see cref="BehaviorService"/> object for this glyph.
        /// </summary>
        protected BehaviorService BehaviorService
        {
            get
            {
                return _behaviorService;
            }
        }

        /// <summary>
        /// Gets the designer control associated with this glyph.
        /// </summary>
        public override System.Windows.Forms.Control ComponentDesigner
        {
            get { return _reportComponentDesigner; }
        }

        /// <summary>
        /// Given the specified point, this method returns an indicator, or cursor that should be displayed to the user.
        /// associated with the hit test region.
        /// </summary>
        /// <param name="point">In adorner window (all report control share the whole image space of one window)</param>
        /// <returns>A <see cref="Cursor"/> that specifies the image that should be displayed when the mouse is on the hit test region.</returns>
        public override Cursor GetHitTest(Point point)
        {
            // Resize and move cursors apply only while the component is selected; otherwise the
            // body falls back to the behavior cursor.
            Cursor result = null;
            if (_reportComponentDesigner.IsComponentSelected)
            {
                switch (_selectionFrame.HitTest(point))
                {
                    case ControlBodyGlyph.SelectionFrame.HitResult.Frame:
                        result = Cursors.SizeAll;
                        break;
                    case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleLeft:
                    case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleRight:
                        result = Cursors.SizeWE;
                        break;
                    case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleTop:
                    case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleBottom:
                        result = Cursors.SizeNS;
                        break;
                    case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleLowRight:
                    case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleTopLeft:
                        result = Cursors.SizeNWSE;
                        break;
                    case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleLowLeft:
                    case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleTopRight:
                        result = Cursors.SizeNESW;
                        break;
                }
            }
            if (result != null)
            {
                return result;
            }
            // If hit-testing a Glyph for another Behavior, need to return HitTestCursor here.
            if (Bounds.Contains(point))
            {
                result = Behavior.Cursor;
            }
            return result;
        }

        internal override HitTestPoints GetHitTestPoints(Point point)
        {
            // Unlike GetHitTest, this does not require the component to be selected.
            switch (_selectionFrame.HitTest(point))
            {
                case ControlBodyGlyph.SelectionFrame.HitResult.Frame:
                    return HitTestPoints.HitBorder;
                case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleLeft:
                    return HitTestPoints.HitLeft;
                case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleRight:
                    return HitTestPoints.HitRight;
                case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleBottom:
                    return HitTestPoints.HitBottom;
                case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleTop:
                    return HitTestPoints.HitTop;
                case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleTopLeft:
                    return HitTestPoints.HitUpperLeft;
                case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleLowRight:
                    return HitTestPoints.HitLowerRight;
                case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleTopRight:
                    return HitTestPoints.HitUpperRight;
                case ControlBodyGlyph.SelectionFrame.HitResult.GrabHandleLowLeft:
                    return HitTestPoints.HitLowerLeft;
                default:
                    return HitTestPoints.HitNull;
            }
        }

        /// <summary>
        /// Called by the owning BehaviorService in order to get the selection feedback and border
        /// rendering to be rendered.
        /// </summary>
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

            bool needRestoreClip = false;
            Graphics graphics = eventArgs.Graphics;
            // Set when a finite clip exists; its bounds are saved so the clip can be put back
            // after border clipping.
            var isClipEmpty = !graphics.Clip.IsInfinite(graphics);
            RectangleF currentClipBounds = (isClipEmpty) ? graphics.ClipBounds : new RectangleF();


            // SelectionFrame
            if (_reportComponentDesigner.IsComponentSelected && !_reportComponentDesigner.IsParentGrid)
            {
                // The frame is drawn before the border clip is set, so it can extend outside the
                // control.
                DrawSelectionFrame(graphics);
                needRestoreClip = true;
            }

            if (!PaintSelectionOnly(eventArgs))
            {
                try
                {
                    // The clip is narrowed only when a frame was drawn, so the borders do not
                    // paint over it.
                    if (needRestoreClip)
                    {
                        // limit border rendering to the outer client area of the control
                        graphics.SetClip(DesignerUtilities.GetOuterClientRectangle(_reportComponentDesigner), CombineMode.Intersect);
                    }
                    // Render borders for beauty
                    RenderBorders(graphics, colorMatrix == null ? 1 : colorMatrix.Matrix33);
                }
                finally
                {
                    if (needRestoreClip)
                    {
                        // Only the clip's bounding rectangle is restored, so a non-rectangular
                        // earlier clip comes back as its bounds.
                        if (isClipEmpty)
                            graphics.SetClip(currentClipBounds);
                        else
                            graphics.ResetClip();
                    }
                }
            }
        }

        #region Glyph Overrides

        /// <summary>
        /// Gets the bounds of this glyph in the workspace (a selection frame is not part of bounds).
        /// </summary>
        /// <value>The bounds of this glyph.</value>
        public override Rectangle Bounds
        {
            get
            {
                // A designer not placed in a parent has empty bounds and so is never hit or drawn.
                if (_reportComponentDesigner == null || _reportComponentDesigner.Parent == null)
                {
                    return Rectangle.Empty;
                }
                else if (_behaviorService == null)
                {
                    return _reportComponentDesigner.Bounds;
                }
                else
                {
                    return _behaviorService.ControlRectInAdornerWindow(_reportComponentDesigner);
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="System.ComponentModel.IComponent"/> associated with this behavior.
        /// </summary>
        /// <value>Corresponding <see cref="System.ComponentModel.IComponent"/> instance.</value>
        public override System.ComponentModel.IComponent Component
        {
            get { return _reportComponentDesigner.Component; }
        }

        internal bool IsVisible(Graphics g)
        {
            var controlDesigner = ComponentDesigner as ReportComponentDesigner;
            if (controlDesigner != null && controlDesigner.IsComponentSelected)
            {
                // A selected control is visible if any part of its frame is, even with the body
                // out of view.
                _selectionFrame.CalculateInternalRectangle();
                return g.IsVisible(_selectionFrame.OutsideRect);
            }
            Rectangle rect = Bounds;
            // One pixel is added on each axis so a rectangle outline drawn on the right and bottom
            // edges still counts.
            rect.Width++;
            rect.Height++;
            return g.IsVisible(rect);
        }

        /// <summary>
        /// Draws a selection frame on <paramref name="graphics"/>.
        /// </summary>
        /// <param name="graphics"><see cref="System.Drawing.Graphics"/> on which to draw a selection frame.</param>
        public void DrawSelectionFrame(Graphics graphics)
        {
            // we only want to calculate the _isPrimary value each time if we don't bind controls
            if (!ControlIsBound)
            {
                // For controls that cannot move, IsPrimary keeps its previous value.
                _selectionFrame.IsPrimary = _behaviorService.GetPrimarySelection() == this.Component;
            }

            if (_reportComponentDesigner != null)
            {
                // Overlapping controls get a red fill in the frame ring instead of a transparent
                // one.
                if (_reportComponentDesigner.IsOverlapped)
                {
                    _selectionFrame.Draw(graphics, System.Drawing.Color.Red);
                    return;
                }
            }
            _selectionFrame.Draw(graphics);
        }

        /// <summary>
        /// Gets a selection frame boundaries as a <see cref="Region"/> object.
        /// </summary>
        /// <returns>A <see cref="Region"/> object that represents selection frame boundaries.</returns>
        public virtual Region GetSelectionFrameBounds()
        {
            if (_selectionFrame == null)
                return new Region();
            else
                return _selectionFrame.GetBounds();
        }

        internal Rectangle GetRectangleInsideSelection()
        {
            return _selectionFrame.CalculateInternalRectangle();
        }

        /// <summary>
        /// Tells parent about it's selection.
        /// </summary>
        /// <param name="graphics">The <see cref="System.Drawing.Graphics"/> to draw on.</param>
        public void DoParentSelection(Graphics graphics)
        {
            // we don't want to do a selection whole design surface is disposing
            if (!ControlIsBound || ComponentDesigner == null)
            {
                return;
            }

            // if this control has a parent, draw the selection
            ReportComponentDesigner controlParent = ComponentDesigner.Parent as ReportComponentDesigner;
            if (controlParent != null)
            {
                if (controlParent.ControlGlyph != null && controlParent.ControlGlyph.Behavior != null)
                {
                    controlParent.ControlGlyph.Behavior.UpdateChildrenSelection(controlParent.ControlGlyph, this, graphics);
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="Guid"/> representing the type of user interface context
        /// the <see cref="Glyph"/> is a part of. In this case, returns the parent's context.
        /// </summary>
        public override Guid UIContext
        {
            get
            {
                // A control that cannot move shares its parent glyph's context; otherwise the base
                // context is used.
                if (ControlIsBound)
                {
                    if (ComponentDesigner != null)
                    {
                        ReportComponentDesigner controlParent = ComponentDesigner.Parent as ReportComponentDesigner;
                        if (controlParent != null && controlParent.ControlGlyph != null)
                        {
                            return controlParent.ControlGlyph.UIContext;
                        }
                    }
                }
                return base.UIContext;
            }
        }

        internal override bool HitTestMoveOrSizeHandle(Point point)
        {
            // True for the move handle, the frame ring and handles; true inside the body only when
            // FullControlDrag is on.
            return _selectionFrame != null && _selectionFrame.HitTest(point) != ControlBodyGlyph.SelectionFrame.HitResult.Nothing;
        }

        /// <summary>
        /// Gets a value indicating whether the whole control body can be used to drag the control.
        /// </summary>
        /// <value>Returns true if the whole control body drags the control; otherwise, false.</value>
        protected virtual bool FullControlDrag
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this behavior can move this glyph.
        /// </summary>
        /// <value>Returns false if this behavior can move this glyph; otherwise true.</value>
        protected bool ControlIsBound
        {
            get
            {
                // A missing behavior counts as unable to move the glyph.
                return Behavior == null || !Behavior.CanMoveGlyph(this);
            }
        }

        /// <summary>
        /// Gets a grab handle size.
        /// </summary>
        /// <value>The <see cref="System.Drawing.Size"/> of a grab handle.</value>
        public static Size GrabHandleSize
        {
            get { return SelectionFrame.GrabHandleSize; }
        }

        /// <summary>
        /// Gets a selection frame size.
        /// </summary>
        /// <value>The <see cref="System.Drawing.Size"/> of a selection frame.</value>
        public static Size SelectionFrameSize
        {
            get { return SelectionFrame.FrameSize; }
        }

        /// <summary>
        /// Gets a thin selection frame size.
        /// </summary>
        /// <value>The <see cref="System.Drawing.Size"/> of a selection frame.</value>
        public static Size ThinSelectionFrameSize
        {
            get { return SelectionFrame.ThinFrameSize; }
        }
        #endregion

        /// <summary>
        /// Renders borders for this <see cref="ReportComponentDesigner"/>
        /// </summary>
        protected void RenderBorders(Graphics graphics, float opacity)
        {
            DesignerUtilities.RenderBorders(graphics, _reportComponentDesigner, opacity);
        }

        /// <summary>
        /// Draws a grab handle using specified coordinates.
        /// </summary>
        protected static void DrawGrabHandle(Graphics graphics, Rectangle rectangle, bool isPrimary)
        {
            // Drawn as a primary handle when isPrimary is set and always as enabled.
            ControlPaint.DrawGrabHandle(graphics, rectangle, isPrimary, true);
        }

        /// <summary>
        /// Retrieves a color to draw control rectangle, depending on selection state.
        /// </summary>
        /// <param name="itemDesigner">Current <see cref="ReportComponentDesigner"/>.</param>
        /// <returns><see cref="System.Drawing.Brush"/> of the parent control or SystemBrushes.Window.</returns>
        protected static Brush GetParentBrush(ReportComponentDesigner itemDesigner)
        {
            // A section ends the walk even when transparent; the cast throws if a transparent
            // designer's parent is not a ReportComponentDesigner.
            while (itemDesigner != null)
            {
                if (itemDesigner is SectionDesigner)
                {
                    return itemDesigner.BackgroundBrush ?? SystemBrushes.Window;
                }
                if (itemDesigner.IsTransparent)
                {
                    itemDesigner = (ReportComponentDesigner)itemDesigner.Parent;
                    continue;
                }
                return itemDesigner.BackgroundBrush ?? SystemBrushes.Window;
            }

           return SystemBrushes.Window; 
        }
    }
}
