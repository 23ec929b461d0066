/*
 * Builds a special plot layout for donut-style bar charts, returning
 * `_ExcelAbsoluteValuesPlotLayout` only when the caller's plugin options name this plugin and the
 * view is a radial bar view. A shared `defaultPlugin` instance is exposed. Its name, type and
 * priority are set once in the constructor and can only be read from outside. `queryInterface`
 * returns the instance for two interface names and null for any other.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

#pragma warning disable 169, 414, 649
#nullable disable

namespace GrapeCity.DataVisualization.Chart
{
    public class DonutExcelPlotLayoutPlugin : ICartesianPlotLayoutBuilder, IQueryInterface, IPlugin
    {
        public static readonly DonutExcelPlotLayoutPlugin defaultPlugin = new DonutExcelPlotLayoutPlugin();
        private string _name;
        private string _type;
        private double _priority;
        public DonutExcelPlotLayoutPlugin()
        {
            this.PluginName = "ExcelDonut";
            this.PluginType = "PlotLayout";
            this.priority = 10;
        }


        public ICartesianPlotLayout buildPlotLayout(ICartesianPlotView plotView, List<IConfigPluginOption> pluginOptions)
        {
           // An option must match both type "PlotLayout" and name "ExcelDonut". A null or empty
           // option list skips this check and ends in null.
           if (pluginOptions != null && pluginOptions.Count > 0 && pluginOptions.filter(option => option.type == this.PluginType && option.name == this.PluginName).Count > 0){
               // Only bar views whose definition reports radial axis mode qualify. A radial view
               // that is not a bar view falls through to null.
               if (plotView is IBarCartesianPlotView && plotView._getCartesianPlotDefinition()._getAxisMode() == AxisMode.Radial)
               {
                   return new _ExcelAbsoluteValuesPlotLayout();
               }
           }
          // Null means this builder produced no layout for the given view and options.
          return null;
        }

        public string PluginName
        {
            get
            {
                return this._name;
            }
            private set
            {
                this._name = value;
            }
        }

        public string PluginType
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
            }
        }

        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin")
            {
                return this;
            }
            else if (name == "ICartesianPlotLayoutBuilder")
            {
                return this;
            }
            else
            {
                return null;
            }
        }
    }
}
