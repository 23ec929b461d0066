/*
 * A plain exception type whose constructors pass a message, an inner exception or serialization
 * data straight to the base Exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.Enterprise.Data.DataEngine.Extensions
{
    public class ExceptionEx : Exception
    {
        public ExceptionEx() { }
        public ExceptionEx(string message) : base(message) { }
        public ExceptionEx(string message, Exception inner) : base(message, inner) { }
        protected ExceptionEx(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
