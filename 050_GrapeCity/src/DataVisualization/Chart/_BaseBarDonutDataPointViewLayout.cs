namespace GrapeCity.DataVisualization.Chart
{
    /// @~english
    /// @brief The base class of bar & donut data point view layout.
    /// 
    /// @~chinese
    /// @brief 条形图数据点、饼图数据点视图布局基类。
    /// 
    /// @since 1.0.1
    public class _BaseBarDonutDataPointViewLayout : IBarDonutDataPointViewLayout
    {
        /// @~english
        /// @brief Do the layout operation.
        /// @param donut Donut shape interface.
        /// @param swap Whether x axis and y axis are swapped.
        /// @return Donut shape interface.
        /// 
        /// @~chinese
        /// @brief 做布局操作。
        /// @param donut 饼图形状接口。
        /// @param swap x轴与y轴是否交换。
        /// @return 饼图形状接口。
        /// 
        /// @since 1.0.1
        public virtual IDonutShape layout(IDonutShape donut, bool swap)
        {
            // The base layout is a pass-through and returns the same donut without change.
            // Subclasses override this to move or resize the shape, and swap tells them the axes
            // are exchanged.
            return donut;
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
        public virtual IQueryInterface queryInterface(string name)
        {
            // Only this exact interface name matches, and the match is case-sensitive. Subclasses
            // add their own names first and then fall back to this check.
            if (name == "IBarDonutDataPointViewLayout")
            {
                return this;
            }
            return null;
        }
    }
}
