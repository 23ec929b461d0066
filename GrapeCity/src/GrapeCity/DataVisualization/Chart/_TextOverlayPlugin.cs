/*
 * Turns overlay options into text annotation overlay definitions, but only for bar, line, scatter,
 * area and text cartesian plot definitions. It accepts three option shapes. A text group option is
 * used as it is. A single text option is copied into a new group option. A generic overlay option
 * of type "Text" that carries JSON has its json wrapped in a group option. Any other option or
 * plot kind returns null. _defaultPlugin is a shared instance, and queryInterface exposes the
 * plugin under its plugin interface names.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _TextOverlayPlugin _defaultPlugin = new _TextOverlayPlugin();

        public _TextOverlayPlugin()
        {
            // The name, type and priority have private setters, so these values stay fixed after
            // construction.
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 0;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            if (plotDefinition is _BarCartesianPlotDefinition ||
                plotDefinition is _LineCartesianPlotDefinition ||
                plotDefinition is _ScatterCartesianPlotDefinition ||
                plotDefinition is _AreaCartesianPlotDefinition ||
                plotDefinition is _TextCartesianPlotDefinition)
            {
                // The group interface is checked first, so an option that also implements
                // ITextOverlayOption is used directly rather than copied.
                if (option is ITextGroupOverlayOption)
                {
                    var item = option as ITextGroupOverlayOption;

                    return new _TextAnnotationOverlayDefinition(plotDefinition, item);
                }
                else if (option is ITextOverlayOption)
                {
                    var item = option as ITextOverlayOption;

                    // The new group option starts from the single option's underlying option(),
                    // and _copy then brings over the item's values.
                    var itemJson = new _TextGroupOverlayOption(item.option(), false);

                    itemJson._copy(item);

                    return new _TextAnnotationOverlayDefinition(plotDefinition, itemJson);
                }
                else if (option is IOverlayOption && (option as IOverlayOption).type == "Text" && option is IJsonOption)
                {
                    // Both the type test and the JSON check must pass, and the definition is built
                    // straight from the raw json.
                    return new _TextAnnotationOverlayDefinition(plotDefinition, new _TextGroupOverlayOption((option as IJsonOption).json, false));
                }
            }

            return null;
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            // Both names return this same instance, and any other name gives null.
            if (name == "IPlugin" || name == "IOverlayPlugin")
            {
                return this;
            }

            return null;
        }
    }
}
