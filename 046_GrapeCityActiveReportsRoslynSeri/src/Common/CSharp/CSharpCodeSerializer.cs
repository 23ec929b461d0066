/*
 * Round-trips a C# designer class through a root object descriptor. Serialize builds a compilation
 * unit from the descriptor, formats it and appends any extra methods held in the manager's state.
 * Deserialize reads the descriptor from the designer class and its same-named class in the main
 * source. It also stores the methods declared before InitializeComponent in that state, so the
 * next Serialize writes them back out. UpdateMainCode renames the main class and its constructors,
 * then removes the members the designer part generates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.CSharp.Formatting;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.CSharp
{
    internal class CSharpCodeSerializer : ICodeSerializer
    {
        /// <summary>
        /// The serializer holds no fields of its own; all per-call state lives in the manager
        /// passed in.
        /// </summary>
        public static CSharpCodeSerializer Instance { get; } = new CSharpCodeSerializer();

        public string Serialize(ICodeDomSerializationManager mgr, RootObjectDescriptor descriptor)
        {
            var cu = CSharpDesignerClassWriter.BuildCompilationUnit(descriptor,
                mgr.State.Localizable ? ResourceManagerType.ComponentResourceManager : mgr.State.ResourceManagerType);
            // A null state list yields no extra methods, and any stored entry that is not a method
            // declaration makes Cast throw.
            var trailingStatements = mgr.State.TrailingStatements?.Cast<MethodDeclarationSyntax>() ?? Enumerable.Empty<MethodDeclarationSyntax>();
            return CSharpCodeFormatter.FormatCode(cu, trailingStatements.ToArray()).ToString();
        }

        public RootObjectDescriptor Deserialize(ICodeDomSerializationManager mgr, string mainPart, string designerCode)
        {
            var main = CSharpSyntaxTree.ParseText(mainPart).GetCompilationUnitRoot();
            // When the designer code is blank, the designer class is looked up in the main source
            // itself.
            var designer = string.IsNullOrWhiteSpace(designerCode) ? null : CSharpSyntaxTree.ParseText(designerCode).GetCompilationUnitRoot();
            // Only the first class in the source is read; null is returned when there is none.
            var designerClass = (designer ?? main).DescendantNodes().OfType<ClassDeclarationSyntax>().FirstOrDefault();
            if (designerClass == null)
                return null;
            // The main class is matched by exact identifier text, so a renamed main class makes
            // this throw.
            var tree = main.DescendantNodes().OfType<ClassDeclarationSyntax>().FirstOrDefault(x => x.Identifier.ValueText == designerClass.Identifier.ValueText);
            if (tree == null)
                throw new InvalidOperationException($"Main part should contain class with name {designerClass.Identifier.ValueText}");
            var root = CSharpDesignerClassReader.ParseClass(designerClass, tree);
            // Only the first entry of the base list is taken, so a class with no base list leaves
            // the base type name null.
            root.Base.TypeName = tree.BaseList?.Types[0].Type.ToString();
            root.TypeName = designerClass.Identifier.Text;
            // A class directly inside a block namespace finds that namespace first, because its
            // parent is searched including itself.
            root.Namespace = designerClass.Parent?.DescendantNodesAndSelf().OfType<NamespaceDeclarationSyntax>().FirstOrDefault()?.Name.ToString();
            var potentialStmts = designerClass.Members.OfType<MethodDeclarationSyntax>().ToArray();
            // Methods are kept in source order up to InitializeComponent; if that method is
            // absent, every method is kept.
            mgr.State.TrailingStatements = potentialStmts.TakeWhile(m => m.Identifier.Text != $"InitializeComponent").ToArray();
            return root;
        }

        public string UpdateMainCode(ICodeDomSerializationManager mgr, string main, RootObjectDescriptor descriptor)
        {
            // The rename runs first, and both steps reparse the text and act on its first class.
            return RemoveDesignerOwnedMembers(RenameClass(main, mgr.State.ClassName), descriptor);
        }

        //Removes members from the main file which are owned by the designer file
        internal static string RemoveDesignerOwnedMembers(string main, RootObjectDescriptor descriptor)
        {
            var root = CSharpSyntaxTree.ParseText(main).GetCompilationUnitRoot();
            var type = root.DescendantNodes().OfType<ClassDeclarationSyntax>().FirstOrDefault();
            if (type == null)
                return main;
            var globalRemover = new CSharpCodeFormatter.GlobalRegionStipper();
            // Regions are stripped before members are matched. The class is then looked up again
            // because ReplaceNode returns a new tree.
            var clsWithoutRegions = (ClassDeclarationSyntax)globalRemover.Visit(type);
            root = root.ReplaceNode(type, clsWithoutRegions);
            type = root.DescendantNodes().OfType<ClassDeclarationSyntax>().FirstOrDefault();
            if (type == null)
                return main;
            // Property names are compared with ordinal, case-sensitive matching.
            var fieldNames = new HashSet<string>(descriptor.Properties.Select(p => p.Name), StringComparer.Ordinal);
            var members = type.Members.Where(member =>
            {
                if (member is MethodDeclarationSyntax m && m.Identifier.ValueText == "InitializeComponent")
                    return true;
                if (member is FieldDeclarationSyntax field)
                    return field.Declaration.Variables.All(v => fieldNames.Contains(v.Identifier.ValueText));
                return false;
            }).ToArray();
            // With nothing to remove, the original text is returned, so the region stripping is
            // not kept either.
            if (members.Length == 0)
                return main;
            var namedClass = type.RemoveNodes(members, default);
            if (namedClass == null)
                return main;
            return root.ReplaceNode(type, namedClass).ToFullString();
        }

        internal static string RenameClass(string main, string newClassName)
        {
            var root = CSharpSyntaxTree.ParseText(main).GetCompilationUnitRoot();
            var type = root.DescendantNodes().OfType<ClassDeclarationSyntax>().FirstOrDefault();
            if (type == null)
                return main;
            var oldClassName = type.Identifier.ValueText;
            // A null or empty new name, or an unchanged one, returns the text as given.
            if (string.IsNullOrEmpty(newClassName) || oldClassName == newClassName)
                return main;
            var identifier = SyntaxFactory.Identifier(newClassName);
            identifier = identifier.WithLeadingTrivia(type.Identifier.LeadingTrivia);
            identifier = identifier.WithTrailingTrivia(type.Identifier.TrailingTrivia);
            var namedClass = type.WithIdentifier(identifier);
            root = root.ReplaceNode(type, namedClass);
            SyntaxToken newIdent;
            // Each replacement builds a new tree, so the search repeats until no constructor still
            // carries the old name.
            while (true)
            {
                var nCtor = root.DescendantNodes().OfType<ConstructorDeclarationSyntax>().FirstOrDefault(x => x.Identifier.ValueText == oldClassName);
                if (nCtor == null)
                    break;
                newIdent = SyntaxFactory.Identifier(newClassName);
                newIdent = newIdent.WithLeadingTrivia(nCtor.Identifier.LeadingTrivia);
                newIdent = newIdent.WithTrailingTrivia(nCtor.Identifier.TrailingTrivia);
                root = root.ReplaceNode(nCtor, nCtor.WithIdentifier(newIdent));
            }
            return root.ToFullString();
        }
    }
}
