/*
 * Chooses the hover behaviour policy for a plot. A shared collection of builder plugins under the
 * "HoverBehaviorPolicy" type is asked in order, and the first non-null policy built from the plot
 * definition is used. Unlike the point visibility lookup, this one never returns null: it falls
 * back to one static default policy, which orders views with ViewComparer and turns on reordering
 * of visual views.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInHoverBehaviorPolicyBuilderCollection : _BuildInObjectCollection<IHoverBehaviorPolicyBuilder>
    {
        #region buildins
        #region  singleton
        private static _BuildInHoverBehaviorPolicyBuilderCollection _instance;
        #endregion

        public const string _pluginType = "HoverBehaviorPolicy";

        /// <summary>
        /// Lazy creation is serialized by the lock on the type, so all callers share one
        /// collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInHoverBehaviorPolicyBuilderCollection _defaultBuildInHoverBehaviorPolicyPlugins()
        {
            if (_instance == null)
            {
                _instance = new _BuildInHoverBehaviorPolicyBuilderCollection(new List<IHoverBehaviorPolicyBuilder>(), _pluginType);
            }

            return _instance;
        }

        public _BuildInHoverBehaviorPolicyBuilderCollection(List<IHoverBehaviorPolicyBuilder> objects, string type)
            :
            base(objects, type)
        { }
        #endregion

        #region  override
        protected override IHoverBehaviorPolicyBuilder _convert(IPlugin plugin)
        {
            if (plugin is IHoverBehaviorPolicyBuilder)
            {
                return plugin as IHoverBehaviorPolicyBuilder;
            }
            else
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// The yield order from _objects decides which builder wins; once one builder returns a
        /// policy, the later builders are skipped.
        /// </summary>
        public IHoverBehaviorPolicy _hoverBehaviorPolicy(IPlotDefinition plotDefinition, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            IHoverBehaviorPolicy plugin = null;
            foreach (_BuildInObjectInfo<IHoverBehaviorPolicyBuilder> i in _objects(pluginOptions, pluginCollection))
            {
                plugin = i.item._buildHoverBehaviorPolicy(plotDefinition);
                if (plugin == null)
                {
                    continue;
                }
                else
                {
                    return plugin;
                }
            }
            // Every caller that falls through here gets the same instance. Its properties have
            // private setters, so no caller can change what the others see.
            return _DefaultHoverBehaviorPolicy._defaultPolicy;
        }
    }


    public class _DefaultHoverBehaviorPolicy : IHoverBehaviorPolicy
    {
        public _DefaultHoverBehaviorPolicy()
        {
            _visualViewOrderComparer = new ViewComparer();
            _changeVisualViewOrder = true;
        }


        public IComparer<IView> _visualViewOrderComparer { get; private set; }

        public bool _changeVisualViewOrder { get; private set; }

        public static readonly _DefaultHoverBehaviorPolicy _defaultPolicy;

        /// <summary>
        /// The static constructor builds the shared default once, before the type is first used, so
        /// _defaultPolicy is never null when it is read.
        /// </summary>
        static _DefaultHoverBehaviorPolicy()
        {
            _defaultPolicy = new _DefaultHoverBehaviorPolicy();
        }
    }
}
