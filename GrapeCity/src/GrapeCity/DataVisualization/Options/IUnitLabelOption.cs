using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _UnitLabelOption implements it.
    /// </summary>
    public interface IUnitLabelOption : IOption
    {
        string text { get; set; }
        ILabelStyleOption textStyle { get; set; }
        IStyleOption style { get; set; }
        double? labelAngle { get; set; }
    }
}
