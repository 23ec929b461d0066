/*
 * An axis line view whose drawing only opens a transform and closes it again, so it draws nothing
 * of its own.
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
    public class _LineAxisLineView : _BaseAxisLineView
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="axisView"></param>
        public _LineAxisLineView(IAxisView axisView) : base(axisView)
        {
        }
        /// <summary>
        /// 成员方法
        /// </summary>
        /// <param name="render"></param>
        /// <param name="context"></param>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // No draw call comes between these two calls, so this view only saves and restores the
            // transform state.
            render.beginTransform();
            render.restoreTransform();
        }
    }
}
