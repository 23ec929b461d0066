/*
 * Series settings made of a read-only data point style option and a settable color.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public interface ISeriesConfig
    {
        IDataPointStyleOption style
        {
            get;
        }
        IColor color
        {
            get;set;
        }
    }
}
