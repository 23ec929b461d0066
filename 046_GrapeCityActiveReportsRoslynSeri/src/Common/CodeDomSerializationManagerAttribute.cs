using System;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
    /// <summary>
    /// Indicates that the class overrides the default serialization manager and reference the custom class instead.
    /// </summary>
    internal class CodeDomSerializationManagerAttribute : Attribute
    {
        /// <summary>
        /// The type is stored without any check, and null is accepted.
        /// </summary>
        private Type type;

        /// <summary>
        /// Constructor accepts type of class to be instantiated.
        /// </summary>
        public CodeDomSerializationManagerAttribute(Type type)
            => this.type = type;

        /// <summary>
        /// Gets type of the custom class.
        /// </summary>
        public Type Type => type;
    }
}
