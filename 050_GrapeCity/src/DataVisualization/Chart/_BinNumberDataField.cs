/*
 * Wraps a number field with a bin transform option and turns a numeric range into a list of bin
 * boundaries. The wrapper takes its output name from option.outputAs, has type Object and shares
 * the wrapped field's data source. toSteps either cleans the option's explicit steps into an
 * ascending list bounded by the range, or hands the range to _NumberTicksGenerator. equalsWith
 * needs the base fields to match and the wrapped fields to match.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BinNumberDataField: _BaseDataField, IBinDataField
    {
        private readonly INumberDataField _field;

        /// <summary>
        /// Binning option
        /// </summary>
        public IBinTransformOption _option()
        {
            return this._binOption;
        }

        /// <summary>
        /// Datafield onto which this transform is applied
        /// </summary>
        public IDataField originalField()
        {
            return this._field;
        }

        private readonly IBinTransformOption _binOption;

        public _BinNumberDataField(IBinTransformOption option,INumberDataField field):base(option.outputAs,DataType.Object,field._dataSource)
        {
            if (field == null)
                throw new OptionError(ErrorCode.UnexpectedNullValue);
            this._binOption = option;
            this._field = field;
        }

        /// <summary>
        /// It calculates steps of this field base on option and range of field
        /// </summary>
        public List<double> toSteps(double minimum,double maximum)
        {
            // A missing bin option returns an empty list rather than throwing.
            var bin = this._option().bin;
            if (bin != null)
            {
                var binSteps = bin.steps;
                // A non-empty steps list wins; otherwise the range is split by generated ticks.
                if (binSteps != null && TypeScript.Array.isArray(binSteps) && binSteps.Count > 0)
                    return this._generateTicks(minimum, maximum, binSteps);
                return this._generateTicks(minimum, maximum);
            }
            return new List<double>();
        }

        private List<double> _generateTicks(double minimum, double maximum, List<double> values)
        {
            var steps = new List<double>();
            var sorted = new List<double>().concat(values);
            // The list is sorted ascending so that each kept value can be checked against the last
            // one only.
            sorted.sort((first, second) => first > second ? 1 : (first < second ? -1 : 0));

            double last = minimum;
            steps.push(last);
            //keep only values greater than the previous step
            foreach (var value in sorted)
            {
                // Only strictly larger values are kept. For example, min 0, max 10, values
                // [12,3,3] sorts to [3,3,12] and gives [0,3,12]; 10 is not added because 12 is not
                // below it.
                if (value > last)
                {
                    steps.push(value);
                    last = value;
                }
            }
            //close the range with the maximum when it lies beyond the last step
            if (last < maximum)
                steps.push(maximum);
            return steps;
        }

        private List<double> _generateTicks(double minimum, double maximum, double tickCount = 4)
        {
            var generator = new _NumberTicksGenerator(minimum, maximum, tickCount);
            return generator._ticks();
        }

        public override bool equalsWith(IDataField field)
        {
            if (!base.equalsWith(field))
                return false;
            // Any other field type is unequal, even if the base comparison passed.
            if (field is _BinNumberDataField d)
                return this.originalField().equalsWith(d.originalField());
            return false;
        }
    }
}
