/*
 * Supplies the ordinal scale policy through a shared static instance that acts as its own builder.
 * It hands itself out only for the Ordinal scale type, and it adds its builder interface name to
 * the base interface lookup.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OrdinalAxisScalePolicy : _BaseOrdinalAxisScalePolicy, IAxisScalePolicyBuilder
    {
        /// <summary>
        /// One shared instance serves every caller, because the policy keeps no per-axis state.
        /// </summary>
        public static readonly _OrdinalAxisScalePolicy _ordinalAxisScalePolicy = new _OrdinalAxisScalePolicy();
        public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, ValueScaleType scaleType)
        {
            // Only the Ordinal scale type gets this policy, and every other type gets null.
            switch (scaleType)
            {
                case ValueScaleType.Ordinal:
                    return this;
            }
            return null;
        }
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IAxisScalePolicyBuilder":
                    return this;
            }
            // Names other than the builder interface fall back to the base lookup, so
            // IOrdinalAxisScalePolicy still resolves to this object.
            return base.queryInterface(name);
        }
    }
}
