using System;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// The exception thrown when compiling or executing report script failed.
	///
	/// Contained information includes the error message.
	///
	/// </summary>
	[Serializable]
    public class ReportScriptException : ReportException
	{

		/// <summary>
		/// Initializes a new instance of the ReportScriptException class.
		/// </summary>
		public ReportScriptException() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ReportScriptException class with message.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception..</param>
		public ReportScriptException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ReportScriptException class with a specified error message and a reference to
		/// the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">
		/// The exception that is the cause of the current exception. If the innerException parameter is not null, the
		/// current exception is raised in a catch block that handles the inner exception.
		/// </param>
		public ReportScriptException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ReportScriptException class with serialized data.
		/// </summary>
		/// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
		protected ReportScriptException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
