namespace GrapeCity.DataVisualization.Chart
{
    /// @~english
    /// @brief The view of series group of bar Cartesian.
    /// 
    /// @~chinese
    /// @brief 条形笛卡尔系数列组的视图。
    /// 
    public class _BarCartesianGroupView : _BaseCartesianGroupView<ICartesianPlotView, IBarCartesianSeriesView>
    {
        /// @~english
        /// @brief The constructor of the _BarCartesianGroupView class.
        /// @param ownerView The view of Cartesian plot.
        /// @param dataModel Series group data model of Cartesian coordinate system.
        /// 
        /// @~chinese
        /// @brief _BarCartesianGroupView 类的构造方法。
        /// @param ownerView 笛卡尔图的视图。
        /// @param dataModel 笛卡尔坐标系的数列组数据模型。
        /// 
        public _BarCartesianGroupView(ICartesianPlotView ownerView, ICartesianGroupDataModel dataModel) : base(ownerView, dataModel)
        {
        }

        /// @~english
        /// @brief Create series view of bar Cartesian.
        /// @param data The data used to create series.
        /// @return Series view of bar Cartesian.
        /// 
        /// @~chinese
        /// @brief 创建条形笛卡尔系数列视图。
        /// @param data 创建数列时使用的数据。
        /// @return 条形笛卡尔系数列视图。
        /// 
        protected override IBarCartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data)
        {
            // Each series in a bar group is wrapped in a bar series view that points back to this
            // group as its owner. The base class decides when this method is called.
            return new _BarCartesianSeriesView(this, data);
        }
    }
}
