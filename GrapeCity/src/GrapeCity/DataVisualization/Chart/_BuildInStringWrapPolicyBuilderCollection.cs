/*
 * Keeps one shared collection of string-wrap policy builders, created on first use with an empty
 * list and the plugin type StringWrap. Plugins are turned into builders by a type check.
 * _stringWrapPolicy walks the builders that the base class yields for the given options and
 * plugins, and returns the first non-null policy. If there is none, it falls back to the default
 * word-wrap policy.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInStringWrapPolicyBuilderCollection : _BuildInObjectCollection<IStringWrapPolicyBuilder>
    {
        public const string _pluginType = "StringWrap";

        private static _BuildInStringWrapPolicyBuilderCollection _builtInStringWrapPolicyBuilders;
        /// <summary>
        /// Synchronized, so two threads calling at once cannot both see null and create separate
        /// instances.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInStringWrapPolicyBuilderCollection _buildInStringWrapPolicyBuilders()
        {
            if (_builtInStringWrapPolicyBuilders == null)
            {
                _builtInStringWrapPolicyBuilders = new _BuildInStringWrapPolicyBuilderCollection(new List<IStringWrapPolicyBuilder>(), _pluginType);
            }
            return _builtInStringWrapPolicyBuilders;
        }

        public _BuildInStringWrapPolicyBuilderCollection(List<IStringWrapPolicyBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// A plugin that does not implement IStringWrapPolicyBuilder yields null rather than
        /// throwing.
        /// </summary>
        protected override IStringWrapPolicyBuilder _convert(IPlugin plugin)
        {
            if (plugin is IStringWrapPolicyBuilder)
            {
                return plugin as IStringWrapPolicyBuilder;
            }
            return null;
        }

        /// <summary>
        /// For builders yielding null and then policy P, the loop returns P at the second step. An
        /// empty sequence, or builders that all return null, falls through to the default.
        /// </summary>
        public IStringWrapPolicy _stringWrapPolicy(List<IConfigPluginOption> options = null, PluginCollection pluginCollection = null)
        {
            IStringWrapPolicy stringWrapPolicy = null;
            foreach (var object_ in _objects(options, pluginCollection))
            {
                stringWrapPolicy = object_.item.buildStringWrapPolicy();
                if (stringWrapPolicy != null)
                {
                    return stringWrapPolicy;
                }
            }
            // Reached only when no builder gave a policy, so the default word-wrap policy is
            // returned.
            return stringWrapPolicy != null ? stringWrapPolicy : _DefaultWordWrapPolicy._defaultWordWrapPolicy;
        }
    }
}
