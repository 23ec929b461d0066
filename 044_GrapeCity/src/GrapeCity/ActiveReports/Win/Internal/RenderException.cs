/*
 * Exception type for rendering failures, optionally wrapping the underlying cause.
 */
using System;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class RenderException : Exception
	{
		public RenderException(string message) : base(message) { }
		public RenderException(string message, Exception innerException) : base(message, innerException) { }
	}
}
