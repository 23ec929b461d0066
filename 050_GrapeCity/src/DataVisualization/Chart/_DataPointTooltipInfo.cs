/*
 * Wraps a point view as tooltip info: the HTML comes from the view's own tooltip-content builder
 * fed with that view's tooltip, and interface queries go to the same view.
 */
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataPointTooltipInfo : ITooltipInfo, IQueryInterface
    {
        public string html()
        {
            return _pointView._createTooltipHtmlContent(_pointView.tooltip);
        }

        private readonly IPointView _pointView;

        public _DataPointTooltipInfo(IPointView pointView)
        {
            _pointView = pointView;
        }

        public IQueryInterface queryInterface(string name)
        {
            return _pointView.queryInterface(name);
        }
    }
}
