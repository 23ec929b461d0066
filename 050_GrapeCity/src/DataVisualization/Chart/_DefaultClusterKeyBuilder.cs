/*
 * Builds the string key for a bar series' cluster. It joins the plot option name, the value
 * definition's identifier and its position in the plot's value definitions with underscores.
 * Depending on the axis mode, swapped axes and the detail encoding, it then appends the mirror
 * dimension key and the cluster detail. queryInterface exposes only the cluster key builder role.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 默认分类键名构造器。
	/// </summary>
    /// <internalapi/>
	public class _DefaultClusterKeyBuilder : IClusterKeyBuilder, IQueryInterface
	{
		/// <summary>
		/// 构造当前条形分类对应的分类键名。
		/// </summary>
		/// <param name="plot">图板接口。</param>
		/// <param name="dataSeries">数据模型接口。</param>
		/// <param name="axisMode">坐标类型。</param>
		public string _buildClusterKey(IBarCartesianPlotView plot, ICartesianSeriesDataModel dataSeries, AxisMode axisMode)
		{
			// The position separates value definitions in the same plot. For example, plot option
			// name "p", identifier "Sales" and index 1 give "p_Sales_1".
			var valueIndex = plot._getCartesianPlotDefinition()._valueDefinitions().indexOf(dataSeries._valueDefinition());
			string result = plot._getDefinition()._plotOption.name + "_" + dataSeries._valueDefinition()._getIdentifier() + "_" + valueIndex;
			var group = dataSeries._group();

			if (group is ICartesianMirrorGroupDataModel)
			{
				var mirrorGroup = group as ICartesianMirrorGroupDataModel;
				// The mirror key is appended only for a non-value axis mode on a plot with swapped
				// axes. A null key is written as the text "null".
				if (axisMode != AxisMode.Value && plot._swapAxes() == true)
				{
					var detailValue2 = (mirrorGroup._mirrorDimension()._key() == null) ? "null" : mirrorGroup._mirrorDimension()._key().toString();
					result = result + "_" + detailValue2;
				}
			}

			if (dataSeries._detailValue() != null)
			{
				// Only detail encodings that are cluster group detail definitions change the key;
				// other detail encodings leave it as built so far.
				if (dataSeries._detailValue()._definition() is IClusterGroupDetailEncodingDefintion)
				{
					var detailValue = (dataSeries._detail() == null) ? "null" : dataSeries._detail().toString();
					// The TypeOf result is written before the detail text, so details with the
					// same text but different types give different keys. A null detail is written
					// as "null".
					result = result + "_" + GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(dataSeries._detail()) + "_" + detailValue;
				}
			}
			return result;
		}

		/// <summary>
		/// 获取查询接口。
		/// </summary>
		/// <param name="name">接口名字。</param>
		public IQueryInterface queryInterface(string name)
		{
			if (name == nameof(IClusterKeyBuilder))
			{
				return this;
			}
			return null;
		}
	}
}
