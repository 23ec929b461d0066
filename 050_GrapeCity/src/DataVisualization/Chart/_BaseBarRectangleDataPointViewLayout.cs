namespace GrapeCity.DataVisualization.Chart
{
    /// @~english
    /// @brief The base class of bar rectangle data point view layout.
    /// 
    /// @~chinese
    /// @brief 条形图矩形数据点视图布局基类。
    /// 
    /// @since 1.0.1
    public class _BaseBarRectangleDataPointViewLayout : IBarRectangleDataPointViewLayout
    {
        /// @~english
        /// @brief Do the layout operation.
        /// @param rectangle Rectangle shape interface.
        /// @param swap Whether x axis and y axis are swapped.
        /// @return Rectangle shape interface.
        /// 
        /// @~chinese
        /// @brief 做布局操作。
        /// @param rectangle 矩形形状接口。
        /// @param swap x轴与y轴是否交换。
        /// @return 矩形形状接口。
        /// 
        /// @since 1.0.1
        public virtual IRectangle layout(IRectangle rectangle, bool swap)
        {
            // The base layout returns the rectangle unchanged. Overrides may adjust it, using swap
            // to know whether the x and y axes are exchanged.
            return rectangle;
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
            // This is an exact, case-sensitive name match. Any other name gives null unless a
            // subclass handles it first.
            if (name == "IBarRectangleDataPointViewLayout")
            {
                return this;
            }
            return null;
        }
    }
}
