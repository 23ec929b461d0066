#region Using directives

using System;
using System.Runtime.Serialization;

#endregion

namespace GrapeCity.ActiveReports.Imports.Rpx
{
	/// <summary>
	/// Represents the error that occurs during conversion.
	/// </summary>
	[Serializable]
	public class RpxImportException : Exception
	{
		/// <summary>
		/// The inner exception is null, so only the message is carried.
		/// </summary>
		internal RpxImportException(string message)
		: this(message, null)
		{
		}

		/// <summary>
		/// Internal so that only this assembly raises the exception; it wraps the underlying
		/// failure as the inner exception.
		/// </summary>
		internal RpxImportException(string message, Exception innerException)
		: base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RpxImportException"/> class.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected RpxImportException(SerializationInfo info, StreamingContext context)
		: base(info, context)
		{
		}
	}
}
