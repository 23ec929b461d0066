/*
 * Exception type thrown by the Access wrapper code, such as AccessApplication. It carries a
 * message and an optional inner exception, and it can be serialized.
 */
namespace GrapeCity.ActiveReports.Imports.Access.AccessWrapper
{
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	internal class AccessWrapperException : AccessImportException
	{
		internal AccessWrapperException(string message) : this(message, null)
		{
		}

		internal AccessWrapperException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected AccessWrapperException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
