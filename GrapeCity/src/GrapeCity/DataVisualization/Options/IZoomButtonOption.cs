namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Option interface read through by the chart; _ZoomButtonOption implements it.
    /// </summary>
    public interface IZoomButtonOption : IOption
    {
        GrapeCity.DataVisualization.Chart.Orientation orientation { get; set; }
        double? space { get; set; }
        IMarginOption margin { get; set; }
        bool showZoomResetButton { get; set; }
        bool showZoomOutButton { get; set; }
        bool showZoomInButton { get; set; }
        bool showButtons { get; set; }
        HAlign hAlign { get; set; }
        VAlign vAlign { get; set; }
        IStyleOption style { get; set; }
    }
}
