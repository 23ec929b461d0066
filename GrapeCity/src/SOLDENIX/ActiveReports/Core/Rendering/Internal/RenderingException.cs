/*
 * Exception for failures during rendering, with a message and an optional inner cause.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class RenderingException : Exception
	{
		public RenderingException(string message) : base(message)
		{
		}
		
		public RenderingException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
