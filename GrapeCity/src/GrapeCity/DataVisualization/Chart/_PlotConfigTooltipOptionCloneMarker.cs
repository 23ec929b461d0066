using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Clones a plot-config tooltip option into a new _PlotConfigTooltipOption. scope and template
    /// are assigned directly, and style and text style are cloned through their shared makers, with
    /// null values kept as null.
    /// </summary>
    public class _PlotConfigTooltipOptionCloneMarker : ICloneMaker<IPlotConfigTooltipOption>
    {
        public static readonly _PlotConfigTooltipOptionCloneMarker _plotConfigTooltipOptionCloneMarker = new _PlotConfigTooltipOptionCloneMarker();
        public IPlotConfigTooltipOption _cloneOf(IPlotConfigTooltipOption other)
        {
            var o = new _PlotConfigTooltipOption();
            // Unlike the data-label maker, the values here are set by plain property assignment
            // rather than through _set* methods.
            o._setOption(other.option());
            o.scope = other.scope;
            o.template = other.template;
            o.style = other.style != null ? _StyleOptionCloneMaker._styleOptionCloneMaker._cloneOf(other.style) : null;
            o.textStyle = other.textStyle != null ? _TextStyleOptionCloneMarker._textStyleOptionCloneMarker._cloneOf(other.textStyle) : null;

            return o;
        }
    }
}
