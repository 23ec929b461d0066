/*
 * Builds image annotation definitions for overlays on bar, line, area and scatter cartesian plots.
 * It accepts either a typed image overlay option or a generic overlay option carrying JSON, which
 * it rebuilds into an _ImageOverlayOption first; every other combination yields null.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ImageOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; the constructor takes no arguments, so every instance reports the same
        /// name, type and priority.
        /// </summary>
        public static readonly _ImageOverlayPlugin _defaultPlugin = new _ImageOverlayPlugin();
        string _name;
        string _type;

        public string PluginName
        {
            get { return _name; }
            private set { _name = value; }
        }

        public string PluginType
        {
             get { return _type; }
             private set { _type = value; }
        }

        double _priority;
        public double priority
        {
            get { return _priority; }
            private set { _priority = value; }
        }

        public _ImageOverlayPlugin()
        {
            this.PluginName = "Overlay";

            this._type = "Overlay";

            this._priority = 0;
        }

        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
        {
            // Any other plot definition kind falls through to null, so this plugin adds no image
            // overlay to it.
            if (plotDefinition is _BarCartesianPlotDefinition || plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _AreaCartesianPlotDefinition || plotDefinition is _ScatterCartesianPlotDefinition)
            {
                if (option is IImageOverlayOption)
                {
                    IImageOverlayOption imageOverlay = (IImageOverlayOption)option;
                    return new _ImageAnnotationDefinition(plotDefinition, imageOverlay);
                }
                else if (option is IOverlayOption && ((IOverlayOption)option).type == "Image" && option is IJsonOption)
                {
                    // A generic option qualifies only when its type is exactly "Image" and it can
                    // supply raw JSON to rebuild a typed image option.
                    return new _ImageAnnotationDefinition(plotDefinition, new _ImageOverlayOption(((IJsonOption)option).json,false));
                }
            };
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            // Both "IPlugin" and "IOverlayPlugin" resolve to this same object; any other name
            // returns null.
            if (name == "IPlugin")
            {
                return this;
            }
            if (name == "IOverlayPlugin")
            {
                return this;
            };
            return null;
        }
  }
}
