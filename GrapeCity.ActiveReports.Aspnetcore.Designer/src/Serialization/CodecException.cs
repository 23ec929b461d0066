/*
 * Exceptions raised while turning JSON values into designer model values and back. CantSetProperty
 * wraps another error and puts the property name and that error's message into its own message.
 * StringExpected and NumberExpected are each a single instance created once and thrown again by
 * the decoders.
 */
using System;
#nullable disable
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class CodecException : Exception
    {
        public CodecException(string msg) : base(msg)
        {
        }      
        public CodecException(string msg, Exception inner) : base(msg, inner)
        {
        }

        public static Exception CantSetProperty(string propertyName, Exception inner) =>
                new CodecException($"Wrong value for the {propertyName} property: {inner.Message}.", inner);
        public static Exception UnknownSubtype(string type) => new CodecException("Unknown subtype: " + type);
        public static Exception StringExpected = new CodecException("String expected");
        public static Exception NumberExpected = new CodecException("Number expected");


    }
}
