/*
 * Supplies the scale policy for ordinal (category) axes and picks a major tick step so that
 * roughly no more than a set number of categories get ticks. The class is its own builder:
 * buildAxisScalePolicy hands back this same instance for ordinal scales, and queryInterface
 * exposes it as builder and plugin. It registers as a "ScalePolicy" plugin with priority 0.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class AutoOrdinalAxisScalePolicyPlugin
    : _BaseOrdinalAxisScalePolicy,
        IAxisScalePolicyBuilder,
        IQueryInterface,
        IPlugin
    {
        /// <summary>
        /// Shared instance that caps ticks at about 40 categories.
        /// </summary>
        public static readonly AutoOrdinalAxisScalePolicyPlugin defaultPlugin = new AutoOrdinalAxisScalePolicyPlugin(40);

        private readonly double _maxTickNumber;

        public AutoOrdinalAxisScalePolicyPlugin(double maxTickNumber)
        {
            this.PluginName = "AutoOrdinalAxisScalePolicy";
            this.PluginType = "ScalePolicy";
            this.priority = 0;
            this._maxTickNumber = maxTickNumber;
        }

        public override double calculateMajorUnit(double min, double max)
        {
            double unit = 1;
            // Counts categories inclusively, so min 0 and max 99 give a range of 100.
            double range = max - min + 1;

            // A limit of zero or less turns the widening off. A range at or under the limit also
            // keeps a step of 1, so every category gets a tick.
            if (range > _maxTickNumber && _maxTickNumber > 0)
            {
                // With range 100 and limit 40, 100 / 40 = 2.5 floors to 2, so every second
                // category is ticked. Math.Max keeps the step from dropping below 1.
                unit = Math.Max(1, Math.floor(range / _maxTickNumber));
            }

            return unit;
        }

        private string _name;
        public string PluginName
        {
            get
            {
                return this._name;
            }
            private set
            {
                this._name = value;
            }
        }

        private string _type;
        public string PluginType
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
            }
        }

        private double _priority;
        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }

        /// <summary>
        /// Only ordinal scales get a policy from this builder. Every other scale type gets null.
        /// </summary>
        public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, ValueScaleType scaleType)
        {
            switch (scaleType)
            {
                case ValueScaleType.Ordinal:
                    return this;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Handles the builder and plugin names itself and passes every other name to the base
        /// policy.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IAxisScalePolicyBuilder":
                case "IPlugin":
                    return this;
            }

            return base.queryInterface(name);
        }
    }
}
