namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Itemized legend model whose items each cover a numeric range of the encoded value; the
    /// range legend initializer builds its items and maps the data points to them.
    /// </summary>
    public class _RangeDataPointItemizedLegendDataModel : _DataPointItemizedLegendDataModel
    {
        public _RangeDataPointItemizedLegendDataModel(ILegendDefinition encodingDefinition, GrapeCity.DataVisualization.Options.ILegendOption legendOption, ILegendAdopter adopter = null)
            : base(encodingDefinition, legendOption, adopter)
        {
        }
    }
}
