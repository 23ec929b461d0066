namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Defines the available styles of check box elements.
    /// </summary>
    public enum CheckStyle
    {
        /// <summary>
        /// Represents the standard check mark symbol.
        /// </summary>
        Check = 0,

        /// <summary>
        /// Represents the standard circle symbol.
        /// </summary>
        Circle = 1,

        /// <summary>
        /// Represents the standard cross symbol.
        /// </summary>
        Cross = 2,

        /// <summary>
        /// Represents the standard diamond symbol.
        /// </summary>
        Diamond = 3,

        /// <summary>
        /// Represents the standard square symbol.
        /// </summary>
        Square = 4,

        /// <summary>
        /// Represents the standard star symbol.
        /// </summary>
        Star = 5,
    }

    /// <summary>
    /// Represents the check box input field.
    /// </summary>
    public interface IInputCheckBoxField : IInputField
    {
        /// <summary>
        /// Gets whether the check box is checked.
        /// </summary>
        bool Checked { get; }

        /// <summary>
        /// Gets the style of the check box.
        /// </summary>
        CheckStyle CheckStyle { get; }
    }
}
