namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a slider properties.
    /// </summary>
    public interface ISlider
    {
        /// <summary>
        /// Gets a value indicating whether it is Hidden.
        /// </summary>
        bool Hidden { get; }

        /// <summary>
        /// Gets LabelData.
        /// </summary>
        ILabelData LabelData { get; }
    }
}
