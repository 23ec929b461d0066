/*
 * A series view model exposing its raw items as objects, a style option, and settable color,
 * selected and hover values. It also keeps a full list of point models and a separate
 * visiblePoints list with the same element type.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISeriesModel : IViewModel, IModel, IQueryInterface
    {
        List<object> items
        {
            get;
        }

        List<IPointModel> points
        {
            get;
        }

        List<IPointModel> visiblePoints
        {
            get;
        }

        IDataPointStyleOption style
        {
            get;
        }

        IColor color
        {
            get;
            set;
        }

        bool selected
        {
            get;
            set;
        }

        bool hover
        {
            get;
            set;
        }
    }
}
