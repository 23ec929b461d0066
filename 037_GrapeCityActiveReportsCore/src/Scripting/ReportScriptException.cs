/*
 * Exception for report script failures. It can carry an array of error strings next to the
 * message, and it has the standard constructors, including the one used for deserialization.
 */
using System;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Expressions.Scripting;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Scripting
{
	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ReportScriptException : Exception
	{
		public ReportScriptException()
		{
		}

		public ReportScriptException(string message) : base(message)
		{
		}

		public ReportScriptException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected ReportScriptException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public string[] ErrorData
		{
			// Stored in Data under the key ErrorData, so it reads as null when it was never set.
			get { return (string[])Data["ErrorData"]; }
			set { Data["ErrorData"] = value; }
		}
	}
}
