/*
 * Relates a gradient legend's value span to the average side extent of its end ticks, plus a
 * constant.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

internal class GradientLegendMetrics
{
    const double _size = 2.5;

    private readonly _GradientLegendTick _start;
    private readonly _GradientLegendTick _end;

    public GradientLegendMetrics(_GradientLegendTick start, _GradientLegendTick end)
    {
        _start = start;
        _end = end;
    }

    public double ValueRange()
    {
        return _end.value - _start.value;
    }

    public double AverageExtent()
    {
        return (this._end._sumSide() + this._start._sumSide()) / 2 + _size;
    }

    /// <summary>
    /// For example, values 0 and 10 with side sums 4 and 6 give 10 / ((4 + 6) / 2 + 2.5) = 10 / 7.5
    /// ≈ 1.33.
    /// </summary>
    public double RangeToExtentRatio()
    {
        return this.ValueRange() / this.AverageExtent();
    }
}
