/*
 * Lays out chart coordinate systems through plugins. Each of the two plugin builders checks a
 * view's interfaces and its definition's type string, then returns a concrete layout policy
 * configured from the plugin option's arguments, or null when the view does not match. When no
 * typed arguments are supplied, the builder creates a default options object from whatever raw
 * option is present. The abstract base policy narrows a generic view to its own view type before
 * laying it out. It also offers a helper that clips a plot rectangle to margins.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Subclasses supply two steps: converting a generic view to TCoordinateSystemView, and laying
    /// out the converted view.
    /// </summary>
    public abstract class _BaseCoordinateSystemViewLayoutPolicy<TCoordinateSystemView> : ICoordinateSystemViewLayoutPolicy where TCoordinateSystemView : ICoordinateSystemView
    {
        protected abstract TCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view);
        protected abstract ICoordinateSystemLayoutResult _layoutCoordinateSystemView(TCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle rectangle);
        /// <summary>
        /// Returns null without laying anything out when _convertCoordinateSystemView yields null,
        /// so a subclass rejects an unsuitable view by returning null from its conversion.
        /// </summary>
        public ICoordinateSystemLayoutResult _layoutCoordinateSystem(IRender render, IRectangle rectangle, IRenderContext context, ICoordinateSystemView view)
        {
            var cs = _convertCoordinateSystemView(view);
            if (cs != null)
                return _layoutCoordinateSystemView(cs, render, context, rectangle);
            return null;
        }
        /// <summary>
        /// Shrinks innerPlotAreaRectangle in place so it does not extend past plotsMarginRectangle,
        /// checking each side independently. For example, inner left 0 with width 100 against
        /// margin left 10 becomes left 10 with width 90. The right and bottom checks reduce width
        /// or height but leave left and top where they are.
        /// </summary>
        protected virtual void _applyPlotsMarginRectangle(IRectangle innerPlotAreaRectangle, IRectangle plotsMarginRectangle)
        {
            if (innerPlotAreaRectangle.left < plotsMarginRectangle.left)
            {
                innerPlotAreaRectangle.width -= plotsMarginRectangle.left - innerPlotAreaRectangle.left;
                innerPlotAreaRectangle.left = plotsMarginRectangle.left;
            }
            if (innerPlotAreaRectangle.right > plotsMarginRectangle.right)
            {
                innerPlotAreaRectangle.width -= innerPlotAreaRectangle.right - plotsMarginRectangle.right;
            }
            if (innerPlotAreaRectangle.top < plotsMarginRectangle.top)
            {
                innerPlotAreaRectangle.height -= plotsMarginRectangle.top - innerPlotAreaRectangle.top;
                innerPlotAreaRectangle.top = plotsMarginRectangle.top;
            }
            if (innerPlotAreaRectangle.bottom > plotsMarginRectangle.bottom)
            {
                innerPlotAreaRectangle.height -= innerPlotAreaRectangle.bottom - plotsMarginRectangle.bottom;
            }
        }
    }
    public class _LineCartesianCoordinateSystemLayoutPlugin : ICoordinateSystemViewLayoutPolicyBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; the constructor gives every instance the same name, type and priority.
        /// </summary>
        public static readonly _LineCartesianCoordinateSystemLayoutPlugin _defaultPlugin = new _LineCartesianCoordinateSystemLayoutPlugin();
        public _LineCartesianCoordinateSystemLayoutPlugin()
        {
            PluginName = "LineCartesian";
            PluginType = "CoordinateSystemLayout";
            priority = 10;
        }
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }
        public ICoordinateSystemViewLayoutPolicy _buildCoordinateSystemViewLayoutPolicy(ICoordinateSystemView view, GrapeCity.DataVisualization.Options.IConfigPluginOption option)
        {
            var type = view._getDefinition()._type;
            // All three conditions must hold: both view interfaces, and a definition type exactly
            // equal to "CartesianXy".
            if (view is ICartesianCoordinateSystemView && view is IXyCartesianCoordinateSystemView && type == "CartesianXy")
            {
                GrapeCity.DataVisualization.Options.IOption arguments;
                if (option != null)
                {
                    arguments = option.arguments;
                }
                else
                {
                    arguments = null;
                }
                GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption argumentsOption = arguments as GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption;
                // Runs when arguments is null or is not a layout option. The default is then built
                // from the raw option, or from null when there are no arguments.
                if (!(argumentsOption is object))
                {
                    var o = arguments;
                    argumentsOption = new GrapeCity.DataVisualization.Options._CoordinateSystemLayoutOption(o?.option(), false);
                }
                return new _EChartXyCartesianCoordinateSystemViewLayoutPolicy(argumentsOption);
            }
            return null;
        }
        /// <summary>
        /// Case-sensitive match on exactly two interface names; any other name gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ICoordinateSystemViewLayoutPolicyBuilder" || name == "IPlugin")
                return this;
            return null;
        }
    }
    public class _RadialCartesianCoordinateSystemLayoutPlugin : ICoordinateSystemViewLayoutPolicyBuilder, IQueryInterface, IPlugin
    {
        public static readonly _RadialCartesianCoordinateSystemLayoutPlugin _defaultPlugin = new _RadialCartesianCoordinateSystemLayoutPlugin();
        public _RadialCartesianCoordinateSystemLayoutPlugin()
        {
            PluginName = "RadialCartesian";
            PluginType = "CoordinateSystemLayout";
            priority = 10;
        }
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }
        /// <summary>
        /// Mirrors the line plugin but accepts radial views. It passes only the radius to the
        /// policy it builds.
        /// </summary>
        public ICoordinateSystemViewLayoutPolicy _buildCoordinateSystemViewLayoutPolicy(ICoordinateSystemView view, GrapeCity.DataVisualization.Options.IConfigPluginOption option)
        {
            var type = view._getDefinition()._type;
            if (view is ICartesianCoordinateSystemView
                && view is IRadialCartesianCoordinateSystemView
                && (type == "CartesianRadial" || type == "CartesianPolygonal"))
            {
                GrapeCity.DataVisualization.Options.IOption arguments;
                if (option != null)
                {
                    arguments = option.arguments;
                }
                else
                {
                    arguments = null;
                }
                var argumentsOption = arguments as GrapeCity.DataVisualization.Options.IRadialCartesianCoordinateSystemLayoutPluginArgumentsOption;
                // Falls back to a default arguments object, so argumentsOption is non-null when
                // radius is read below.
                if (!(argumentsOption is object))
                {
                    var o = arguments;
                    argumentsOption = new GrapeCity.DataVisualization.Options._RadialCartesianCoordinateSystemLayoutPluginArgumentsOption(o?.option(), false);
                }
                return new _EChartRadialCartesianCoordinateSystemViewLayoutPolicy(argumentsOption.radius);
            }
            return null;
        }
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ICoordinateSystemViewLayoutPolicyBuilder" || name == "IPlugin")
                return this;
            return null;
        }
    }
    /// <summary>
    /// Passes the fixed _type constant and the shared mirror polygonal view builder to the base, so
    /// callers choose only the layout definition and alignment.
    /// </summary>
    public class _MirrorPolygonalCartesianCoordinateSystemDefinition : _BaseCoordinateSystemDefinition
    {
        public _MirrorPolygonalCartesianCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, GrapeCity.DataVisualization.Options.HAlign? hAlign, GrapeCity.DataVisualization.Options.VAlign? vAlign) : base(layoutDefinition, _type, hAlign, vAlign, _MirrorPolygonalCartesianCoordinateSystemViewBuilder._viewBuilder)
        {
        }
        /// <summary>
        /// Type string stored on the definition; the radial plugin's exact comparison does not
        /// match it.
        /// </summary>
        public const string _type = "MirrorCartesianPolygonal";
    }
}
