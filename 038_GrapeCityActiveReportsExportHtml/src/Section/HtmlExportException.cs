using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Export.Html.Section
{
    /// <summary>
    /// The exception that is thrown when an error occurs during page exporting.
    /// </summary>
    public class HtmlExportException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlExportException"></see> class.
        /// </summary>
        internal HtmlExportException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlExportException"></see> class.
        /// </summary>
        internal HtmlExportException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlExportException"></see> class.
        /// </summary>
        protected HtmlExportException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
