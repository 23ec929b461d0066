/*
 * Supplies a layout builder named Default with priority 0, tagged with the collection's plugin
 * type, which wraps any plot view in a new _PlotDataLabelViewListLayoutPolicy.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultNativeDataLabelLayoutPlugin: INativeDataLabelLayoutBuilder
    {
        public static readonly _DefaultNativeDataLabelLayoutPlugin _defaultPlugin = new _DefaultNativeDataLabelLayoutPlugin();

        public _DefaultNativeDataLabelLayoutPlugin()
        {
            this.name = "Default";
            this.type = _BuildInNativeDataLabelLayoutBuilderCollection._pluginType;
            this.priority = 0;
        }

        public IPlotDataLabelViewListLayoutPolicy _buildDataLabelLayout(IPlotView plotView)
        {
            // Never returns null, so the collection's lookup, which keeps the first non-null
            // policy, stops at this builder.
            return new _PlotDataLabelViewListLayoutPolicy<IPlotView>(plotView);
        }

        public string name { get; private set; }
        public string type { get; private set; }
        public double priority { get; private set; }

        /// <summary>
        /// Returns this instance for exactly IPlugin or INativeDataLabelLayoutBuilder, compared
        /// case-sensitively, and null for any other name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
		{
			if(name == "IPlugin")
			{
                return this;
			}
			else
			{
				if(name == "INativeDataLabelLayoutBuilder")
				{
					return this;
				}
			}
			return null;
		}
    }
}
