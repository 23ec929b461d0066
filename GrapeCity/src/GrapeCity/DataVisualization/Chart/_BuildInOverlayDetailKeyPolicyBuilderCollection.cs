/*
 * Holds the process-wide collection of overlay detail key policy builders, with plugin type
 * "Compatible", and picks the policy that decides which detail keys an overlay covers.
 * _overlayDetailKey walks the builders in the order _objects yields them for the given plugin
 * options. It falls back to the default builder's policy when none of them produces one.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInOverlayDetailKeyPolicyBuilderCollection : _BuildInObjectCollection<IOverlayDetailKeyPolicyBuilder>
    {
        public const string _pluginType = "Compatible";
        private static _BuildInOverlayDetailKeyPolicyBuilderCollection _BuildInOverlayDetailKeysField;
        /// <summary>
        /// Synchronized runs this lazy creation under a lock, so concurrent first calls get the
        /// same instance; that instance starts with an empty builder list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInOverlayDetailKeyPolicyBuilderCollection _buildInOverlayDetailKeys()
        {
            if (_BuildInOverlayDetailKeysField == null)
            {
                _BuildInOverlayDetailKeysField = new _BuildInOverlayDetailKeyPolicyBuilderCollection(new List<IOverlayDetailKeyPolicyBuilder>(), _pluginType);
            }
            return _BuildInOverlayDetailKeysField;
        }

        public _BuildInOverlayDetailKeyPolicyBuilderCollection(List<IOverlayDetailKeyPolicyBuilder> extractors, string pluginType) : base(extractors, pluginType)
        {
        }

        /// <summary>
        /// A plugin that does not implement IOverlayDetailKeyPolicyBuilder converts to null.
        /// </summary>
        protected override IOverlayDetailKeyPolicyBuilder _convert(IPlugin plugin)
        {
            if (plugin is IOverlayDetailKeyPolicyBuilder)
            {
                return (IOverlayDetailKeyPolicyBuilder)plugin;
            }
            return null;
        }


        public IOverlayDetailKeyPolicy _overlayDetailKey(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            IOverlayDetailKeyPolicy result = null;
            foreach (var item in _objects(pluginOptions, pluginCollection))
            {
                var builder = item.item._buildOverlayDetailKeyPolicy();
                // The first builder that returns a non-null policy wins, and later builders are
                // not asked.
                if (builder != null)
                {
                    result = builder;
                    break;
                }
            }
            if (result != null)
            {
                return result;
            }
            // Reached when no builder produced a policy, including when _objects yields nothing.
            return _DefaultOverlayDetailKeyPolicyBuilder._overlayDetailKeyPolicyBuilder._buildOverlayDetailKeyPolicy();
        }


    }
}
