using System;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
    /// <summary>
    /// Allows to specify overridden CodeDomSerializationManager to use.
    /// </summary>
    internal class CodeDomSerializationManagerAttribute : Attribute
    {
        /// <summary>
        /// The Type held by the attribute is the serialization manager to use in place of the
        /// default one.
        /// </summary>
        private readonly Type _type;

        public CodeDomSerializationManagerAttribute(Type type) => _type = type;

        public Type Type => _type;
    }
}
