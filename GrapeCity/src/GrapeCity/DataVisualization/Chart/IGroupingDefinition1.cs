namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Chart interface, written from its callers.
    /// </summary>
    public interface IGroupingDefinition1
    {
        ISortDefinition _sortDefinition { get; }
        IDataFieldDefinition _groupingFieldDefinition { get; }
        IFilter _filter { get; }
    }
}
