/*
 * An internal exception that only carries a message and can be serialized.
 */
using System;
using System.Runtime.Serialization;

namespace zxing.microqrcode.common.reedsolomon
{
    [Serializable]
    internal sealed class ReedSolomonException : Exception
    {
        public ReedSolomonException(string message)
            : base(message) { }

        /// <summary>
        /// Runtime deserialization calls this to rebuild the exception from stored data.
        /// </summary>
        protected ReedSolomonException(SerializationInfo a_serializationInfo, StreamingContext a_streamingContext)
            : base(a_serializationInfo, a_streamingContext) {}
    }
}
