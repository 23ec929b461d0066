/*
 * Supplies the time-axis policy as one shared instance that is also its own builder. It returns
 * itself only for the Date scale type and null otherwise, and it answers interface queries for the
 * builder role.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TimeAxisScalePolicy : _BaseTimeAxisScalePolicy, IAxisScalePolicyBuilder
    {
        public static readonly _TimeAxisScalePolicy _timeAxisScalePolicy = new _TimeAxisScalePolicy();

        public IAxisScalePolicy buildAxisScalePolicy(
          IAxisModel owner,
          ValueScaleType scaleType)
        {
            if (scaleType == ValueScaleType.Date)
                return (IAxisScalePolicy)this;
            return (IAxisScalePolicy)null;
        }

        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IAxisScalePolicyBuilder")
                return (IQueryInterface)this;
            return base.queryInterface(name);
        }
    }
}
