/*
 * Chooses the legend initializer for legend models whose definition is a custom legend encoding
 * definition, and exposes itself as a plugin through queryInterface. _buildLegendInitializer reads
 * the legend's definition once and then branches on the legend model's type: a single custom-value
 * itemized model gets one initializer built with that definition, and a merged model gets a merged
 * initializer fed with every definition the model holds. Any other combination gets null.
 */
using GrapeCity.DataVisualization.TypeScript;
using IPoint = GrapeCity.DataVisualization.Chart._IPoint;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _CustomLegendInitializerBuilder
    /// </summary>
    public class _CustomLegendInitializerBuilder : ILegendInitializerBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// _CustomLegendInitializerBuilder
        /// </summary>
        public static readonly _CustomLegendInitializerBuilder _defaultPlugin = new _CustomLegendInitializerBuilder();

        /// <summary>
        /// _CustomLegendInitializerBuilder
        /// </summary>
        public _CustomLegendInitializerBuilder()
        {

            // The three values are fixed here, and the private setters keep them from changing
            // after construction.
            this.name = "CustomLegendInitializer";
            this.type = "LegendInitializerBuilder";
            this.priority = 0;
        }

        /// <summary>
        /// name
        /// </summary>
        public string name { get; private set; }

        /// <summary>
        /// type
        /// </summary>
        public string type { get; private set; }

        /// <summary>
        /// priority
        /// </summary>
        public double priority { get; private set; }

        /// <summary>
        /// _buildLegendInitializer
        /// </summary>
        /// <param name="plotAreaView"></param>
        /// <param name="legend"></param>
        /// <returns></returns>
        public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            // Both branches require this definition to be a custom encoding definition, so the
            // legend model's type alone decides which initializer is built.
            var definition = legend._getDefinition();
            if (definition is _CustomLegendEncodingDefinition && legend is _CustomValueDataPointItemizedLegendDataModel)
            {
                return new CustomLegendInitializer(plotAreaView, legend as _CustomValueDataPointItemizedLegendDataModel, definition as _CustomLegendEncodingDefinition);
            }
            else if (definition is _CustomLegendEncodingDefinition && legend is _MergedCustomLegendDataModel)
            {
                // The merged model carries its own list of definitions, passed on as an array. In
                // this branch, the definition read above serves only for the type check.
                var definitions = (legend as _MergedCustomLegendDataModel)._definitions.asArray();
                return new _MergedCustomLegendInitializer(plotAreaView, legend as _MergedCustomLegendDataModel, definitions);
            }
            // Reached when the definition is not a custom one or the model is neither supported
            // type, for example a custom definition paired with an empty color legend model.
            return null;
        }

        /// <summary>
        /// queryInterface
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IQueryInterface queryInterface(string name)
        {
            // Both supported interface names return this same instance. Any other name, including
            // null, yields null.
            if (name == "ILegendInitializerBuilder")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }


}
