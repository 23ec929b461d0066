/*
 * Exception raised while reading dBase table data, for a bad format, a failed read, an unsupported
 * field type or an unknown field name. Its constructors only pass their arguments to the base.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf
{
    [Serializable]
    internal class DbfException : Exception
    {
        public DbfException()
        { }

        public DbfException(string msg) : base(msg)
        { }

        public DbfException(string msg, Exception internalException) : base(msg, internalException)
        { }

        protected DbfException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
