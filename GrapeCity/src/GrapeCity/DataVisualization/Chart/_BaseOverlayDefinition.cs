/*
 * Holds one overlay's option and display mode, together with the config options, image provider
 * and plugin collection taken from the owning plot definition. Everything is set in the
 * constructor and has private setters, so it stays fixed afterward. The base view builder returns
 * null, so only types that override it produce views.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <exclude/>
    public abstract class _BaseOverlayDefinition<TOption> : IOverlayDefinition where TOption : IOption
    {
        /// <summary>
        /// The plot definition's shared services are copied into this object, so an overlay uses
        /// the same config and plugins as its plot.
        /// </summary>
        public _BaseOverlayDefinition(IPlotDefinition plotDefinition, TOption option, OverlayDisplay display)
        {
            _dvConfigOption = plotDefinition._dvConfigOption;
            _imageProvider = plotDefinition._imageProvider;
            _plotConfigOption = plotDefinition._plotConfigOption;
            _pluginCollection = plotDefinition._pluginCollection;
            _option = option;
            _display = display;
        }

        public TOption _option { get; private set; }

        public IConfigOption _dvConfigOption { get; private set; }

        public IPlotConfigOption _plotConfigOption { get; private set; }

        public PluginCollection _pluginCollection { get; private set; }

        public IImageProvider _imageProvider { get; private set; }

        public OverlayDisplay _display { get; private set; }

        public IOption _getOption()
        {
            return _option;
        }

        public virtual IOverlayView _buildOverlayView(IPlotView plotView)
        {
            return null;
        }

        /// <summary>
        /// Only the exact name "IOverlayDefinition" returns this object; any other name returns
        /// null unless a derived type overrides the method.
        /// </summary>
        public virtual IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayDefinition")
            {
                return this;
            }
            return null;
        }
    }
}
