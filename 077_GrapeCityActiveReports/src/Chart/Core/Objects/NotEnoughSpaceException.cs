/*
 * Exception that carries only a message, plus the serialization constructor so it can be rebuilt
 * from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart.Items
{
	[Serializable()]
	internal class NotEnoughSpaceException : Exception
	{
		public NotEnoughSpaceException(string message) : base(message)
		{
		}

		protected NotEnoughSpaceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
