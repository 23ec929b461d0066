/*
 * Exception type carrying a message and, optionally, the inner exception that caused it.
 */
using System;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class RenderException : Exception
	{
		public RenderException ( string message ) : base ( message )
		{
		}
		public RenderException ( string message, Exception innerException ) : base ( message, innerException )
		{
		}
	}
}
