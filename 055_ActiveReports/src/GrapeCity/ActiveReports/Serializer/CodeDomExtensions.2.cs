/*
 * Lookup helpers over CodeDOM trees that return the first method or variable declaration whose
 * name matches exactly and case-sensitively, or null when none does.
 */
using System.CodeDom;
using System.Linq;

namespace GrapeCity.ActiveReports.Serializer
{
    internal static class CodeDomExtensions
    {
        public static CodeMemberMethod FindMethod(this CodeTypeDeclaration codeTypeDeclaration, string methodName)
        {
            return codeTypeDeclaration?.Members.OfType<CodeMemberMethod>().FirstOrDefault(x => x.Name == methodName);
        }

        public static CodeVariableDeclarationStatement FindVariableDeclaration(this CodeStatementCollection statementCollection, string varName)
        {
            // Unlike FindMethod, a null collection is not guarded here, and OfType throws
            // ArgumentNullException.
            return statementCollection.OfType<CodeVariableDeclarationStatement>()
                .FirstOrDefault(x => x.Name == varName);
        }
    }
}
