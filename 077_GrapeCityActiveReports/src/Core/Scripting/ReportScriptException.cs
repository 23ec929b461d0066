/*
 * Exception raised when report script compilation reports errors. ErrorData is stored in the base
 * Data dictionary under the key "ErrorData", so it is serialized with the exception. Reading it
 * returns null when it was never set.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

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
			get => (string[])Data["ErrorData"];
			set => Data["ErrorData"] = value;
		}
	}
}
