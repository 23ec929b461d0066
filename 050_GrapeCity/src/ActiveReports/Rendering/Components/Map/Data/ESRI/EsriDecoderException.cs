/*
 * Exception for failures while decoding ESRI data, holding a message and, optionally, the
 * exception that caused it. The protected constructor restores it from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI
{
    [Serializable]
    internal class EsriDecoderException : Exception
    {
        public EsriDecoderException(string message) : base(message)
        {
        }

        public EsriDecoderException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected EsriDecoderException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
