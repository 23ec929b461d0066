/*
 * Declares the object model for code snippets. A snippet carries a header, declarations, imports,
 * references and a code fragment, and sits in a collection. Snippet members hold both member lists
 * and snippet collections, so together they form a tree. Every node type extends
 * ISerializableNode, so each node can be ordered and exposes its own serialization info. Each list
 * interface pairs IList with Add and Insert methods that return the element they add or insert,
 * and the parent links are settable.
 */
using System;
using System.Collections.Generic;
using VelneNo.Common;
using VelneNo.Syntax;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Base for every snippet node: IComparable lets nodes be ordered against each other, and
    /// SerializationInfo is read-write on each node.
    /// </summary>
    internal interface ISerializableNode : IComparable
    {
        ISerializationInfo SerializationInfo { get; set; }
    }

    /// <summary>
    /// Header, Code and Parent can be replaced. Declarations, Imports and References are get-only,
    /// so their contents change in place through their Add and Insert methods. Description is
    /// get-only here, unlike the settable Description on the header.
    /// </summary>
    internal interface ICodeSnippet : ISerializableNode
    {
        ICodeSnippetHeader Header { get; set; }
        ICodeDeclarationList Declarations { get; }
        ICodeImportList Imports { get; }
        ICodeReferenceList References { get; }
        ICodeFragment Code { get; set; }
        string Description { get; }
        int ImageIndex { get; set; }
        object CustomData { get; set; }
        ICodeSnippetCollection Parent { get; set; }
    }

    internal interface ICodeFragment : ISerializableNode
    {
        /// <summary>
        /// Assign takes another fragment as its source; the header declares the same Assign pattern
        /// for its own type.
        /// </summary>
        void Assign(ICodeFragment source);
        string Delimiter { get; set; }
        string Kind { get; set; }
        string Language { get; set; }
        string Code { get; set; }
    }

    internal interface ICodeDeclaration : ISerializableNode
    {
        ICodeLiteralList Literals { get; }
        ICodeObjectList Objects { get; }
    }

    /// <summary>
    /// As with the other lists here, AddDeclaration and InsertDeclaration return the new
    /// declaration, and InsertDeclaration takes the target position as an index.
    /// </summary>
    internal interface ICodeDeclarationList : IList<ICodeDeclaration>
    {
        ICodeDeclaration AddDeclaration();
        ICodeDeclaration InsertDeclaration(int index);
    }

    internal interface ICodeSnippetHeader : ISerializableNode
    {
        void Assign(ICodeSnippetHeader source);
        string Title { get; set; }
        string Description { get; set; }
        string Author { get; set; }
        string Shortcut { get; set; }
        ICodeSnippetTypeList Types { get; }
    }

    internal interface ICodeImport : ISerializableNode
    {
        string Namespace { get; set; }
    }

    internal interface ICodeImportList : IList<ICodeImport>
    {
        ICodeImport AddImport();
        ICodeImport InsertImport(int index);
    }

    internal interface ICodeLiteral : ISerializableNode
    {
        string Default { get; set; }
        string Function { get; set; }
        string ID { get; set; }
        string Type { get; set; }
        string ToolTip { get; set; }
        bool Editable { get; set; }
    }

    internal interface ICodeLiteralList : IList<ICodeLiteral>
    {
        ICodeLiteral AddLiteral();
        ICodeLiteral InsertLiteral(int index);
    }

    internal interface ICodeSnippetMember : ISerializableNode
    {
        string Name { get; set; }
        string EditPath { get; }
        string Path { get; set; }
        int ImageIndex { get; set; }
        ICodeSnippetMemberList Members { get; }
        ICodeSnippetCollection Snippets { get; }
        ICodeSnippetFinder SnippetsAndMembers { get; }
        ICodeSnippetMemberList Parent { get; set; }
    }

    /// <summary>
    /// The member list is an IList of ISerializableNode, yet its new indexer narrows read access to
    /// ICodeSnippetMember; the inherited IList indexer still accepts any serializable node.
    /// </summary>
    internal interface ICodeSnippetMemberList : ICodeSnippetFinder, ICodeMember, IList<ISerializableNode>, IExport, IImport
    {
        ICodeSnippetMember AddSnippetMember();
        ICodeSnippetMember InsertSnippetMember(int index);
        ICodeSnippetMember Parent { get; set; }
        new ICodeSnippetMember this[int index] { get; }
    }

    internal interface ICodeObjectList : IList<CodeSnippetObject>
    {
        CodeSnippetObject AddObject();
        CodeSnippetObject InsertObject(int index);
    }

    internal interface ICodeReference : ISerializableNode
    {
        string Assembly { get; set; }
        string Url { get; set; }
    }

    internal interface ICodeReferenceList : IList<ICodeReference>
    {
        ICodeReference AddReference();
        ICodeReference InsertReference(int index);
    }

    /// <summary>
    /// Same shape as the member list: the new indexer returns ICodeSnippet by position, hiding the
    /// ISerializableNode indexer inherited through IList.
    /// </summary>
    internal interface ICodeSnippetCollection : ICodeSnippetFinder, ICodeMember, IList<ISerializableNode>, IExport, IImport
    {
        ICodeSnippet AddSnippet();
        ICodeSnippet InsertSnippet(int index);
        new ICodeSnippet this[int index] { get; }
    }

    internal interface ICodeSnippetFinder : ICodeMember, IList<ISerializableNode>, IExport, IImport
    {
        /// <summary>
        /// FindByShortcut takes the shortcut text and a caseSensitive flag and returns one snippet;
        /// ShouldIndent answers for a given snippet.
        /// </summary>
        ICodeSnippet FindByShortcut(string shortcut, bool caseSensitive);
        bool ShouldIndent(ICodeSnippet snippet);
    }

    internal interface ICodeSnippetType : ISerializableNode
    {
        VelneNo.Syntax.CodeCompletion.SnippetType SnippetType { get; set; }
    }

    internal interface ICodeSnippetTypeList : IList<ICodeSnippetType>
    {
        ICodeSnippetType AddSnippetType();
        ICodeSnippetType InsertSnippetType(int index);
    }

    /// <summary>
    /// Shares the list, ICodeMember, export and import bases of the collections, but adds only a
    /// settable Text, as ICodeCommentBlock also does.
    /// </summary>
    internal interface ICodeTextSnippet : ICodeMember, IList<ISerializableNode>, IExport, IImport
    {
        string Text { get; set; }
    }

    internal interface ICodeText : ISerializableNode
    {
        string Text { get; set; }
    }

    internal interface ICodeParameter : ISerializableNode
    {
        string Name { get; set; }
        string DataType { get; set; }
        string Description { get; set; }
        string Qualifier { get; set; }
        VelneNo.Syntax.CodeCompletion.ParameterModifer Modifiers { get; set; }
        string Text { get; set; }
    }

    internal interface ICodeParameterList : IList<ICodeParameter>
    {
        ICodeParameter AddParameterMember();
        ICodeParameter InsertParameterMember(int index);
    }

    internal interface ICodeCommentBlock : ICodeMember, IList<ISerializableNode>, IExport, IImport
    {
        string Text { get; set; }
    }

    internal interface ICodeTextLine : ISerializableNode
    {
        string Text { get; set; }
    }
}
