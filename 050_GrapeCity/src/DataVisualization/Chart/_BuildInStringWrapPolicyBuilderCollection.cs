/*
 * Builds the string wrap policy from plugins. One shared collection, tagged with the "StringWrap"
 * plugin type, takes plugins that are IStringWrapPolicyBuilder and asks each in turn for a policy.
 * The first non-null policy wins, and if there is none, the default word wrap policy is used.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;


namespace GrapeCity.DataVisualization.Chart
{
    using Options;

    public class _BuildInStringWrapPolicyBuilderCollection : _BuildInObjectCollection<IStringWrapPolicyBuilder>
    {
        /// <summary>
        /// Created on first use by _buildInStringWrapPolicyBuilders and then reused.
        /// </summary>
        private static _BuildInStringWrapPolicyBuilderCollection _instance;

        public const string _pluginType = "StringWrap";

        /// <summary>
        /// Synchronized, so two threads making the first call at once cannot create two separate
        /// instances.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInStringWrapPolicyBuilderCollection _buildInStringWrapPolicyBuilders()
        {
            if (_instance == null)
            {
                _instance = new _BuildInStringWrapPolicyBuilderCollection(new List<IStringWrapPolicyBuilder>(), _pluginType);
            }
            return _instance;
        }

        public _BuildInStringWrapPolicyBuilderCollection(
            List<IStringWrapPolicyBuilder> objects,
            string type)
            : base(objects, type)
        {
        }

        protected override IStringWrapPolicyBuilder _convert(
            IPlugin plugin)
        {
            // Any plugin of another type turns into null here.
            if(plugin is IStringWrapPolicyBuilder)
            {
                return plugin as IStringWrapPolicyBuilder;
            }
            return null;
        }

        public IStringWrapPolicy _stringWrapPolicy(
            List<IConfigPluginOption> options = null,
            PluginCollection pluginCollection = null)
        {
            IStringWrapPolicy result = null;
            // Order matters: if builder A returns null and builder B returns P, the loop stops at
            // B and returns P, and builders after B are never asked.
            foreach (var builderInfo in _objects(options, pluginCollection))
            {
                var policy = builderInfo.item.buildStringWrapPolicy();
                if (policy != null)
                {
                    result = policy;
                    break;
                }
            }
            // When there are no builders, or every builder returns null, the default policy is
            // returned, so callers never receive null.
            return result ?? _DefaultWordWrapPolicy._defaultWordWrapPolicy;
        }
    }
}
