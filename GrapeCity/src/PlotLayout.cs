using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

/// <summary>
/// Pairs a layout encoding with the list of plot options laid out under it; the encoding can be
/// replaced later, but the list reference is fixed at construction.
/// </summary>
internal class PlotLayout
{
    public PlotLayout(ILayoutEncodingOption barEncodingOption, List<IPlotOption> plotOptions)
    {
        this.LayoutEncoding = barEncodingOption;
        this.PlotOptions = plotOptions;
    }
    public ILayoutEncodingOption LayoutEncoding { get; set; }
    public List<IPlotOption> PlotOptions { get; private set; }
}
/// <summary>
/// Bundles the value encoding, single data-field detail encoding, series views and group view that
/// together describe one Cartesian chart.
/// </summary>
internal class CartesianChartDefinition
{
    public CartesianChartDefinition(IValueEncodingDefinition textEncoding, ISingleDataFieldDetailEncodingDefinition detailEncoding, List<ICartesianSeriesView> seriesViews, ICartesianGroupView groupView)
    {
        this.ValueEncoding = textEncoding;
        this.DataFieldEncoding = detailEncoding;
        this.SeriesViews = seriesViews;
        this.GroupView = groupView;
    }
    public IValueEncodingDefinition ValueEncoding { get; set; }
    public ISingleDataFieldDetailEncodingDefinition DataFieldEncoding { get; set; }
    public List<ICartesianSeriesView> SeriesViews { get; set; }
    public ICartesianGroupView GroupView { get; set; }
}
/// <summary>
/// Gathers several data slices under one key and merges them into a single slice on demand.
/// </summary>
internal class DataSliceGroup<T0>
{
    /// <summary>
    /// Never empty, because the constructor seeds it with the first slice and AddSlice only
    /// appends.
    /// </summary>
    private List<IDataSlices> dataSlices;
    public DataSliceGroup(T0 dataSource, IDataSlices dataSlice)
    {
        this.Key = dataSource;
        dataSlices = new List<IDataSlices> { dataSlice };
    }
    public T0 Key { get; private set; }
    /// <summary>
    /// Concatenates the indexes of every slice in the order the slices were added, keeping
    /// duplicates, and pairs them with the first slice's data source. For example, slices holding
    /// [0, 2] and [5] give one slice with [0, 2, 5].
    /// </summary>
    public IDataSlices BuildDataSlices()
    {
        SliceIndexCollector __global;
        __global = new SliceIndexCollector();
        // The list must exist before the forEach, because CollectIndexes appends to it without
        // checking.
        __global.allIndexes = new List<int>();
        dataSlices.forEach(__global.CollectIndexes);
        // Index 0 is always present because of the constructor, so this lookup does not fail; the
        // data sources of later slices are not used.
        return new _DataSlices(dataSlices.get(0)._dataSource, __global.allIndexes);
    }
    public void AddSlice(IDataSlices dataSlice)
    {
        dataSlices.push(dataSlice);
    }
    /// <summary>
    /// Holds the running index list so that CollectIndexes can be passed to forEach as a method
    /// reference.
    /// </summary>
    private sealed class SliceIndexCollector
    {
        public List<int> allIndexes;
        public SliceIndexCollector()
        {
        }
        internal void CollectIndexes(IDataSlices v)
        {
            allIndexes.push(v._indexes.toArray());
        }
    }
}
/// <summary>
/// Treats two solid CSS colours as equal when they share a type and color string; one shared
/// Instance is created in the static constructor.
/// </summary>
internal class CssColorOptionComparer : GrapeCity.DataVisualization.Chart.IEqualityComparer<ICssColorOption>
{
    public static readonly CssColorOptionComparer Instance;
    public bool _equalsWith(ICssColorOption x, ICssColorOption y)
    {
        // The same reference, including both null, is equal at once; after the next check, neither
        // value is null.
        if (x == y)
        {
            return true;
        }
        if (x == null || y == null)
        {
            return false;
        }
        if (x.type != y.type)
        {
            return false;
        }
        // The string comparison runs only after the cheaper type check has passed.
        return _StringEqualityComparer._stringEqualityComparer._equalsWith(x.color, y.color);
    }
    static CssColorOptionComparer()
    {
        CssColorOptionComparer.Instance = new CssColorOptionComparer();
    }
}
/// <summary>
/// Gradients match only if type, angle and color stops all match, and checking stops at the first
/// difference.
/// </summary>
internal class LinearGradientOptionComparer : GrapeCity.DataVisualization.Chart.IEqualityComparer<ILinearGradientOption>
{
    public static readonly LinearGradientOptionComparer Instance;
    public bool _equalsWith(ILinearGradientOption x, ILinearGradientOption y)
    {
        if (x == y)
        {
            return true;
        }
        if (x == null || y == null)
        {
            return false;
        }
        if (x.type != y.type)
        {
            return false;
        }
        if (
            !_NumberEqualityComparer.
                _numberEqualityComparer._equalsWith(
                    x.angle,
                    y.angle
                )
        )
        {
            return false;
        }
        // Color stops are compared as whole arrays, so stop order and count both matter.
        return ColorStopComparer
            .ColorStopArrayComparer._equalsWith(
                x.colorStops,
                y.colorStops
            );
    }
    static LinearGradientOptionComparer()
    {
        LinearGradientOptionComparer.Instance = new LinearGradientOptionComparer();
    }
}
/// <summary>
/// Radial gradients also compare the extent keyword and the gradient positions before the color
/// stops.
/// </summary>
internal class RadialGradientOptionComparer : GrapeCity.DataVisualization.Chart.IEqualityComparer<IRadialGradientOption>
{
    public static readonly RadialGradientOptionComparer Instance;
    public bool _equalsWith(IRadialGradientOption x, IRadialGradientOption y)
    {
        if (x == y)
        {
            return true;
        }
        if (x == null || y == null)
        {
            return false;
        }
        if (x.type != y.type)
        {
            return false;
        }
        if (x.extentKeyword != y.extentKeyword)
        {
            return false;
        }
        // Positions are compared with the array comparer, so positions that differ in length or
        // order are unequal.
        if (
            !GradientPositionComparer.
                GradientPositionArrayComparer._equalsWith(
                    x.position,
                    y.position
                )
        )
        {
            return false;
        }
        return ColorStopComparer
            .ColorStopArrayComparer
            ._equalsWith(x.colorStops, y.colorStops);
    }
    static RadialGradientOptionComparer()
    {
        RadialGradientOptionComparer.Instance = new RadialGradientOptionComparer();
    }
}
/// <summary>
/// Pattern fills match when type, fill color and the styled paths of the pattern all match.
/// </summary>
internal class PatternOptionComparer : GrapeCity.DataVisualization.Chart.IEqualityComparer<IPatternOption>
{
    public static readonly PatternOptionComparer Instance;
    public bool _equalsWith(IPatternOption x, IPatternOption y)
    {
        if (x == y)
        {
            return true;
        }
        if (x == null || y == null)
        {
            return false;
        }
        if (x.type != y.type)
        {
            return false;
        }
        // The color is compared through the general color-option comparer, so it may itself be a
        // solid colour, a gradient or another color option.
        if (
                !
                    _ColorOptionEqualityComparer.
                    _colorOptionEqualityComparer.
                    _equalsWith(
                        x.color,
                        y.color
                    )
            )
        {
            return false;
        }
        // The pattern is compared as an array of styled paths, element by element.
        return PathWithStyleComparer.PathWithStyleArrayComparer._equalsWith(x.pattern, y.pattern);
    }
    static PatternOptionComparer()
    {
        PatternOptionComparer.Instance = new PatternOptionComparer();
    }
}
