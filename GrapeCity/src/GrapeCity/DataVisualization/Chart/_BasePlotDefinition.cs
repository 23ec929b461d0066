/*
 * Holds the shared setup for one plot's definition, built from the plot's option and the layout
 * definition that contains it. The constructor copies options and providers from the layout,
 * derives the plot's own palette and value colors, and picks legend, encodings, hover and symbol
 * helpers. The order matters: later steps read properties assigned earlier, and the encodings
 * builder receives `this` before the color iterator, hover policy and symbol providers exist.
 * Overlay and data label definitions are built on first request and cached for the life of the
 * instance. Subclasses supply the data model type, the coordinate system type and an empty
 * encodings definition.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BasePlotDefinition<TEncodingsDefinition> : IPlotDefinition, IQueryInterface where TEncodingsDefinition : IEncodingsDefinition
    {
        /// <summary>
        /// Not assigned by the constructor; stays null until a caller sets it through the public
        /// property.
        /// </summary>
        ICoordinateSystemDefinition _coordinateSystemDefinition;
        public ICoordinateSystemDefinition coordinateSystemDefinition { get => _coordinateSystemDefinition; set => _coordinateSystemDefinition = value; }
        /// <summary>
        /// Both lists stay null until the first call to _overlayDefinitions or
        /// _dataLabelDefinitions fills them.
        /// </summary>
        private List<IOverlayDefinition> _overlayDefinitionList;
        private List<IDataLabelDefinition> _dataLabelDefinitionList;
        ISymbolDefinitionProvider _defaultSymbolDefinitionProvider;
        List<ISymbolDefinitionProvider> _symbolDefinitionProviderList;
        IStyle _style;
        /// <summary>
        /// Null when the plot's palette is null or has no usable colors; _paletteColorProvider then
        /// falls back to the layout's provider.
        /// </summary>
        IPaletteColorProvider _ownPaletteColorProvider;
        IColorIterator _colorIterator;
        TEncodingsDefinition _encodingsDefinitionValue;
        ILegendSymbolViewBuilder _legendSymbolViewBuilderValue;
    ILegendAdopter _legendAdopterValue;
    IConfigOption _dvConfigOptionValue;
    IPlotAreaOption _plotAreaOptionValue;
    IPlotConfigOption _plotConfigOptionValue;
    PluginCollection _pluginCollectionValue;
    IValueColorProvider _valueColorProviderValue;
    IImageProvider _imageProviderValue;
    IDataSchema _dataSchemaValue;
    IPlotDataBuilder _plotDataBuilderValue;
    IPlotViewBuilder _plotViewBuilderValue;
    IHoverBehaviorPolicy _hoverBehaviorPolicyValue;
    ILayoutDefinition _layoutDefinitionValue;
    IPlotOption _plotOptionValue;
    List<IAxisOption> _axisOptionsValue;
    IInnerPlotAreaDefinition _plotAreaDefinitionOfPoint;
        public _BasePlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, IPlotViewBuilder plotViewBuilder, IPlotDataBuilder plotDataBuilder, IEncodingsDefinitionBuilder<TEncodingsDefinition> encodingsDefinitionBuilder, ILegendSymbolViewBuilder legendSymbolViewBuilder = null, ILegendAdopter legendAdopter = null)
        {
            // Starts empty and is not filled anywhere in this class.
            _axisOptions = new List<IAxisOption>() { };
            _layoutDefinition = layoutDefinition;
            _dvConfigOption = layoutDefinition._dvConfigOption;
            _plotAreaOption = layoutDefinition._plotAreaOption;
            _plotConfigOption = option.config;
            _pluginCollection = layoutDefinition._pluginCollection;
            _imageProvider = layoutDefinition._imageProvider;
            _dataSchema = schema;
            _plotDataBuilder = plotDataBuilder;
            _plotViewBuilder = plotViewBuilder;
            // Both providers are derived from the same plot palette; the value provider wraps the
            // layout's one so it can fall back to it.
            _ownPaletteColorProvider = _createPaletteColorProvider(option.config.palette);
            _valueColorProvider = _createValueColorProvider(layoutDefinition._valueColorProvider, option.config.palette);
            _plotOption = option;
            _legendSymbolViewBuilder = legendSymbolViewBuilder != null ? legendSymbolViewBuilder : new _LegendSymbolViewBuilder(false, true);
            // A built-in adopter chosen from the plot area plugins takes precedence; the
            // legendAdopter argument is used only when that lookup returns null.
            _legendAdopter = _BuildInLegendAdopterBuilderCollection._defaultBuilders()._legendAdopters(this, layoutDefinition._plotAreaOption.plugins, layoutDefinition._pluginCollection);
            if (_legendAdopter == null)
                _legendAdopter = legendAdopter;
            // When the option has no encodings, the subclass's empty definition is used, so
            // _encodingsDefinition is not left null by this choice.
            _encodingsDefinition = option.encodings == null ? _createEmptyEncodingsDefinition() : encodingsDefinitionBuilder._buildEncodingsDefinition(this, option.encodings);
            // plotAreaDefinitionOfPoint stays null unless the option has points.
            if (option.points != null) {
                plotAreaDefinitionOfPoint = new _InnerPlotAreaDefinition(layoutDefinition, option.points.plots, option.points.config.axes);
            }
            // Uses only the plot's own palette, not the layout fallback, so a plot without its own
            // palette gets a null color iterator.
            _colorIterator = _createColorIterator(_ownPaletteColorProvider);
            _hoverBehaviorPolicy = _BuildInHoverBehaviorPolicyBuilderCollection._defaultBuildInHoverBehaviorPolicyPlugins()._hoverBehaviorPolicy(this, _plotConfigOption.plugins, _pluginCollection);
            // Built last because it reads _layoutDefinition, _pluginCollection, _imageProvider and
            // _plotConfigOption, all set above.
            _symbolDefinitionProviderList = _buildPlotSymbolDefinitionProviderList();
        }
        public TEncodingsDefinition _encodingsDefinition { get => _encodingsDefinitionValue; private set => _encodingsDefinitionValue = value; }
        public ILegendSymbolViewBuilder _legendSymbolViewBuilder { get => _legendSymbolViewBuilderValue; private set => _legendSymbolViewBuilderValue = value; }
        public ILegendAdopter _legendAdopter { get => _legendAdopterValue; private set => _legendAdopterValue = value; }
	   public abstract string _getDataModelType();
	   public abstract string _getCoordinateSystemType();
        /// <summary>
        /// Subclasses can override this to report that the plot cannot be used; here every plot is
        /// available.
        /// </summary>
        public virtual bool _isAvailable()
        {
            return true;
        }
        /// <summary>
        /// Order of the result: the plot's default provider, then the layout's provider, then a
        /// provider of built-in symbols only, with null shapes. The plugin list passed in is empty,
        /// so only the built-in builders and _pluginCollection decide which symbols come back.
        /// </summary>
        private List<ISymbolDefinitionProvider> _buildPlotSymbolDefinitionProviderList()
        {
            var symbolDefinitionProviderList = new List<ISymbolDefinitionProvider>() { };
            symbolDefinitionProviderList.push(_getDefaultPlotSymbolDefinitionProvider());
            symbolDefinitionProviderList.push(_layoutDefinition._symbolDefinitionProvider);
            var plugins = new List<IConfigPluginOption>() { };
            var symbolDefinitions = _BuildinSymbolDefinitionBuilderCollection._defaultBuildinSymbolDefinitionBuilders()._symbolDefinitions(plugins, _pluginCollection);
            var symbolProvider = new SymbolDefinitionProvider(null, symbolDefinitions, _imageProvider);
            symbolDefinitionProviderList.push(symbolProvider);
            return symbolDefinitionProviderList;
        }
        /// <summary>
        /// Cached after the first call. Combines the layout's symbol definitions, its data-bound
        /// symbol definitions and the built-in ones, and uses this plot's shapes option.
        /// </summary>
        private ISymbolDefinitionProvider _getDefaultPlotSymbolDefinitionProvider()
        {
            if (_defaultSymbolDefinitionProvider != null)
                return _defaultSymbolDefinitionProvider;
            var plugins = new List<IConfigPluginOption>() { };
            var symbolDefinitions = _BuildinSymbolDefinitionBuilderCollection._defaultBuildinSymbolDefinitionBuilders()._symbolDefinitions(plugins, _pluginCollection);
            var allSymbolDefinitions = _layoutDefinition._symbolDefinitionProvider.symbolDefinitions.concat(_layoutDefinition._symbolDefinitionProvider.symbolWithDataDefinitions.asArray<ISymbolDefinition>()).concat(symbolDefinitions);
            _defaultSymbolDefinitionProvider = new SymbolDefinitionProvider(_plotConfigOption.shapes, allSymbolDefinitions, _imageProvider);
            return _defaultSymbolDefinitionProvider;
        }
        public IColorIterator colorIterator()
        {
            return _colorIterator;
        }
        /// <summary>
        /// Builds the style once per instance and returns the same object on later calls.
        /// </summary>
        public IStyle _defaultStyle()
        {
            if (_style == null)
                _style = _StyleUtility._buildStyle();
            return _style;
        }
        protected IColorIterator _createColorIterator(IPaletteColorProvider paletteColorProvider)
        {
            if(paletteColorProvider != null) {
                return new _ColorIterator(paletteColorProvider);
            }
            return null;
        }
        /// <summary>
        /// Example: a palette list with no items gives no colors, so this returns null rather than
        /// an empty provider.
        /// </summary>
        protected IPaletteColorProvider _createPaletteColorProvider(List<IPaletteItemOption> option)
        {
            if (option != null)
            {
                var p = new _PaletteColorProvider(option);
                if (p._colorOptions.Count > 0)
                {
                    return p;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the parent provider unchanged unless the palette yields at least one color tied
        /// to a value.
        /// </summary>
        protected IValueColorProvider _createValueColorProvider(IValueColorProvider parentValueColorProvider, List<IPaletteItemOption> option)
        {
            if (option != null)
            {
                var p = new _ValueColorProvider(parentValueColorProvider, option);
                if (p._colorWithValueOptions.Count > 0)
                {
                    return p;
                }
            }
            return parentValueColorProvider;
        }
        /// <summary>
        /// Builders that return null for an option are skipped, so the result can be shorter than
        /// overlayOptions.
        /// </summary>
        private List<IOverlayDefinition> _buildOverlayDefinitions(List<IOverlayOption> overlayOptions, List<IConfigPluginOption> plugins, PluginCollection pluginCollection)
        {
            var overlayDefinitions = new List<IOverlayDefinition>();
            IOverlayDefinition overlayDefinition = null;
            foreach (var item in overlayOptions)
            {
                overlayDefinition = _BuildInOverlayDefinitionBuilderCollection._builders()._overlayDefinition(this, item, plugins, pluginCollection);
                if (overlayDefinition != null)
                    overlayDefinitions.push(overlayDefinition);
            }
            return overlayDefinitions;
        }
      /// <summary>
      /// Keeps at most one definition per scope: the first one whose returned option scope matches
      /// the requested scope. Example: text options with scopes "Point", "Point" keep only the
      /// first; then, since "Cluster" is absent, a default Cluster option is tried under the same
      /// checks.
      /// </summary>
      private List<IDataLabelDefinition> _buildDataLabelDefinitions(List<IPlotConfigTextOption> textOptions, List<IConfigPluginOption> plugins, PluginCollection pluginCollection)
      {
         var dataLabelDefinitions = new List<IDataLabelDefinition>();
         List<string> scopes;
         scopes = new List<string>() { };
         var m = textOptions.GetEnumerator();
         IPlotConfigTextOption textOption;
         while (true)
         {
            if (m.MoveNext())
            {
               textOption = m.Current;
               var dataLabelDefinition = _BuildInDataLabelDefinitionBuilderCollection._builders()._dataLabelDefinition(this, textOption, plugins, pluginCollection);
               // A definition whose option scope differs from the requested one is dropped.
               if (dataLabelDefinition != null && textOption.scope == dataLabelDefinition._getDataLabelOption().scope && scopes.indexOf(dataLabelDefinition._getDataLabelOption().scope) == -1)
               {
                  dataLabelDefinitions.push(dataLabelDefinition);
                  scopes.push(dataLabelDefinition._getDataLabelOption().scope);
               }
            }
            else
            {
               break;
            }
         }
         // Ensures a Cluster label definition exists even when no text option asked for one,
         // unless its builder returns null.
         if (scopes.indexOf("Cluster") == -1)
         {
            // The default Cluster option is created with a null first argument and false, then
            // given the Cluster scope before building.
            var clusterOption = new _PlotConfigTextOption(null, false);
            clusterOption.scope = "Cluster";
            var clusterDefinition = _BuildInDataLabelDefinitionBuilderCollection._builders()._dataLabelDefinition(this, clusterOption, plugins, pluginCollection);
            if (clusterDefinition != null && clusterOption.scope == clusterDefinition._getDataLabelOption().scope && scopes.indexOf(clusterDefinition._getDataLabelOption().scope) == -1)
            {
               dataLabelDefinitions.push(clusterDefinition);
               scopes.push(clusterDefinition._getDataLabelOption().scope);
            }
         }
         return dataLabelDefinitions;
      }
        public GrapeCity.DataVisualization.Options.IConfigOption _dvConfigOption { get => _dvConfigOptionValue; private set => _dvConfigOptionValue = value; }
        public GrapeCity.DataVisualization.Options.IPlotAreaOption _plotAreaOption { get => _plotAreaOptionValue; private set => _plotAreaOptionValue = value; }
        public GrapeCity.DataVisualization.Options.IPlotConfigOption _plotConfigOption { get => _plotConfigOptionValue; private set => _plotConfigOptionValue = value; }
        public PluginCollection _pluginCollection { get => _pluginCollectionValue; private set => _pluginCollectionValue = value; }
        /// <summary>
        /// Computed on every read, so it reflects the layout's current provider whenever the plot
        /// has no palette of its own.
        /// </summary>
        public IPaletteColorProvider _paletteColorProvider => _ownPaletteColorProvider != null ? _ownPaletteColorProvider : _layoutDefinition._paletteColorProvider;
        public IValueColorProvider _valueColorProvider { get => _valueColorProviderValue; private set => _valueColorProviderValue = value; }
        public IImageProvider _imageProvider { get => _imageProviderValue; private set => _imageProviderValue = value; }
        public IDataSchema _dataSchema { get => _dataSchemaValue; private set => _dataSchemaValue = value; }
        public IPlotDataBuilder _plotDataBuilder { get => _plotDataBuilderValue; private set => _plotDataBuilderValue = value; }
        public IPlotViewBuilder _plotViewBuilder { get => _plotViewBuilderValue; private set => _plotViewBuilderValue = value; }
        public IHoverBehaviorPolicy _hoverBehaviorPolicy { get => _hoverBehaviorPolicyValue; private set => _hoverBehaviorPolicyValue = value; }
        public virtual string _getType()
        {
            return _plotOption.type;
        }
        public IEncodingsDefinition _getEncodingsDefinition()
        {
            return _encodingsDefinition;
        }
        /// <summary>
        /// Built on first call from the plot config overlays and plugins; later calls return the
        /// same list.
        /// </summary>
        public List<IOverlayDefinition> _overlayDefinitions()
        {
            if (_overlayDefinitionList == null)
            {
                _overlayDefinitionList = _buildOverlayDefinitions(_plotConfigOption.overlays, _plotConfigOption.plugins, _pluginCollection);
            }
            return _overlayDefinitionList;
        }
        /// <summary>
        /// Built on first call from the plot config text options; later calls return the same list.
        /// </summary>
        public List<IDataLabelDefinition> _dataLabelDefinitions()
        {
            if (_dataLabelDefinitionList == null)
            {
                _dataLabelDefinitionList = _buildDataLabelDefinitions(_plotConfigOption.text, _plotConfigOption.plugins, _pluginCollection);
            }
            return _dataLabelDefinitionList;
        }
        public List<ISymbolDefinitionProvider> _getSymbolDefinitionProviderList()
        {
            return _symbolDefinitionProviderList;
        }
        /// <summary>
        /// Called by the constructor when the plot option has no encodings.
        /// </summary>
        protected abstract TEncodingsDefinition _createEmptyEncodingsDefinition();
        public ILayoutDefinition _layoutDefinition { get => _layoutDefinitionValue; private set => _layoutDefinitionValue = value; }
        public IPlotOption _plotOption { get => _plotOptionValue; private set => _plotOptionValue = value; }
        public List<IAxisOption> _axisOptions { get => _axisOptionsValue; private set => _axisOptionsValue = value; }
        public IInnerPlotAreaDefinition plotAreaDefinitionOfPoint { get => _plotAreaDefinitionOfPoint; private set => _plotAreaDefinitionOfPoint = value; }
        /// <summary>
        /// Answers only to "IPlotDefinition"; any other name gives null unless a subclass overrides
        /// this.
        /// </summary>
        public virtual IQueryInterface queryInterface(string name)
        {
            if (name == "IPlotDefinition")
                return this;
            return null;
        }
    }
}
