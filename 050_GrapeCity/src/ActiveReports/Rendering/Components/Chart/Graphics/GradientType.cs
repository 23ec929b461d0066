namespace GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics
{
    /// <summary>
    /// The gradient of a chart backdrop (BackdropFill.Gradient), parsed by name from the report model's
    /// background gradient type (StyleConverter); None fills with the first color alone.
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
