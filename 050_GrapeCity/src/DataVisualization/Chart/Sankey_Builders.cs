/*
 * Provides the radial Sankey coordinate system's definition builder and view builder, each reached
 * through a static default instance created once in its static constructor. The plugin, registered
 * with name "SankeyRadial" and type "CoordinateSystem", turns the "SankeyRadial" type string into
 * a definition. The view builder turns any definition implementing
 * ISankeyRadialCoordinateSystemDefinition into a view built on the polar view. Both builders
 * return null for input they do not handle.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyRadialCoordinateSystemPlugin : Object, ICoordinateSystemDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance assigned only by the static constructor below.
        /// </summary>
        public static readonly _SankeyRadialCoordinateSystemPlugin _defaultPlugin;

        private string _name;
        private string _type;
        private double _priority;

        /* constructor */

        public _SankeyRadialCoordinateSystemPlugin()
        {
            name = "SankeyRadial";
            type = "CoordinateSystem";
            priority = 0;
        }

        /// <summary>
        /// Only the exact, case-sensitive string "SankeyRadial" yields a definition. Any other
        /// value returns null, and so does a null type, because a string switch on null falls to
        /// default. The layout and alignment arguments are passed on unchanged.
        /// </summary>
        public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, Options.HAlign? hAlign, Options.VAlign? vAlign)
        {
            switch (type)
            {
                case "SankeyRadial":
                    return new _SankeyRadialCoordinateSystemDefinition(layoutDefinition, type, hAlign, vAlign);
                default:
                    break;
            }
            return null;
        }

        public String name
        {
            get
            {
                return this._name;
            }
            private set
            {
                _name = value;
            }
        }
        public String type
        {
            get
            {
                return this._type;
            }
            private set
            {
                _type = value;
            }
        }
        public Double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                _priority = value;
            }
        }

        /// <summary>
        /// Returns this object for the two interface names it serves as and null for every other
        /// name, including "IQueryInterface" itself.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "ICoordinateSystemDefinitionBuilder":
                    return this;
                default:
                    break;
            }
            return null;
        }

        static _SankeyRadialCoordinateSystemPlugin()
        {
            _defaultPlugin = new _SankeyRadialCoordinateSystemPlugin();
        }
    }
	/// <summary>
	/// Generic over the definition type, so the polar base view keeps the radial Sankey definition
	/// type rather than a general one.
	/// </summary>
	public class _SankeyRadialCoordinateSystemView<TDefinition> : _PolarCoordinateSystemView<TDefinition>, ISankeyRadialCoordinateSystemView, IPolarCoordinateSystemView, ICoordinateSystemView, IView, IQueryInterface, IIdentityView, IDisposable, IModel where TDefinition : ISankeyRadialCoordinateSystemDefinition
    {
        /* constructor */

        public _SankeyRadialCoordinateSystemView(ILayoutView ownerView, TDefinition coordinateSystemDefinition) : base(ownerView, coordinateSystemDefinition)
        {
        }

        /// <summary>
        /// Reads the first plot view of this coordinate system. The as-cast yields null when that
        /// view is not a radial Sankey plot view, so callers must handle null.
        /// </summary>
        public ISankeyRadialPlotView _getSankeyPlotView()
        {
            return ArrayExtension.get<IPlotView>(_getPlotViews(), 0) as ISankeyRadialPlotView;
        }
    }
    public class _SankeyRadialCoordinateSystemViewBuilder : Object, ICoordinateSystemViewBuilder
    {
        public static readonly _SankeyRadialCoordinateSystemViewBuilder _defaultBuilder;

        /// <summary>
        /// Definitions of any other kind return null. The view's type argument is the interface,
        /// not the definition's concrete class.
        /// </summary>
        public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
        {
            if (definition is ISankeyRadialCoordinateSystemDefinition)
            {
                var coordinateSystemDefinition = definition as ISankeyRadialCoordinateSystemDefinition;
                return new _SankeyRadialCoordinateSystemView<ISankeyRadialCoordinateSystemDefinition>(layoutView, coordinateSystemDefinition);
            }
            return null;
        }

        static _SankeyRadialCoordinateSystemViewBuilder()
        {
            _defaultBuilder = new _SankeyRadialCoordinateSystemViewBuilder();
        }
    }
}
