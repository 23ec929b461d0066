/*
 * An exception that carries only a message; it is marked serializable and has the standard
 * serialization constructor, so it can be serialized.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart.Items
{
    [global::System.Serializable]
    internal class NotEnoughSpaceException : Exception
    {
        public NotEnoughSpaceException(string message) : base(message) { }
        protected NotEnoughSpaceException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}
