/*
 * Plugin builders take a legend data model and return an object that sets up and then applies that
 * legend on a plot area view. Each builder checks the runtime types of the legend (and, for the
 * custom builder, of its definition) and returns null when they do not match, so the caller can
 * try another builder. An initializer runs through _init, which calls _setUp and then _apply. The
 * shared generic base keeps the view, legend and definition, and reads the symbol, color iterator
 * and color provider from the definition's plot definition.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CustomLegendInitializerBuilder : ILegendInitializerBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared default instance; the constructor fixes its name, type and priority, and their
        /// setters are private, so they never change afterwards.
        /// </summary>
        public static readonly _CustomLegendInitializerBuilder _defaultPlugin = new _CustomLegendInitializerBuilder();

        private string _pluginName;
        private string _pluginType;
        private double _priority;

        public _CustomLegendInitializerBuilder()
        {
            PluginName = "CustomLegendInitializer";
            PluginType = "LegendInitializerBuilder";
            priority = 0;
        }
        public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            var definition = legend._getDefinition();
            // Single custom legend: both the definition and the legend model must be the custom
            // types, otherwise control falls through to the merged check.
            if (definition != null && definition is _CustomLegendEncodingDefinition && legend is _CustomValueDataPointItemizedLegendDataModel)
            {
                return new CustomLegendInitializer(plotAreaView, legend as _CustomValueDataPointItemizedLegendDataModel, definition as _CustomLegendEncodingDefinition);
            } else
            {
                // The merged case still requires a custom encoding definition, but the initializer
                // receives every definition held in the merged model's _definitions, not only the
                // one returned by _getDefinition.
                if(definition is _CustomLegendEncodingDefinition && legend is _MergedCustomLegendDataModel)
                {
                    var definitions = (legend as _MergedCustomLegendDataModel)._definitions.asArray<_CustomLegendEncodingDefinition>();
                    return new _MergedCustomLegendInitializer(plotAreaView, (legend as _MergedCustomLegendDataModel), definitions);
                }
            }
            // Null means this builder does not handle the legend, for example a custom definition
            // paired with any other legend model type.
            return null;
        }
        #region IPlugin
        public string PluginName
        {
            get => _pluginName;
            private set => _pluginName = value;
        }
        public string PluginType
        {
            get => _pluginType;
            private set => _pluginType = value;
        }
        public double priority
        {
            get => _priority;
            private set => _priority = value;
        }
        public IQueryInterface queryInterface(string name)
        {
            // Only these two exact names return this builder; any other name, including null,
            // returns null.
            if (name == "IPlugin" || name == "ILegendInitializerBuilder")
            {
                return this;
            }
            return null;
        }
        #endregion
    }
    public class _EmptyLegendInitializer : _LegendInitializer<_EmptyColorLegendDataModel, ILegendDefinition>
    {
        public _EmptyLegendInitializer(IPlotAreaView plotAreaView, _EmptyColorLegendDataModel legend, ILegendDefinition definition) : base(plotAreaView, legend, definition) { }
        protected override void _setUp()
        {
        }
        /// <summary>
        /// Nothing is prepared in _setUp, so applying an empty legend only runs its adopter, if one
        /// is set.
        /// </summary>
        protected override void _apply()
        {
            
            _adopterApply(_plotAreaView);
        }
    }
    /// <summary>
    /// T fixes the legend model type and U the definition type, so subclasses read _legend and
    /// _definition without casting.
    /// </summary>
    public abstract class _LegendInitializer<T, U> : ILegendInitializer where T : ISingleLegendDataModel where U : ILegendDefinition
    {
        protected readonly IPlotAreaView _plotAreaView;
        protected readonly T _legend;
        protected readonly U _definition;
        public _LegendInitializer(IPlotAreaView plotAreaView, T legend, U definition)
        {
            _plotAreaView = plotAreaView;
            _legend = legend;
            _definition = definition;
        }
        /// <summary>
        /// Order matters: _apply in subclasses may rely on state that _setUp prepares.
        /// </summary>
        public void _init()
        {
            _setUp();
            _apply();
        }
        protected abstract void _setUp();
        protected abstract void _apply();
        protected ILegendSymbolView _getLegendSymbol()
        {
            return _definition._plotDefinition._legendSymbolViewBuilder._buildLegendSymbolView(_definition._plotDefinition);
        }
        protected void _adopterApply(IPlotAreaView plotAreaView)
        {
            // The adopter is optional; when it is null the legend gets no adopter step.
            if (_legend._adopter != null)
            {
                _legend._adopter._apply(plotAreaView, _legend);
            }
        }

        protected IColorIterator _getColorIterator(IPlotAreaView plotAreaView)
        {
            // The plot definition's own iterator takes precedence; the plot area's shared iterator
            // is used only when that call returns null.
            var colorIterator = _definition._plotDefinition.colorIterator();
            if (colorIterator == null)
            {
                colorIterator = plotAreaView._colorIterator;
            }
            return colorIterator;
        }
        protected IValueColorProvider _getColorProvider()
        {
            return _definition._plotDefinition._valueColorProvider;
        }
    }
    public class _EmptyLegendInitializerBuilder : ILegendInitializerBuilder, IQueryInterface, IPlugin
    {
        public static readonly _EmptyLegendInitializerBuilder _defaultPlugin = new _EmptyLegendInitializerBuilder();

        private string _pluginName;
        private string _pluginType;
        private double _priority;

        public _EmptyLegendInitializerBuilder()
        {
            PluginName = "EmptyLegendInitializer";
            PluginType = "LegendInitializerBuilder";
            priority = 0;
        }
        /// <summary>
        /// Matches on the legend model type alone; the legend's own definition is passed on without
        /// a type check.
        /// </summary>
        public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            if (legend is _EmptyColorLegendDataModel)
            {
                var definition = ((legend as _EmptyColorLegendDataModel))._getDefinition();
                return new _EmptyLegendInitializer(plotAreaView, (legend as _EmptyColorLegendDataModel), definition);
            }
            return null;
        }
        #region IPlugin
        public string PluginName { get => _pluginName; private set => _pluginName = value; }
        public string PluginType { get => _pluginType; private set => _pluginType = value; }
        public double priority { get => _priority; private set => _priority = value; }
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin" || name == "ILegendInitializerBuilder")
            {
                return this;
            }
            return null;
        }
        #endregion
    }
}
