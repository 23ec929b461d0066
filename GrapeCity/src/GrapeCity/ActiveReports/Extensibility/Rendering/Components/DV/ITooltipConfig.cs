namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The tooltip configuration.
    /// </summary>
    public interface ITooltipConfig
    {
        /// <summary>
        /// The tooltip template (in curly brackets).
        /// </summary>
        string Template { get; }
    }
}
