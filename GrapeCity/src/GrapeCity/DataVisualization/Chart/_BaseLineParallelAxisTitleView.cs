/*
 * Records the rectangle that a parallel axis title was last laid out in, and sets the title's
 * default text overflow to an ellipsis. Before the first layout, `_rectangle()` returns the shared
 * read-only rectangle. Each `_layout` call stores a clone of the given rectangle first and then
 * calls `_layoutContent`, which runs the base title layout unless a subclass overrides it.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// the base class of axis title view
    /// </summary>
    public abstract class _BaseLineParallelAxisTitleView : _BaseAxisTitleView
    {
        private IRectangle _rect;
        public _BaseLineParallelAxisTitleView(ILineParallelAxisView axisView)
            : base(axisView)
        {
            _rect = Rect.ReadOnlyRect;
        }

        /// <summary>
        /// 返回轴标题的占位矩形
        /// </summary>
        public override IRectangle _rectangle()
        {
            return _rect;
        }

        /// <summary>
        /// 获取默认的文本截断配置
        /// </summary>
        protected override TextOverflow _getDefaultTextOverflow()
        {
            return TextOverflow.Ellipsis;
        }

        public override void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The rectangle is saved before `_layoutContent` runs, so a subclass that overrides
            // `_layoutContent` still has its area reported by `_rectangle()`.
            _rect = rectangle.clone();
            _layoutContent(render, rectangle, context);
        }

        /// <summary>
        /// Subclasses override this to change how content is placed, without having to repeat the
        /// rectangle bookkeeping done in `_layout`.
        /// </summary>
        protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layout(render, rectangle, context);
        }
    }
}
