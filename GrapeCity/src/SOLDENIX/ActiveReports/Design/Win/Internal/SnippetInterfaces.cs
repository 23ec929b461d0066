/*
 * Models a snippet library as a tree of serializable items. A script module holds a header,
 * declarations, imports, references and a code block, and snippet groups nest through collections
 * of members. Each item interface declared here, though not the collections, derives from
 * ISerializableItem, so it carries settable serialization info and is comparable. The child
 * collections are IList<T> with Add and Insert methods that take no item, so the collection
 * creates each child and returns it. Parent links are settable on both sides, and nothing in these
 * interfaces keeps parent and child in step.
 */
using System;
using System.Collections.Generic;
using VelneNo.Common;
using VelneNo.Syntax;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// IComparable offers only CompareTo(object), so comparisons between different item kinds are
    /// checked at run time rather than by the compiler.
    /// </summary>
    internal interface ISerializableItem : IComparable
    {
        ISerializationInfo SerializationInfo { get; set; }
    }

    internal interface IScriptModule : ISerializableItem
    {
        IScriptHeader Header { get; set; }
        IDeclarationCollection Declarations { get; }
        IImportCollection Imports { get; }
        IAssemblyReferenceList References { get; }
        ICodeBlock Code { get; set; }
        /// <summary>
        /// Read-only here, but read-write on IScriptHeader.
        /// </summary>
        string Description { get; }
        int ImageIndex { get; set; }
        object CustomData { get; set; }
        /// <summary>
        /// A module's parent is an IScriptContainer, while the group tree links parents through
        /// ISnippetGroupCollection and ISnippetGroupItem.
        /// </summary>
        IScriptContainer Parent { get; set; }
    }

    internal interface ICodeBlock : ISerializableItem
    {
        void Assign(ICodeBlock source);
        string Delimiter { get; set; }
        string Kind { get; set; }
        string Language { get; set; }
        string Code { get; set; }
    }

    internal interface IDeclarationItem : ISerializableItem
    {
        ILiteralCollection Literals { get; }
        IObjectCollection Objects { get; }
    }

    internal interface IDeclarationCollection : IList<IDeclarationItem>
    {
        /// <summary>
        /// InsertDeclaration creates the new item at the given index; the same Add/Insert pair
        /// recurs for imports, literals, objects and snippet members.
        /// </summary>
        IDeclarationItem AddDeclaration();
        IDeclarationItem InsertDeclaration(int index);
    }

    internal interface IScriptHeader : ISerializableItem
    {
        void Assign(IScriptHeader source);
        string Title { get; set; }
        string Description { get; set; }
        string Author { get; set; }
        string Shortcut { get; set; }
        IScriptTypeList Types { get; }
    }

    internal interface IImportItem : ISerializableItem
    {
        string Namespace { get; set; }
    }

    internal interface IImportCollection : IList<IImportItem>
    {
        IImportItem AddImport();
        IImportItem InsertImport(int index);
    }

    internal interface ILiteralItem : ISerializableItem
    {
        string Default { get; set; }
        string Function { get; set; }
        string ID { get; set; }
        string Type { get; set; }
        string ToolTip { get; set; }
        bool Editable { get; set; }
    }

    internal interface ILiteralCollection : IList<ILiteralItem>
    {
        ILiteralItem AddLiteral();
        ILiteralItem InsertLiteral(int index);
    }

    internal interface ISnippetGroupItem : ISerializableItem
    {
        string Name { get; set; }
        string EditPath { get; }
        string Path { get; set; }
        int ImageIndex { get; set; }
        ISnippetGroupCollection Members { get; }
        IScriptContainer Snippets { get; }
        CodeSnippetList SnippetsAndMembers { get; }
        /// <summary>
        /// An item's Parent is a group collection and a collection's Parent is an item, so the tree
        /// alternates item, collection, item; Members is the collection beneath this item.
        /// </summary>
        ISnippetGroupCollection Parent { get; set; }
    }

    internal interface ISnippetGroupCollection : CodeSnippetList, IEditableContainer, IList<ISerializableItem>, IExport, IImport
    {
        ISnippetGroupItem AddSnippetMember();
        ISnippetGroupItem InsertSnippetMember(int index);
        ISnippetGroupItem Parent { get; set; }
        /// <summary>
        /// This read-only indexer hides the one inherited from IList&lt;ISerializableItem&gt;:
        /// through ISnippetGroupCollection, coll[i] yields an ISnippetGroupItem, while through
        /// IList&lt;ISerializableItem&gt; it yields an ISerializableItem and can be assigned.
        /// </summary>
        ISnippetGroupItem this[int index] { get; }
    }

    internal interface IObjectCollection : IList<IObjectItem>
    {
        IObjectItem AddObject();
        IObjectItem InsertObject(int index);
    }

    internal interface IAssemblyReference : ISerializableItem
    {
        string Assembly { get; set; }
        string Url { get; set; }
    }
}
