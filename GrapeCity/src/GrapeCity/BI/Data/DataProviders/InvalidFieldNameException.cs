using System;
using System.Runtime.Serialization;

namespace GrapeCity.BI.Data.DataProviders
{
	/// <summary>
	/// Represents exception that is thrown when unvalid field name was found.
	/// </summary>
	[Serializable]
	public sealed class InvalidFieldNameException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidFieldNameException"/> class.
		/// </summary>
		public InvalidFieldNameException() : base() { }
		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidFieldNameException"/> class with
		/// a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public InvalidFieldNameException(string message) : base(message) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidFieldNameException"/> class with
		/// a specified error message and a reference to the inner exception that is the cause of
		/// this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter
		/// is not null, the current exception is raised in the catch block that handles the inner exception.</param>
		public InvalidFieldNameException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidFieldNameException"/> class
		/// with serialized data.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
		public InvalidFieldNameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
