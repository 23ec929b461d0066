using System;

namespace GrapeCity.Viewer.Common.Model
{
	/// <summary>
	/// Error, warning or info message; built from an exception it is always Error level.
	/// </summary>
	public struct ErrorInfo
	{
		public enum Level
		{
			Info,
			Warning,
			Error
		}

		/// <summary>
		/// Get error severity.
		/// </summary>
		public Level Severity { get; private set; }

		/// <summary>
		/// Get a registered excption object.
		/// </summary>
		public Exception Exception { get; private set; }

		/// <summary>
		/// Get a summary of this error information.
		/// </summary>
		public string Info { get; private set; }

		/// <summary>
		/// Get a detailed additional information of this error definition.
		/// </summary>
		public string Detail { get; private set; }

		public ErrorInfo(Exception exception)
			: this()
		{
			Severity = Level.Error;
			Exception = exception;
			// The full exception text, with stack trace, becomes the summary; a null exception
			// throws here.
			Info = exception.ToString();
		}

		public ErrorInfo(Level level, string info, string detail)
			: this(level, info)
		{
			Detail = detail;
		}

		public ErrorInfo(Level level, string info)
			: this()
		{
			Severity = level;
			Exception = null;
			Info = info;
		}
	}
}
