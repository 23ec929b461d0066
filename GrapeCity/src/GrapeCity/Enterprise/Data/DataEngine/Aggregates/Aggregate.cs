using GrapeCity.Data.DataEngine.Functions2;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    /// <summary>
    /// The running state of one aggregate function over the rows seen so far (written from its
    /// callers). VariantData and IntData hold the state in the form the function's
    /// AggregateStrategy gives them; every operation is handed to that strategy.
    /// </summary>
    public struct Aggregate
    {
        public Aggregate(AggregateFunction function, Variant variantData, int intData)
        {
            Function = function;
            VariantData = variantData;
            IntData = intData;
        }

        public AggregateFunction Function { get; }

        public Variant VariantData;

        public int IntData;

        /// <summary>
        /// The state flattened to values, which <see cref="Create(AggregateFunction, Variant[])"/>
        /// turns back into the same aggregate.
        /// </summary>
        public Variant[] State => AggregateStrategy.Get(Function).ToValues(ref this);

        /// <summary>
        /// True when the function takes one value a row (its strategy accumulates single values),
        /// so that values can be fed to it one at a time.
        /// </summary>
        public bool IsSingleArgument => AggregateStrategy.Get(Function) is IAccumulator;

        /// <summary>
        /// An aggregate of the function over no rows.
        /// </summary>
        public static Aggregate Create(AggregateFunction function) => AggregateStrategy.Get(function).CreateEmptyAggregate();

        /// <summary>
        /// The aggregate whose <see cref="State"/> is the given values.
        /// </summary>
        public static Aggregate Create(AggregateFunction function, Variant[] state) => AggregateStrategy.Get(function).CreateAggregate(state);

        /// <summary>
        /// Adds one row whose input is a single value.
        /// </summary>
        public void Accumulate(Variant value)
        {
            var strategy = AggregateStrategy.Get(Function);
            if (strategy is IAccumulator accumulator)
                accumulator.Accumulate(ref this, value);
            else
                strategy.Accumulate(ref this, new[] { value });
        }

        /// <summary>
        /// Adds one row whose input is several values, as for AggregateIf.
        /// </summary>
        public void Accumulate(Variant[] values) => AggregateStrategy.Get(Function).Accumulate(ref this, values);

        /// <summary>
        /// The aggregate over the rows of both this and the other aggregate.
        /// </summary>
        public Aggregate Combine(ref Aggregate other) => AggregateStrategy.Get(Function).Combine(this, ref other);

        public Variant GetValue() => AggregateStrategy.Get(Function).GetValue(ref this);

        public override string ToString() => Function + ": " + GetValue();
    }
}
