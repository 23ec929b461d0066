/*
 * A series data model that gives its point data models and its plot data model, plus a settable
 * filtered flag.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 序列集数据模型资源，		IDataModel子类型的一系。
    /// </summary>
    public interface ISeriesDataModel : IDataModel, IQueryInterface
    {
        List<IPointDataModel> _points();

        IPlotDataModel _plot();

        bool _filtered
        {
            get;
            set;
        }

    }
}
