/*
 * Draws a straight grid line between two fixed points for a line axis, mainly one running along
 * the horizontal. Drawing first applies the default major or minor style and then that style's
 * options, and draws the line inside a group with a major or minor CSS class. For hit testing it
 * uses a rectangle at least 5 units thick, so thin lines can still be hit. _unvisualizeGridline
 * hides the line when it sits exactly on a position taken by another axis line.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Mvp;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 类
    /// </summary>
    public class _HorizontalLineGridLineView : _BaseGridLineView
    {
        /// <summary>
        /// The end point pairs with this one; both are set once in the constructor and used for
        /// drawing, hit testing and hiding.
        /// </summary>
        private readonly IPoint _startPoint;
        /// <summary>
        /// 字段
        /// </summary>
        private readonly IPoint _endPoint;
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="axisView"></param>
        /// <param name="tick"></param>
        /// <param name="isMajor"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        public _HorizontalLineGridLineView(ILineAxisView axisView, double tick, bool isMajor, IPoint startPoint, IPoint endPoint) : base(axisView, tick, isMajor)
        {
            
            
                
            this._startPoint = startPoint;
                
            this._endPoint = endPoint;
        }
        /// <summary>
        /// 成员方法
        /// </summary>
        /// <param name="otherAxisLinePositions"></param>
        public override void _unvisualizeGridline(List<double> otherAxisLinePositions)
        {
            // The line's position is read from the start point: x when the axis is oriented X,
            // otherwise y.
            double ticks;
            if (this.orientation == _Orientation.X)
            {
                ticks = this._startPoint.x;
            }
            else
            {
                ticks = this._startPoint.y;
            }

            // The match is by exact value, so a position that differs only by rounding keeps the
            // line visible.
            if (otherAxisLinePositions.indexOf(ticks) == -1)
            {
                return;
            }

            // Hiding only clears the flag; nothing here sets it back to visible.
            _visible = false;
        }
        /// <summary>
        /// 成员方法
        /// </summary>
        /// <returns></returns>
        protected override IShape _shape()
        {
            // The shape uses the same two points and the current line width as the drawn line.
            return new _PolylineShape(new List<IPoint> { this._startPoint, this._endPoint }, _width);
        }
        protected override _BaseShape _hitTestShape()
        {
            // The rectangle is centered on the midpoint of the two points and spans their
            // horizontal distance.
            var h = ((this._startPoint.y + this._endPoint.y) / 2);
            double w;
            // The thickness never goes below 5: a width of 1 gives a 5-thick band, and a width of
            // 8 keeps 8.
            if (_width < 5)
            {
                w = 5;
            }
            else
            {
                w = _width;
            }
            return new _RectangleShape((this._startPoint.x + this._endPoint.x) / 2, h, System.Math.Abs(this._startPoint.x - this._endPoint.x), w, 0);
        }
        /// <summary>
        /// 成员方法
        /// </summary>
        /// <param name="render"></param>
        /// <param name="context"></param>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Transform state is saved here and restored after the group, so the style applied
            // below does not carry over to later views.
            render.beginTransform();
            string cls;
            if (isMajor)
            {
                // Defaults are applied first so the configured options can override them.
                _StyleUtility._applyStyle(render, _defaultMajorGridStyle());
                _OptionUtility._applyLineStyleOption(render, _majorGridStyle());
                cls = "gcdv-gridline-major";
            }
            else
            {
                _StyleUtility._applyStyle(render, _defaultMinorGridStyle());
                _OptionUtility._applyLineStyleOption(render, _minorGridStyle());
                cls = "gcdv-gridline-minor";
            }
            // The line itself is drawn in the _drawLine callback, inside a group tagged with the
            // chosen class.
            render.drawGroup(cls, null, null, new CallbackGroupContentDraw(this._drawLine));
            render.restoreTransform();
        }
        /// <summary>
        /// 成员方法
        /// </summary>
        /// <param name="a"></param>
        private void _drawLine(IRender a)
        {
            
            // The two nulls are passed through unchanged, so the stroke comes from the style
            // applied before the group.
            a.drawLine(this._startPoint.x, this._startPoint.y, this._endPoint.x, this._endPoint.y, null, null);
        }
    }
}
