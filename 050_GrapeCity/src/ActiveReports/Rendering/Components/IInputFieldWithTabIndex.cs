namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Represents the input field with a tab index.
    /// </summary>
    public interface IInputFieldWithTabIndex : IInputField
    {
        /// <summary>
        /// Gets the tab index of the field.
        /// </summary>
        int TabIndex { get; }
    }
}
