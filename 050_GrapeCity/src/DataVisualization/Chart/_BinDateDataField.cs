/*
 * Wraps a date field with a bin transform option so that a numeric range can be cut into bin
 * boundaries. The wrapper takes its output name from option.outputAs, has type Object and uses the
 * wrapped field's data source. toSteps uses the option's explicit step values when there are any,
 * and otherwise generated ticks. equalsWith checks both the base field data and the wrapped field.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BinDateDataField: _BaseDataField, IBinDataField
    {
        private readonly IDateDataField _field;

        /// <summary>
        /// Binnings option
        /// </summary>
        public IBinTransformOption _option()
        {
            return this._binOption;
        }

        /// <summary>
        /// Datafield onto which binning is applied
        /// </summary>
        public IDataField originalField()
        {
            return this._field;
        }

        private readonly IBinTransformOption _binOption;

        public _BinDateDataField(IBinTransformOption option,IDateDataField field):base(option.outputAs,DataType.Object,field._dataSource)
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
            // A missing bin option yields an empty list, so no boundaries are produced.
            var bin = this._option().bin;
            if (bin != null)
            {
                var binSteps = bin.steps;
                // An empty steps list falls through to generated ticks instead of giving a
                // single-step result.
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
            // The comparer orders values ascending, and the loop below relies on that order.
            sorted.sort((first, second) => first > second ? 1 : (first < second ? -1 : 0));

            double last = minimum;
            // minimum is always the first boundary, even when every given value lies below it.
            steps.push(last);
            //keep only values greater than the previous step
            foreach (var value in sorted)
            {
                // Values at or below the last kept step are dropped, which removes duplicates and
                // out-of-range values. For example, min 0, max 10, values [5,2,2,-1] gives
                // [0,2,5,10].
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
            // With no count given, 4 is passed to the generator as tickCount.
            var generator = new _NumberTicksGenerator(minimum, maximum, tickCount);
            return generator._ticks();
        }

        public override bool equalsWith(IDataField field)
        {
            if (!base.equalsWith(field))
                return false;
            // Two wrappers are equal only if their wrapped fields are also equal.
            if (field is _BinDateDataField d)
                return this.originalField().equalsWith(d.originalField());
            return false;
        }
    }
}
