namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Represents the text input field.
    /// </summary>
    public interface IInputTextField : IInputField
    {
        /// <summary>
        /// Gets the value of the field.
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Gets the content value of the field.
        /// </summary>
        string ContentValue { get; }

        /// <summary>
        /// Gets whether the field is multiline.
        /// </summary>
        bool Multiline { get; }

        /// <summary>
        /// Gets whether the field is a password field.
        /// </summary>
        bool Password { get; }

        /// <summary>
        /// Gets whether the spelling of the field is checked.
        /// </summary>
        bool SpellCheck { get; }

        /// <summary>
        /// Gets the maximum length of the field value.
        /// </summary>
        int MaxLength { get; }
    }
}
