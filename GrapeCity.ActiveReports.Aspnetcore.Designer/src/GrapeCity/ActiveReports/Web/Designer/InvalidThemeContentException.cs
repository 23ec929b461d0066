using System;

namespace GrapeCity.ActiveReports.Web.Designer
{
    /// <summary>
    /// Exception thrown when a theme's content is unsupported (ErrorCode.InvalidThemeContent); declared nowhere: written from ErrorHandlingMiddleware and ReportReferences, as
    /// ThemeNotFoundException beside it.
    /// </summary>
	public class InvalidThemeContentException : Exception
	{
        /// <summary>
        /// Initializes a new instance of InvalidThemeContentException.
        /// </summary>
        public InvalidThemeContentException() { }

        /// <summary>
        /// Initializes a new instance of InvalidThemeContentException with its message.
        /// </summary>
        public InvalidThemeContentException(string message) : base(message) { }
    }
}
