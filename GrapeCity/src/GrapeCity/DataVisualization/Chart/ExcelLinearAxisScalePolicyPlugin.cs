/*
 * Pads an axis's data range and generates evenly spaced ticks across it. `calculateMinMax` widens
 * the raw minimum and maximum, and `calculateTicks` then steps by a given unit between the bounds
 * it receives. `buildAxisScalePolicy` hands out the same instance for linear scales only.
 * `queryInterface` answers for two names itself and passes every other name to the base policy.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

#pragma warning disable 169, 414, 649
#nullable disable

namespace GrapeCity.DataVisualization.Chart
{
    public class ExcelLinearAxisScalePolicyPlugin : _BaseLinearAxisScalePolicy, IAxisScalePolicyBuilder, IQueryInterface, IPlugin
    {
        public static readonly ExcelLinearAxisScalePolicyPlugin defaultPlugin = new ExcelLinearAxisScalePolicyPlugin();
        private string _name;
        private string _type;
        private double _priority;
        public ExcelLinearAxisScalePolicyPlugin()
        {
            this.PluginName = "ExcelLinearScalePolicy";
            this.PluginType = "ScalePolicy";
            this.priority = 0;
        }

        /// <summary>
        /// A null bound counts as 0. In the all-positive case, take min 10 and max 20: the
        /// magnitude is 10, and 60 &gt; 20, so the minimum snaps to 0 and the maximum becomes 20.5.
        /// With min 100 and max 105: the magnitude is 5, and 30 ≤ 105, so the minimum becomes 97.5
        /// and the maximum 105.25.
        /// </summary>
        override public IDataDomain calculateMinMax(double? min, double? max) {
            double dataMin = min == null ? 0 : min.Value;
            double dataMax = max == null ? 0 : max.Value;
            double magnitude = dataMax - dataMin;
            if (dataMax >= 0 && dataMin >= 0) {
                if (magnitude * 6 > dataMax)
                    dataMin = 0;
                else
                    dataMin -= 0.5 * magnitude;
                dataMax += 0.05 * magnitude;
            } else if (dataMax <= 0 && dataMin <= 0) {
                // This mirrors the positive case for all-negative data: the maximum snaps to 0
                // unless the range is narrow relative to how far the data sits below zero.
                if (magnitude * 6 > -dataMin)
                    dataMax = 0;
                else
                    dataMax += 0.5 * magnitude;
                dataMin -= 0.05 * magnitude;
            } else {
                // When the data crosses zero, both ends get 5% of the range and neither snaps to
                // zero.
                dataMax += 0.05 * magnitude;
                dataMin -= 0.05 * magnitude;
            }
            return new _DataDomain(dataMin, dataMax);
        }

        override public List<double> calculateTicks(double? min, double? max, double unit, double precision) {
            var ticks = new List<double>();

            // Null, NaN or equal bounds all produce an empty list.
            if (min == null || max == null) return ticks;

            if (Functions.isNaN(min)) return ticks;

            if (Functions.isNaN(max)) return ticks;

            if (min == max) return ticks;

            double tick = min.Value;

            // `precision` lets a tick that overshoots max by rounding error still count. With min
            // 0, max 1 and unit 0.25, this yields 0, 0.25, 0.5, 0.75 and 1.
            while (tick - max <= precision)
            {
                ticks.push(tick);
                double next = tick + unit;
                // If unit is 0 or too small to change tick in double arithmetic, the loop stops
                // here instead of spinning on the same value.
                if (next == tick) break;
                tick = next;
            }
            return ticks;
        }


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
        /// Any scale type other than `Linear` gets null.
        /// </summary>
        public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, ValueScaleType scaleType)
        {
            if (scaleType == ValueScaleType.Linear)
            {
                return this;
            }
            return null;
        }

        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin")
            {
                return this;
            }
            else if (name == "IAxisScalePolicyBuilder")
            {
                return this;
            }
            else
            {
                return base.queryInterface(name);
            }
        }
    }
}
