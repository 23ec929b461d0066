namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 股票图的点。
    /// </summary>
    public interface IStockPointView : ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, IRectangleViewUpdater
    {
        /// <summary>
        /// 高低柱是否交替显示。
        /// </summary>
        bool _isAlternate();

        /// <summary>
        /// 最高值。
        /// </summary>
        double? high
        {
            get;
        }

        /// <summary>
        /// 最低值。
        /// </summary>
        double? low
        {
            get;
        }

        /// <summary>
        /// 开始值。
        /// </summary>
        double? open
        {
            get;
        }

        /// <summary>
        /// 结束值。
        /// </summary>
        double? close
        {
            get;
        }
    }
}
