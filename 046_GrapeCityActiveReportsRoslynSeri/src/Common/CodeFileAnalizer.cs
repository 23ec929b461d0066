/*
 * Finds class declarations whose base list names a given fully qualified type, either written out
 * in full or completed by prefixing a using directive. Only using directives placed directly under
 * the compilation unit are considered, and generic base names never match.
 */
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public class CodeFileAnalizer
	{
		public static IEnumerable<ClassDeclarationSyntax> FindClassesByBase(CompilationUnitSyntax root, string fullBaseClassName)
		{
			var usings = root.ChildNodes().OfType<UsingDirectiveSyntax>();
			return root.DescendantNodes()
				.OfType<ClassDeclarationSyntax>()
				.Where(cls => cls.BaseList != null && cls.BaseList.Types.Any(type =>
				{
					var t = type.Type;
					var simpleBase = t as IdentifierNameSyntax;
					if (simpleBase != null)
					{
						if (simpleBase.Identifier.Text == fullBaseClassName)
							return true;
						// Example: "using A.B;" with base "Report" matches "A.B.Report".
						if (usings.Any(u => u.Name?.ToString() + "." + simpleBase.Identifier.Text == fullBaseClassName))
							return true;
					}
					else
					{
						var qualifiedBase = t as QualifiedNameSyntax;
						if (qualifiedBase != null)
						{
							var fullName = qualifiedBase.ToString();
							if (fullName == fullBaseClassName)
								return true;
							if (usings.Any(u => u.Name?.ToString() + "." + fullName == fullBaseClassName))
								return true;
						}
					}

					return false;
				}));

		}
	}
}
