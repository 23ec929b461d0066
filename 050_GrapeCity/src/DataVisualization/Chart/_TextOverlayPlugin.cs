/*
 * Turns overlay options into text annotation overlay definitions, but only for bar, line, scatter,
 * area and text cartesian plot definitions. Three option shapes are accepted. A text group option
 * is used as is. A single text option is adapted into a group option. A generic overlay option of
 * type "Text" that carries JSON is rebuilt as a group option from that JSON. Anything else yields
 * null.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance, created once by the static constructor.
        /// </summary>
        public static readonly _TextOverlayPlugin _defaultPlugin;
        /// <summary>
        /// Registers under name and type "Overlay" with priority 0.
        /// </summary>
        public _TextOverlayPlugin()
        {
            this.name = "Overlay";
            this.type = "Overlay";
            this.priority = 0;
        }
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Other plot definitions get no text overlay, whatever the option holds.
            if (!(plotDefinition is _BarCartesianPlotDefinition
                || plotDefinition is _LineCartesianPlotDefinition
                || plotDefinition is _ScatterCartesianPlotDefinition
                || plotDefinition is _AreaCartesianPlotDefinition
                || plotDefinition is _TextCartesianPlotDefinition))
            {
                return null;
            }
            if (option is ITextGroupOverlayOption)
            {
                ITextGroupOverlayOption textGroupOverlayOption = option as ITextGroupOverlayOption;
                return new _TextAnnotationOverlayDefinition(plotDefinition, textGroupOverlayOption);
            }
            if (option is ITextOverlayOption)
            {
                ITextOverlayOption textOverlayOption = option as ITextOverlayOption;
                // The adaptor starts from the single option's underlying option, and _copy then
                // brings over its settings, so the definition only ever works with group options.
                _TextGroupOverlayOption textOverlayOptionAdaptor = new _TextGroupOverlayOption(textOverlayOption.option(), false);
                textOverlayOptionAdaptor._copy(textOverlayOption);
                return new _TextAnnotationOverlayDefinition(plotDefinition, textOverlayOptionAdaptor);
            }
            // The "Text" type check and the JSON check are both needed; an overlay option without
            // JSON backing is rejected.
            if (!(option is IOverlayOption) || !((option as IOverlayOption).type == "Text"))
            {
                return null;
            }
            if (!(option is IJsonOption))
            {
                return null;
            }
            return new _TextAnnotationOverlayDefinition(plotDefinition, new _TextGroupOverlayOption((option as IJsonOption).json, false));
        }
        public string name { get; private set; }
        public string type { get; private set; }
        public double priority { get; private set; }
        /// <summary>
        /// Answers "IOverlayPlugin" and "IPlugin" with itself and returns null for any other name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayPlugin" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }
        static _TextOverlayPlugin()
        {
            _TextOverlayPlugin._defaultPlugin = new _TextOverlayPlugin();
        }
    }
}
