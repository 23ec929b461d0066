/*
 * Plot plugin registered with name "SankeyRadial" and type "Plot". It builds radial Sankey plot
 * definitions for Sankey options whose axis mode is Radial. Its shared default instance is created
 * in the static constructor. Options of other types, and Sankey options in any other axis mode,
 * return null.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyRadialPlotPlugin : Object, IPlotDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _SankeyRadialPlotPlugin _defaultPlugin;

        private string _name;
        private string _type;
        private double _priority;

        /* constructor */

        public _SankeyRadialPlotPlugin()
        {
            name = "SankeyRadial";
            type = "Plot";
            priority = 0;
        }

        /// <summary>
        /// Matches the option type "Sankey", not "SankeyRadial", so the radial variant is chosen
        /// only by config.axisMode. For Sankey options, option.config is dereferenced and must be
        /// set. The data schema is found from option.data through the layout definition. The build
        /// context is not used.
        /// </summary>
        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, Options.IPlotOption option, IPlotDefinitionBuildContext context)
        {
            switch (option.type)
            {
                case "Sankey":
                    if (option.config.axisMode == Options.AxisMode.Radial)
                    {
                        return new _SankeyRadialPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option);
                    }
                    break;
                default:
                    break;
            }
            return null;
        }

        public String name
        {
            get
            {
                return this._name;
            }
            private set
            {
                _name = value;
            }
        }
        public String type
        {
            get
            {
                return this._type;
            }
            private set
            {
                _type = value;
            }
        }
        public Double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                _priority = value;
            }
        }

        /// <summary>
        /// Returns this object only for "IPlugin" and "IPlotDefinitionBuilder" and null for any
        /// other name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IPlotDefinitionBuilder":
                    return this;
                default:
                    break;
            }
            return null;
        }

        static _SankeyRadialPlotPlugin()
        {
            _defaultPlugin = new _SankeyRadialPlotPlugin();
        }
    }
}
