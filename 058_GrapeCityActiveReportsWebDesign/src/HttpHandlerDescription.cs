/*
 * Immutable record of an HTTP handler's name, file extension and type name, each checked when the
 * object is built.
 */
using System;


namespace GrapeCity.ActiveReports.Web.Design
{
    public class HttpHandlerDescription
    {
        public readonly string Extension;
        public readonly string TypeName;
        public readonly string HandlerName;

        /// <summary>
        /// Throws ArgumentException when any of the three values is null or empty, checking name,
        /// then extension, then type name, so a built instance holds all three.
        /// </summary>
        public HttpHandlerDescription(string name, string extension, string typeName)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("handler name is null or empty");
            }
            if (string.IsNullOrEmpty(extension))
            {
                throw new ArgumentException("HTTP Handler Extension is null or empty");
            }
            if (string.IsNullOrEmpty(typeName))
            {
                throw new ArgumentException("HTTP Handler TypeName is null or empty");
            }
            Extension = extension;
            TypeName = typeName;
            HandlerName = name;
        }
    }
}
