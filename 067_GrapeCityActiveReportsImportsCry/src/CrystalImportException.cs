/*
 * An exception type for import failures: outside code can catch it, only this assembly can create
 * it, and a protected constructor supports serialization.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Imports.Crystal
{
	[Serializable]
	public class CrystalImportException : Exception
	{
		internal CrystalImportException(string message) : this(message, null)
		{
		}

		internal CrystalImportException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected CrystalImportException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
