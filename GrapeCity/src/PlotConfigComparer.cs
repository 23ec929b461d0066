/*
 * Decides whether two plot config options count as equal, optionally requiring equal symbols, then
 * comparing styles with one of two style comparers.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

internal class PlotConfigComparer : IEqualityComparer<IPlotConfigOption>
{
    private readonly bool _compareSymbols;
    private readonly bool _useSymbolStyle;

    public PlotConfigComparer(bool compareSymbols = false, bool useSymbolStyle = true)
    {
        this._compareSymbols = compareSymbols;
        this._useSymbolStyle = useSymbolStyle;
    }

    public bool _equalsWith(IPlotConfigOption a, IPlotConfigOption b)
    {
        // The same reference, including both null, is equal; exactly one null is not.
        if (ReferenceEquals(a, b))
            return true;

        if (a == null || b == null)
            return false;

        if (this._compareSymbols && a.symbols != b.symbols)
            return false;

        // useSymbolStyle selects the symbol style comparer; otherwise the plain style comparer is
        // used.
        if (this._useSymbolStyle)
            return _SymbolDataPointStyleOptionEqualityComparer._symbolDataPointStyleOptionEqualityComparer._equalsWith(a.style, b.style);

        return _StyleDataPointStyleOptionEqualityComparer._styleDataPointStyleOptionEqualityComparer._equalsWith(a.style, b.style);
    }
}
