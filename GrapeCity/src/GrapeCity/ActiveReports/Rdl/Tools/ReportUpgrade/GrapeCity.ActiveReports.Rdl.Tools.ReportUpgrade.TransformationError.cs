using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade
{
	/// <summary>
	/// Represents transformation error reporting. Used for diagnostic purposes.
	/// </summary>
	public struct TransformationError
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TransformationError"/> struct from exception instance.
		/// </summary>
		/// <param name="ex">The <see cref="Exception"/> instance.</param>
		public TransformationError(Exception ex)
		{
			// Keeps only the short type name and the message of the exception. The stack trace and
			// any inner exceptions are dropped.
			if (ex == null) throw new ArgumentNullException("ex");
			ErrorType = ex.GetType().Name;
			Message = ex.Message;
		}

		/// <summary>
		/// Gets or sets the type of the error.
		/// </summary>
		/// <value>
		/// The type of the error.
		/// </value>
		public string ErrorType { get; set; }

		/// <summary>
		/// Gets or sets the error message.
		/// </summary>
		/// <value>
		/// The error message.
		/// </value>
		public string Message { get; set; }
	}
}
