/*
 * Public contract for reading methods from main code and adding an empty method, scoped by a state
 * class name.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public interface ICodeService
	{
		/// <summary>
		/// Because code is passed by ref, an implementation can hand back new text in place of the
		/// caller's string.
		/// </summary>
		bool AddEmptyMethod(MethodDeclaration methodDeclaration, ref string code, string stateClassName);
		MethodDeclaration[] GetMethods(string mainCode, string stateClassName);
		bool ValidateMethodName(string handlerName);
	}
}
