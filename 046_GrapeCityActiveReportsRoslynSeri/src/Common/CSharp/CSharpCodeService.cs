/*
 * Connects C# source text with MethodDeclaration models: it lists the methods of a named class,
 * appends empty method stubs to a class, checks identifiers, and converts between C# keyword
 * aliases and CLR full type names. Type names read from code go through GetTypeName into CLR form,
 * and names written into code go back through PutTypeName; both use one table and its inverse.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.CSharp
{
	/// <summary>
	/// Provides C# code serialization services.
	/// </summary>
	internal class CSharpCodeService : ICodeService
	{
		/// <summary>
		/// Gets singleton instance of <see cref="CSharpCodeService"/>
		/// </summary>
		public static CSharpCodeService Instance { get; } = new CSharpCodeService();

		/// <summary>
		/// Maps keywords to CLR full names, for example int to System.Int32; the invariant comparer
		/// with CompareOptions.None is case-sensitive.
		/// </summary>
		private static Dictionary<string, string> TypesMap = new Dictionary<string, string>(CultureInfo.InvariantCulture.CompareInfo.GetStringComparer(CompareOptions.None))
		{
			{ "void", typeof(void).FullName },
			{ "bool", typeof(bool).FullName },
			{ "byte", typeof(byte).FullName },
			{ "sbyte", typeof(sbyte).FullName },
			{ "char", typeof(char).FullName },
			{ "decimal", typeof(decimal).FullName },
			{ "double", typeof(double).FullName },
			{ "float", typeof(float).FullName },
			{ "int", typeof(int).FullName },
			{ "uint", typeof(uint).FullName },
			{ "long", typeof(long).FullName },
			{ "ulong", typeof(ulong).FullName },
			{ "object", typeof(object).FullName },
			{ "short", typeof(short).FullName },
			{ "ushort", typeof(ushort).FullName },
			{ "string", typeof(string).FullName }
		};

		/// <summary>
		/// There are no void or object entries, so GetTypeCode returns TypeCode.Empty for them.
		/// </summary>
		private static readonly Dictionary<string, TypeCode> TypeCodesMap = new Dictionary<string, TypeCode>(
			CultureInfo.InvariantCulture.CompareInfo.GetStringComparer(CompareOptions.None))
		{
			{ "bool", TypeCode.Boolean },
			{ "byte", TypeCode.Byte },
			{ "sbyte", TypeCode.SByte },
			{ "char", TypeCode.Char },
			{ "decimal", TypeCode.Decimal },
			{ "double", TypeCode.Double },
			{ "float", TypeCode.Single },
			{ "int", TypeCode.Int32 },
			{ "uint", TypeCode.UInt32 },
			{ "long", TypeCode.Int64 },
			{ "ulong", TypeCode.UInt64 },
			{ "short", TypeCode.Int16 },
			{ "ushort", TypeCode.UInt16 },
			{ "string", TypeCode.String }
		};
		/// <summary>
		/// Static initializers run in textual order, so TypesMap is filled before this inverse is
		/// built, and its values are distinct, so ToDictionary does not throw on duplicates.
		/// </summary>
		private static readonly Dictionary<string, string> BackwardTypesMap = TypesMap.ToDictionary(x => x.Value, x => x.Key);

		/// <inheritdoc />
		public bool AddEmptyMethod(MethodDeclaration methodDeclaration, ref string code, string className)
		{
			var plainCode = CSharpSyntaxTree.ParseText(code).GetCompilationUnitRoot();
			var classDeclarationSyntax = plainCode.DescendantNodes().OfType<ClassDeclarationSyntax>().FirstOrDefault(c => c.Identifier.Text == className);
			if (classDeclarationSyntax == null)
				return false;
			// The indent unit is the last whitespace trivia before the class, or an empty string
			// if there is none; the signature gets two units and the blank body line three, so a
			// class indented by one tab yields a method at two tabs.
			var trivia = classDeclarationSyntax.GetLeadingTrivia();
			var whitespaceTrivia = trivia.Reverse().FirstOrDefault(t => t.IsKind(SyntaxKind.WhitespaceTrivia)).ToFullString();
			var parameters = string.Join(", ", methodDeclaration.Parameters.Select(p => $"{PutTypeName(p.Type)} {p.Name}"));
			// Types are turned back into keywords, for example System.Int32 becomes int, and line
			// endings are always CRLF.
			var declaration = $"{whitespaceTrivia}{whitespaceTrivia}private {PutTypeName(methodDeclaration.ReturnType)} {methodDeclaration.Name}({parameters})\r\n";
			var body = declaration +
				$"{whitespaceTrivia}{whitespaceTrivia}{{\r\n" +
				$"{whitespaceTrivia}{whitespaceTrivia}{whitespaceTrivia}\r\n" +
				$"{whitespaceTrivia}{whitespaceTrivia}}}\r\n";
			var methodStatement = SyntaxFactory.ParseMemberDeclaration(body);
			// The stub goes after the last member of the first class with the given name; if no
			// class matches, the method returned false earlier and left code unchanged.
			var newCode = plainCode.ReplaceNodes(new[] { classDeclarationSyntax }, (original, rewritten) => original.AddMembers(methodStatement));
			code = newCode.ToFullString();
			return true;
		}

		/// <inheritdoc />
		public MethodDeclaration[] GetMethods(string mainCode, string stateClassName)
		{
			var tree = CSharpSyntaxTree.ParseText(mainCode);
			var classDeclarationSyntax = tree.GetCompilationUnitRoot().DescendantNodes().OfType<ClassDeclarationSyntax>().FirstOrDefault(x => x.Identifier.ValueText == stateClassName);
			if (classDeclarationSyntax == null)
				return Array.Empty<MethodDeclaration>();

			var methodDeclarationSyntax = classDeclarationSyntax.Members.OfType<MethodDeclarationSyntax>().ToArray();
			var methodList = new List<MethodDeclaration>();
			foreach (var method in methodDeclarationSyntax)
			{
				// These are zero-based line and column numbers of the declaration start, not
				// counting its leading trivia.
				var span = method.GetLocation().GetLineSpan();
				var lineNumber = span.StartLinePosition.Line;
				var linePosition = span.StartLinePosition.Character;
				var methodDeclaration = new MethodDeclaration()
				{
					Name = method.Identifier.Text,
					ReturnType = GetTypeName(method.ReturnType.ToString()),
					Parameters = method.ParameterList.Parameters.Select(x => new MethodParameter()
					{
						Type = GetTypeName(x.Type.ToString()),
						Name = x.Identifier.Text
					}).ToArray(),
					RowNumber = lineNumber,
					ColumnNumber = linePosition
				};
				methodList.Add(methodDeclaration);
			}
			return methodList.ToArray();
		}

		/// <inheritdoc />
		public bool ValidateMethodName(string handlerName)
		{
			// A new provider is created on each call.
			var codeDomProvider = CodeDomProvider.CreateProvider("CSharp");
			return codeDomProvider.IsValidIdentifier(handlerName);
		}

		/// <summary>
		/// Maps language-specific primitive datatype to CLR type name.
		/// </summary>
		/// <param name="syntaxName">The language-specific primitive datatype name.</param>
		/// <returns>The CLR type name.</returns>
		protected static string GetTypeName(string syntaxName)
		{
			return TypesMap.TryGetValue(syntaxName, out var result) ? result : syntaxName;
		}

		/// <summary>Maps datatype to TypeCode.</summary>
		/// <param name="syntaxName">The language-specific primitive datatype.</param>
		/// <returns>The TypeCode value.</returns>
		public static TypeCode GetTypeCode(string syntaxName)
		{
			// Unknown names, void and object give TypeCode.Empty.
			return TypeCodesMap.TryGetValue(syntaxName, out var result) ? result : TypeCode.Empty;
		}

		/// <summary>
		/// Maps CLR type name to language-specific primitive datatype.
		/// </summary>
		/// <param name="typeName">The CLR type name.</param>
		/// <returns>The language-specific primitive datatype name.</returns>
		protected static string PutTypeName(string typeName)
		{
			// Names not in the table, such as user types, pass through unchanged.
			return BackwardTypesMap.TryGetValue(typeName, out var result) ? result : typeName;
		}
	}
}
