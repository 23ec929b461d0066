/*
 * Supplies the legend symbol for bar plots. Its single override creates a
 * _CartesianBarLegendSymbol and binds it to the given plot definition before returning it. The two
 * constructor flags are only forwarded to the base builder.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 图例柱状图构造器实现。
	/// </summary>
    /// <internalapi/>
	public class _BarCartesianLegendSymbolViewBuilder : _LegendSymbolViewBuilder
	{
		/// <summary>
		/// 初始化图例柱状图构造器
		/// </summary>
		/// <param name="showSymbols">是否显示符号面板。</param>
		/// <param name="useSymbolStyle">是否使用符号样式。</param>
		public _BarCartesianLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true) : base(showSymbols, useSymbolStyle)
		{
		}

		/// <summary>
		/// 构造图例符号视图。
		/// </summary>
		/// <param name="plotDefinition">图板定义。</param>
		public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
		{
			var result = new _CartesianBarLegendSymbol();
			(result as ILegendSymbolView)._setPlotDefinition(plotDefinition);
			return result;
		}
	}
}
