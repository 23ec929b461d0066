/*
 * Tooltip info for a data point that forwards everything to its point view. html builds markup
 * from the view's tooltip setting, and queryInterface passes lookups through to the same view.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Chart
{
public class _DataPointTooltipInfo:ITooltipInfo,IQueryInterface
{
readonly IPointView _pointView;
public string html(){return _pointView._createTooltipHtmlContent(_pointView.tooltip);}

public _DataPointTooltipInfo(IPointView pointView){_pointView = pointView;}

public IQueryInterface queryInterface(string name){return _pointView.queryInterface(name);}

}

}
