/*
 * Exception that carries a message, plus the serialization constructor used to rebuild it when it
 * is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Barcode.GC.BarCodes.microqrcode.common.reedsolomon
{
	[Serializable]
	internal class ReedSolomonException : Exception
	{
		public ReedSolomonException(string message)
			: base(message)
		{
		}

		protected ReedSolomonException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
