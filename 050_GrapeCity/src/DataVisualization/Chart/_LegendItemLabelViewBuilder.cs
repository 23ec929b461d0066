/*
 * Hands out one lazily created, shared builder and uses it to create a new legend item label view
 * for each owner item view passed in. The accessor is synchronized, so concurrent first calls
 * still create a single instance.
 */
using System.Runtime.CompilerServices;


namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 图例项标签视图构建器
    /// </summary>
    public class _LegendItemLabelViewBuilder : ILegendItemLabelViewBuilder
    {
        /// <summary>
        /// Stays null until the accessor's first call and is never reset afterwards.
        /// </summary>
        static ILegendItemLabelViewBuilder s_legendItemLabelViewBuilder;

        /// <summary>
        /// 获得图例项标签视图构建器的单例对象。
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ILegendItemLabelViewBuilder _legendItemLabelViewBuilder() 
        {
            if (s_legendItemLabelViewBuilder == null)
                s_legendItemLabelViewBuilder = new _LegendItemLabelViewBuilder();
            return s_legendItemLabelViewBuilder;
        }

        /// <summary>
        /// 创建一个图例项标签视图实例。
        /// </summary>
        public ILegendItemLabelView _buildLegendItemLabelView(ILegendItemView ownerView)
        {
            return new _LegendItemLabelView(ownerView);
        }
    }
}
