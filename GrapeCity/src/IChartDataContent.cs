/*
 * Exposes an untyped Data object that chart content makes available to readers.
 */
using GrapeCity.DataVisualization.Chart;

public interface IChartDataContent
{
    object Data { get; }
}
