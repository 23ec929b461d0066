/*
 * Tests whether a detail value's key appears in a list of configured data values. As a builder,
 * this class returns itself as the policy. queryInterface also returns this same instance for the
 * plugin, policy and builder interface names, so one object fills all three roles.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class CompatibleOverlayDetailKeyPlugin : IOverlayDetailKeyPolicyBuilder, IQueryInterface, IOverlayDetailKeyPolicy, IPlugin
    {
        public CompatibleOverlayDetailKeyPlugin()
        {
            this.name = "OverlayDetailKey";
            this.type = "Compatible";
            this.priority = 0;
        }
        public IOverlayDetailKeyPolicy _buildOverlayDetailKeyPolicy()
        {
            return this;
        }

        /// <summary>
        /// A null list matches everything, even a null detail value. Otherwise a null detail value
        /// matches nothing. Each entry is tried with up to three tests in turn, and the first match
        /// returns true.
        /// </summary>
        public bool _containsDetailKey(List<DataValueType> detailKeyCollection, IDetailValue detailValue)
        {
            //match DetailValue.Key void to any Null DetailKeyCollection
            if (detailKeyCollection == null)
            {
                return true;
            }

            if (detailValue == null)
            {
                return false;
            }

            foreach (var configDataValue in detailKeyCollection)
            {
                if (_OptionUtility._isDataEqualsConfigData(detailValue._key(), configDataValue))
                {
                    return true;
                }

                var dataValue = detailValue._key();

                // A null configured entry matches a key that equals the text "null".
                if (configDataValue == null && dataValue == "null")
                {
                    return true;
                }

                // As a last test, the entry is compared with the key turned into a string by
                // concatenation. Null keys skip this test.
                if (dataValue != null && _Util.sameValue(configDataValue, dataValue + ""))
                {
                    return true;
                }
            }

            return false;
        }
        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// Any other interface name returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IOverlayDetailKeyPolicy":
                case "IOverlayDetailKeyPolicyBuilder":
                    return this;
            }
            return null;
        }
    }
}
