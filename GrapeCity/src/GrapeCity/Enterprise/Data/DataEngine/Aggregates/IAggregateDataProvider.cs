namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    /// <summary>
    /// Tells which aggregate function a field of a scope stands for, so that an expression that
    /// only names the field can be read as that aggregate. Written from its implementers and
    /// callers.
    /// </summary>
    public interface IAggregateDataProvider
    {
        AggregateFunction GetAggregateFunction(string fieldName);
    }
}
