/*
 * Converts a report's RootObjectDescriptor to and from Visual Basic source using Roslyn. Serialize
 * builds the designer compilation unit from the descriptor and the manager state, then appends any
 * method blocks held in State.TrailingStatements. Deserialize reads the first class, fills in the
 * type, base type and namespace, and stores the methods that precede InitializeComponent in that
 * same state. A Deserialize followed by a Serialize on one manager therefore carries those methods
 * over. UpdateMainCode rewrites the user's main file: it renames the class, drops members the
 * designer owns, then updates event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.VB
{
	internal class VbCodeSerializer : ICodeSerializer
	{
		public static VbCodeSerializer Instance { get; } = new VbCodeSerializer();

		public string Serialize(ICodeDomSerializationManager mgr, RootObjectDescriptor descriptor)
		{
			// Localizable state forces ComponentResourceManager, whatever ResourceManagerType is
			// configured.
			var compilationUnit = VbDesignerClassWriter.BuildCompilationUnit(descriptor, mgr.State.Localizable ? ResourceManagerType.ComponentResourceManager : mgr.State.ResourceManagerType, mgr.State.BaseType);

			// A null list becomes empty, and Cast fails if any stored item is not a
			// MethodBlockSyntax.
			var trailingStatements = (mgr.State.TrailingStatements?.Cast<MethodBlockSyntax>()) ?? Enumerable.Empty<MethodBlockSyntax>();

			return VbCodeFormatter.FormatCode(compilationUnit, trailingStatements.ToArray()).ToString();
		}

		public RootObjectDescriptor Deserialize(ICodeDomSerializationManager mgr, string mainPart, string designerCode)
		{
			// Blank designer code means the class is read from the main part itself (as the C# serializer does).
			var compilationUnit = VisualBasicSyntaxTree.ParseText(string.IsNullOrWhiteSpace(designerCode) ? mainPart : designerCode).GetCompilationUnitRoot();
			var compilationUnit2 = VisualBasicSyntaxTree.ParseText(mainPart).GetCompilationUnitRoot();
			// Only the first class in the parsed text is read, and text without a class yields
			// null.
			var viewerClass = compilationUnit.DescendantNodes().OfType<ClassBlockSyntax>().FirstOrDefault();
			if (viewerClass == null)
				return null;
			// The main-part class is matched by name and may be null when the main part has no
			// class of that name.
			var mainClass = compilationUnit2.DescendantNodes().OfType<ClassBlockSyntax>()
				.Where(x => x.ClassStatement.Identifier.ValueText == viewerClass.ClassStatement.Identifier.ValueText)
				.FirstOrDefault();
			RootObjectDescriptor ret = VbDesignerClassReader.ParseClass(viewerClass, mainClass);

			// This requires the class to have an Inherits clause, and only the first inherited
			// type is used.
			ret.Base.TypeName = compilationUnit.DescendantNodes().OfType<ClassBlockSyntax>()
				.First(x => x.ClassStatement.Identifier.ValueText == viewerClass.ClassStatement.Identifier.ValueText)
				.Inherits.FirstOrDefault().Types[0].ToString();
			if (mgr.GetRootConverter() == null)
				throw new InvalidOperationException($"Converter for {ret.Base.TypeName} not found");

			ret.TypeName = viewerClass.ClassStatement.Identifier.Text;
			// This takes the first Namespace statement found under the class's parent and is null
			// when there is none.
			ret.Namespace = viewerClass.Parent?.DescendantNodesAndSelf().OfType<NamespaceStatementSyntax>().FirstOrDefault()?.Name.ToString();
			var statements = viewerClass.Members.OfType<MethodBlockSyntax>().ToArray();
			// Constructors and other non-method blocks are skipped by OfType, so with methods A,
			// B, InitializeComponent, C only A and B are kept.
			mgr.State.TrailingStatements = statements.TakeWhile(m => m.BlockStatement is MethodStatementSyntax ms && ms.Identifier.Text != "InitializeComponent").ToArray();

			return ret;
		}

		public string UpdateMainCode(ICodeDomSerializationManager mgr, string main, RootObjectDescriptor descriptor)
		{
			// Renaming happens first, so member removal and event updating both work on text that
			// already has the new class name.
			return VbCodeService.UpdateEvents(RemoveDesignerOwnedMembers(RenameClass(main, mgr.State.ClassName), descriptor), descriptor, mgr.State.Events);
		}

		internal static string RemoveDesignerOwnedMembers(string main, RootObjectDescriptor descriptor)
		{
			var unit = VisualBasicSyntaxTree.ParseText(main).GetCompilationUnitRoot();
			var viewerClass = unit.DescendantNodes().OfType<ClassBlockSyntax>().FirstOrDefault();
			if (viewerClass == null)
				return main;

			var fieldNames = new HashSet<string>(descriptor.Properties.Select(p => p.Name), StringComparer.Ordinal);

			var members = viewerClass.Members
				.Where(member =>
				{
					if (member is MethodBlockSyntax m && m.BlockStatement is MethodStatementSyntax ms)
						if (ms.Identifier.ValueText == "InitializeComponent")
							return true;

					if (member is FieldDeclarationSyntax fd)
						return fd.Declarators.SelectMany(d => d.Names).All(n => fieldNames.Contains(n.Identifier.ValueText));
					return false;
				}).ToArray();
			if (members.Length == 0)
				return main;

			// KeepNoTrivia also discards the comments and blank lines attached to the removed
			// members.
			var newViewerClass = viewerClass.RemoveNodes(members, SyntaxRemoveOptions.KeepNoTrivia);

			if (newViewerClass == null)
				return main;
			var newUnit = unit.ReplaceNode(viewerClass, newViewerClass);

			return newUnit.ToFullString();
		}

		internal static string RenameClass(string main, string newClassName)
		{
			var unit = VisualBasicSyntaxTree.ParseText(main).GetCompilationUnitRoot();
			var viewerClass = unit.DescendantNodes().OfType<ClassBlockSyntax>().FirstOrDefault();
			if (viewerClass != null)
			{
				var oldClassName = viewerClass.ClassStatement.Identifier.ValueText;
				// A null, empty or unchanged name leaves the text as parsed, and copying the
				// trivia keeps the surrounding spacing intact.
				if (!string.IsNullOrEmpty(newClassName) && oldClassName != newClassName)
				{
					var newIdentifier = SyntaxFactory.Identifier(newClassName)
						.WithLeadingTrivia(viewerClass.ClassStatement.Identifier.LeadingTrivia)
						.WithTrailingTrivia(viewerClass.ClassStatement.Identifier.TrailingTrivia);
					var newStatement = viewerClass.ClassStatement.WithIdentifier(newIdentifier);
					unit = unit.ReplaceNode(viewerClass.ClassStatement, newStatement);
				}
			}

			return unit.ToFullString();
		}

	}
}
