/*
 * Turns an overlay option into a bar-line overlay definition for bar cartesian plots, from either
 * a typed bar-line option or a JSON overlay option whose type is "BarLine".
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BarLineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly _BarLineOverlayPlugin _defaultPlugin = new _BarLineOverlayPlugin();
        public _BarLineOverlayPlugin() 
        {
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 0;
        }


        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // The typed option is checked first, so an option that is also a JSON overlay takes
            // this branch.
            if (plotDefinition is _BarCartesianPlotDefinition &&  option is IBarLineOverlayOption)
            {
                IBarLineOverlayOption by = (option as IBarLineOverlayOption);
                return new _BarLineOverlayDefinition(plotDefinition as _BarCartesianPlotDefinition, by);
            } 
            else if(plotDefinition is _BarCartesianPlotDefinition && option is IOverlayOption && (option as IOverlayOption).type == "BarLine" && option is IJsonOption)
            {
                return new _BarLineOverlayDefinition(plotDefinition as _BarCartesianPlotDefinition, new _BarLineOverlayOption((option as IJsonOption).json, false));
            } 

            // Any other plot or option combination gives null, so callers must handle having no
            // overlay.
            return null;
        }

        public string PluginName { get; private set; }
        
        public string PluginType { get; private set; }
        
        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {

            // Names are compared exactly, with case, and both names return this same instance.
            if (name == "IOverlayPlugin" || name == "IPlugin")
                return this;

            return null;
        }
    }
}
