/*
 * Chart layout definitions. _BaseLayoutDefinition copies the shared settings and providers from an
 * existing definition and substitutes its own plot options and layout-view callback. It forwards
 * data-schema lookups to the definition it wraps. _BuildInLayoutDefinitionBuilderCollection holds
 * layout builders under the "Layout" plugin type. Its _layoutDefinition asks each candidate
 * builder in turn and falls back to a plot-list layout when none of them returns a definition.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using System.Drawing.Imaging;

    public abstract class _BaseLayoutDefinition : ILayoutDefinition, IDefinition
    {
        /// <summary>
        /// Wrapped definition, kept so that _findDataSchema can delegate schema lookups to it.
        /// </summary>
        private readonly IDefinition bcgr;

        /// <summary>
        /// Every property except the plot options and callback is read from definition once, here.
        /// After construction, only _findDataSchema still consults the wrapped definition.
        /// </summary>
        public _BaseLayoutDefinition(IDefinition definition, List<IPlotOption> plotOptions, ILayoutViewBuilderCallback layoutViewBuiilderCallback)
        {
            _dvConfigOption = definition._dvConfigOption;
            _plotAreaOption = definition._plotAreaOption;
            _plotOptions = plotOptions;
            _pluginCollection = definition._pluginCollection;
            _imageProvider = definition._imageProvider;
            _symbolDefinitionProvider = definition._symbolDefinitionProvider;
            _paletteColorProvider = definition._paletteColorProvider;
            _valueColorProvider = definition._valueColorProvider;
            _layoutViewBuilderCallback = layoutViewBuiilderCallback; 
            bcgr = definition;
        }

        public List<IPlotOption> _plotOptions { get; private set; }

        public ILayoutViewBuilderCallback _layoutViewBuilderCallback { get; private set; }

        public IConfigOption _dvConfigOption { get; private set; }

        public IPlotAreaOption _plotAreaOption { get; private set; }

        public PluginCollection _pluginCollection { get; private set; }

        public IImageProvider _imageProvider { get; private set; }

        public ISymbolDefinitionProvider _symbolDefinitionProvider { get; private set; }

        public IPaletteColorProvider _paletteColorProvider { get; private set; }

        public IValueColorProvider _valueColorProvider { get; private set; }
        /// <summary>
        /// The base adds no schema logic of its own, so results match whatever the wrapped
        /// definition returns for the same name.
        /// </summary>
        public IDataSchema _findDataSchema(string name)
        {
            return bcgr._findDataSchema(name);
        }
    }


    public class _BuildInLayoutDefinitionBuilderCollection : _BuildInObjectCollection<ILayoutDefinitionBuilder>
    {
        public const string _pluginType = "Layout";

        /// <summary>
        /// Lazily created shared instance returned by _defaultBuildInLayoutBuilders.
        /// </summary>
        private static _BuildInLayoutDefinitionBuilderCollection _buildInLayoutDefinitionBuilderCollection = null;

        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent first calls still
        /// create only one instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInLayoutDefinitionBuilderCollection _defaultBuildInLayoutBuilders()
        {
            // The default collection starts with an empty builder list and has no built-in layout
            // builders.
            if (_buildInLayoutDefinitionBuilderCollection == null)
                _buildInLayoutDefinitionBuilderCollection = new _BuildInLayoutDefinitionBuilderCollection(new List<ILayoutDefinitionBuilder>()
                {
                }, _pluginType);

            return _buildInLayoutDefinitionBuilderCollection;
        }

        public _BuildInLayoutDefinitionBuilderCollection(List<ILayoutDefinitionBuilder> objects, string type)
            : base(objects, type) { }

        /// <summary>
        /// Plugins that do not implement ILayoutDefinitionBuilder convert to null.
        /// </summary>
        protected override ILayoutDefinitionBuilder _convert(IPlugin plugin)
        {
            if (plugin is ILayoutDefinitionBuilder)
                return (plugin as ILayoutDefinitionBuilder);
            else
                return null;
        }

        public ILayoutDefinition _layoutDefinition(IDefinition definition, ILayoutEncodingOption option, List<IPlotOption> plotOptions, List<IAxisOption> axisOptions, List<IConfigPluginOption> options)
        {
            ILayoutDefinition result = null;
            // The first builder returning a non-null definition wins, so the enumeration order of
            // _objects sets the priority.
            foreach (var pluginAndOption in _objects(options, definition._pluginCollection))
            {
                result = pluginAndOption.item._buildLayoutDefinition(definition, option, plotOptions, axisOptions);
                if (result != null)
                    return result;
            }

            // This fallback is used when there are no candidates or every builder returned null.
            // The axis options are passed through, and null is given as the last argument.
            return new _PlotListLayoutDefinition(definition, plotOptions, axisOptions, null);
        }
    }



}
