namespace GrapeCity.ActiveReports.Rendering.Components.Dashboard
{
    /// <summary>
    /// The gradient of a dashboard item's fill style (FillStyle.GradientStyle), with the names of the
    /// report model's background gradient types; None fills with the fill color alone.
    /// </summary>
    public enum GradientType
    {
        None,
        LeftRight,
        TopBottom,
        Center,
        DiagonalLeft,
        DiagonalRight,
        HorizontalCenter,
        VerticalCenter
    }
}
