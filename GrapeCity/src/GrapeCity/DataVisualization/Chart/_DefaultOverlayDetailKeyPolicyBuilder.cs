/*
 * Supplies the fallback overlay detail key policy, where the builder and the policy are the same
 * singleton. A detail value matches when its key equals any configured key.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultOverlayDetailKeyPolicyBuilder : IOverlayDetailKeyPolicyBuilder, IOverlayDetailKeyPolicy
    {

        public static readonly _DefaultOverlayDetailKeyPolicyBuilder _overlayDetailKeyPolicyBuilder = new _DefaultOverlayDetailKeyPolicyBuilder();


        public IOverlayDetailKeyPolicy _buildOverlayDetailKeyPolicy()
        {
            return this;
        }

        /// <summary>
        /// The order of checks matters: a null collection means no key filter and returns true even
        /// for a null detailValue, while an empty collection matches nothing and returns false.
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
                // Keys are compared with _OptionUtility._isDataEqualsConfigData, not by reference
                // or Equals.
                if (_OptionUtility._isDataEqualsConfigData(detailValue._key(), configData))
                {
                    return true;
                }
            }
            return false;
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayDetailKeyPolicyBuilder")
            {
                return this;
            }
            if (name == "IOverlayDetailKeyPolicy")
            {
                return this;
            }
            return null;
        }
    }
}
