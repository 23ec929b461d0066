/*
 * Builds a point space policy only for tree map plot views and for bar cartesian plot views that
 * report pie mode, and returns null for every other view so the caller gets no policy. The policy
 * takes its arguments from the plugin configuration. Those arguments are passed through when they
 * already have the point space arguments type, and are wrapped otherwise. A single shared instance
 * is created in the static constructor. queryInterface exposes that instance under two interface
 * names.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class BELROVANPointSpacePolicyPlugin : IPointSpacePolicyBuilder, IQueryInterface, IPlugin
    {
        public static readonly BELROVANPointSpacePolicyPlugin _defaultPlugin;
        static BELROVANPointSpacePolicyPlugin()
        {
            _defaultPlugin = new BELROVANPointSpacePolicyPlugin();
        }
        public BELROVANPointSpacePolicyPlugin()
        {
            PluginName = "BELROVANPointSpacePolicyPlugin";
            PluginType = "PointSpacePolicy";
            priority = 0;
        }

        public IPointSpacePolicy _buildPointSpacePolicy(IPlotView plotView, IConfigPluginOption option)
        {
            // A hierarchical view that is not a tree map returns null here and never reaches the
            // bar check below.
            if (plotView is IHierarchicalPlotView)
            {
                var plotView_ = plotView as IHierarchicalPlotView;

                if (plotView_ is ITreeMapPlotView)
                {
                    return new _BELROVANPointSpacePolicy(this._createArguments(option));
                }
                return null;
            }
            if (plotView is IBarCartesianPlotView)
            {
                // A bar cartesian view that is not a pie falls through to the final null.
                if ((plotView as IBarCartesianPlotView)._isPie())
                {
                    return new _BELROVANPointSpacePolicy(this._createArguments(option));
                }
            }
            return null;
        }
        private string _pluginName;
        public string PluginName
        {
            get
            {
                return this._pluginName;
            }
            private set
            {
                this._pluginName = value;
            }
        }
        private string _pluginType;
        public string PluginType
        {
            get
            {
                return this._pluginType;
            }
            private set
            {
                this._pluginType = value;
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
        /// <summary>
        /// Gives back this instance for "IPlugin" and "IPointSpacePolicyBuilder". Any other name,
        /// including null, matches no case and gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IPointSpacePolicyBuilder":
                    return this;
            }
            return null;
        }

        /// <summary>
        /// The null-conditional access makes a missing option and a missing arguments value both
        /// end in null, so the policy is then built with null arguments.
        /// </summary>
        private IPointSpacePolicyPluginArgumentsOption _createArguments(IConfigPluginOption option)
        {
            IOption argumentsOption = (option?.arguments);
            if (argumentsOption != null)
            {
                switch (argumentsOption)
                {
                    case IPointSpacePolicyPluginArgumentsOption pointSpaceArguments:
                        return pointSpaceArguments;
                    default:
                        // Arguments of any other option kind are wrapped from their raw option()
                        // value, with the false flag passed as given.
                        return new _PointSpacePolicyPluginArgumentsOption((argumentsOption.option()), false);
                }
            }
            else
            {
                return null;
            }
        }
    }
}
