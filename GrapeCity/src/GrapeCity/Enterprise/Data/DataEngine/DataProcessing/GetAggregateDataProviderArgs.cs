namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    /// <summary>
    /// Names the data set whose aggregate data provider is asked for. Written from its callers.
    /// </summary>
    public sealed class GetAggregateDataProviderArgs
    {
        public GetAggregateDataProviderArgs(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
