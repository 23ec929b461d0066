/*
 * Builds the shared definition that every plot type starts from, combining the plot's own options
 * with what the enclosing layout definition provides. The constructor copies the layout's
 * configuration, plugins and image provider, then derives palette and value color providers,
 * legend helpers, encodings, an optional inner plot area for points, a color iterator, a hover
 * policy and the list of symbol providers. Overlay and data label definitions are built lazily on
 * first request and cached. Subclasses supply the empty encodings, the data model type and the
 * coordinate system type.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Base for plot definitions whose encodings are built by an encodings definition builder into
    /// TEncodingsDefinition; subclasses fill in the abstract type queries and may override
    /// availability, type and interface lookup.
    /// </summary>
    public abstract class _BasePlotDefinition<TEncodingsDefinition> : IPlotDefinition, IQueryInterface where TEncodingsDefinition : IEncodingsDefinition
    {
        public _BasePlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, IPlotViewBuilder plotViewBuilder, IPlotDataBuilder plotDataBuilder, IEncodingsDefinitionBuilder<TEncodingsDefinition> encodingsDefinitionBuilder, ILegendSymbolViewBuilder legendSymbolViewBuilder = null, ILegendAdopter legendAdopter = null)
        {
            _axisOptions = new List<IAxisOption>();

            _layoutDefinition = layoutDefinition;
            // The config, plot area options, plugins and image provider are taken from the layout,
            // so every plot in a layout shares them; only the plot config comes from the plot's
            // own option.
            _dvConfigOption = layoutDefinition._dvConfigOption;
            _plotAreaOption = layoutDefinition._plotAreaOption;
            _plotConfigOption = option.config;
            _pluginCollection = layoutDefinition._pluginCollection;            
            _imageProvider = layoutDefinition._imageProvider;
            _dataSchema = schema;
            _plotDataBuilder = plotDataBuilder;
            _plotViewBuilder = plotViewBuilder;
            // The plot palette is used only when it yields at least one color option; otherwise
            // this stays null and _paletteColorProvider falls back to the layout's palette.
            _plotPaletteColorProvider = _createPaletteColorProvider(option.config.palette);
            _valueColorProvider = _createValueColorProvider(layoutDefinition._valueColorProvider, option.config.palette);
            _plotOption = option;
            // Without a supplied builder, legend symbols default to one drawn with the inner part
            // and without the outer part.
            _legendSymbolViewBuilder = legendSymbolViewBuilder != null ? legendSymbolViewBuilder : new _LegendSymbolViewBuilder(withOutter: false, withInner: true);
            // The adopter found among the built-in plugins for this plot takes precedence; the
            // constructor argument is used only when none is found, and the result may still be
            // null.
            var templateLegendAdopter = _BuildInLegendAdopterBuilderCollection._defaultBuilders()._legendAdopters(this, layoutDefinition._plotAreaOption.plugins, layoutDefinition._pluginCollection);
            _legendAdopter = templateLegendAdopter != null ? templateLegendAdopter : legendAdopter;
            // The builder receives this partly built instance, so only members assigned above are
            // ready for it to read. With no encodings option, the subclass supplies an empty
            // definition instead.
            _encodingsDefinition = option.encodings == null ? _createEmptyEncodingsDefinition() : encodingsDefinitionBuilder._buildEncodingsDefinition(this, option.encodings);
            if (option.points != null)
            {
                @plotAreaDefinitionOfPoint = new _InnerPlotAreaDefinition(layoutDefinition, option.points.plots, option.points.config.axes);
            }

            // The iterator is built from the plot's own palette, not the layout fallback, so it is
            // null whenever the plot palette has no color options.
            _colorIterator = _createColorIterator(_plotPaletteColorProvider);
            _hoverBehaviorPolicy = _BuildInHoverBehaviorPolicyBuilderCollection._defaultBuildInHoverBehaviorPolicyPlugins()._hoverBehaviorPolicy(this, _plotConfigOption.plugins, _pluginCollection);

            // Built last because it reads _plotConfigOption and the layout's symbol provider, both
            // assigned above.
            _symbolDefinitionProviderList = _buildSymbolDefinitionProviderList();
        }
        private ICoordinateSystemDefinition _coordinateSystemDefinition;
        private List<IOverlayDefinition> _overlayDefinitionList;
        private List<IDataLabelDefinition> _dataLabelDefinitionList;
        private ISymbolDefinitionProvider _symbolDefinitionProvider;
        private List<ISymbolDefinitionProvider> _symbolDefinitionProviderList;
        private IStyle _style;
        private IPaletteColorProvider _plotPaletteColorProvider;
        private IColorIterator _colorIterator;
        /// <summary>
        /// Backing field for _encodingsDefinition, set only in the constructor.
        /// </summary>
        private TEncodingsDefinition _encodingsDefinitionBakcingfield;

        /// <summary>
        /// The encoding definition.
        /// </summary>
        public TEncodingsDefinition _encodingsDefinition
        {
            get { return _encodingsDefinitionBakcingfield; }
            private set { _encodingsDefinitionBakcingfield = value; }
        } 

        private ILegendSymbolViewBuilder _legendSymbolViewBuilderBackingField;
        public ILegendSymbolViewBuilder _legendSymbolViewBuilder {
            get { return this._legendSymbolViewBuilderBackingField; }
            private set { this._legendSymbolViewBuilderBackingField = value; }
        }

        private ILegendAdopter _legendAdopterBackingField;
        public ILegendAdopter _legendAdopter {
            get { return this._legendAdopterBackingField; }
            private set { this._legendAdopterBackingField = value; }
        }

        /// <summary>
        /// Lets subclasses report a plot as unavailable; the base plot is always available.
        /// </summary>
        public virtual bool _isAvailable()
        {
            return true;
        }

        /// <summary>
        /// Returns three providers in this order: the plot-level provider that also carries the
        /// plot's shapes, the layout's own provider, and a provider holding only the built-in
        /// symbol definitions with no shapes.
        /// </summary>
        private List<ISymbolDefinitionProvider> _buildSymbolDefinitionProviderList()
        {
            var symbolDefinitionProviderList = new List<ISymbolDefinitionProvider>();
            symbolDefinitionProviderList.push(_getEmptySymbolDefinitionProvider());
            symbolDefinitionProviderList.push(_layoutDefinition._symbolDefinitionProvider);

            var defaultBuildinSymbolDefinition = new List<IConfigPluginOption>();
            // An empty option list is passed, so the result holds only what the built-in builders
            // produce from the plugin collection.
            var buildinSymbolDefinitionTemp = _BuildinSymbolDefinitionBuilderCollection._defaultBuildinSymbolDefinitionBuilders()._symbolDefinitions(defaultBuildinSymbolDefinition, _pluginCollection);
            var buildinSymbolDefinition = new SymbolDefinitionProvider(null, buildinSymbolDefinitionTemp, _imageProvider);
            symbolDefinitionProviderList.push(buildinSymbolDefinition);

            return symbolDefinitionProviderList;
        }

        /// <summary>
        /// Builds the plot-level provider once and caches it in _symbolDefinitionProvider, so the
        /// shapes option is read only on the first call.
        /// </summary>
        private ISymbolDefinitionProvider _getEmptySymbolDefinitionProvider()
        {
            if (_symbolDefinitionProvider == null)
            {
                var symbolDefinitionsEmpty = new List<IConfigPluginOption>();
                var buildinSymbolDefinitionsEmpty = _BuildinSymbolDefinitionBuilderCollection._defaultBuildinSymbolDefinitionBuilders()._symbolDefinitions(symbolDefinitionsEmpty, _pluginCollection);
                // Joins the layout's symbol definitions, its data-bound symbol definitions and the
                // built-in definitions into one list for the new provider.
                var concatSymbolDefinitions = _layoutDefinition._symbolDefinitionProvider.symbolDefinitions.concat(
                    _layoutDefinition._symbolDefinitionProvider.symbolWithDataDefinitions.asArray()).concat(buildinSymbolDefinitionsEmpty);
                _symbolDefinitionProvider = new SymbolDefinitionProvider(_plotConfigOption.shapes, concatSymbolDefinitions, _imageProvider);
            }
            return _symbolDefinitionProvider;
        }

        public IColorIterator colorIterator()
        {
            return _colorIterator;
        }

        public IStyle _defaultStyle()
        {
            if (_style == null)
            {
                _style = _StyleUtility._buildStyle();
            }
            return _style;
        }

        /// <summary>
        /// Returns null when no palette provider is given, so callers of colorIterator must allow
        /// for a null iterator.
        /// </summary>
        protected IColorIterator _createColorIterator(IPaletteColorProvider paletteColorProvider)
        {
            if (paletteColorProvider != null)
            {
                return new _ColorIterator(paletteColorProvider);
            }
            return null;
        }

        /// <summary>
        /// Returns null both when the palette option is null and when it produces no color options.
        /// </summary>
        protected IPaletteColorProvider _createPaletteColorProvider(List<IPaletteItemOption> option)
        {
            if (option != null)
            {
                var paletteColorProvider = new _PaletteColorProvider(option);
                
                if (paletteColorProvider._colorOptions.Count > 0)
                {

                    return paletteColorProvider;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a value color provider layered over the parent only when the palette holds at
        /// least one value-bound color; for a palette with none, or a null palette, the parent
        /// (layout) provider is returned unchanged.
        /// </summary>
        protected IValueColorProvider _createValueColorProvider(IValueColorProvider parentValueColorProvider, List<IPaletteItemOption> option)
        {
            if (option != null)
            {
                var valueColorProvider = new _ValueColorProvider(parentValueColorProvider, option);
                if (valueColorProvider._colorWithValueOptions.Count > 0)
                {
                    return valueColorProvider;
                }
            }
            return parentValueColorProvider;
        }

        /// <summary>
        /// Asks the built-in overlay builders for each overlay option and keeps only the non-null
        /// results, so an option that no builder handles is left out and the result can be shorter
        /// than the input.
        /// </summary>
        private List<IOverlayDefinition> _createOverlayDefinitionList(List<IOverlayOption> overlayOptions, List<IConfigPluginOption> configPluginOptions, PluginCollection pluginCollection)
        {
            var result = new List<IOverlayDefinition>();

            foreach (var overlayOption in overlayOptions)
            {
                IOverlayDefinition overlayDefinition = null;
                overlayDefinition = _BuildInOverlayDefinitionBuilderCollection._builders()._overlayDefinition(this, overlayOption, configPluginOptions, pluginCollection);

                if (overlayDefinition != null)
                {
                    result.push(overlayDefinition);
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps at most one data label definition per scope, and only when the built definition
        /// still has the scope that was requested. For scopes "Point", "Point", the second "Point"
        /// is dropped.
        /// </summary>
        private List<IDataLabelDefinition> _createDataLabelDefinitionList(List<IPlotConfigTextOption> dataLabelOptions, List<IConfigPluginOption> configPluginOptions, PluginCollection pluginCollection)
        {
            var dataLabelDefinitionList = new List<IDataLabelDefinition>();

            // Holds the scopes already accepted, used as a set to reject duplicates.
            var set = new List<string>();
            foreach (var d in dataLabelOptions)
            {
                IDataLabelDefinition dataLabel = _BuildInDataLabelDefinitionBuilderCollection._builders()._dataLabelDefinition(this, d, configPluginOptions, pluginCollection);
                if (dataLabel != null && d.scope == dataLabel._getDataLabelOption().scope && set.indexOf(dataLabel._getDataLabelOption().scope) == -1)
                {
                    dataLabelDefinitionList.push(dataLabel);
                    set.push(dataLabel._getDataLabelOption().scope);
                }
            }

            // Adds a default "Cluster" label when none was accepted, so options with only "Point"
            // normally end with two definitions, "Point" then "Cluster", provided the builder
            // returns a Cluster definition.
            if (set.indexOf("Cluster") == -1)
            {
                // A text option built from null with only its scope set to "Cluster" serves as the
                // default configuration.
                var config = new _PlotConfigTextOption(null);
                config.scope = "Cluster";

                IDataLabelDefinition dataLabel = _BuildInDataLabelDefinitionBuilderCollection._builders()._dataLabelDefinition(this, config, configPluginOptions, pluginCollection);
                if (dataLabel != null && config.scope == dataLabel._getDataLabelOption().scope && set.indexOf(dataLabel._getDataLabelOption().scope) == -1)
                {
                    dataLabelDefinitionList.push(dataLabel);
                    set.push(dataLabel._getDataLabelOption().scope);
                }
            }

            return dataLabelDefinitionList;
        }

        public DataVisualization.Options.IConfigOption _dvConfigOption { get; private set; }
        public DataVisualization.Options.IPlotAreaOption _plotAreaOption { get; private set; }
        public DataVisualization.Options.IPlotConfigOption _plotConfigOption { get; private set; }
        public PluginCollection _pluginCollection { get; private set; }

        /// <summary>
        /// Prefers the plot's own palette and falls back to the layout's palette when the plot
        /// palette had no color options.
        /// </summary>
        public IPaletteColorProvider _paletteColorProvider
        {
            get
            {
                if (_plotPaletteColorProvider != null)
                {
                    return _plotPaletteColorProvider;
                }
                return _layoutDefinition._paletteColorProvider;
            }
        }

        public IValueColorProvider _valueColorProvider { get; private set; }

        public IImageProvider _imageProvider { get; private set; }
        public IDataSchema _dataSchema { get; private set; }
        public IPlotDataBuilder _plotDataBuilder { get; private set; }
        public IPlotViewBuilder _plotViewBuilder { get; private set; }
        public IHoverBehaviorPolicy _hoverBehaviorPolicy { get; private set; }

        /// <summary>
        /// Virtual so subclasses can report a type other than the one in the plot option.
        /// </summary>
        public virtual string _getType()
        {
            return _plotOption.type;
        }

        protected abstract TEncodingsDefinition _createEmptyEncodingsDefinition();

        public IEncodingsDefinition _getEncodingsDefinition()
        {
            return this._encodingsDefinition;
        }

        public abstract string _getDataModelType();
        public abstract string _getCoordinateSystemType();

        /// <summary>
        /// Built on first call and cached; later changes to the overlay or plugin options are not
        /// picked up.
        /// </summary>
        public List<IOverlayDefinition> _overlayDefinitions()
        {
            if (_overlayDefinitionList == null)
            {
                _overlayDefinitionList = _createOverlayDefinitionList(_plotConfigOption.overlays, _plotConfigOption.plugins, _pluginCollection);
            }
            return _overlayDefinitionList;
        }

        /// <summary>
        /// Built on first call and cached, like the overlays, so the text options are read only
        /// once.
        /// </summary>
        public List<IDataLabelDefinition> _dataLabelDefinitions()
        {
            if (_dataLabelDefinitionList == null)
            {
                _dataLabelDefinitionList = _createDataLabelDefinitionList(_plotConfigOption.text, _plotConfigOption.plugins, _pluginCollection);
            }
            return _dataLabelDefinitionList;
        }

        public List<ISymbolDefinitionProvider> _getSymbolDefinitionProviderList()
        {
            return _symbolDefinitionProviderList;
        }

        public ILayoutDefinition _layoutDefinition { get; private set; }
        public IPlotOption _plotOption { get; private set; }
        /// <summary>
        /// The only settable member here; nothing in this class assigns it, so it stays null until
        /// set from outside.
        /// </summary>
        public ICoordinateSystemDefinition coordinateSystemDefinition
        {
            get { return _coordinateSystemDefinition; }
            set { _coordinateSystemDefinition = value; }
        }
        /// <summary>
        /// Starts as an empty list in the constructor and is never filled by this class.
        /// </summary>
        public List<IAxisOption> _axisOptions { get; private set; }

        /// <summary>
        /// Set only when the plot option has points; otherwise null.
        /// </summary>
        public IInnerPlotAreaDefinition plotAreaDefinitionOfPoint { get; private set; }

        /// <summary>
        /// Answers only for "IPlotDefinition" and returns null for any other name; subclasses can
        /// override to expose more interfaces.
        /// </summary>
        public virtual IQueryInterface queryInterface(string name)
        {
            if (name == "IPlotDefinition")
            {
                return this;
            }
            return null;
        }
    }
}
