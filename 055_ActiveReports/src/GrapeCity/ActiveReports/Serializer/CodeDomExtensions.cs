/*
 * Two lookup helpers over CodeDom trees that return the first method or variable declaration with
 * a given name, or null when none matches.
 */
using System.CodeDom;
using System.Linq;

namespace GrapeCity.ActiveReports.Serializer
{
    internal static class CodeDomExtensions
    {
        /// <summary>
        /// A null declaration yields null instead of throwing; names are compared with ordinal,
        /// case-sensitive equality.
        /// </summary>
        public static CodeMemberMethod FindMethod(this CodeTypeDeclaration codeTypeDeclaration, string methodName)
        {
            return codeTypeDeclaration?.Members
                .OfType<CodeMemberMethod>()
                .FirstOrDefault(x => x.Name == methodName);
        }
        
        /// <summary>
        /// Only top-level statements are searched, not those nested in blocks; a null collection
        /// makes OfType throw.
        /// </summary>
        public static CodeVariableDeclarationStatement FindVariableDeclaration(this CodeStatementCollection statementCollection, string varName)
        {
            return statementCollection
                .OfType<CodeVariableDeclarationStatement>()
                .FirstOrDefault(x => x.Name == varName);
        }
    }
}
