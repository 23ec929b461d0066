using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Represents an exception that occurs when using configuration for alternative eras.
    /// </summary>
    [Serializable]
    public sealed class EraConfigurationException : Exception
    {
        /// <summary>
        /// An error code for this type of exception.
        /// </summary>
        public enum ErrorCodes : int
        {
            /// <summary>
            /// A configuration value does not match the pattern.
            /// </summary>
            ValueNotMatchPattern,

            /// <summary>
            /// A start date has an incorrect format.
            /// </summary>
            InvalidStartDateFormat,

            /// <summary>
            /// A shortcut key should be specified.
            /// </summary>
            EmptyShortcutKey,

            /// <summary>
            /// Eras have the same start dates.
            /// </summary>
            DuplicateStartDates
        }

        /// <summary>
        /// Gets the exception error code.
        /// </summary>
        public ErrorCodes ErrorCode
        {
            get
            {
                // The code is kept as a string in Data so it survives serialization; an instance
                // made by the public parameterless constructor has no entry, and this getter then
                // throws.
                return (ErrorCodes)System.Enum.Parse(typeof(ErrorCodes), this.Data["ErrorCode"].ToString());
            }
        }

        /// <summary>
        /// Hidden from the editor; the static factory methods are the intended way to build
        /// instances with a code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EraConfigurationException()
        { }

        /// <summary>
        /// All factory methods come here, so every instance they return carries an ErrorCode entry.
        /// </summary>
        private EraConfigurationException(ErrorCodes codes, string message) : base(message)
        {
            this.Data["ErrorCode"] = codes.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the System.Exception class with serialized data.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
        /// <exception cref="System.ArgumentNullException">The info parameter is null.</exception>
        /// <exception cref="System.Runtime.Serialization.SerializationException">The class name is null or System.Exception.HResult is zero (0).</exception>
        protected EraConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Represents an exception that occurs when a value does not match the pattern.
        /// </summary>
        /// <param name="value">A configuration value.</param>
        /// <returns>The EraConfigurationException instance.</returns>
        public static EraConfigurationException ValueNotMatchPattern(string value)
        {
            // The offending value is also stored under "Value" so callers can read it without
            // parsing the message.
            return new EraConfigurationException(ErrorCodes.ValueNotMatchPattern, string.Format("The value '{0}' attribute must match the pattern.", value))
            {
                Data = { { "Value", value } }
            };
        }

        /// <summary>
        /// Represents an exception that occurs when a start date has an invalid format.
        /// </summary>
        /// <returns>The EraConfigurationException instance.</returns>
        public static EraConfigurationException InvalidStartDateFormat()
        {
            return new EraConfigurationException(ErrorCodes.InvalidStartDateFormat, "The start date value within the value attribute has an incorrect format. It must be 'yyyy MM dd'.");
        }

        /// <summary>
        /// Represents an exception that occurs when a shortcut key is empty.
        /// </summary>
        /// <param name="era">An era name.</param>
        /// <returns>The EraConfigurationException instance.</returns>
        public static EraConfigurationException EmptyShortcutKey(string era)
        {
            // The era name is stored under "Era" alongside the message.
            return new EraConfigurationException(ErrorCodes.EmptyShortcutKey, $"The shortcut key should not be empty in '{era}'.")
            {
                Data = { { "Era", era } }
            };
        }

        /// <summary>
        /// Represents an exception that occurs when eras have the same start dates.
        /// </summary>
        /// <param name="era1">An name of the first era.</param>
        /// <param name="era2">An name of the second era.</param>
        /// <returns>The EraConfigurationException instance.</returns>
        public static EraConfigurationException DuplicateStartDates(string era1, string era2)
        {
            // Both era names are stored under "Era1" and "Era2" so either can be reported.
            return new EraConfigurationException(ErrorCodes.DuplicateStartDates, $"Two eras, '{era1}' and '{era2}' have the same start date.")
            {
                Data =
                {
                    { "Era1", era1 },
                    { "Era2", era2 }
                }
            };
        }
    }
}
