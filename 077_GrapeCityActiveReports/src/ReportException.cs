/*
 * Base exception for report processing that keeps its error code, optional details and error data
 * in the Exception.Data dictionary rather than in fields. The public constructors record
 * InvalidReport as the code. The internal ones take an explicit ReportProcessingError, and the
 * details overload chains through the three-argument one before adding its own entry. ErrorCode
 * converts between the enum and the name stored in Data.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports
{
    [Serializable]
	public class ReportException : ApplicationException
	{
		public ReportException()
		{
			this.Data["ErrorCode"] = ReportProcessingError.InvalidReport.ToString();
		}

		public ReportException(string message)
            : base(message)
		{
			this.Data["ErrorCode"] = ReportProcessingError.InvalidReport.ToString();
		}

		public ReportException(string message, Exception innerException)
            : base(message, innerException)
		{
			this.Data["ErrorCode"] = ReportProcessingError.InvalidReport.ToString();
		}

        internal ReportException(ReportProcessingError code, string message, String details, Exception innerexception)
            : this(code, message, innerexception)
        {
            this.Data["Details"] = details;
        }
        internal ReportException(ReportProcessingError code, string message, Exception innerexception)
            : base(message, innerexception)
        {
            this.Data["ErrorCode"] = code.ToString();
        }

        protected ReportException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

        public ReportProcessingError ErrorCode { 
            get { return (ReportProcessingError)Enum.Parse(typeof(ReportProcessingError), this.Data["ErrorCode"].ToString()); }
            set { this.Data["ErrorCode"] = value.ToString(); } 
        }

        public string[] ErrorData 
        { 
            // This returns null until a value is assigned, because no constructor sets this key.
            get { return (string[])this.Data["ErrorData"]; }
            set { this.Data["ErrorData"] = value; } 
        }
    }
}
