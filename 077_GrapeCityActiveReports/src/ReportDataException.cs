/*
 * Exception for report data failures; its constructors only forward to ReportException, so the
 * non-serialization ones get its default InvalidReport error code.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports
{
    [Serializable]
	public class ReportDataException : ReportException
	{
		public ReportDataException()
		{
		}

		public ReportDataException(string message)
            : base(message)
		{
		}

		public ReportDataException(string message, Exception innerException)
            : base(message, innerException)
		{
		}

		protected ReportDataException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
