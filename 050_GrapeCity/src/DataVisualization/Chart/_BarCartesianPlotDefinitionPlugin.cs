/*
 * Plugin that turns plot options of type "Bar" into bar cartesian plot definitions. Callers find
 * its roles through queryInterface, which answers only for the plugin and plot definition builder
 * interface names. _buildPlotDefinition gives null for any other option type.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 柱状图板定义插件。
	/// </summary>
    /// <internalapi/>
	public class _BarCartesianPlotDefinitionPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// 获取插件默认实现。
		/// </summary>
		public static readonly _BarCartesianPlotDefinitionPlugin _defaultPlugin = new _BarCartesianPlotDefinitionPlugin();

		public double priority { get; private set; }
		public string type { get; private set; }
		public string name { get; private set; }

		/// <summary>
		/// 初始化对象。
		/// </summary>
		public _BarCartesianPlotDefinitionPlugin()
		{
			// The identity is fixed at construction as name "Bar", type "Plot" and priority 0. The
			// setters are private, so these values do not change afterwards.
			this.name = "Bar";
			this.type = "Plot";
			this.priority = 0;
		}

		/// <summary>
		/// 构造图板定义方法。
		/// </summary>
		/// <param name="layoutDefinition">图板布局定义接口。</param>
		/// <param name="option">图板选项。</param>
		/// <param name="context">构造图板定义上下文。</param>
		public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
		{
			if (option.type == "Bar")
			{
				// The data schema is looked up in the layout by the option's data reference. The
				// last two constructor arguments are passed as null.
				return new _BarCartesianPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, null, null);
			}
			return null;
		}

		/// <summary>
		/// 获取查询接口。
		/// </summary>
		/// <param name="name">接口名字。</param>
		public IQueryInterface queryInterface(string name)
		{
			// Unknown names, including null, fall through the switch to the final return null.
			switch (name)
			{
				case nameof(IPlugin):
					return this;
				case nameof(IPlotDefinitionBuilder):
					return this;
			}
			return null;
		}
	}
}
