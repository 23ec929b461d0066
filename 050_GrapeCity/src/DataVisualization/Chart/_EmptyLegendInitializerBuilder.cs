/*
 * Pairs empty color legend data models with _EmptyLegendInitializer and exposes itself as a plugin
 * through queryInterface. The match rests only on the legend model's type, and the definition
 * comes from the model itself, with no check on what kind of definition it is.
 */
using IPoint = GrapeCity.DataVisualization.Chart._IPoint;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _EmptyLegendInitializerBuilder
    /// </summary>
    public class _EmptyLegendInitializerBuilder : ILegendInitializerBuilder, IQueryInterface, IPlugin
    {

        /// <summary>
        /// _EmptyLegendInitializerBuilder
        /// </summary>
        public static readonly _EmptyLegendInitializerBuilder _defaultPlugin = new _EmptyLegendInitializerBuilder();

        /// <summary>
        /// _EmptyLegendInitializerBuilder
        /// </summary>
        public _EmptyLegendInitializerBuilder()
        {
            // Identity values fixed at construction. The type string equals the one used by the
            // custom legend builder, while the name differs.
            this.name = "EmptyLegendInitializer";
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
            // Any other model type returns null. A null legend also fails the is test and returns
            // null.
            if (legend is _EmptyColorLegendDataModel)
            {
                // The definition is read only after the type check and handed over unchanged.
                var definition = (legend as _EmptyColorLegendDataModel)._getDefinition();
                return new _EmptyLegendInitializer(plotAreaView, legend as _EmptyColorLegendDataModel, definition);
            }
            return null;
        }

        /// <summary>
        /// queryInterface
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IQueryInterface queryInterface(string name)
        {
            // Same lookup as the custom builder: two names return this instance, and every other
            // name returns null.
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
