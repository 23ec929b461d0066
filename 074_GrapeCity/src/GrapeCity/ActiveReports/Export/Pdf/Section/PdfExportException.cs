using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Export.Pdf.Section
{
	/// <summary>
	/// General exception for the export filters.
	/// </summary>
	[Serializable]
	public class PdfExportException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public PdfExportException() : base()
		{
		}


		/// <summary>
		/// Initializes a new instance of this with a specific message.
		/// </summary>
		/// <param name="message">
		/// The message that describes the error.
		/// </param>
		public PdfExportException(string message) : base(message)
		{
		}


		/// <summary>
		/// Initializes a new instance of this class with a specific message and the inner exception.
		/// </summary>
		/// <param name="message">
		/// The message that describes the error.
		/// </param>
		/// <param name="innerException">
		/// The exception that has occurred.
		/// </param>
		public PdfExportException(string message, Exception innerException) : base(message,innerException)
		{
		}


        /// <summary>Initializes a new instance of the <see cref="PdfExportException" /> class with serialized data.</summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
		protected PdfExportException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info,context)
		{
		}

	}
}
