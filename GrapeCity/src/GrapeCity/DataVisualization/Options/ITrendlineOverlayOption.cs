using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _TrendlineOverlayOption implements it.
    /// </summary>
    public interface ITrendlineOverlayOption : IOverlayOption
    {
        ITrendlineTextOption text { get; set; }
        double? density { get; set; }
        List<DataValueType> detailKey { get; set; }
        DetailLevel detailLevel { get; set; }
        List<string> field { get; set; }
        IDataPointStyleOption style { get; set; }
        string label { get; set; }
    }
}
