/*
 * Chooses the spacing between major ticks on an ordinal axis so that the number of ticks stays
 * near a configured maximum, and offers itself as a scale-policy plugin. The builder hands back
 * this same instance only for ordinal scales, and the shared default instance built in the static
 * constructor uses a cap of 40.
 */
using System.Numerics;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class AutoOrdinalAxisScalePolicyPlugin : _BaseOrdinalAxisScalePolicy , IAxisScalePolicyBuilder, IQueryInterface, IPlugin
    {
        private readonly double _maxTickNumber;
        public static readonly AutoOrdinalAxisScalePolicyPlugin defaultPlugin;

        public AutoOrdinalAxisScalePolicyPlugin(double maxTickNumber)
        {
            name = "AutoOrdinalAxisScalePolicy";
            type = "ScalePolicy";
            priority = 0;
            _maxTickNumber = maxTickNumber;
        }

        /// <summary>
        /// Positions are counted inclusively (max - min + 1). When that count exceeds a positive
        /// cap, the unit is the floored quotient, never below 1. For example, min 0, max 99 and cap
        /// 40 give range 100, and 100 / 40 = 2.5 floors to a unit of 2. A cap of zero or less
        /// leaves the unit at 1.
        /// </summary>
        public override double calculateMajorUnit(double min, double max)
        {
            var majorUnit = 1d;
            var range = max - min + 1;
            if (range > _maxTickNumber && _maxTickNumber > 0)
            {
                majorUnit = Math.max(1d, Math.floor(range / _maxTickNumber));
            }
            return majorUnit;
        }
        private string _name;
        public string name
        {
            get
            {
                return _name;
            }
            private set
            {
                _name = value;
            }
        }
        private string _type;
        public string type
        {
            get
            {
                return _type;
            }
            private set
            {
                _type = value;
            }
        }
        private double _priority;
        public double priority
        {
            get
            {
                return _priority;
            }
            private set
            {
                _priority = value;
            }
        }
        /// <summary>
        /// Any scale type other than Ordinal gets null from this builder.
        /// </summary>
        public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, ValueScaleType scaleType)
        {
            if (scaleType == ValueScaleType.Ordinal)
            {
            return this;
            }
            return null;
        }
        /// <summary>
        /// Names not handled here fall through to the base policy's lookup.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IAxisScalePolicyBuilder":
                    return this;
                default:
                    return base.queryInterface(name);
            }
        }
        static AutoOrdinalAxisScalePolicyPlugin()
        {
            defaultPlugin = new AutoOrdinalAxisScalePolicyPlugin(40d);
        }
    }
}
