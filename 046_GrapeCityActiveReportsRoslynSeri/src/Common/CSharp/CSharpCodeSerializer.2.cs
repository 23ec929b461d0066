/*
 * Converts a root object descriptor to C# designer code and back, parsing a designer part and a
 * code-behind part with Roslyn. Deserialize saves the designer class methods that come before
 * InitializeComponent into mgr.State.TrailingStatements, and Serialize reads that same state to
 * hand them to the formatter. UpdateMainCode rewrites code-behind text: it renames the first class
 * and its constructors to the state's class name, then strips InitializeComponent and the fields
 * the descriptor owns.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.TypeCollections;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.CSharp
{
	/// <summary>
	/// Provides C# code serialization services.
	/// </summary>
	internal class CSharpCodeSerializer : ICodeSerializer
	{
		/// <summary>
		/// Gets singleton instance of <see cref="CSharpCodeSerializer"/>
		/// </summary>
		public static CSharpCodeSerializer Instance { get; } = new CSharpCodeSerializer();

		/// <inheritdoc />
		public string Serialize(ICodeDomSerializationManager mgr, RootObjectDescriptor descriptor)
		{
			// When Localizable is set, ComponentResourceManager is used no matter what
			// ResourceManagerType the state holds.
			var designerCode = CSharpDesignerClassWriter.BuildCompilationUnit(descriptor, mgr.State.Localizable
				? ResourceManagerType.ComponentResourceManager
				: mgr.State.ResourceManagerType);
			// A null TrailingStatements gives an empty method list, and Cast throws if any stored
			// element is not a MethodDeclarationSyntax.
			var methods = mgr.State.TrailingStatements?.Cast<MethodDeclarationSyntax>() ?? Enumerable.Empty<MethodDeclarationSyntax>();
			return CSharpCodeFormatter.FormatCode(designerCode, methods.ToArray()).ToString();
		}

		/// <inheritdoc />
		public RootObjectDescriptor Deserialize(ICodeDomSerializationManager mgr, string mainPart, string designerCode)
		{
			var designerPart = CSharpSyntaxTree.ParseText(designerCode).GetCompilationUnitRoot();
			var codeBehind = CSharpSyntaxTree.ParseText(mainPart).GetCompilationUnitRoot();
			// Only the first class in the designer part is used, and a designer part with no class
			// makes the method return null rather than throw.
			var designerClass = designerPart.DescendantNodes().OfType<ClassDeclarationSyntax>().FirstOrDefault();
			if (designerClass == null)
				return null;
			// The code-behind class is matched by name, so a designer class Report1 needs a class
			// named Report1 in the main part.
			var mainClass = codeBehind.DescendantNodes().OfType<ClassDeclarationSyntax>().FirstOrDefault(x => x.Identifier.ValueText == designerClass.Identifier.ValueText);
			if (mainClass == null)
				throw new InvalidOperationException($"Main part should contain class with name {designerClass.Identifier.ValueText}");
			var descriptor = CSharpDesignerClassReader.ParseClass(designerClass, mainClass);
			// Only the first base list entry is taken, and a class with no base list gives a null
			// TypeName.
			descriptor.Base.TypeName = mainClass.BaseList?.Types[0].Type.ToString();
			descriptor.TypeName = designerClass.Identifier.Text;
			// When the class sits directly in a block namespace, that namespace is its parent and
			// is found first; file-scoped namespaces are a different syntax type and are not
			// matched.
			descriptor.Namespace = designerClass.Parent?.DescendantNodesAndSelf().OfType<NamespaceDeclarationSyntax>().FirstOrDefault()?.Name.ToString();
			var methodDeclarationSyntax = designerClass.Members.OfType<MethodDeclarationSyntax>().ToArray();
			// Methods are kept in declaration order up to InitializeComponent, which is excluded
			// along with everything after it; without InitializeComponent all methods are kept.
			mgr.State.TrailingStatements = methodDeclarationSyntax
				.TakeWhile(m => m.Identifier.Text != "InitializeComponent").ToArray();
			return descriptor;
		}

		/// <inheritdoc />
		public string UpdateMainCode(ICodeDomSerializationManager mgr, string main, RootObjectDescriptor descriptor)
		{
			// Renaming runs first so removal works on the renamed text, and each step parses the
			// string again.
			return RemoveDesignerOwnedMembers(RenameClass(main, mgr.State.ClassName), descriptor);
		}

		internal static string RemoveDesignerOwnedMembers(string main, RootObjectDescriptor descriptor)
		{
			var codeBehind = CSharpSyntaxTree.ParseText(main).GetCompilationUnitRoot();
			var mainClass = codeBehind.DescendantNodes().OfType<ClassDeclarationSyntax>().FirstOrDefault();
			if (mainClass == null)
				return main;

			// Ordinal comparison, so field names must match descriptor property names exactly,
			// including case.
			var fieldNames = new HashSet<string>(descriptor.Properties.Select(p => p.Name), StringComparer.Ordinal);

			var toRemove = mainClass.Members
				.Where(member =>
				{
					if (member is MethodDeclarationSyntax m && m.Identifier.ValueText == "InitializeComponent")
						return true;
					// A field declaration is removed only when every variable in it is a
					// descriptor property; in "Label a, b;" with only a known, the whole
					// declaration stays.
					if (member is FieldDeclarationSyntax f)
						return f.Declaration.Variables.All(v => fieldNames.Contains(v.Identifier.ValueText));
					return false;
				})
				.ToArray();

			if (toRemove.Length == 0)
				return main;

			// KeepNoTrivia also drops comments and blank lines attached to removed members.
			var newClassDeclarationSyntax = mainClass.RemoveNodes(toRemove, SyntaxRemoveOptions.KeepNoTrivia);
			if (newClassDeclarationSyntax == null)
				return main;

			return codeBehind.ReplaceNode(mainClass, newClassDeclarationSyntax).ToFullString();
		}

		internal static string RenameClass(string main, string newClassName)
		{
			var codeBehind = CSharpSyntaxTree.ParseText(main).GetCompilationUnitRoot();
			var mainClass = codeBehind.DescendantNodes().OfType<ClassDeclarationSyntax>().FirstOrDefault();
			if (mainClass == null)
				return main;
			var oldClassName = mainClass.Identifier.ValueText;
			if (String.IsNullOrEmpty(newClassName) || oldClassName == newClassName)
				return main;
			// The old identifier's trivia is copied so spacing around the class name stays the
			// same.
			var classIdentifier = SyntaxFactory.Identifier(newClassName).WithLeadingTrivia(mainClass.Identifier.LeadingTrivia).WithTrailingTrivia(mainClass.Identifier.TrailingTrivia);
			var newClass = mainClass.WithIdentifier(classIdentifier);
			var root = codeBehind.ReplaceNode(mainClass, newClass);
			// ReplaceNode returns a new tree, so each pass searches the new root again and renames
			// one constructor whose name is still the old class name; the loop ends when none is
			// left.
			while (true)
			{
				var constructor = root.DescendantNodes().OfType<ConstructorDeclarationSyntax>().FirstOrDefault(x => x.Identifier.ValueText == oldClassName);
				if (constructor == null)
					return root.ToFullString();
				var identifier = SyntaxFactory.Identifier(newClassName).WithLeadingTrivia(constructor.Identifier.LeadingTrivia).WithTrailingTrivia(constructor.Identifier.TrailingTrivia);
				root = root.ReplaceNode(constructor, constructor.WithIdentifier(identifier));
			}
		}
	}
}
