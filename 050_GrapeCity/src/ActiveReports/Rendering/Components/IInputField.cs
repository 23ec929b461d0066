using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Defines the available types of input elements.
    /// </summary>
    public enum InputType
    {
        /// <summary>
        /// Represents the text input.
        /// </summary>
        Text = 0,
        /// <summary>
        /// Represents the check box input
        /// </summary>
        CheckBox = 1,
    }

    /// <summary>
    /// Represents the input field.
    /// </summary>
    public interface IInputField : IReportItem
    {
        /// <summary>
        /// Gets whether the field is read-only.
        /// </summary>
        bool ReadOnly { get; }

        /// <summary>
        /// Gets whether the field is required.
        /// </summary>
        bool Required { get; }

        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        string FieldName { get; }

        /// <summary>
        /// Gets the type of the field.
        /// </summary>
        InputType Type { get; }
    }
}
