using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary> Default implement of native data label plugin, with name "Default". </summary>
	public class _NativeDataLabelPlugin :
		IDataLabelDefinitionBuilder, IPlugin
	{
		public static readonly _NativeDataLabelPlugin _defaultPlugin = new _NativeDataLabelPlugin();

		public _NativeDataLabelPlugin()
		{
			// Plugin lookup uses these name and type strings, so changing them stops this plugin
			// from being found.
			this.PluginName = "Default";
			this.PluginType = "DataLabelPlugin";
			// Priority 0 is the ordering value reported to the plugin pipeline.
			this.priority = 0;
		}

		/// <summary> Returns an instance of <see cref="IDataLabelDefinition"/> interface.</summary>
		/// <param name="plotDefinition">Plot definition.</param>
		/// <param name="option">Option.</param>
		/// <param name="pluginOption">Data label plugin option.</param>
		/// <returns>An instance implements <see cref="IDataLabelDefinition"/>, null if the scope is not "DataPoint".</returns>
		public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
		{
			// This comparison is exact and case-sensitive, so any other scope string, including a
			// change in case, returns null.
			if (option.scope != "DataPoint")
			{
				return null;
			}

			return new _NativeDataLabelDefinition(plotDefinition, option);
		}

		/// <summary> Get plugin name. </summary>
        public string PluginName { get; private set; }
		/// <summary> Get plugin type. </summary>
        public string PluginType { get; private set; }
		/// <summary> Get pipeline priority. </summary>
        public double priority { get; private set; }

		/// <summary> Returns an instance implements specified interface type. </summary>
		/// <param name="name">Interface name to query.</param>
		/// <returns>An instance implements specified interface type.</returns>
		public IQueryInterface queryInterface(string name)
		{
			// Any interface name other than these two returns null, even when this class does
			// implement that interface.
			if (name == "IDataLabelDefinitionBuilder" || name == "IPlugin")
			{
				return this;
			}

			return null;
		}
	}
}
