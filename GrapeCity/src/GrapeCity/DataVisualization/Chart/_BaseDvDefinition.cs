/*
 * Collects the shared services a chart definition needs and builds its view from them. The
 * abstract base class reads the config and plot options from a dv option. In its constructor it
 * then creates, in order, a resource pool, an image provider over that pool, a symbol definition
 * provider that uses the image provider, and palette and value color providers from the config
 * palette. A lazily created builder collection asks each builder it enumerates for a definition
 * and returns the first non-null one. The default definition makes its view by calling a
 * view-builder callback, and falls back to one that creates a plain DvView.
 */
namespace GrapeCity.DataVisualization.Chart {
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Options;

    /// <summary>
    /// Holds a single mutable hit-test result slot, which can be read and replaced while hit
    /// testing walks the view.
    /// </summary>
    public class _HitTestTraverseContext : IHitTestTraverseContext {
        private HitTestResult _hitTestResultValue;
        public HitTestResult _hitTestResult
        {
            get
            {
                return _hitTestResultValue;
            }
            set
            {
                _hitTestResultValue = value;
            }
        }
    }

    /// <summary>
    /// Setters are private, so a result's point, model and addition are fixed once constructed.
    /// </summary>
    public class HitTestResult {
        private IPoint _pointValue;
        private IViewModel _modelValue;
        private object _additionValue;
        public IPoint point
        {
            get
            {
                return _pointValue;
            }
            private set
            {
                _pointValue = value;
            }
        }
        public IViewModel model
        {
            get
            {
                return _modelValue;
            }
            private set
            {
                _modelValue = value;
            }
        }
        public object addition
        {
            get
            {
                return _additionValue;
            }
            private set
            {
                _additionValue = value;
            }
        }
        /// <summary>
        /// When addition is omitted, the result's addition is null.
        /// </summary>
        public HitTestResult(IPoint point, IViewModel model, object element, ElementType type, object addition = null)
        {
            _pointValue=point;
            _modelValue=model;
            _additionValue=addition;
        }
    }

}


namespace GrapeCity.DataVisualization.Chart {
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Options;

    /// <summary>
    /// The TDefinition parameter lets the view-builder callback receive the concrete definition
    /// type rather than the bare interface.
    /// </summary>
    public abstract class _BaseDvDefinition<TDefinition> : IDvDefinition where TDefinition : IDvDefinition {
        /// <summary>
        /// Only read by _findDataSchema, which resolves schemas by data source name.
        /// </summary>
        private readonly IDataSourceDictionary _dataSources;
        /// <summary>
        /// Protected so that a subclass's _createView can invoke it with itself as the argument.
        /// </summary>
        protected readonly IDvViewBuilderCallback<TDefinition> _dvViewBuilderCallback;
        private IConfigOption _configOptionValue;
        private List<IPlotOption> _plotOptionsValue;
        private PluginCollection _pluginCollectionValue;
        private IImageProvider _imageProviderValue;
        private ISymbolDefinitionProvider _symbolDefinitionProviderValue;
        private IPaletteColorProvider _paletteColorProviderValue;
        private IValueColorProvider _valueColorProviderValue;
        private IAsyncResourcePool _asyncResourcePoolValue;
        /// <summary>
        /// Each subclass decides how its view is produced from this definition's services.
        /// </summary>
        public abstract IDvView _createView();
        public _BaseDvDefinition(IDvOption dvOption, IDataSourceDictionary dataSources, PluginCollection pluginCollection, IImageInfoBuilder imageInfoBuilder, IDvViewBuilderCallback<TDefinition> dvViewBuilderCallback)
        {
            // dvOption is dereferenced directly, so it must be non-null; the config stored here is
            // read again below for shapes and palette.
            _dvConfigOption=dvOption.config;
            _plotOptions=dvOption.plots;
            _pluginCollection=pluginCollection;
            _dataSources=dataSources;
            _dvViewBuilderCallback=dvViewBuilderCallback;
            // A null imageInfoBuilder falls back to the shared _ImageInfoBuilder._imageInfoBuilder
            // instance.
            var resolvedImageInfoBuilder = imageInfoBuilder??_ImageInfoBuilder._imageInfoBuilder;
            // The pool is created first because the image provider on the next line is built over
            // it.
            _asyncResourcePool=_asyncResourcePoolInternal();
            _imageProvider=_imageProviderInternal(resolvedImageInfoBuilder, _asyncResourcePool);
            // Must follow the image provider and config assignments, because the symbol provider
            // reads _dvConfigOption.shapes and _imageProvider; moved earlier, it would receive a
            // null image provider.
            _symbolDefinitionProvider=_dvSymbolDefinitionProvider(pluginCollection);
            // Both color providers are built from the same palette list taken from the config.
            _paletteColorProvider=_paletteColorProviderInternal(_dvConfigOption.palette);
            _valueColorProvider=_dvValueColorProviderInternal(_dvConfigOption.palette);
        }
        private IImageProvider _imageProviderInternal(IImageInfoBuilder imageInfoBuilder, IAsyncResourcePool asyncResourcePool)
        {
            return new _ImageProvider(imageInfoBuilder, asyncResourcePool);
        }
        private IAsyncResourcePool _asyncResourcePoolInternal()
        {
            return new _BuildInAsyncResourcePool();
        }
        private ISymbolDefinitionProvider _dvSymbolDefinitionProvider(PluginCollection pluginCollection)
        {
            // An empty plugin option list is passed, so the built-in symbol builders are chosen
            // with no per-plugin options, only the plugin collection.
            var pluginOptions = new List<IConfigPluginOption>();
            var symbolDefinitions = _BuildinSymbolDefinitionBuilderCollection._defaultBuildinSymbolDefinitionBuilders()._symbolDefinitions(pluginOptions, pluginCollection);
            return new SymbolDefinitionProvider(_dvConfigOption.shapes, symbolDefinitions, _imageProvider);
        }
        private IPaletteColorProvider _paletteColorProviderInternal(List<IPaletteItemOption> paletteItemOptions)
        {
            return new _PaletteColorProvider(paletteItemOptions);
        }
        private IValueColorProvider _dvValueColorProviderInternal(List<IPaletteItemOption> paletteItemOptions)
        {
            // The value color provider gets null for its first argument and only the palette
            // items.
            return new _ValueColorProvider(null, paletteItemOptions);
        }
        public IConfigOption _dvConfigOption
        {
            get
            {
                return _configOptionValue;
            }
            private set
            {
                _configOptionValue = value;
            }
        }
        public List<IPlotOption> _plotOptions
        {
            get
            {
                return _plotOptionsValue;
            }
            private set
            {
                _plotOptionsValue = value;
            }
        }
        public PluginCollection _pluginCollection
        {
            get
            {
                return _pluginCollectionValue;
            }
            private set
            {
                _pluginCollectionValue = value;
            }
        }
        public IImageProvider _imageProvider
        {
            get
            {
                return _imageProviderValue;
            }
            private set
            {
                _imageProviderValue = value;
            }
        }
        public ISymbolDefinitionProvider _symbolDefinitionProvider
        {
            get
            {
                return _symbolDefinitionProviderValue;
            }
            private set
            {
                _symbolDefinitionProviderValue = value;
            }
        }
        public IPaletteColorProvider _paletteColorProvider
        {
            get
            {
                return _paletteColorProviderValue;
            }
            private set
            {
                _paletteColorProviderValue = value;
            }
        }
        public IValueColorProvider _valueColorProvider
        {
            get
            {
                return this._valueColorProviderValue;
            }
            private set
            {
                _valueColorProviderValue = value;
            }
        }
        public IAsyncResourcePool _asyncResourcePool
        {
            get
            {
                return _asyncResourcePoolValue;
            }
            private set
            {
                _asyncResourcePoolValue = value;
            }
        }
        /// <summary>
        /// Looks up the named data source and returns its schema. What happens for an unknown name
        /// depends on the dictionary's _dataSource lookup.
        /// </summary>
        public IDataSchema _findDataSchema(string name)
        {
            return _dataSources._dataSource(name)._schema;
        }
    }

    public class _BuildInDvDefinitionBuilderCollection : _BuildInObjectCollection<IDvDefinitionBuilder> {
        /// <summary>
        /// Created on first request and shared afterwards.
        /// </summary>
        private static _BuildInDvDefinitionBuilderCollection _instance;
        public const string _pluginType = "Dv";
        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent first callers cannot
        /// both see null and create two instances.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInDvDefinitionBuilderCollection _buildInDvDefinitionBuilders()
        {
            if (_instance==null)
            {
                // Starts from an empty builder list tagged with the "Dv" plugin type.
                _instance = new _BuildInDvDefinitionBuilderCollection(new List<IDvDefinitionBuilder>(), _pluginType);
            }
            return _instance;
        }
        public _BuildInDvDefinitionBuilderCollection(List<IDvDefinitionBuilder> objects, string type) : base(objects, type) {
        }
        /// <summary>
        /// Plugins that do not implement IDvDefinitionBuilder map to null.
        /// </summary>
        protected override IDvDefinitionBuilder _convert(IPlugin plugin)
        {
            if (plugin is IDvDefinitionBuilder)
            {
                return (plugin as IDvDefinitionBuilder);
            }
            return null;
        }
        public IDvDefinition _dvDefinition(IDvOption dvOption, IDataSourceDictionary dataSources, IImageInfoBuilder imageInfoBuilder, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            // Builders are asked in the order _objects yields them, and the first non-null
            // definition wins. For example, if builder A returns null and builder B returns a
            // definition, B's is returned and later builders are never asked.
            foreach (_BuildInObjectInfo<IDvDefinitionBuilder> objectInfo in _objects(pluginOptions, pluginCollection))
            {
                IDvDefinition definition = objectInfo.item._buildDvDefinition(dvOption, dataSources, pluginCollection, imageInfoBuilder);
                if (definition!=null)
                {
                    return definition;
                }
            }
            // Reached when no builder is enumerated or every builder declined.
            return null;
        }
    }

    public partial class _DefaultDvDefinition : _BaseDvDefinition<IDvDefinition> {
        /// <summary>
        /// Assigned in the static constructor below, so it is set before any instance constructor
        /// reads it.
        /// </summary>
        private static readonly IDvViewBuilderCallback<IDvDefinition> _defaultViewBuilderCallback;

        /// <summary>
        /// Without a callback of its own the definition builds a plain DvView.
        /// </summary>
        public _DefaultDvDefinition(IDvOption dvOption, IDataSourceDictionary dataSources, PluginCollection pluginCollection, IImageInfoBuilder imageInfoBuilder, IDvViewBuilderCallback<IDvDefinition> dvViewBuilderCallback = null)
            : base(dvOption, dataSources, pluginCollection, imageInfoBuilder, dvViewBuilderCallback ?? _defaultViewBuilderCallback)
        {
        }
        public override IDvView _createView()
        {
            // With the fallback callback this yields new DvView(this, null, null); a
            // caller-supplied callback can build any other view.
            return _dvViewBuilderCallback(this);
        }
        /// <summary>
        /// Runs before the first instance is constructed, so the ?? fallback in the constructor
        /// never receives a null default.
        /// </summary>
        static _DefaultDvDefinition()
        {
            _defaultViewBuilderCallback=((definition)=>{return new DvView(definition, null, null);});
        }
    }
}
