namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    /// <summary>
    /// The aggregate functions of the data engine (written from its callers). Empty, also named
    /// None and NoAggregate, is the default value and stands for "not an aggregate"; the names that
    /// <see cref="AggregateFunctions"/> parses are listed in its All array.
    /// </summary>
    public enum AggregateFunction
    {
        Empty,
        None = Empty,
        NoAggregate = Empty,
        Sum,
        Avg,
        Max,
        Min,
        Count,
        CountDistinct,
        CountRows,
        StDev,
        StDevP,
        Var,
        VarP,
        First,
        Last,
        Aggregate,
        Median,
        Mode,
        DistinctSum,
        AggregateIf,
        ToArray,
        Unknown,
        Previous,
        RunningValue,
        RunningValueInternal,
        RunningValueExpr,
        RunningValueField,
        RowNumber,
        InScopeCulmative
    }
}
