/*
 * Builds rectangle annotation definitions for bar, line, scatter and area cartesian plots, and
 * returns null for any other plot or option. A typed rectangle option is used as it is. Otherwise,
 * a generic overlay option whose type is "Rectangle" and which also carries JSON is wrapped in a
 * new rectangle option. The plugin answers to "IPlugin" and "IOverlayPlugin", and a shared default
 * instance is exposed.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _RectangleOverlayPlugin : IOverlayDefinitionBuilder, IPlugin
    {
        public static readonly _RectangleOverlayPlugin _defaultPlugin = new _RectangleOverlayPlugin();

        public _RectangleOverlayPlugin()
        {
            this.name = "Overlay";
            this.type = "Overlay";
            this.priority = 0d;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, Options.IOption option, Options.IConfigPluginOption pluginOption)
        {
            // The is checks also accept subclasses of these four plot definitions.
            if (!(plotDefinition is _BarCartesianPlotDefinition)
                && !(plotDefinition is _LineCartesianPlotDefinition)
                && !(plotDefinition is _ScatterCartesianPlotDefinition)
                && !(plotDefinition is _AreaCartesianPlotDefinition))
            {
                return null;
            }

            // A typed rectangle option is accepted before the type string is checked, so its type
            // value is never consulted.
            if (option is Options.IRectangleOverlayOption)
            {
                Options.IRectangleOverlayOption optionRect = option as Options.IRectangleOverlayOption;
                return new _RectangleAnnotationDefinition(plotDefinition, optionRect);
            }

            if (!(option is Options.IOverlayOption))
            {
                return null;
            }

            // The comparison is case-sensitive, so a type of "rectangle" returns null.
            if (((Options.IOverlayOption)option).type != "Rectangle")
            {
                return null;
            }

            if (!(option is Options.IJsonOption))
            {
                return null;
            }

            // Only an option that is both an overlay option of type "Rectangle" and a JSON option
            // gets here, and its JSON builds a fresh rectangle option.
            return new _RectangleAnnotationDefinition(plotDefinition, new Options._RectangleOverlayOption(((Options.IJsonOption)option).json, false));
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// Any other name, including the plugin's own "Overlay" name and type, returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IOverlayPlugin":
                    return this;
            }
            return null;
        }
    }
}
