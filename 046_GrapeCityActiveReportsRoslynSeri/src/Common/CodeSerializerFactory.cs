using Microsoft.CodeAnalysis;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
    /// <summary>
    /// Provides code serializers for the supported languages.
    /// </summary>
    internal class CodeSerializerFactory : ICodeSerializerFactory
    {
        /// <inheritdoc />
        public ICodeSerializer GetCodeSerializer(CodeLanguage type)
        {
            // Only CSharp and VisualBasic are supported; any other value throws. The returned
            // serializers are the same shared instances that RoslynRpxConverter uses.
            return type switch
            {
                CodeLanguage.CSharp => CSharp.CSharpCodeSerializer.Instance,
                CodeLanguage.VisualBasic => VB.VbCodeSerializer.Instance,
                _ => throw new System.ArgumentOutOfRangeException(nameof(type))
            };
        }

        /// <summary>
        /// Provides default implementation of <see cref="ICodeSerializerFactory"/> interface.
        /// </summary>
        public static readonly ICodeSerializerFactory Instance = new CodeSerializerFactory();
    }
}
