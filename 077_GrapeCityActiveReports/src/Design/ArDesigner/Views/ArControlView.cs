/*
 * Presents one report control on a section's design surface. It paints the control and its border,
 * draws the selection frame and grab handles, and turns a mouse point into a handle, move or
 * border region with a matching cursor. It also builds the decoration items shown while a control
 * is dragged or sized, and supplies the snap points for that control. Rendering, the bounds list
 * and hit testing all take their handles from the lazily built GetAdornments sequence, so the
 * order of that sequence is the order in which hits are tested. The surface and control item are
 * read-only after construction, and every handle size is divided by the surface Zoom so that
 * handles keep the same on-screen size at any zoom.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Views
{
    internal class ArControlView : IControlItemView, ISnapPointProvider
    {
        public virtual IControlItem ControlItem => _controlItem;
        readonly IControlItem _controlItem;
        public virtual SectionSurface Surface => _sectionSurface;
        readonly SectionSurface _sectionSurface;

        /// <summary>
        /// Horizontal distance of the grab handle's hit area from the control's left edge, in
        /// pixels. It is divided by Zoom where it is used.
        /// </summary>
        readonly int _grabHandleOffset = 6.Scale(DpiScaler.ScalingFactor.Width);
        /// <summary>
        /// Shared by all views and built once when the class is first used: a transparent copy of
        /// the resource, resized for the current DPI from a 15×15 base.
        /// </summary>
        static readonly Image GrabHandleImage = CommonResources.BandedListSelection
            .MakeTransparentCopy()
            .ScaleToCurrentDpi(new Size(15, 15));

        public ArControlView(SectionSurface sectionSurface, IControlItem controlItem)
        {
            // Both arguments must be non-null; the private constructor below is the only way to
            // get a view without a surface.
            _sectionSurface = sectionSurface ?? throw new ArgumentNullException(nameof(sectionSurface));
            _controlItem = controlItem ?? throw new ArgumentNullException(nameof(controlItem));
        }

        protected static readonly Size AdornmentDimensionsDefaults = new Size(6, 6).ScaleToCurrentDpi();

        /// <summary>
        /// Handle size in surface units. At Zoom 2 the 6×6 default gives 3×3, which the zoomed
        /// graphics draws back at 6 pixels. A Zoom of zero would give infinite sizes.
        /// </summary>
        protected SizeF AdornmentDimensions
        {
            get
            {
                var r = 1f / _sectionSurface.Zoom; // ratio to pixels
                return new SizeF(r * AdornmentDimensionsDefaults.Width, r * AdornmentDimensionsDefaults.Height);
            }
        }

        /// <summary>
        /// Yields eight resize handles that sit just outside the control's edges and corners, then
        /// the move handle. Each enumeration reads Bounds again, so the handles follow the
        /// control's current position. For bounds X=100, Y=50, W=80, H=40 at 6×6: UpperLeft is at
        /// (94,44), Top at X=100+(80-6)/2=137, UpperRight at X=180, and the lower row at Y=90.
        /// </summary>
        protected virtual IEnumerable<Adornment> GetAdornments()
        {
            var controlBounds = Bounds;
            var adornmentBounds = new RectangleF(
                controlBounds.X - AdornmentDimensions.Width, controlBounds.Y - AdornmentDimensions.Height,
                AdornmentDimensions.Width, AdornmentDimensions.Height);

            // UpperLeft
            yield return CreateAdornment(HitTestPoints.HitUpperLeft, adornmentBounds);
            // Top
            adornmentBounds.X = controlBounds.Left + (controlBounds.Width - AdornmentDimensions.Width) / 2f;
            // adornmentBounds is a struct, so each CreateAdornment call gets its own copy. Later
            // changes to X and Y here do not move handles that were already yielded.
            yield return CreateAdornment(HitTestPoints.HitTop, adornmentBounds);
            // UpperRight
            adornmentBounds.X = controlBounds.Right;
            yield return CreateAdornment(HitTestPoints.HitUpperRight, adornmentBounds);

            // LowerLeft
            adornmentBounds.X = controlBounds.X - AdornmentDimensions.Width;
            // The bottom row starts at the control's bottom edge, outside the control, just as the
            // top row ends at the top edge.
            adornmentBounds.Y = controlBounds.Bottom;
            yield return CreateAdornment(HitTestPoints.HitLowerLeft, adornmentBounds);
            // Bottom
            adornmentBounds.X = controlBounds.Left + (controlBounds.Width - AdornmentDimensions.Width) / 2f;
            yield return CreateAdornment(HitTestPoints.HitBottom, adornmentBounds);
            // LowerRight
            adornmentBounds.X = controlBounds.Right;
            yield return CreateAdornment(HitTestPoints.HitLowerRight, adornmentBounds);

            // Left
            adornmentBounds.X = controlBounds.X - AdornmentDimensions.Width;
            // The side handles are centred vertically, the same way the Top and Bottom handles are
            // centred horizontally.
            adornmentBounds.Y = controlBounds.Y + (controlBounds.Height - AdornmentDimensions.Height) / 2f;
            yield return CreateAdornment(HitTestPoints.HitLeft, adornmentBounds);
            // Right
            adornmentBounds.X = controlBounds.Right;
            yield return CreateAdornment(HitTestPoints.HitRight, adornmentBounds);

            // Move
            yield return CreateGrabAdorner();
        }

        /// <summary>
        /// The move handle sits above the top edge, centred on the top handles' row. At Zoom 1,
        /// with top 50, a 6-pixel handle and a 15-pixel image, its Y is 50-3-7.5=39.5, which is
        /// truncated to 39. The hit rectangle is converted to int, so it can be up to one unit
        /// smaller than the image.
        /// </summary>
        protected Adornment CreateGrabAdorner()
        {
            var adornmentBounds =
                new Rectangle(
                    (int) (Bounds.X + _grabHandleOffset / _sectionSurface.Zoom),
                    (int) (Bounds.Y - AdornmentDimensions.Height / 2f - GrabHandleImage.Height / 2f / _sectionSurface.Zoom),
                    (int) (GrabHandleImage.Width / _sectionSurface.Zoom),
                    (int) (GrabHandleImage.Height / _sectionSurface.Zoom));
            return new Adornment(HitTestPoints.HitMove, adornmentBounds,
                (context, _, __) =>
                {
                    // Scaling by 1/Zoom lets the image be drawn at its own pixel size. The
                    // coordinates are therefore multiplied back by Zoom, and the saved state is
                    // restored so that later drawing uses the zoomed transform again.
                    var state = context.Graphics.Save();
                    context.Graphics.ScaleTransform(1f / _sectionSurface.Zoom, 1f / _sectionSurface.Zoom);
                    context.Graphics.DrawImageUnscaled(GrabHandleImage,
                        (int) (Bounds.Left * _sectionSurface.Zoom + 10),
                        (int) (Bounds.Top * _sectionSurface.Zoom - AdornmentDimensions.Height * _sectionSurface.Zoom / 2f - GrabHandleImage.Height / 2f));
                    context.Graphics.Restore(state);
                });
        }

        /// <summary>
        /// Gets control`s adornments bounds.
        /// </summary>
        public virtual List<RectangleF> AdornmentBoundsCollection
        {
            // Builds a new list on every access, in GetAdornments order, so callers may change it
            // freely.
            get
            {
                var adornmentCollection = new List<RectangleF>();
                GetAdornments().ForEach(adornment => adornmentCollection.Add(adornment.Bounds));
                return adornmentCollection;
            }
        }

        /// <summary>
        /// Each handle is an outer square filled with outerBrush, then shrunk by 1/Zoom (one screen
        /// pixel) on each side and filled with innerBrush. The result is a one-pixel frame in the
        /// other colour.
        /// </summary>
        protected Adornment CreateAdornment(HitTestPoints hitTestPoints, RectangleF bounds)
        {
            var zoomFactor = 1f / _sectionSurface.Zoom;
            return new Adornment(hitTestPoints, bounds,
                (context, innerBrush, outerBrush) =>
                {
                    // The copy keeps Inflate from changing the captured bounds, which later
                    // renders reuse.
                    var itemBounds = bounds;
                    context.Graphics.FillRectangle(outerBrush, itemBounds);
                    itemBounds.Inflate(-zoomFactor, -zoomFactor);
                    context.Graphics.FillRectangle(innerBrush, itemBounds);
                });
        }

        /// <summary>
        /// Draws the light-gray outline, then the control's content, then its border. The content
        /// and outline are skipped entirely when the control lies outside the graphics' visible
        /// clip region.
        /// </summary>
        public virtual void Render(IRenderContext context)
        {
            var gr = context.Graphics;

            var controlBounds = Bounds;
            if (!gr.IsVisible(controlBounds))
                return;

            gr.DrawRectangle(System.Drawing.Pens.LightGray, controlBounds);

            var ctl = ControlItem.ReportItem;
            // The content is drawn at PointF.Empty with the report's compatibility mode and font
            // resolver. The drawer receives the surface for any positioning it needs.
            ControlDrawer.Draw(ctl, Surface, context.Graphics, PointF.Empty,
                _sectionSurface.Report.CompatibilityMode, _sectionSurface.Report.FontResolver);

            var border = ctl.Border;
            // InputField controls get no border here. Other controls get one only when at least
            // one edge has a style other than None. The border uses ControlItem.Bounds, while the
            // outline uses the surface-converted Bounds.
            if (!(ctl is InputField) && border.LineStyleOfEdges.Any(styleOfEdge => styleOfEdge != BorderLineStyle.None))
            {
                try
                {
                    // Any exception from border drawing is caught and dropped, so the handles and
                    // other controls still get painted.
                    RenderBorder(border, gr, ControlItem.Bounds);
                }
                catch (Exception)
                {
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderBorder(Border border, Graphics gr, RectangleF rect, bool groupEdges = false) =>
            BorderRenderer.Render(border, gr, rect, groupEdges);

        /// <summary>
        /// Draws a dashed selection frame, then every handle. isOuterColoured=true gives black
        /// outer and white inner squares; false swaps them.
        /// </summary>
        public void RenderAdornments(IRenderContext context, bool isOuterColoured)
        {
            var zoomFactor = 1f / _sectionSurface.Zoom;

            #region Creating dashed frame
            var selectionFrame = SelectionFrameBounds;
            if (!selectionFrame.IsEmpty)
            {
                // Both the width and the dash lengths are 1/Zoom, so the line stays one pixel
                // thick with one-pixel dashes at any zoom.
                using var dashedPen = new Pen(Color.Black)
                {
                    Width = zoomFactor, 
                    DashPattern = new[] { zoomFactor, zoomFactor }
                };
                context.Graphics.DrawRectangle(dashedPen, selectionFrame.X, selectionFrame.Y, selectionFrame.Width, selectionFrame.Height);
            }
            #endregion

            var outerBrush = isOuterColoured ? Brushes.Black : Brushes.White;
            var innerBrush = isOuterColoured ? Brushes.White : Brushes.Black;
            GetAdornments().ForEach(a=> a.Render(context, innerBrush, outerBrush));
        }

        /// <summary>
        /// Bounds grown by half a handle on each side, so the frame runs through the handles'
        /// centres. For X 100..180 with 6-unit handles, the frame spans 97..183 and the left
        /// handles span 94..100.
        /// </summary>
        protected virtual RectangleF SelectionFrameBounds => RectangleF.Inflate(Bounds, AdornmentDimensions.Width / 2f, AdornmentDimensions.Height / 2f);

        /// <summary>
        /// Returns HitNull outside the bounds grown by one handle size. Inside, a handle takes
        /// priority. Otherwise the result is HitMove, or HitBorder in the band one handle wide on
        /// either side of each edge.
        /// </summary>
        public virtual HitTestPoints HitTest(Point point)
        {
            RectangleF controlBounds = Bounds;
            float hitX = point.X, hitY = point.Y;

            // Accept mouse clicks slightly outside the report control.
            controlBounds.Inflate(AdornmentDimensions);
            if (!controlBounds.Contains(hitX, hitY))
                return HitTestPoints.HitNull;

            HitTestPoints hitPoints = AdornmentHitTest(point);
            if (hitPoints != HitTestPoints.HitNull)
                return hitPoints;

            // form boundary
            var borderBounds = controlBounds;
            // Shrinking the grown rectangle by twice the handle size leaves the original bounds
            // minus one handle. For X 100..180 with 6-unit handles, the check is 94..186, the
            // inner area is 106..174, x=103 gives HitBorder and x=140 gives HitMove.
            borderBounds.Inflate(-AdornmentDimensions.Width * 2.0f, -AdornmentDimensions.Height * 2.0f);
            return borderBounds.Contains(hitX, hitY) ? HitTestPoints.HitMove : HitTestPoints.HitBorder;
        }

        /// <summary>
        /// Returns the first handle in GetAdornments order whose rectangle contains the point, so
        /// the eight resize handles are checked before the move handle.
        /// </summary>
        public virtual HitTestPoints AdornmentHitTest(Point point)
        {
            foreach (var adornment in GetAdornments())
            {
                if (adornment.Bounds.Contains(point.X, point.Y))
                    return adornment.HitTestPoints;
            }
            return HitTestPoints.HitNull;
        }

        /// <summary>
        /// Opposite corners share a diagonal cursor and opposite edges share a straight one.
        /// HitMove gets SizeAll, and any other value, including HitBorder and HitNull, gets the
        /// default cursor.
        /// </summary>
        public virtual Cursor GetCursor(HitTestPoints hitTestPoint)
        {
            var cursor = Cursors.Default;
            switch (hitTestPoint)
            {
                case HitTestPoints.HitUpperRight:
                case HitTestPoints.HitLowerLeft:
                    cursor = Cursors.SizeNESW;
                    break;
                case HitTestPoints.HitUpperLeft:
                case HitTestPoints.HitLowerRight:
                    cursor = Cursors.SizeNWSE;
                    break;
                case HitTestPoints.HitTop:
                case HitTestPoints.HitBottom:
                    cursor = Cursors.SizeNS;
                    break;
                case HitTestPoints.HitLeft:
                case HitTestPoints.HitRight:
                    cursor = Cursors.SizeWE;
                    break;
                case HitTestPoints.HitMove:
                    cursor = Cursors.SizeAll;
                    break;
            }
            return cursor;
        }

        /// <summary>
        /// Feedback for a rubber-band rectangle between two points. The rectangle is converted to
        /// designer coordinates, and dimension lines are added as if the rectangle were being sized
        /// from its lower-right corner.
        /// </summary>
        public virtual IEnumerable<DecorationItem> GetDecorations(PointF start, PointF end)
        {
            var bounds = BehaviorsImpl.GetBoundingRectangle(start, end);
            yield return new BoundsRectangle(_sectionSurface.ToDesigner(bounds));
            if (DesignSettings.ShowDimensionLines)
            {
                foreach (var decorationItem in GetDimensionHelperDecorations(HitTestPoints.HitLowerRight, bounds))
                {
                    yield return decorationItem;
                }
            }
        }
        /// <summary>
        /// Return section rect and rect of the corresponding section
        /// </summary>
        protected virtual void GetSectionRect(out RectangleF layoutSectionRect, out Rectangle layoutSectionView)
        {
            // The section rectangle starts at the origin, spans the report's PrintWidth and is as
            // tall as this section.
            layoutSectionRect = new RectangleF(0, 0,
                _sectionSurface.Report.PrintWidth, _sectionSurface.Section.Height);
            layoutSectionView = _sectionSurface.ToDesigner(layoutSectionRect);
        }

        /// <summary>
        /// Feedback while a handle is dragged by delta. Boundaries and DimensionLines are
        /// independent flags, so the result can hold zero, one or both kinds of item.
        /// </summary>
        public virtual IEnumerable<DecorationItem> GetDecorations(HitTestPoints hitTestPoints, SizeF delta, DecorationViewOptions options)
        {
            // The prospective bounds come from the control item and are used for every decoration
            // below.
            var newBounds = ControlItem.AdjustNewBounds(hitTestPoints, delta);

            if ((options & DecorationViewOptions.Boundaries) != 0)
            {
                var controlViewRect = _sectionSurface.ToDesigner(newBounds);
                yield return new BoundsRectangle(controlViewRect);
            }

            if ((options & DecorationViewOptions.DimensionLines) != 0)
            {
                foreach (var decorationItem in GetDimensionHelperDecorations(hitTestPoints, newBounds))
                {
                    yield return decorationItem;
                }
            }
        }

        /// <summary>
        /// Yields at most one ControlLocationGlyph. It appears only when the layout mode includes
        /// DimHelperLines, the new bounds overlap the section, and at least one helper line remains
        /// to be shown.
        /// </summary>
        protected IEnumerable<DecorationItem> GetDimensionHelperDecorations(HitTestPoints hitTestPoints, RectangleF newBounds)
        {
            GetSectionRect(out var layoutSectionRect, out var layoutSectionView);
            var sectionView = _sectionSurface.ToDesigner(newBounds);

            if ((DesignSettings.LayoutMode & LayoutMode.DimHelperLines) != 0 && layoutSectionRect.IntersectsWith(newBounds))
            {
                var moveTotal = DecorationHelper.GetHelperLinesToShow(hitTestPoints, layoutSectionRect, newBounds);
                // Controls spanning several sections lose the section-X helper line, leaving only
                // the other helper lines.
                if (ControlItem is CrossSectionControlItem)
                    moveTotal &= ~LocationHelperType.SectionX;

                if (moveTotal != 0)
                {
                    yield return new ControlLocationGlyph(moveTotal)
                    {
                        CtlRect = newBounds,
                        CtlViewRect = sectionView,
                        SectionRect = layoutSectionRect,
                        SectionViewRect = layoutSectionView,
                        BackColor = _sectionSurface.Section.BackColor
                    };
                }
            }
        }

        /// <summary>
        /// ControlItem.Bounds passed through the surface's ReportToLocal. Every handle, the frame
        /// and hit testing are built from this rectangle.
        /// </summary>
        public virtual Rectangle Bounds => Surface.ReportToLocal(ControlItem.Bounds);

        /// <summary>
        /// Returns the points that move while a handle is dragged. An edge handle gives both ends
        /// of that edge with that edge's line type. A corner handle gives the one corner twice,
        /// once with each adjoining edge's type. HitMove gives all eight fixed points, and the
        /// point handles give an empty list.
        /// </summary>
        public virtual IEnumerable<SnapPoint> GetMovingPoints(HitTestPoints hitTestPoint)
        {
            var list = new List<SnapPoint>();
            var controlBounds = _controlItem.Bounds;

            switch (hitTestPoint)
            {
                case HitTestPoints.HitTop:
                    list.Add(new SnapPoint(SnapLineType.BoundTop, controlBounds.Location));
                    list.Add(new SnapPoint(SnapLineType.BoundTop, new PointF(controlBounds.Right, controlBounds.Top)));
                    break;
                case HitTestPoints.HitBottom:
                    list.Add(new SnapPoint(SnapLineType.BoundBottom, new PointF(controlBounds.Left, controlBounds.Bottom)));
                    list.Add(new SnapPoint(SnapLineType.BoundBottom, new PointF(controlBounds.Right, controlBounds.Bottom)));
                    break;
                case HitTestPoints.HitLeft:
                    list.Add(new SnapPoint(SnapLineType.BoundLeft, controlBounds.Location));
                    list.Add(new SnapPoint(SnapLineType.BoundLeft, new PointF(controlBounds.Left, controlBounds.Bottom)));
                    break;
                case HitTestPoints.HitRight:
                    list.Add(new SnapPoint(SnapLineType.BoundRight, new PointF(controlBounds.Right, controlBounds.Top)));
                    list.Add(new SnapPoint(SnapLineType.BoundRight, new PointF(controlBounds.Right, controlBounds.Bottom)));
                    break;
                case HitTestPoints.HitUpperLeft:
                    // ConvertToSectionPoint adds the control's location, so the offsets here are
                    // relative to the control. For bounds at (10,20) sized 30×40, LowerRight
                    // yields (40,60).
                    list.Add(new SnapPoint(SnapLineType.BoundLeft, ConvertToSectionPoint(new PointF(0, 0))));
                    list.Add(new SnapPoint(SnapLineType.BoundTop, ConvertToSectionPoint(new PointF(0, 0))));
                    break;
                case HitTestPoints.HitLowerLeft:
                    list.Add(new SnapPoint(SnapLineType.BoundBottom, ConvertToSectionPoint(new PointF(0, controlBounds.Height))));
                    list.Add(new SnapPoint(SnapLineType.BoundLeft, ConvertToSectionPoint(new PointF(0, controlBounds.Height))));
                    break;
                case HitTestPoints.HitUpperRight:
                    list.Add(new SnapPoint(SnapLineType.BoundTop, ConvertToSectionPoint(new PointF(controlBounds.Width, 0))));
                    list.Add(new SnapPoint(SnapLineType.BoundRight, ConvertToSectionPoint(new PointF(controlBounds.Width, 0))));
                    break;
                case HitTestPoints.HitLowerRight:
                    list.Add(new SnapPoint(SnapLineType.BoundRight, ConvertToSectionPoint(new PointF(controlBounds.Width, controlBounds.Height))));
                    list.Add(new SnapPoint(SnapLineType.BoundBottom, ConvertToSectionPoint(new PointF(controlBounds.Width, controlBounds.Height))));
                    break;
                case HitTestPoints.HitMove:
                    return GetFixedPoints();
                case HitTestPoints.HitPointStart:
                case HitTestPoints.HitPointEnd:
                    break;
                default:
                    // Any value not listed, such as HitBorder or HitNull, is an error for this
                    // method.
                    throw new InvalidEnumArgumentException("Value is not valid for calculating moving points");
            }
            return list.AsReadOnly();
        }

        /// <summary>
        /// Both ends of each of the four edges, tagged with that edge's line type, in report
        /// coordinates. A new array is built on every call.
        /// </summary>
        public virtual IEnumerable<SnapPoint> GetFixedPoints()
        {
            var controlBounds = _controlItem.Bounds;

            return new[]
            {
                new SnapPoint(SnapLineType.BoundTop, controlBounds.Location),
                new SnapPoint(SnapLineType.BoundTop, new PointF(controlBounds.Right, controlBounds.Top)),
                new SnapPoint(SnapLineType.BoundBottom, new PointF(controlBounds.Left, controlBounds.Bottom)),
                new SnapPoint(SnapLineType.BoundBottom, new PointF(controlBounds.Right, controlBounds.Bottom)),
                new SnapPoint(SnapLineType.BoundLeft, controlBounds.Location),
                new SnapPoint(SnapLineType.BoundLeft, new PointF(controlBounds.Left, controlBounds.Bottom)),
                new SnapPoint(SnapLineType.BoundRight, new PointF(controlBounds.Right, controlBounds.Top)),
                new SnapPoint(SnapLineType.BoundRight, new PointF(controlBounds.Right, controlBounds.Bottom))
            };
        }

        /// <summary>
        /// Shifts a point given relative to the control's top-left corner into the control's own
        /// coordinate space, by adding ControlItem.Bounds.Location.
        /// </summary>
        protected PointF ConvertToSectionPoint(PointF p)
        {
            return p + new SizeF(_controlItem.Bounds.Location);
        }

        /// <summary>
        /// A view built this way has no surface. Zoom, Bounds, rendering, hit testing and
        /// decorations would dereference null, so only members that read the control item alone,
        /// such as GetFixedPoints and GetMovingPoints, work.
        /// </summary>
        ArControlView(IControlItem controlItem)
        {
            if (controlItem == null)
                throw new ArgumentNullException(nameof(controlItem));

            _sectionSurface = null;
            _controlItem = controlItem;
        }

        internal static ArControlView CreateViewWithNullSurface(IControlItem controlItem)
        {
            return new ArControlView(controlItem);
        }

        /// <remarks>
        /// Yes, we have two <see cref="HitTestPoints"/>:
        /// One for description of the region where a user can click on a surface,
        /// it can be complex like lower-right or combined, e.g. left-top-right-bottom;
        /// 
        /// and other for adornments where we know that it will be simple single value
        /// as we have predefined positions, calculated with precision.
        /// </remarks>
        protected struct Adornment
        {
            /// <summary>
            /// A single handle region, as produced by GetAdornments.
            /// </summary>
            public readonly HitTestPoints HitTestPoints;
            public readonly RectangleF Bounds;
            readonly Action<IRenderContext, Brush, Brush> _render;

            public Adornment(HitTestPoints hitTestPoints, RectangleF bounds,
                Action<IRenderContext, Brush, Brush> renderer)
            {
                HitTestPoints = hitTestPoints;
                Bounds = bounds;
                // A renderer is required, so Render can call it without a check.
                _render = renderer ?? throw new ArgumentNullException(nameof(renderer));
            }

            public void Render(IRenderContext context, Brush innerBrush, Brush outerBrush) =>
                _render(context, innerBrush, outerBrush);
        }
    }
}
