/*
 * A drawn series that reports its rectangle, plot view, point views, series style and detail
 * value, and that is laid out into a rectangle using a renderer and a render context. Its filtered
 * state is read through the _isFiltered method, while the legend filter is a separate settable
 * property beside the color.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISeriesView : IView, IQueryInterface, IHoverView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel,IModel
    {
        IRectangle _rectangle();

        IPlotView _getPlotView();

        bool _isFiltered();

        void _layout(IRender render, IRectangle rectangle, IRenderContext context);

        List<IPointView> _getPointViews();

        IColor color
        {
            get;set;
        }

        bool _legendFiltered
        {
            get;set;
        }

        ISeriesStyleOption _getSeriesStyle();

        IDetailValue _getDetailValue();
    }
}
