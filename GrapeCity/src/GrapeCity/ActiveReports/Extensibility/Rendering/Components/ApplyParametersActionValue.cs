using System;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    /// <summary>
    /// Represents filter resets to be applied.
    /// </summary>
    public sealed class ApplyParametersActionValue
    {
        /// <summary>
        /// Internal so only this assembly builds these; all three values are fixed at construction
        /// and never change afterwards.
        /// </summary>
        internal ApplyParametersActionValue(string name, ApplyParameterType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        /// <summary>
        /// Name of the report parameter.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Filter value type (None, Set or Reset),
        /// </summary>
        public ApplyParameterType Type { get; }

        /// <summary>
        /// Value of the associated parameter.
        /// </summary>
        public object Value { get; }
    }
}
