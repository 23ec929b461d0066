/*
 * Linear scale policy for X axes; the static constructor creates one shared instance, and the same
 * object also serves as its own policy builder.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _XLinearAxisScalePolicy : _BaseLinearAxisScalePolicy, IAxisScalePolicyBuilder, IQueryInterface
    {
        public static readonly _XLinearAxisScalePolicy _xLinearAxisScalePolicy;
        public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, GrapeCity.DataVisualization.Options.ValueScaleType scaleType)
        {
            // Returns itself only for a linear scale on an X axis; any other scale type or axis
            // type gets null.
            do if (scaleType == GrapeCity.DataVisualization.Options.ValueScaleType.Linear && owner.axisType == GrapeCity.DataVisualization.Options.AxisType.X) { return this; } while (false);

            return null;
        }
        public override IQueryInterface queryInterface(string name)
        {
            // Answers the builder interface name with itself; every other name falls through to
            // the base class lookup.
            if (name == "IAxisScalePolicyBuilder") return this;
            return base.queryInterface(name);
        }

        static _XLinearAxisScalePolicy()
        {
            _xLinearAxisScalePolicy = new _XLinearAxisScalePolicy();
        }

    }
}
