/*
 * Builds legend initializers for legends whose definition is a values-name encoding definition,
 * choosing the initializer class from the concrete legend data model. A shared default instance is
 * exposed, and queryInterface hands this same object back when asked for it as a plugin or as a
 * legend initializer builder.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValuesNameLegendInitializerBuilder : ILegendInitializerBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// One shared instance, created when the type is first used.
        /// </summary>
        public static readonly _ValuesNameLegendInitializerBuilder _defaultPlugin =
            new _ValuesNameLegendInitializerBuilder();
        private string _name;
        public string name
        {
            get
            {

                return _name;
            }
            private set
            {
                _name = value;
            }
        }
        private string _type;
        public string type
        {
            get
            {

                return _type;
            }
            private set
            {
                _type = value;
            }
        }
        private double _priority;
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
        /// The setters are private, so name, type and a priority of 0 are fixed once this
        /// constructor runs.
        /// </summary>
        public _ValuesNameLegendInitializerBuilder()
        {
            this.name = "ValuesNameLegendInitializerBuilder";
            this.type = "LegendInitializerBuilder";
            this.priority = 0;
        }

        /// <summary>
        /// The definition is checked first, so even a merged model yields null unless its own
        /// definition is the values-name type; a legend of any other model type also yields null.
        /// </summary>
        public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            var definition = legend._getDefinition();
            if (!(definition is _ValuesNameLegendEncodingDefinition))
            {
                return null;
            }
            if (legend is _ValuesNameDataPointItemizedLegendDataModel)
            {
                return
                    new _ValuesNameLegendInitializer(plotAreaView, legend as _ValuesNameDataPointItemizedLegendDataModel,
                        definition as _ValuesNameLegendEncodingDefinition);
            }
            else if (legend is _MergedValuesNameLegendDataModel)
            {
                // The merged model supplies its whole list of definitions as an array, not the
                // single definition checked above.
                var definitions = ((_MergedValuesNameLegendDataModel)legend)._definitions.asArray();
                return
                    new _MergedValuesNameLegendInitializer(plotAreaView, (_MergedValuesNameLegendDataModel)legend, definitions);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Only exact, case-sensitive matches on the two names return this object; any other
        /// string, null included, returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if(name == "IPlugin")
            {
                return this;
            }
            else if (name == "ILegendInitializerBuilder")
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
