/*
 * Plugin that builds Xy coordinate system definitions. Its builder creates a definition only when
 * the requested type equals "Xy", using a case-sensitive comparison, and forwards the layout
 * definition and alignments unchanged. Otherwise it returns null. Its queryInterface answers with
 * itself for "ICoordinateSystemDefinitionBuilder" and "IPlugin" and with null for any other name.
 * A static constructor creates the shared _defaultPlugin instance.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _XyCoordinateSystemPlugin : GrapeCity.DataVisualization.Chart.ICoordinateSystemDefinitionBuilder, GrapeCity.DataVisualization.Chart.IQueryInterface, GrapeCity.DataVisualization.Chart.IPlugin
    {
        public static readonly GrapeCity.DataVisualization.Chart._XyCoordinateSystemPlugin _defaultPlugin;

        /// <summary>
        /// The name, type and priority properties have private setters, so these values are fixed
        /// after construction.
        /// </summary>
        public _XyCoordinateSystemPlugin()
        {
            name = "XyCoordinateSystem";
            type = "CoordinateSystem";
            priority = 0d;
        }

        /// <summary>
        /// For the type "Xy" the result is a new definition; for a null type or any other value the
        /// result is null.
        /// </summary>
        public GrapeCity.DataVisualization.Chart.ICoordinateSystemDefinition _buildCoordinateSystemDefinition(GrapeCity.DataVisualization.Chart.IPlotListLayoutDefinition layoutDefinition, System.String type, System.Nullable<GrapeCity.DataVisualization.Options.HAlign> hAlign, System.Nullable<GrapeCity.DataVisualization.Options.VAlign> vAlign)
        {
            if (type == GrapeCity.DataVisualization.Chart._XyCoordinateSystemDefinition._type)
            {
                return new GrapeCity.DataVisualization.Chart._XyCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign);
            }
            return null;
        }

        public System.String name
        {
            get;
            private set;
        }

        public System.String type
        {
            get;
            private set;
        }

        public System.Double priority
        {
            get;
            private set;
        }

        public GrapeCity.DataVisualization.Chart.IQueryInterface queryInterface(System.String name)
        {
            if (name == "ICoordinateSystemDefinitionBuilder" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }

        static _XyCoordinateSystemPlugin()
        {
            _defaultPlugin = new GrapeCity.DataVisualization.Chart._XyCoordinateSystemPlugin();
        }
    }
}
