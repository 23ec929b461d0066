/*
 * Builds a point space policy for a plot view: tree map views and pie views of the bar cartesian
 * kind each get a new _BELROVANPointSpacePolicy, while every other view gets null. The plugin
 * option is reduced to point-space-policy arguments before it reaches the policy. If the arguments
 * already have that type they are passed through, otherwise they are wrapped from their option()
 * value. queryInterface hands out this same instance for both the builder and the plugin lookups.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class BELROVANPointSpacePolicyPlugin : IPointSpacePolicyBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; the only state it holds is the fixed name, type and priority set by the
        /// constructor.
        /// </summary>
        public static readonly BELROVANPointSpacePolicyPlugin _defaultPlugin = new BELROVANPointSpacePolicyPlugin();
        public BELROVANPointSpacePolicyPlugin()
        {
            name = "BELROVANPointSpacePolicyPlugin";
            type = "PointSpacePolicy";
            priority = 0;
        }
        public IPointSpacePolicy _buildPointSpacePolicy(IPlotView plotView, GrapeCity.DataVisualization.Options.IConfigPluginOption option)
        {
            // A hierarchical view that is not a tree map returns null here and never reaches the
            // pie check below.
            if (plotView is IHierarchicalPlotView)
            {
                if ((plotView as IHierarchicalPlotView) is ITreeMapPlotView)
                {
                    return new _BELROVANPointSpacePolicy(_getOption(option));
                }
                return null;
            }
            // A bar cartesian view only qualifies when _isPie() reports true; ordinary bar charts
            // fall through to null.
            if (plotView is IBarCartesianPlotView && (plotView as IBarCartesianPlotView)._isPie())
            {
                return new _BELROVANPointSpacePolicy(_getOption(option));
            }
            return null;
        }

        private string _name;

        public string name
        {
            get
            {
                return this._name;
            }
            private set
            {
                this._name = value;
            }
        }

        private string _type;

        public string type
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
            }
        }

        private double _priority;

        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }
        public IQueryInterface queryInterface(string name)
        {
            // Only these two exact names match; any other name, including "IQueryInterface", gives
            // null.
            if (name == "IPointSpacePolicyBuilder" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }
        private GrapeCity.DataVisualization.Options.IPointSpacePolicyPluginArgumentsOption _getOption(GrapeCity.DataVisualization.Options.IConfigPluginOption a)
        {
            // With no option or no arguments the policy is built with a null argument object.
            if (a == null || a.arguments == null)
            {
                return null;
            }
            GrapeCity.DataVisualization.Options.IOption arguments = a.arguments;
            if (arguments is GrapeCity.DataVisualization.Options.IPointSpacePolicyPluginArgumentsOption)
            {
                return arguments as GrapeCity.DataVisualization.Options.IPointSpacePolicyPluginArgumentsOption;
            }
            return new GrapeCity.DataVisualization.Options._PointSpacePolicyPluginArgumentsOption(arguments.option(), false);
        }
    }
}
