/*
 * A rectangle in the layout tree that ties a block of content to a position, a parent and child
 * areas. The static New factory picks a private subclass: an interactive one when the content's
 * owner is interactive, and a non-interactive one otherwise. Arrangement flags are packed into one
 * byte of a small explicit-layout struct. An area whose report item is hidden still counts as
 * visible while any collapsible direct child is visible.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal abstract class LayoutArea : ILayoutAreaCollapsible, ILayoutArea, IBoundedContent, ISpannedContent, ILayoutItem
{
    /// <summary>
    /// Arrangement is stored in Data0 only, cast to and from a byte.
    /// </summary>
    protected ArrangementBits2 ArrangementBits;
    private Rect<int> _bounds;
    private ILayoutArea _parent;

    public abstract IContentRange ContentRange { get; set; }

    public abstract IReadOnlyList<ILayoutArea> Children { get; }

    internal abstract void SetChildren<T>(IEnumerable<T> children) where T : ILayoutArea;

    /// <summary>
    /// Three cases: a null content range gives a non-interactive area with no content; an owner for
    /// which IsInteractive() is false gives a non-interactive area holding the range; any other
    /// owner gives InteractiveArea2. ContentRange is set through the initializer after the
    /// constructor runs.
    /// </summary>
    public static LayoutArea New(Rect<int> bounds, IContentRange contentRange, ILayoutArea parent, Arrangement2 arrangement)
    {
        return contentRange == null
            ? new NonInteractiveArea(bounds, parent, arrangement) { ContentRange = null }
            : !contentRange.Owner.IsInteractive()
                ? new NonInteractiveArea(bounds, parent, arrangement) { ContentRange = contentRange }
                : new InteractiveArea2(bounds, parent, arrangement) { ContentRange = contentRange };
    }

    /// <summary>
    /// Bounds has a private setter, so after construction it changes only through the Location and
    /// Size setters.
    /// </summary>
    protected LayoutArea(Rect<int> bounds, ILayoutArea parent, Arrangement2 arrangement)
    {
        Arrangement = arrangement;
        Bounds = bounds;
        Parent = parent;
    }

    /// <summary>
    /// Each area spans exactly one row and one column.
    /// </summary>
    ILayoutArea ISpannedContent.Content => this;
    int ISpannedContent.RowSpan => 1;
    int ISpannedContent.ColSpan => 1;

    object ILayoutItem.Item => ReportItem;
    int ILayoutItem.Width => Bounds.Width;
    int ILayoutItem.Height => Bounds.Height;
    Size<int> ILayoutItem.Size => Bounds.Size;

    public Arrangement2 Arrangement
    {
        // The byte round trip keeps only flag values that fit in 8 bits.
        get => (Arrangement2) ArrangementBits.Data0;
        set => ArrangementBits.Data0 = (byte) value;
    }

    public Rect<int> Bounds
    {
        get => _bounds;
        private set => _bounds = value;
    }

    /// <summary>
    /// These expose the integer bounds as floats.
    /// </summary>
    public float Left => Bounds.Left;
    public float Top => Bounds.Top;
    public float Width => Bounds.Width;
    public float Height => Bounds.Height;
    public Point<int> Location
    {
        get => Bounds.Location;
        // Setting Location rebuilds the whole Rect and keeps the current Size; the Size setter
        // below does the reverse.
        set => Bounds = new Rect<int>(value, Bounds.Size);
    }

    public Size<int> Size
    {
        get => Bounds.Size;
        set => Bounds = new Rect<int>(Bounds.Location, value);
    }

    /// <summary>
    /// Yields an empty string when there is no content range, no owner, or the owner's Name is
    /// null.
    /// </summary>
    public string Name => ReportItem?.Name ?? "";
    public IReportItem ReportItem => ContentRange?.Owner;

    public ILayoutArea Parent
    {
        get => _parent;
        set => _parent = value;
    }

    /// <summary>
    /// The base walks up through parents and yields null at a root that does not override Page.
    /// </summary>
    public virtual ILayoutPage Page => Parent?.Page;

    /// <summary>
    /// Each test needs every bit of the mask to be set, not just some of them.
    /// </summary>
    public bool IsFirstHorizontally => (Arrangement & Arrangement2.HFirst) == Arrangement2.HFirst;
    public bool IsLastHorizontally => (Arrangement & Arrangement2.HLast) == Arrangement2.HLast;
    public bool IsFirstVertically => (Arrangement & Arrangement2.VFirst) == Arrangement2.VFirst;
    public bool IsLastVertically => (Arrangement & Arrangement2.VLast) == Arrangement2.VLast;
    public virtual bool IsInteractive => false;
    /// <summary>
    /// The base returns null; only the interactive subclass supplies a list.
    /// </summary>
    public virtual IList<InteractiveArea> InteractivityAreas => null;

    /// <summary>
    /// A missing report item counts as visible. For example, a hidden item with two collapsible
    /// children, one of them visible, is still visible; with no children it is not.
    /// </summary>
    public bool Visible => ReportItem switch
    {
        {Hidden: true} => HasVisibleChild(this),
        _ => true
    };

    /// <summary>
    /// Looks only at direct children that implement ILayoutAreaCollapsible; their own Visible may
    /// recurse further. A null Children list counts as no visible child.
    /// </summary>
    private static bool HasVisibleChild(ILayoutArea area) => area.Children != null && area.Children.OfType<ILayoutAreaCollapsible>().Any(a => a.Visible);

    private class NonInteractiveArea : LayoutArea
    {
        private IItemCollection<ILayoutArea> _children;
        private IContentRange _contentRange;

        public NonInteractiveArea(Rect<int> bounds, ILayoutArea parent, Arrangement2 arrangement)
            : base(bounds, parent, arrangement) => _children = ItemCollectionExtensions.Empty<ILayoutArea>();

        public override IContentRange ContentRange
        {
            get => _contentRange;
            set => _contentRange = value;
        }

        public override IReadOnlyList<ILayoutArea> Children => _children;

        internal override void SetChildren<T>(IEnumerable<T> children)
        {
            // Replaces the whole child list rather than appending to it; each element is cast to
            // ILayoutArea.
            _children = children.Cast<ILayoutArea>().ToItemCollection();
        }
    }

    private class InteractiveArea2 : LayoutArea
    {
        private IItemCollection<ILayoutArea> _children;
        private IList<InteractiveArea> _interactivityAreas;
        private IContentRange _contentRange;

        public InteractiveArea2(Rect<int> bounds, ILayoutArea parent, Arrangement2 arrangement)
            : base(bounds, parent, arrangement) => _children = ItemCollectionExtensions.Empty<ILayoutArea>();

        public override IContentRange ContentRange
        {
            get => _contentRange;
            set => _contentRange = value;
        }

        public override bool IsInteractive => true;

        /// <summary>
        /// Created on first access and then reused, so callers can add to the returned list.
        /// </summary>
        public override IList<InteractiveArea> InteractivityAreas => _interactivityAreas ?? (_interactivityAreas = new List<InteractiveArea>());

        public override IReadOnlyList<ILayoutArea> Children => _children;

        internal override void SetChildren<T>(IEnumerable<T> children)
        {
            _children = children.Cast<ILayoutArea>().ToItemCollection();
        }
    }

    /// <summary>
    /// Explicit layout puts the two bytes at offsets 0 and 1.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    protected struct ArrangementBits2
    {
        [FieldOffset(0)]
        public byte Data0;

        [FieldOffset(1)]
        public byte Data1;
    }
}
