/*
 * Marks data-layer failures as a ReportException subtype. The public constructors forward to the
 * base class; the internal one also stores a details string under the same Data key that
 * ReportException uses.
 */
using System;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Thrown when data connector was not able to handle an exception.
	/// </summary>
	[Serializable]
	public class ReportDataException : ReportException
	{
		public ReportDataException() : base()
		{
		}

		public ReportDataException(string message) : base(message)
		{
		}

		public ReportDataException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// The base constructor called here sets ErrorCode to InvalidReport; the details text is
		/// stored beside it.
		/// </summary>
		internal ReportDataException(string message, string details, Exception exception) : base(message, exception)
		{
			this.Data["Details"] = details;
		}

		/// <summary>
		/// Needed for deserializing a [Serializable] exception; restoring state is left to the
		/// base.
		/// </summary>
		protected ReportDataException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
