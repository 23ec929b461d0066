using System;
using System.Runtime.Serialization;

namespace GrapeCity.BI.Data.DataProviders
{
	/// <summary>
	/// Represents the exception thrown when the Data Provider is trying to add a database field with a forbidden name. Applicable only to the Data Providers supporting parsing of command results into database fields.
	/// </summary>
	[Serializable]
	public sealed class InvalidFieldNameException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the InvalidFieldNameException class with no specific message.
		/// </summary>
		public InvalidFieldNameException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the InvalidFieldNameException class with a specified error message. 
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		public InvalidFieldNameException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the InvalidFieldNameException class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, 
		/// the current exception is raised in a catch block that handles the inner exception.</param>
		public InvalidFieldNameException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the InvalidFieldNameException class with serialized data.
		/// </summary>
		/// <param name="info">An object that holds the information required to deserialize the exception being thrown.</param>
		/// <param name="context">The contextual information about the source or destination of exception.</param>
		public InvalidFieldNameException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
