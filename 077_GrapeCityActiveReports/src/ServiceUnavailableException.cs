/*
 * Internal serializable exception for an unavailable service, created only from serialized data.
 */
using System;

namespace GrapeCity.ActiveReports
{
	[Serializable]
	internal sealed class ServiceUnavailableException : Exception
	{
		public ServiceUnavailableException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	}
}
