namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _ZoomConfigOption implements it.
    /// </summary>
    public interface IZoomConfigOption : IOption
    {
        string zoomMode { get; set; }
        IZoomButtonOption zoomButtons { get; set; }
        bool? enableMouseDoubleClick { get; set; }
        bool? enableMouseWheel { get; set; }
    }
}
