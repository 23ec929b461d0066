/*
 * Declares contracts for text items, positioned items, sortable lists of positioned items, syntax
 * errors and syntax nodes, a syntax node stack, a text span list and using directives. Each of the
 * three item lists declares PositionChanged, taking x, y, deltaX and deltaY, and BlockDeleting,
 * taking a Rectangle, both returning bool. The stack declares void versions of the same pair.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// A text item is itself an IRange and is cloneable; Visible and Level are settable, while Text
    /// and DisplayText are read-only.
    /// </summary>
    internal interface ITextItem : IRange, ICloneable
    {
        string Text { get; }
        string DisplayText { get; }
        bool Visible { get; set; }
        int Level { get; set; }
    }

    /// <summary>
    /// Position is settable, but EndPosition and Range are get-only.
    /// </summary>
    internal interface IPositionedItem : ICloneable
    {
        string Name { get; set; }
        object Value { get; set; }
        Point Position { get; set; }
        Point EndPosition { get; }
        IRange Range { get; }
    }

    internal interface IPositionedItemList : ISortableBy<IPositionedItem>, IList<IPositionedItem>
    {
        bool PositionChanged(int x, int y, int deltaX, int deltaY);
        bool BlockDeleting(Rectangle rect);
        void Sort();
    }

    /// <summary>
    /// Holds SyntaxError elements and is sortable by them. FindErrorAt returns a bool and passes an
    /// index out, with exact and the comparer steering the match.
    /// </summary>
    internal interface ISizedItemList : ISortableBy<SyntaxError>, IList<SyntaxError>
    {
        bool PositionChanged(int x, int y, int deltaX, int deltaY);
        bool PositionChanged(int x, int y, int deltaX, int deltaY, IComparer<SyntaxError> comparer);
        bool BlockDeleting(Rectangle rect);
        bool BlockDeleting(Rectangle rect, IComparer<SyntaxError> comparer);
        bool FindErrorAt(Point position, bool exact, out int index, IComparer<SyntaxError> comparer);
    }

    /// <summary>
    /// Declares only overloads that take a comparer, so callers pass the ordering for both position
    /// updates and deletions.
    /// </summary>
    internal interface ILexNodeList : ISortableBy<SyntaxNode>, IList<SyntaxNode>
    {
        bool PositionChanged(int x, int y, int deltaX, int deltaY, IComparer<SyntaxNode> comparer);
        bool BlockDeleting(Rectangle rect, IComparer<SyntaxNode> comparer);
    }

    /// <summary>
    /// FindNode returns a single node, while FindNodes returns nothing and instead fills the
    /// ILexNodeList passed in; Root and Current are read-only.
    /// </summary>
    internal interface ILexNodeStack
    {
        void Clear();
        void Push(SyntaxNode node);
        SyntaxNode Pop();
        void BlockDeleting(Rectangle rect);
        void PositionChanged(int x, int y, int deltaX, int deltaY);
        SyntaxNode FindNode(SyntaxNode node, IComparer<SyntaxNode> comparer);
        void FindNodes(SyntaxNode node, IComparer<SyntaxNode> comparer, ILexNodeList nodes);
        void Sort(IComparer<SyntaxNode> comparer);
        SyntaxNode Root { get; }
        SyntaxNode Current { get; }
    }

    internal interface ITextSpanList : IList<ITextSpan>
    {
        void Sort(IComparer<ITextSpan> comparer);
    }

    internal interface IUsingDirective
    {
        string GetName();
        string Namespace { get; set; }
        string Alias { get; set; }
        bool System { get; set; }
        object UserData { get; set; }
    }
}
