using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart	
{
    /// @~english
    /// @brief The default view layout for bar data point & donut data point.
    /// @since 1.0.1
    public class _DefaultBarDonutDataPointViewLayout : _BaseBarDonutDataPointViewLayout, IViewLayoutBuilder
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
            // If the owner is not a bar Cartesian plot view, no case matches and the method
            // returns null, so this builder is skipped.
            var plotView = _PlotViewModelUtility._toPlotView(owner);
            switch (plotView)
            {
                case IBarCartesianPlotView barCartesianView:
                    {
                        var axisMode = barCartesianView._getCartesianPlotDefinition()._getAxisMode();
                        // Donut shapes only make sense when the axes bend into a circle or
                        // polygon. Rectangular axis modes fall through to the break and get no
                        // layout from here.
                        switch (axisMode)
                        {
                            case AxisMode.Polygonal:
                            case AxisMode.Radial:
                                {
                                    // The builder also serves as the layout it builds, so every
                                    // matching plot shares this single instance.
                                    return this;
                                }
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
            // This is checked before the base class, so the object answers both as a builder and
            // as a donut data-point layout.
            if (name == "IViewLayoutBuilder")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
