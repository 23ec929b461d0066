/*
 * Draws a line axis and works out the space it takes up. _renderContentGroup calls the render
 * steps in a fixed sequence, and each step decides for itself whether to draw. The axis line is
 * drawn only in a pass where the context's _renderLabel flag is set. Group grid lines are drawn
 * only when that flag is clear, so the two are split across separate passes. _setMargin and
 * _getLayoutShapes report how far the axis and its rotated labels reach. The paired margin
 * accessors read and write existing offset fields.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView where TCoordinateSystemView : ICoordinateSystemView {
        /// <summary>
        /// Returns the edge of the axis rectangle where a visible axis line sits, or null when the
        /// applied style gives no visible line. Styles are applied inside a begin/restore transform
        /// pair so the render state used for the check is undone afterwards.
        /// </summary>
        public double? _getAxisLinePosition(IRender render) {
            double? position = null;

            render.beginTransform();

            _StyleUtility._applyStyle(render, this._defaultLineStyle());
            _OptionUtility._applyLineStyleOption(render, this._lineStyle());

            bool isNear = (this._position() == GrapeCity.DataVisualization.Options.AxisPosition.Near);
            bool isVertical = (this._orientation() == Orientation.Vertical);
            // A null strokeWidth makes the comparison below false, so the result stays null.
            double? strokeWidth = render.strokeWidth;

            if (strokeWidth > 0d && !_ColorUtility._isTransparent(render.stroke)) {
                // A vertical axis at Near uses the right edge, otherwise the left edge; a
                // horizontal axis at Near uses the top edge, otherwise the bottom edge.
                if (isVertical) {
                    position = isNear ? this._rectangle().right : this._rectangle().left;
                } else {
                    position = isNear ? this._rectangle().top : this._rectangle().bottom;
                }
            }

            render.restoreTransform();

            return position;
        }

        protected override IRectangle _getClipRectangle() {
            // When a line view with a rectangle exists, the clip area is widened to cover it as
            // well, so the axis line is not clipped away.
            if (this._lineView != null && this._lineView._rectangle() != null) {
                return _RectangleUtility._unionOfRectangles(new IRectangle[] { this._rectangle(), this._lineView._rectangle() });
            }

            // A clone is returned so callers that change the result do not change the axis
            // rectangle.
            return this._rectangle().clone();
        }

        /// <summary>
        /// The sequence of these calls sets which elements are drawn after others, from grid lines
        /// up to the title.
        /// </summary>
        protected override void _renderContentGroup(IRender groupRender, IRenderContext context) {
            this._renderGridLineViews(groupRender, context);
            this._renderTickViews(groupRender, context);
            this._renderGroupGridLineViews(groupRender, context);
            this._renderAxisLine(groupRender, context);
            this._renderLabelViews(groupRender, context);
            this._renderUnitLabelView(groupRender, context);
            this._renderTitleView(groupRender, context);
        }
        protected override void _renderTickViews(IRender render, IRenderContext context) {
            if (this._isEmpty()) {
                return;
            }

            base._renderTickViews(render, context);
        }
        protected override void _renderAxisLine(IRender render, IRenderContext context) {
            // The axis line belongs to the label pass; in other passes nothing is drawn.
            if (!context._renderLabel) {
                return;
            }

            if (!this._axisLine()) {
                return;
            }

            if (this._position() == GrapeCity.DataVisualization.Options.AxisPosition.None) {
                return;
            }

            if(this._lineView == null) {
                return;
            }

            render.beginTransform();

            _StyleUtility._applyStyle(render, this._defaultLineStyle());
            _OptionUtility._applyLineStyleOption(render, this._lineStyle());

            // The endpoints come from the line view, so the line may extend beyond this axis's own
            // rectangle.
            render.drawLine(_lineView._startPoint.x, _lineView._startPoint.y,
                            _lineView._endPoint.x, _lineView._endPoint.y, null, null);

            render.restoreTransform();
        }
        protected override void _renderLabelViews(IRender render, IRenderContext context) {
            if (this._isEmpty()) {
                return;
            }

            base._renderLabelViews(render, context);
        }
        protected void _renderGroupGridLineViews(IRender render, IRenderContext context) {
            // This is the opposite check to _renderAxisLine, so group grid lines are drawn only in
            // the pass without labels.
            if (context._renderLabel) {
                return;
            }

            if (this._position() == GrapeCity.DataVisualization.Options.AxisPosition.None) {
                return;
            }

            if (this._labels() == GrapeCity.DataVisualization.Options.AxisPosition.None) {
                return;
            }

            List<IAxisGroupGridLineView> gridLineViews = this._groupGridLineViews();

            if (gridLineViews.Count == 0) {
                return;
            }

            // The group grid style is applied once here and shared by every line drawn in the
            // loop, then restored.
            render.beginTransform();

            _StyleUtility._applyStyle(render, this._defaultGroupGridStyle());
            _OptionUtility._applyLineStyleOption(render, this._groupGridStyle());

            foreach (IAxisGroupGridLineView gridLineView in gridLineViews) {
                this.DrawGroupGridLine(render, context, gridLineView);
            }

            render.restoreTransform();
        }
        private void DrawGroupGridLine(IRender render, IRenderContext context, IAxisGroupGridLineView gridLineView) {
            // The state object carries the grid line view into the draw callback, whose signature
            // takes no view of its own.
            _BaseLineAxisView<TCoordinateSystemView>.GroupGridLineDrawState state = new _BaseLineAxisView<TCoordinateSystemView>.GroupGridLineDrawState();
            state.GridLineView = gridLineView;

            // A _groupGrid value of 0 turns group grid lines off, and so does a missing rotate
            // line.
            if (this._groupGrid() == 0) {
                return;
            }

            if (state.GridLineView._getRotateLine() == null) {
                return;
            }

            // Drawing is handed to the callback inside a group named "gcdv-tick-group".
            render.drawGroup("gcdv-tick-group", null, null, new CallbackGroupContentDraw(state.DrawRotateLine));
        }
        protected virtual IRectangle _setMargin() {
            // Starts from a copy of the axis rectangle and grows it to cover each visible label,
            // so the axis rectangle itself is untouched.
            IRectangle rectangle = this._rectangle().clone();

            foreach (IAxisLabelView labelView in this._labelViews()) {
                if (!labelView._isVisible()) {
                    continue;
                }

                // This setting does not change within the loop, so None skips every label and the
                // result is just the clone.
                if (this._labels() == GrapeCity.DataVisualization.Options.AxisPosition.None) {
                    continue;
                }

                _RectangleShape shape = labelView._getRotatedRectangle();

                // The axis-aligned bounds of the rotated label are the min and max of its four
                // corners; for example, corner x values 10, 30, 25 and 5 give left 5 and right 30.
                double left = GrapeCity.DataVisualization.TypeScript.Math.Min(shape.leftTop.x, shape.rightTop.x, shape.rightBottom.x, shape.leftBottom.x);
                double right = GrapeCity.DataVisualization.TypeScript.Math.Max(shape.leftTop.x, shape.rightTop.x, shape.rightBottom.x, shape.leftBottom.x);
                double top = GrapeCity.DataVisualization.TypeScript.Math.Min(shape.leftTop.y, shape.rightTop.y, shape.rightBottom.y, shape.leftBottom.y);
                double bottom = GrapeCity.DataVisualization.TypeScript.Math.Max(shape.leftTop.y, shape.rightTop.y, shape.rightBottom.y, shape.leftBottom.y);

                rectangle = _RectangleUtility._unionOfRectangles(new IRectangle[] { rectangle, new Rect(left, top, right - left, bottom - top) });
            }

            return rectangle;
        }
        public double _getLeftMargin() {
            return this.axisLabelOffset;
        }

        /// <summary>
        /// A null value leaves the current offset unchanged, and the same holds for the other three
        /// setters.
        /// </summary>
        public void _setLeftMargin(double? value) {
            if (value.HasValue) {
                this.axisLabelOffset = value.Value;
            }
        }

        public double _getRightMargin() {
            return this.axisTitleOffset;
        }

        public void _setRightMargin(double? value) {
            if (value.HasValue) {
                this.axisTitleOffset = value.Value;
            }
        }
        public double _getTopMargin() {
            return this.labelSpacing;
        }
        public void _setTopMargin(double? value) {
            if (value.HasValue) {
                this.labelSpacing = value.Value;
            }
        }

        public double _getBottomMargin() {
            return this.bottomMargin;
        }
        public void _setBottomMargin(double? value) {
            if (value.HasValue) {
                this.bottomMargin = value.Value;
            }
        }
        public IRectangle _plotRect() {
            return this._plotRectangle;
        }
        public override System.Collections.Generic.List<GrapeCity.DataVisualization.Chart._RectangleShape> _getLayoutShapes(bool containTitle) {
            List<_RectangleShape> shapes = new List<_RectangleShape>();

            // An axis at position None takes no layout space and yields an empty list.
            if (this._position() == GrapeCity.DataVisualization.Options.AxisPosition.None) {
                return shapes;
            }

            // An empty axis, or one with another side, first adds its whole rectangle as a layout
            // shape; the base class shapes follow.
            if (this._isEmpty() || this._hasOtherSide()) {
                ArrayExtension.push<_RectangleShape>(shapes, new _RectangleShape[] { _ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(this._rectangle()) });
            }

            ArrayExtension.push<_RectangleShape>(shapes, ArrayExtension.toArray<_RectangleShape>(base._getLayoutShapes(containTitle)));

            return shapes;
        }
    }
}
