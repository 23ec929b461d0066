using System;
using System.Collections.Generic;

using GrapeCity.DataVisualization.TypeScript;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView
        where TCoordinateSystemView : ICoordinateSystemView
    {
        public double? _getAxisLinePosition(IRender render)
        {
            var result = default(double?);
            render.beginTransform();

            _StyleUtility._applyStyle(render, _defaultLineStyle());
            _OptionUtility._applyLineStyleOption(render, _lineStyle());

            var asNear = (_position() == AxisPosition.Near);
            var asVertical = _orientation() == Orientation.Vertical;

            var strokeWidth = render.strokeWidth;
            if (strokeWidth > (0) && !_ColorUtility._isTransparent(render.stroke))
            {
                if (asVertical)
                {
                    result = (asNear ? _rectangle().right : _rectangle().left);
                }
                else
                {
                    result = (asNear ? _rectangle().top : _rectangle().bottom);
                }
            }

            render.restoreTransform();

            return result;
        }

        protected override IRectangle _getClipRectangle()
        {
            if (_lineView == null) {
                return _rectangle().clone();
            }
            else if (_lineView._rectangle() == null)
            {
                return _rectangle().clone();
            }
            else
            {
                return _RectangleUtility._unionOfRectangles(new IRectangle[] { _rectangle(), _lineView._rectangle() });
            }
        }

        protected override void _renderContentGroup(IRender groupRender, IRenderContext context)
        {
            this._renderGridLineViews(groupRender, context);
            this._renderTickViews(groupRender, context);
            this._renderGroupGridLineViews(groupRender, context);
            this._renderAxisLine(groupRender, context);
            this._renderLabelViews(groupRender, context);
            this._renderUnitLabelView(groupRender, context);
            this._renderTitleView(groupRender, context);
        }

        protected override void _renderTickViews(IRender render, IRenderContext context)
        {
            if (_isEmpty()) {
                return;
            }
            base._renderTickViews(render, context);
        }

        protected override void _renderAxisLine(IRender render, IRenderContext context)
        {
            if (!(_axisLine()) || !(context._renderLabel) || ((_position() == AxisPosition.None))) {
                return;
            }

            if (_lineView != null)
            {
                render.beginTransform();

                _StyleUtility._applyStyle(render, _defaultLineStyle());
                _OptionUtility._applyLineStyleOption(render, _lineStyle());
                
                render.drawLine(_lineView._startPoint.x, _lineView._startPoint.y, _lineView._endPoint.x, _lineView._endPoint.y);

                render.restoreTransform();
            }
        }

        protected override void _renderLabelViews(IRender render, IRenderContext context)
        {
            if (_isEmpty()) {
                return;
            }
            base._renderLabelViews(render, context);
        }

        protected void _renderGroupGridLineViews(IRender render, IRenderContext context)
        {
            if (context._renderLabel || _position() == AxisPosition.None || _labels() == AxisPosition.None)
            {
                return;
            }

            var groupGridLineViews = _groupGridLineViews();

            if (groupGridLineViews.Count == 0)
            {
                return;
            }

            render.beginTransform();

            _StyleUtility._applyStyle(render, _defaultGroupGridStyle());
            _OptionUtility._applyLineStyleOption(render, _groupGridStyle());

            foreach (var groupGridLineView in groupGridLineViews)
            {
                _renderGroupGridLineViewHelper(render, context, groupGridLineView);
            }

            render.restoreTransform();
        }

        private void _renderGroupGridLineViewHelper(IRender render, IRenderContext context, IAxisGroupGridLineView groupGridLineView)
        {
            if (_groupGrid() != IAxisGroupGrid.None && groupGridLineView._getRotateLine() != null)
            {
                render.drawGroup("gcdv-tick-group", null, null, groupRender => 
                {
                    groupGridLineView._render(groupRender);
                });
            }
        }

        protected virtual IRectangle _setMargin()
        {
            var update = _rectangle().clone();

            _labelViews().ForEach(labelView =>
            {
                if (labelView._isVisible() && this._labels() != AxisPosition.None)
                {
                    var rotated = labelView._getRotatedRectangle();
                    var left = Math.min(rotated.leftTop.x, rotated.rightTop.x, rotated.rightBottom.x, rotated.leftBottom.x);
                    var right = Math.max(rotated.leftTop.x, rotated.rightTop.x, rotated.rightBottom.x, rotated.leftBottom.x);
                    var top = Math.min(rotated.leftTop.y, rotated.rightTop.y, rotated.rightBottom.y, rotated.leftBottom.y);
                    var bottom = Math.max(rotated.leftTop.y, rotated.rightTop.y, rotated.rightBottom.y, rotated.leftBottom.y);
                    update = _RectangleUtility._unionOfRectangles(new IRectangle[] { update, new Rect(left, top, right - left, bottom - top) });
                }
            });
            return update;
        }

        public double _getLeftMargin()
        {
            return this.ubb;
        }

        public void _setLeftMargin(double? value)
        {
            if (value != null) {
                this.ubb = value.Value;
            }
        }

        public double _getRightMargin()
        {
            return this.ubc;
        }

        public void _setRightMargin(double? value) {
            if (value != null)
            {
                this.ubc = value.Value;
            }
        }

        public double _getTopMargin() 
        {
            return this.h;
        }

        public void _setTopMargin(double? value)
        {
            if (value !=null)
            {
                this.h = value.Value;
            }
        }

        public double _getBottomMargin()
        {
            return this.i;
        }

        public void _setBottomMargin(double? value) {
            if (value != null) {
                this.i = value.Value;
            }
        }

        public IRectangle _plotRect()
        {
            return this._plotRectangle;
        }

        public override List<_RectangleShape> _getLayoutShapes(bool containTitle)
        {
            var shapes = new List<_RectangleShape>();

            if (this._position() == AxisPosition.None)
            {
                return shapes;
            }

            if (_isEmpty() || this._hasOtherSide())
            {
                shapes.push(_ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(_rectangle()));
            }

            shapes.push(base._getLayoutShapes(containTitle).toArray());

            return shapes;
        }
    }
}
