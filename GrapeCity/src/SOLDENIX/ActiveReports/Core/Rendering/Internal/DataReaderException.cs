/*
 * Exception raised when reading map data fails, such as a DBF file with an invalid format.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class DataReaderException : Exception
	{
		public DataReaderException()
		{
		}
		public DataReaderException(string message) : base(message)
		{
		}
		
		public DataReaderException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
