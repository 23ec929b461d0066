/*
 * Supplies the "Compatible" overlay detail key policy as a plugin, with one instance serving as
 * builder, policy and plugin at once: _buildOverlayDetailKeyPolicy and queryInterface both hand
 * back this same object. The policy decides whether a detail value's key appears in a configured
 * key list.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class CompatibleOverlayDetailKeyPlugin : IOverlayDetailKeyPolicyBuilder, IQueryInterface, IOverlayDetailKeyPolicy, IPlugin
    {
        public CompatibleOverlayDetailKeyPlugin()
        {
            PluginName = "OverlayDetailKey";
            PluginType = "Compatible";
            priority = 0;
        }

        public IOverlayDetailKeyPolicy _buildOverlayDetailKeyPolicy()
        {
            return this;
        }

        /// <summary>
        /// A null list matches every detail value, but a null detail value matches nothing once a
        /// list is given. Each entry is tried in order against three rules, and the first hit
        /// returns true; an empty list returns false.
        /// </summary>
        public bool _containsDetailKey(List<DataValueType> detailKeyCollection, IDetailValue detailValue)
        {
            if (detailKeyCollection == null)
            {
                return true;
            }
            if (detailValue == null)
            {
                return false;
            }
            foreach (var configData in detailKeyCollection)
            {
                if (_OptionUtility._isDataEqualsConfigData(detailValue._key(), configData))
                {
                    return true;
                }
                var key = detailValue._key();
                // A null config entry also matches a key that is the text "null".
                if (configData == null && key == "null")
                {
                    return true;
                }
                else if (key != null && _Util.sameValue(configData, key + ""))
                {
                    return true;
                }
            }
            return false;
        }

        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IOverlayDetailKeyPolicyBuilder":
                    return this;
                case "IPlugin":
                    return this;
                case "IOverlayDetailKeyPolicy":
                    return this;
                default:
                    return null;
            }
        }
    }
}
