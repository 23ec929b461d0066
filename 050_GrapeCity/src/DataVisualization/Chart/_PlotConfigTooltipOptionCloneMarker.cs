/*
 * Clones tooltip options into a new _PlotConfigTooltipOption that gets the source's option()
 * value. Scope and template are assigned directly, while style and text style are cloned through
 * their clone makers; a null one stays null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _PlotConfigTooltipOptionCloneMarker : ICloneMaker<IPlotConfigTooltipOption>
	{
		public static readonly _PlotConfigTooltipOptionCloneMarker _plotConfigTooltipOptionCloneMarker = new _PlotConfigTooltipOptionCloneMarker();

		public IPlotConfigTooltipOption _cloneOf(IPlotConfigTooltipOption other)
		{
			var ret = new _PlotConfigTooltipOption(null, false);
			ret._setOption(other.option());
			ret.scope = other.scope;
			ret.template = other.template;
			ret.style = other.style == null ? null : _StyleOptionCloneMaker._styleOptionCloneMaker._cloneOf(other.style);
			ret.textStyle = other.textStyle == null ? null : _TextStyleOptionCloneMarker._textStyleOptionCloneMarker._cloneOf(other.textStyle);
			return ret;
		}
	}
}
