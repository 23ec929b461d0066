/*
 * Zooms the designer to a rectangle drawn with the mouse while marquee-zoom mode is on. A left
 * press in that mode records the start point in screen and designer coordinates and captures the
 * behaviors group. Moves then draw a dashed rubber band in designer coordinates. On release the
 * band is cleared, the screen rectangle is converted into a new zoom and scroll position, and the
 * capture is released. While the mode predicate returns true, clicks, double clicks and moves are
 * marked handled even when no zoom is in progress.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    internal sealed class MarqueeZoomModeBehavior : BehaviorBase
    {
        private readonly BehaviorsGroup _group;
        /// <summary>
        /// Queried on each event, so the mode can change between events; _applyZoom receives the
        /// new zoom factor.
        /// </summary>
        private readonly Func<bool> _isMarqueeZoomMode;
        private readonly Action<float> _applyZoom;
        private readonly DesignSurfaceView _view;

        /// <summary>
        /// _isActive is true from the left press that starts a zoom until the matching release.
        /// </summary>
        private bool _isActive;
        private Point _designerStartPoint = Point.Empty;
        /// <summary>
        /// Screen start feeds the zoom math; the designer start point is used only for drawing the
        /// band.
        /// </summary>
        private Point _screenStartPoint;
        private IDecorationLayer _decorationLayer;

        public MarqueeZoomModeBehavior(
            Func<bool> isMarqueeZoomMode,
            Action<float> updateZoom,
            DesignSurfaceView surfaceView,
            BehaviorsGroup group)
            : base(group)
        {
            if (surfaceView is null)
                throw new ArgumentNullException(nameof(surfaceView));
            if (group is null)
                throw new ArgumentNullException(nameof(group));

            _isMarqueeZoomMode = isMarqueeZoomMode;
            _applyZoom = updateZoom;
            _view = surfaceView;
            _group = group;
        }

        public override void OnDoubleClick(Glyph glyph, BehaviorEventArgs e)
        {
            if (_isMarqueeZoomMode())
                e.Handled = true;
        }

        public override void OnMouseDown(Glyph glyph, BehaviorMouseEventArgs e)
        {
            // Ignores presses already handled elsewhere and a second press during an active zoom.
            if (e.Handled || _isActive)
                return;

            if (e.Button == MouseButtons.Left && _isMarqueeZoomMode())
            {
                _screenStartPoint = e.Location;
                _designerStartPoint = _view.ScreenToDesigner(e.Location);
                _group.Capture(this, true);
                _isActive = true;
                e.Handled = true;
            }

            // In marquee mode every button press is consumed, not just the left one that starts a
            // zoom.
            if (_isMarqueeZoomMode())
                e.Handled = true;
        }

        public override void OnMouseMove(Glyph glyph, BehaviorMouseEventArgs e)
        {
            // Resets the cursor on every move while the mode is on.
            if (_isMarqueeZoomMode())
                _view.Cursor = Cursors.Default;

            if (_isActive)
            {
                Point end = _view.ScreenToDesigner(e.Location);
                DrawRubberBand(_designerStartPoint, end);
                e.Handled = true;
            }

            if (_isMarqueeZoomMode())
                e.Handled = true;
        }

        public override void OnMouseUp(Glyph glyph, BehaviorMouseEventArgs e)
        {
            if (_isActive)
            {
                HideRubberBand();
                // The rectangle is normalized, so dragging in any direction gives the same result.
                Rectangle selection = GetSelectionRectangle(_screenStartPoint, e.Location);
                ZoomToSelection(selection);
                _isActive = false;
                _group.Release(this);
                e.Handled = true;
            }

            if (_isMarqueeZoomMode())
                e.Handled = true;
        }

        private void ZoomToSelection(Rectangle selection)
        {
            const float minSelectionDimention = 20f;
            const float minZoomFactor = .5f;
            const float maxZoomFactor = 4f;

            // Tiny drags are ignored only when both sides are under 20 pixels; a 5 by 40 drag
            // still zooms.
            if (selection.Width < minSelectionDimention && selection.Height < minSelectionDimention)
                return;

            // The usable area excludes the scroll bars.
            SizeF viewSize = new SizeF(
                _view.ClientSize.Width - SystemInformation.VerticalScrollBarWidth,
                _view.ClientSize.Height - SystemInformation.HorizontalScrollBarHeight);

            Point oldScrollPosition = _view.ScrollPosition;
            float oldZoom = _view.Zoom;

            // The smaller ratio keeps the whole selection visible: an 800 by 600 view and a 200 by
            // 100 selection give min(4, 6) = 4.
            float scaleMultiplier = Math.Min(viewSize.Width / selection.Width, viewSize.Height / selection.Height);

            // The zoom is clamped to 0.5 to 4 and the multiplier recomputed from it: at zoom 2 a
            // factor of 4 asks for 8, is clamped to 4, and the multiplier becomes 2.
            float newZoom = Clamp(oldZoom * scaleMultiplier, minZoomFactor, maxZoomFactor);
            scaleMultiplier = newZoom / oldZoom;

            // Sums the height of each section title that lies above the selection's top, times
            // (multiplier - 1); this is added to the vertical scroll target below.
            float heightAboveSelection = _view.Items.OfType<SectionTitleSurface>()
                .Sum(item => TitleHeightAboveSelection(selection, _view.DesignerToScreen(item.Bounds)))
                * (scaleMultiplier - 1);

            // Selection center measured from the scroll origin rather than from the visible area.
            PointF selectionCenter = new PointF(
                -oldScrollPosition.X + selection.Left + (selection.Width / 2f),
                -oldScrollPosition.Y + selection.Top + (selection.Height / 2f));

            // Puts the scaled center at the middle of the view: a center X of 500, multiplier 2
            // and view width 800 give -(1000 - 400) = -600.
            float scrollPositionXf = -((selectionCenter.X * scaleMultiplier) - (viewSize.Width / 2f));
            float scrollPositionYf = -((selectionCenter.Y * scaleMultiplier) - (viewSize.Height / 2f) - heightAboveSelection);

            Point newScrollPosition = new Point(
                (int)Math.Round(scrollPositionXf, MidpointRounding.AwayFromZero),
                (int)Math.Round(scrollPositionYf, MidpointRounding.AwayFromZero));

            // Zoom changes of 0.01 or less are not applied, and the scroll is set only when it
            // differs.
            if (Math.Abs(newZoom - oldZoom) > .01f)
                _applyZoom(newZoom);

            if (oldScrollPosition != newScrollPosition)
                _view.ScrollPosition = newScrollPosition;
        }

        private float TitleHeightAboveSelection(Rectangle selection, Rectangle title)
        {
            // A title wholly above the selection counts fully, one wholly below counts zero, and
            // an overlapping one counts the part above the top: a title at top 90 with selection
            // top 100 gives 10.
            if (title.Bottom <= selection.Top)
                return title.Height;

            if (title.Top >= selection.Bottom)
                return 0;

            return Math.Max(selection.Top - title.Top, 0);
        }

        /// <summary>
        /// Start (50, 80) and end (10, 20) give a rectangle at (10, 20) sized 40 by 60.
        /// </summary>
        private Rectangle GetSelectionRectangle(Point start, Point end)
            => new Rectangle(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Abs(start.X - end.X), Math.Abs(start.Y - end.Y));

        private float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);

        private void DrawRubberBand(Point start, Point end)
        {
            Rectangle selection = BehaviorsImpl.GetBoundingRectangle(start, end);

            // The layer is created on the first draw and reused; each draw clears it so only the
            // current band shows.
            if (_decorationLayer is null)
                _decorationLayer = _view.CreateDecorationLayer();

            HideRubberBand();
            _decorationLayer.Add(new DashedRectangle(selection));
        }

        private void HideRubberBand()
        {
            // Safe to call before any band was drawn, because the layer may still be null.
            _decorationLayer?.Clear();
        }
    }
}
