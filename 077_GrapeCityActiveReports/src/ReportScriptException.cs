/*
 * Exception for report script failures; its constructors only forward to ReportException, so the
 * public ones carry the default InvalidReport error code.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports
{
    [Serializable]
	public class ReportScriptException : ReportException
	{
		public ReportScriptException()
		{
		}

		public ReportScriptException(string message)
            : base(message)
		{
		}

		public ReportScriptException(string message, Exception innerException)
            : base(message, innerException)
		{
		}

		protected ReportScriptException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
