/*
 * Supplies two plot-layout plugins that can swap in a special layout for a bar-type cartesian plot
 * view. Each plugin's buildPlotLayout acts only when the plugin option list holds an entry whose
 * type and name equal the plugin's own, and when the view is an IBarCartesianPlotView. The pie
 * plugin then returns an _ExcelAbsoluteValuesPlotLayout for pie views, and the funnel plugin
 * returns a _FunnelPlotLayout for funnel views that are also stacked. In every other case the
 * result is null, meaning no layout is offered. Each class keeps one shared defaultPlugin
 * instance, and queryInterface returns that same object for both of its interface names.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class PieExcelPlotLayoutPlugin : ICartesianPlotLayoutBuilder, IQueryInterface, IPlugin
    {
        public static readonly PieExcelPlotLayoutPlugin defaultPlugin;
        private string _name;
        private string _type;
        private double _priority;

        public PieExcelPlotLayoutPlugin()
        {
            // Name and type together form the key that option entries must match, so renaming
            // either one stops this plugin from ever being selected.
            this.name = "ExcelPie";
            this.type = "PlotLayout";
            this.priority = 10;
        }

        public ICartesianPlotLayout buildPlotLayout(ICartesianPlotView plotView, List<IConfigPluginOption> pluginOptions)
        {
            // A null or empty option list means no plugin was requested, so the method returns
            // before filtering.
            if (pluginOptions == null)
            {
                return null;
            }
            if (pluginOptions.Count <= 0)
            {
                return null;
            }
            // The match counts entries, so a list with two matching options behaves the same as a
            // list with one.
            if (ArrayExtension.filter<IConfigPluginOption>(pluginOptions, (IConfigPluginOption option) => option.type == this.type && option.name == this.name).Count <= 0)
            {
                return null;
            }
            if (!(plotView is IBarCartesianPlotView))
            {
                return null;
            }
            if ((plotView as IBarCartesianPlotView)._isPie())
            {
                // A new layout is created on each call and is not cached on the plugin.
                return new _ExcelAbsoluteValuesPlotLayout();
            }
            return null;
        }

        public string name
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

        public string type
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

        /// <summary>
        /// Names are compared exactly and case-sensitively, and any other name yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ICartesianPlotLayoutBuilder")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }

        /// <summary>
        /// The static constructor runs before the class is first used, so defaultPlugin is already
        /// set on any access.
        /// </summary>
        static PieExcelPlotLayoutPlugin()
        {
            defaultPlugin = new PieExcelPlotLayoutPlugin();
        }
    }

    public class FunnelPlotLayoutPlugin : ICartesianPlotLayoutBuilder, IQueryInterface, IPlugin
    {
        public static readonly FunnelPlotLayoutPlugin defaultPlugin;
        private string _name;
        private string _type;
        private double _priority;

        public FunnelPlotLayoutPlugin()
        {
            // Only an option named "FunnelReverse" with type "PlotLayout" selects this plugin.
            this.name = "FunnelReverse";
            this.type = "PlotLayout";
            this.priority = 10;
        }

        public ICartesianPlotLayout buildPlotLayout(ICartesianPlotView plotView, List<IConfigPluginOption> pluginOptions)
        {
            if (pluginOptions == null)
            {
                return null;
            }
            if (pluginOptions.Count <= 0)
            {
                return null;
            }
            if (ArrayExtension.filter<IConfigPluginOption>(pluginOptions, (IConfigPluginOption option) => option.type == this.type && option.name == this.name).Count <= 0)
            {
                return null;
            }
            if (!(plotView is IBarCartesianPlotView))
            {
                return null;
            }
            IBarCartesianPlotView barPlotView = plotView as IBarCartesianPlotView;
            // Both conditions are required, so a funnel view that is not stacked still gets null.
            if (barPlotView._isFunnel() && barPlotView._isStack())
            {
                return new _FunnelPlotLayout();
            }
            return null;
        }

        public string name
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

        public string type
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
            if (name == "ICartesianPlotLayoutBuilder")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }

        static FunnelPlotLayoutPlugin()
        {
            defaultPlugin = new FunnelPlotLayoutPlugin();
        }
    }
}
