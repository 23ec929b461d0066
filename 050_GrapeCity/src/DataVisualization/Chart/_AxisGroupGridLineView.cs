/*
 * Draws one straight grid line for an axis group: the constructor stores a _RotatedLine, and
 * _drawView draws from its start point to its end point, or draws nothing when none was given.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Mvp;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 类
    /// </summary>
    public class _AxisGroupGridLineView : _BaseView<IAxisView>, IAxisGroupGridLineView
    {
        /// <summary>
        /// Supplies the endpoints; it can be null, so drawing checks it before use.
        /// </summary>
        private _RotatedLine _rotatedLine;
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="axisView"></param>
        /// <param name="rotateLine"></param>
        public _AxisGroupGridLineView(IAxisView axisView, _RotatedLine rotateLine) : base(axisView)
        {
            
            
                
            this._rotatedLine = rotateLine;
        }
        /// <summary>
        /// 成员方法
        /// </summary>
        /// <returns></returns>
        public _RotatedLine _getRotateLine()
        {
            return this._rotatedLine;
        }
        /// <summary>
        /// 成员方法
        /// </summary>
        /// <param name="render"></param>
        /// <param name="context"></param>
        protected override void _drawView(IRender  render, IRenderContext  context)
        {
            // A null line makes drawing a no-op rather than throwing on the endpoint reads below.
            if (this._getRotateLine() == null)
            {
                return;
            }
            // The two trailing nulls are passed through as is; any line style comes from whatever
            // the render already has set.
            render.drawLine(this._getRotateLine().startPoint.x, this._getRotateLine().startPoint.y, this._getRotateLine().endPoint.x, this._getRotateLine().endPoint.y, null ,null );
        }
    }
}
