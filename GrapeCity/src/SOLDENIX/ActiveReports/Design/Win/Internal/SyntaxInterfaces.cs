/*
 * Declares the syntax editor's data model: tree-node items, per-line style and lexer state,
 * positioned attributes, and error and node lists that are both sorted and indexable. It also
 * defines a parse tree built with Push and Pop, text spans, and using entries. The three list
 * types offer PositionChanged, which takes two ints plus x and y deltas, and BlockDeleting, which
 * takes a Rectangle, each returning bool. The parse tree offers the same pair with no result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VelneNo.Syntax;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface ITreeNodeItem : ITextRange, ICloneable
    {
        string Text { get; }
        string DisplayText { get; }
        bool Visible { get; set; }
        int Level { get; set; }
    }

    internal interface ILineSyntaxState
    {
        /// <summary>
        /// Styles are set and cleared over a position and length, but queried one position at a
        /// time through TextStyleAt.
        /// </summary>
        void SetTextStyle(int position, int length, TextStyle style);
        void ClearTextStyle(int position, int length, TextStyle style);
        TextStyle TextStyleAt(int position);
        string String { get; set; }
        /// <summary>
        /// TextData is a short array kept beside the String text, and the two are set
        /// independently.
        /// </summary>
        short[] TextData { get; set; }
        ItemState State { get; set; }
        int LexState { get; set; }
        int PrevLexState { get; set; }
    }

    internal interface NodeAttribute : ICloneable
    {
        string Name { get; set; }
        object Value { get; set; }
        Point Position { get; set; }
        /// <summary>
        /// EndPosition and Range are read-only, so only Position can be assigned through this
        /// interface.
        /// </summary>
        Point EndPosition { get; }
        ITextRange Range { get; }
    }

    internal interface IAnnotationMarkerCollection : ISortedList<NodeAttribute>, IList<NodeAttribute>
    {
        bool PositionChanged(int x, int y, int deltaX, int deltaY);
        bool BlockDeleting(Rectangle rect);
        void Sort();
    }

    internal interface SyntaxError : ICloneable
    {
        string Name { get; set; }
        string Description { get; set; }
        Point Position { get; set; }
        Size Size { get; set; }
        ITextRange Range { get; set; }
    }

    internal interface IBlockItemCollection : ISortedList<SyntaxError>, IList<SyntaxError>
    {
        bool PositionChanged(int x, int y, int deltaX, int deltaY);
        /// <summary>
        /// Each position and deletion operation also has an overload taking an explicit
        /// IComparer&lt;SyntaxError&gt; that supplies the ordering to use.
        /// </summary>
        bool PositionChanged(int x, int y, int deltaX, int deltaY, IComparer<SyntaxError> comparer);
        bool BlockDeleting(Rectangle rect);
        bool BlockDeleting(Rectangle rect, IComparer<SyntaxError> comparer);
        /// <summary>
        /// As with any out parameter, index must be assigned by every implementation, even when the
        /// result is false.
        /// </summary>
        bool FindErrorAt(Point position, bool exact, out int index, IComparer<SyntaxError> comparer);
    }

    internal interface INodeCollection : ISortedList<SyntaxNode2>, IList<SyntaxNode2>
    {
        /// <summary>
        /// Unlike the other two lists, this one offers position and deletion updates only through
        /// overloads that take a comparer.
        /// </summary>
        bool PositionChanged(int x, int y, int deltaX, int deltaY, IComparer<SyntaxNode2> comparer);
        bool BlockDeleting(Rectangle rect, IComparer<SyntaxNode2> comparer);
    }

    internal interface ParseTree
    {
        void Clear();
        void Push(SyntaxNode2 node);
        SyntaxNode2 Pop();
        void BlockDeleting(Rectangle rect);
        void PositionChanged(int x, int y, int deltaX, int deltaY);
        SyntaxNode2 FindNode(SyntaxNode2 node, IComparer<SyntaxNode2> comparer);
        /// <summary>
        /// FindNodes fills a caller-supplied INodeCollection instead of returning one, so the
        /// caller chooses the target list.
        /// </summary>
        void FindNodes(SyntaxNode2 node, IComparer<SyntaxNode2> comparer, INodeCollection nodes);
        void Sort(IComparer<SyntaxNode2> comparer);
        SyntaxNode2 Root { get; }
        SyntaxNode2 Current { get; }
    }

    internal interface ITextSpan
    {
        int Start { get; set; }
        /// <summary>
        /// Start, Len and Text are each settable, so nothing in the interface keeps Len equal to
        /// the length of Text.
        /// </summary>
        int Len { get; set; }
        string Text { get; set; }
    }

    internal interface ITextSpanCollection : IList<ITextSpan>
    {
        void Sort(IComparer<ITextSpan> comparer);
    }

    internal interface IUsingEntry
    {
        string GetName();
        string Namespace { get; set; }
        string Alias { get; set; }
        /// <summary>
        /// A property named System hides the System namespace by simple name inside implementing
        /// types, which then need global::System to reach that namespace.
        /// </summary>
        bool System { get; set; }
        object UserData { get; set; }
    }
}
