using GrapeCity.ActiveReports.Core.Rendering.Remote;
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Core.Scripting
{
    /// <summary>
    /// Base type for all exceptions thrown while running any script in reports.
    /// </summary>
    [Serializable]
    public class ReportScriptException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportScriptException"/> class.
        /// </summary>
        public ReportScriptException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportScriptException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public ReportScriptException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportScriptException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the reason for the exception.
        /// </param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.
        /// </param>
        public ReportScriptException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportScriptException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected ReportScriptException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets or sets errors data
        /// </summary>
        public string[] ErrorData
        {
            get
            {
                return (string[])(this.Data[nameof(this.ErrorData)]);
            }
            set
            {
                this.Data[nameof(this.ErrorData)] = value;
            }
        }       
    }
}
