/*
 * Lets the user drag the bottom edge of an enabled, expanded section to change its height, and
 * double-click that edge to size the section to fit. The drag handling comes from the base class;
 * this class supplies the hot-area test, the resize step, the cursor and the decoration.
 * IsOverHotArea stores the matched section in _sectionSurface, which PerformResize,
 * UpdateDecoration and OnDoubleClick then use, so a successful hit test must come first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{   
    internal sealed class SectionHeightBehavior : PaperWidthBehavior
    {        

        /// <summary>
        /// The hot band runs from 3 above to 1 below an item's bottom, in designer units; for a
        /// bottom at 100, Y from 97 to 101 matches.
        /// </summary>
        private const int ResizeMarginTop = -3;
        private const int ResizeMarginBottom = 1;

        private readonly DesignSurfaceView _designSurfaceView;
        private SectionSurface _sectionSurface;

        public SectionHeightBehavior(DesignSurfaceView surfaceView, BehaviorsGroup behaviorGroup)
            : base(surfaceView, behaviorGroup)
        {
            if (surfaceView == null)
                throw new ArgumentNullException("surfaceView");

            _designSurfaceView = surfaceView;
        }

        protected override Rectangle GetDragBox(Point mouseDown)
        {
            // Returns a box 1200 wide and 4 tall centred on the press point: horizontal motion up
            // to 600 stays inside it, while vertical motion of more than 2 leaves it.
            return Rectangle.Inflate(new Rectangle(mouseDown, Size.Empty), 600, 2);
        }        

        private ISectionItem Section
        {
            get { return _sectionSurface; }
        }

        protected override bool IsOverHotArea(Point point)
        {
            if (_designSurfaceView.Report == null)
                return false;

            var printableWidth = _designSurfaceView.ReportToDesignerX(_designSurfaceView.Report.PrintWidth);

            var designerPoint = _designSurfaceView.ScreenToDesigner(point);            

            // Points to the right of the report's printable width never start a resize.
            if (designerPoint.X > printableWidth)
                return false;

            // The first section in Items order whose bottom band contains the point wins; items in
            // the band that are not usable sections are skipped, and the loop goes on.
            foreach (var surfaceItem in _designSurfaceView.Items)
            {
                var itemBottom = designerPoint.Y - surfaceItem.Bounds.Bottom;
                if (itemBottom >= ResizeMarginTop && itemBottom <= ResizeMarginBottom)
                {
                    var sectionSurface = surfaceItem as SectionSurface;
                    if (sectionSurface != null && !sectionSurface.IsDisabled && _designSurfaceView.IsSectionExpanded(sectionSurface))
                    {
                        _sectionSurface = sectionSurface;
                        return true;
                    }
                }
            }

            return false;
        }

        protected override void PerformResize(Size sizeDiff)
        {
            // The screen delta is converted to report units; a zero height change is skipped, so
            // purely sideways moves leave the section untouched.
            var diffInReport = _designSurfaceView.DesignerToReport(_designSurfaceView.ScreenToDesigner(sizeDiff));
            if (diffInReport.Height != 0)
                Section.UpdateHeight(Section.Height + diffInReport.Height);
        }

        protected override void UpdateCursor()
        {
            _designSurfaceView.Cursor = Cursors.SizeNS;
        }

        protected override void UpdateDecoration(Point mousePosition)
        {
            if (_decorationLayer == null)
                _decorationLayer = _designSurfaceView.CreateDecorationLayer();
            // The guide's Y is clamped to the section's top, so dragging above the section never
            // draws it higher than that top.
            var nearestPoint = Math.Max(_designSurfaceView.ScreenToDesigner(mousePosition).Y, _sectionSurface.Bounds.Top);
            UpdateDecorationItems(new Point(_sectionSurface.Bounds.Right, nearestPoint));
        }

        public override void OnDoubleClick(Glyph g, BehaviorEventArgs e)
        {
            if (e.Handled)
                return;

            if (!_mouseDownPoint.IsEmpty)
            {
                // The press point is tested again, which also refreshes _sectionSurface before
                // SizeToFit is called.
                if (IsOverHotArea(_mouseDownPoint))
                {
                    _sectionSurface.Section.SizeToFit(true);
                    e.Handled = true;
                }
            }
        }
    }    
}
