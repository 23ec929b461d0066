namespace GrapeCity.DataVisualization.Chart	
{
    /// @~english
    /// @brief The default view layout for bar rectangle data point.
    /// @since 1.0.1
    public class _DefaultBarRectangleDataPointViewLayout : _BaseBarRectangleDataPointViewLayout, IViewLayoutBuilder
    {
        /// @~english
        /// @brief Get the default view item.
        /// @param owner The view model.
        /// @return The default view item.
        /// 
        /// @~chinese
        /// @brief 获取默认显示条目。
        /// @param owner 视图模型。
        /// @return 默认显示条目。
        /// 
        public IQueryInterface buildViewLayout(IViewModel owner)
        {
            var plotView = _PlotViewModelUtility._toPlotView(owner);
            switch (plotView)
            {
                case IBarCartesianPlotView barCartesianView:
                    {
                        // Only plots whose bars are drawn as rectangles get this layout. Other bar
                        // plots, such as polar ones, return null so a later builder can claim
                        // them.
                        if (barCartesianView._isRectangleBar())
                        {
                            // The same instance is both the builder and the layout it returns.
                            return this;
                        }
                        break;
                    }
            }
            return null;
        }

        /// @~english
        /// @brief Queries whether the object implements the specified interface or class.
        /// @param name The name of an interface or class.
        /// @return The object which support the specified interface or class.
        /// 
        /// @~chinese
        /// @brief 查询对象是否实现了指定接口或类。
        /// @param name 接口或类的名称。
        /// @return 支持指定的接口或类的对象。
        /// 
        /// @since 1.0.1
        public override IQueryInterface queryInterface(string name)
        {
            // This is tested before the base check, so one object answers both
            // "IViewLayoutBuilder" and "IBarRectangleDataPointViewLayout".
            if (name == "IViewLayoutBuilder")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
