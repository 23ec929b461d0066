/*
 * Default bar width policy. It maps an optional width ratio into the range 0 to 1 and uses 0.7
 * when no value is given or the value is NaN.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 内建图形渲染宽度选项构造策略类。
	/// </summary>
    /// <internalapi/>
	public class _BuildInBarWidthOptionPolicy : IBarWidthOptionPolicy
	{
		/// <summary>
		/// 图形渲染宽度选项构造策略默认实例。
		/// </summary>
		public static readonly _BuildInBarWidthOptionPolicy _policy = new _BuildInBarWidthOptionPolicy();

		/// <summary>
		/// 构造柱子宽度。
		/// </summary>
		/// <param name="plot">图板对象接口。</param>
		/// <param name="barWidth">柱子宽度。</param>
		public double buildBarWidthOption(IPlotModel plot, double? barWidth)
		{
			if (!barWidth.HasValue)
			{
				return 0.7d;
			}

			if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(barWidth))
			{
				return 0.7d;
			}

			// Values out of range are clamped, not rejected: -0.2 gives 0, 1.5 gives 1, and 0.4
			// passes through unchanged.
			if (barWidth.Value < 0)
			{
				barWidth = 0;
			}
			else
			{
				if (barWidth.Value > 1)
				{
					barWidth = 1;
				}
			}
			return barWidth.Value;
		}
	}
}
