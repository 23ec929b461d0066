/*
 * Computes rectangles for a map's viewport and its sub-items (legends and other dockable items)
 * inside a report area, with units matched to margins converted by ToTwips. Layout places undocked
 * items at their requested offsets first. It then docks items that sit outside the viewport along
 * the edges of the whole area, sizes the viewport from what remains, and docks the remaining items
 * inside the viewport's content area. Each docked item starts at its edge or corner position. If
 * it collides, a LayoutItem supplies candidate coordinates taken from items already placed, and
 * CreateLayoutRectangle tries them in order. All placements accumulate in the shared layoutItems
 * dictionary, so every later item avoids the earlier ones, and the final result is each rectangle
 * shrunk by its item's margins.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal class MapLayoutEngine
  {
    /// <summary>
    /// Orders candidate coordinates for sliding a docked item away from collisions: ascending when
    /// the increase flag is true, descending otherwise.
    /// </summary>
    class BoundariesExtensionComparer : IComparer<float>
    {
      /// <summary>
      /// Subtracting the same start point from both values keeps their relative order, so this
      /// value only shifts the numbers being compared.
      /// </summary>
      private readonly float startPoint;
      private readonly bool increaseByOrder;

      public BoundariesExtensionComparer(float start, bool increase)
      {
        startPoint = start;
        increaseByOrder = increase;
      }

      /// <summary>
      /// Example with start 100 and increase true: Compare(150, 120) compares 50 with 20 and
      /// returns 1, so 120 sorts first. With increase false it returns -1, so 150 sorts first.
      /// </summary>
      public int Compare(float x, float y)
      {
        float xvalue = x - startPoint;
        float yvalue = y - startPoint;

        if (increaseByOrder)
        {
          if (xvalue > yvalue)
            return 1;
          return xvalue < yvalue ? -1 : 0;
        }

        if (xvalue < yvalue)
          return 1;
        return xvalue > yvalue ? -1 : 0;
      }
    }

    /// <summary>
    /// Candidate positions for one docked item, plus collision tests against items already placed.
    /// "Start" coordinates run along the item's side (horizontal for top/bottom, vertical for
    /// left/right) and "orthogonal" coordinates run away from that side. Every list begins with the
    /// item's own original coordinate.
    /// </summary>
    class LayoutItem
    {

      /// <summary>
      /// The collision closures read the shared dictionary when they are called, so they see items
      /// added after this LayoutItem was built.
      /// </summary>
      readonly Func<RectangleF, bool> intersectionItemChecking;
      readonly Func<RectangleF, bool> intersectionGroupItemChecking;
      readonly Func<float, float, RectangleF> createRectangle;

      /// <summary>
      /// Edges of placed items on the sides named by the orthogonal filter, sorted to move away
      /// from the item's own side, with the original coordinate first.
      /// </summary>
      private List<float> commonOrthogonalCoordinates;
      /// <summary>
      /// Like the common list, but only from items on the same side as this item; it is used by the
      /// fallback pass in CreateLayoutRectangle.
      /// </summary>
      private List<float> currentCroupOrthogonalCoordinates;
      /// <summary>
      /// Along-side positions just past colliding items, moving in the item's primary direction
      /// (e.g. rightwards for TopCenter), with the original position first.
      /// </summary>
      private List<float> startCoordinates;
      /// <summary>
      /// Along-side positions in the opposite direction; null for corner positions, which are built
      /// through the shorter constructor.
      /// </summary>
      private List<float> endCoordinates;
      private RectangleF originalRect;

      public List<float> CommonOrthogonalCoordinates
      {
        get => commonOrthogonalCoordinates;
        private set => commonOrthogonalCoordinates = value;
      }

      public List<float> CurrentCroupOrthogonalCoordinates
      {
        get => currentCroupOrthogonalCoordinates;
        private set => currentCroupOrthogonalCoordinates = value;
      }

      public List<float> StartCoordinates
      {
        get => startCoordinates;
        private set => startCoordinates = value;
      }

      public List<float> EndCoordinates
      {
        get => endCoordinates;
        private set => endCoordinates = value;
      }

      public RectangleF OriginalRect
      {
        get => originalRect;
        private set => originalRect = value;
      }

      /// <summary>
      /// True if the rectangle overlaps any placed dockable item with positive area, or if the
      /// position's bounds test reports it outside the available area.
      /// </summary>
      public bool IntersectedWithAnyItems(RectangleF RectangleF)
      {
        return intersectionItemChecking(RectangleF);
      }

      public bool IntersectedWithCurrentGroupItems(RectangleF RectangleF)
      {
        return intersectionGroupItemChecking(RectangleF);
      }

      /// <summary>
      /// Callers always pass (start, orthogonal); for left/right positions the lambda declares its
      /// parameters as (y, x), so the along-side value becomes the vertical coordinate.
      /// </summary>
      public RectangleF CreateRectangle(float x, float y)
      {
        return createRectangle(x, y);
      }

      /// <summary>
      /// Used for corner positions, which search in a single direction along their side; it passes
      /// null for every "to" argument, so EndCoordinates stays null.
      /// </summary>
      public LayoutItem(
        Dictionary<IMapSubItem, RectangleF> layoutItems,
        RectangleF originalRect,
        PointF start,
        Func<float, float, RectangleF> createRectangle,
        IComparer<float> orthogonalComparer,
        IComparer<float> fromComparer,
        Func<MapPosition, bool> orthogonalWhereCondition,
        Func<MapPosition, bool> fromWhereCondition,
        Func<RectangleF, float> orthogonalSelectCondition,
        Func<RectangleF, float> fromSelectCondition,
        Func<RectangleF, bool> validateCondition,
        Func<MapPosition, bool> isSameSide)
          : this(layoutItems, originalRect, start, createRectangle, orthogonalComparer, fromComparer, null,
          orthogonalWhereCondition, fromWhereCondition, null, orthogonalSelectCondition, fromSelectCondition, null,
          validateCondition, isSameSide)
      {
      }

      /// <summary>
      /// The coordinate lists are computed here once from the current dictionary. Only the
      /// collision closures see items placed later.
      /// </summary>
      public LayoutItem(
        Dictionary<IMapSubItem, RectangleF> layoutItems,
        RectangleF originalRect,
        PointF start,
        Func<float, float, RectangleF> createRectangle,
        IComparer<float> orthogonalComparer,
        IComparer<float> fromComparer,
        IComparer<float> toComparer,
        Func<MapPosition, bool> orthogonalWhereCondition,
        Func<MapPosition, bool> fromWhereCondition,
        Func<MapPosition, bool> toWhereCondition,
        Func<RectangleF, float> orthogonalSelectCondition,
        Func<RectangleF, float> fromSelectCondition,
        Func<RectangleF, float> toSelectCondition,
        Func<RectangleF, bool> validateCondition,
        Func<MapPosition, bool> isSameSide)
      {
        OriginalRect = originalRect;

        // Only IMapDockableSubItem entries take part; other keys in the dictionary are ignored in
        // every list and check below.
        commonOrthogonalCoordinates = layoutItems.Where(a => a.Key is IMapDockableSubItem)
          .Where(a => orthogonalWhereCondition(((IMapDockableSubItem)a.Key).Position))
          .Select(a => orthogonalSelectCondition(a.Value)).ToList();

        startCoordinates = layoutItems.Where(a => a.Key is IMapDockableSubItem)
          .Where(a => fromWhereCondition(((IMapDockableSubItem)a.Key).Position))
          .Select(a => fromSelectCondition(a.Value)).ToList();

        currentCroupOrthogonalCoordinates = layoutItems.Where(a => a.Key is IMapDockableSubItem)
          .Where(a => isSameSide(((IMapDockableSubItem)a.Key).Position))
          .Select(a => orthogonalSelectCondition(a.Value)).ToList();

        CommonOrthogonalCoordinates.Sort(orthogonalComparer);
        StartCoordinates.Sort(fromComparer);
        CurrentCroupOrthogonalCoordinates.Sort(orthogonalComparer);

        // The original position goes first so that the search tries the unmoved placement before
        // any shifted one. For left/right positions, start.X holds the vertical coordinate and
        // start.Y the horizontal one.
        commonOrthogonalCoordinates.Insert(0, start.Y);
        startCoordinates.Insert(0, start.X);
        CurrentCroupOrthogonalCoordinates.Insert(0, start.Y);

        // The end list is built only when all three "to" pieces are present, which happens only
        // for center positions.
        if (toWhereCondition != null && toSelectCondition != null && toComparer != null)
        {
          endCoordinates = layoutItems.Where(a => a.Key is IMapDockableSubItem)
            .Where(a => toWhereCondition(((IMapDockableSubItem)a.Key).Position))
            .Select(a => toSelectCondition(a.Value)).ToList();
          endCoordinates.Sort(toComparer);
          endCoordinates.Insert(0, start.X);
        }

        // Because the out-of-area test sits inside Any, an empty set of placed dockable items
        // gives false even for a rectangle outside the area. Rectangles that only touch at an edge
        // have zero intersection width or height and do not count as overlapping.
        intersectionItemChecking = r =>
        {
          return layoutItems.Where(a => a.Key is IMapDockableSubItem).Select(a => a.Value).Any(rect =>
          {
            var intersection = RectangleF.Intersect(rect, r);
            var intersect = intersection.Width > 0 && intersection.Height > 0;
            return intersect || validateCondition(r);
          });
        };

        // Same test restricted to items on this item's side; used by the fallback pass.
        intersectionGroupItemChecking = r =>
        {
          return layoutItems.Where(a => a.Key is IMapDockableSubItem && isSameSide
          (((IMapDockableSubItem)a.Key).Position)).Select(a => a.Value).Any(rect =>
          {
            var intersection = RectangleF.Intersect(rect, r);
            var intersect = intersection.Width > 0 && intersection.Height > 0;
            return intersect || validateCondition(r);
          });
        };

        this.createRectangle = createRectangle;
      }
    }

    /// <summary>
    /// Callback that returns an item's content size for a given available size; margins are removed
    /// before the call and added back after it.
    /// </summary>
    private readonly Func<IMapSubItem, SizeF, SizeF> measurer;
    /// <summary>
    /// Replaced at the start of each Layout call. Every placement is written here, and LayoutItem
    /// closures read it to detect collisions.
    /// </summary>
    private Dictionary<IMapSubItem, RectangleF> layoutItems;


    /// <summary>
    /// Throws ArgumentNullException when no measurer is given.
    /// </summary>
    public MapLayoutEngine(Func<IMapSubItem, SizeF, SizeF> measurer)
    {
      if (measurer == null)
        throw new ArgumentNullException("measurer");

      this.measurer = measurer;
    }

    /// <summary>
    /// Example: margins of 100 on each side and size 500x800 pass 300x600 to the measurer. A
    /// returned 250x400 becomes 450x600, so the result includes the margins.
    /// </summary>
    private SizeF MeasureAndAdjust(IMapSubItem item, SizeF size)
    {
      float right = item.LeftMargin.ToTwips() + item.RightMargin.ToTwips();
      float bottom = item.TopMargin.ToTwips() + item.BottomMargin.ToTwips();

      var rendered = measurer(item, new SizeF(size.Width - right, size.Height - bottom));

      return new SizeF(rendered.Width + right, rendered.Height + bottom);
    }

    /// <summary>
    /// Legends are measured against the map rectangle: one docked on the left or right gets half
    /// the map width and full height, one on the top or bottom gets full width and half height.
    /// Other items use the available rectangle. Example: a 1000x800 map gives a left legend
    /// 500x800.
    /// </summary>
    private SizeF GetLegendSize(IMapSubItem item, RectangleF mapRect, RectangleF availablePosition)
    {
      var legend = item as IMapLegend;
      if (legend != null)
      {
        // Positions on neither side (none of the four groups) keep factor 1 on both axes.
        float divideWidth = IsLeftOrRight(legend.Position) || IsRightOrLeft(legend.Position) ? .5f : 1f;
        float divideHeight = IsBottomOrTop(legend.Position) || IsTopOrBottom(legend.Position) ? .5f : 1f;

        return MeasureAndAdjust(item, new SizeF(mapRect.Width * divideWidth, mapRect.Height * divideHeight));
      }
      return MeasureAndAdjust(item, new SizeF(availablePosition.Width, availablePosition.Height));
    }

    /// <summary>
    /// Order matters: undocked items first, then edge-docked items outside the viewport, then the
    /// viewport, then items docked inside it. Each placed item becomes an obstacle for the ones
    /// that follow.
    /// </summary>
    public IDictionary<IMapSubItem, RectangleF> Layout(RectangleF bounds, IMapSubItem viewport, IEnumerable<IMapDockableSubItem> items)
    {
      // An empty area returns an empty result without touching the layoutItems field.
      if (bounds.IsEmpty)
      {
        return new Dictionary<IMapSubItem, RectangleF>();
      }

      layoutItems = new Dictionary<IMapSubItem, RectangleF>();
      var fixedItems = new List<IMapDockableSubItem>();
      var flexibleItems = new List<IMapDockableSubItem>();

      // Docked items that are not marked to dock outside the viewport are collected for placement
      // inside it, and the others for placement along the whole area.
      foreach (IMapDockableSubItem item in items)
      {
        if (item.IsDocked())
        {
          if (!item.DockOutsideViewport)
            fixedItems.Add(item);
          else
            flexibleItems.Add(item);
          continue;
        }

        // Undocked items are placed at their requested offsets before any docked item, so docked
        // items move around them.
        layoutItems[item] = GetRectByDesiredPosition(item, bounds);
      }

      // Returns the area left after reserving the deepest band on each side used by the outside
      // items. Example: 1000x800 bounds with a 100-high top legend leave (0,100,1000,700).
      RectangleF flexibleRect = FillBounds(bounds, bounds, flexibleItems);
      RectangleF sizeOfViewport = viewport.GetBounds(bounds);
      // The viewport's own bounds are offsets relative to the area, so they are shifted by the
      // area's origin.
      var rectOfViewport = new RectangleF(bounds.X + sizeOfViewport.Left, bounds.Y + sizeOfViewport.Top, sizeOfViewport.Width, sizeOfViewport.Height);

      // A docked, auto-sized viewport takes whatever space the outside items left; otherwise its
      // own requested rectangle is used.
      var viewPortRectangle = viewport.HasAutoSize() && viewport.IsDocked() ? flexibleRect : rectOfViewport;

      layoutItems[viewport] = viewPortRectangle;

      // Items docked inside the viewport are kept within its content area, with the viewport's
      // margins removed.
      var rectForOutsideItems = AdjustByMargin(viewport, viewPortRectangle);

      // The mapRect argument is the viewport rectangle, so legends inside it are sized relative to
      // the viewport. The returned remaining area is not needed here.
      FillBounds(viewPortRectangle, rectForOutsideItems, fixedItems);

      // Stored rectangles include margins; the result gives each item's content box.
      return layoutItems.ToDictionary(a => a.Key, a => AdjustByMargin(a.Key, a.Value));
    }

    /// <summary>
    /// Shrinks a rectangle by the item's margins. Example: (0,0,500,300) with margins of 20 on each
    /// side gives (20,20,460,260).
    /// </summary>
    private static RectangleF AdjustByMargin(IMapSubItem item, RectangleF boundsWithoutMargin)
    {
      float left = item.LeftMargin.ToTwips();
      float top = item.TopMargin.ToTwips();
      float right = item.RightMargin.ToTwips();
      float bottom = item.BottomMargin.ToTwips();
      float xMargins = left + right;
      float yMargins = top + bottom;
      return new RectangleF(boundsWithoutMargin.Left + left, boundsWithoutMargin.Top + top,
        boundsWithoutMargin.Width - xMargins, boundsWithoutMargin.Height - yMargins);
    }

    /// <summary>
    /// Builds the search setup for one docked position: the initial point, how a point becomes a
    /// rectangle, comparers, filters choosing which placed items supply coordinates, which edge
    /// each contributes, and the out-of-area test. Any other position value returns null.
    /// </summary>
    private LayoutItem CreateLayoutItem(IMapDockableSubItem item, RectangleF mapRect, RectangleF availableRect)
    {
      RectangleF originalRect = CreateDesiredRectangle(item, mapRect, availableRect);

      switch (item.Position)
      {
        // Example: available area (0,0,1000,800) and a 200x100 item give an original rectangle of
        // (400,0,200,100). A TopLeft item at (0,0,450,50) overlaps it. The orthogonal list is
        // [0,50] and the start list is [400,450]. The first free candidate is x=450, y=0, which
        // gives (450,0,200,100).
        case MapPosition.TopCenter:
          return new LayoutItem(layoutItems, originalRect,
            new PointF(originalRect.Left, originalRect.Top),
            (x, y) => new RectangleF(x, y, originalRect.Width, originalRect.Height),
            new BoundariesExtensionComparer(originalRect.Top, true),
            new BoundariesExtensionComparer(originalRect.Left + originalRect.Width, true),
            new BoundariesExtensionComparer(originalRect.Left, false),
            p => IsTopOrBottom(p) || IsLeftOrRight(p) || IsRightOrLeft(p),
            p => p == MapPosition.TopCenter || p == MapPosition.TopLeft || IsLeftOrRight(p),
            p => p == MapPosition.TopCenter || p == MapPosition.TopRight || IsRightOrLeft(p),
            r => r.Top + r.Height,
            r => r.Left + r.Width,
            r => r.Left - originalRect.Width,
            r => r.Left + r.Width > availableRect.Left + availableRect.Width || r.Left < availableRect.Left || r.Top + r.Height > availableRect.Top + availableRect.Height,
            IsTopOrBottom);

        // Corners search in one direction only, here rightwards past items at TopLeft or on the
        // left side.
        case MapPosition.TopLeft:
          return new LayoutItem(layoutItems, originalRect,
            new PointF(originalRect.Left, originalRect.Top),
            (x, y) => new RectangleF(x, y, originalRect.Width, originalRect.Height),
            new BoundariesExtensionComparer(originalRect.Top, true),
            new BoundariesExtensionComparer(originalRect.Left, true),
            p => IsTopOrBottom(p) || IsLeftOrRight(p) || IsRightOrLeft(p),
            p => p == MapPosition.TopLeft || IsLeftOrRight(p),
            r => r.Top + r.Height,
            r => r.Left + r.Width,
            r => r.Left + r.Width > availableRect.Left + availableRect.Width || r.Top + r.Height > availableRect.Top + availableRect.Height,
            IsTopOrBottom);

        // Moves leftwards: each candidate puts the item's right edge at a colliding item's left
        // edge.
        case MapPosition.TopRight:
          return new LayoutItem(layoutItems, originalRect,
            new PointF(originalRect.Left, originalRect.Top),
            (x, y) => new RectangleF(x, y, originalRect.Width, originalRect.Height),
            new BoundariesExtensionComparer(originalRect.Top, true),
            new BoundariesExtensionComparer(originalRect.Left + originalRect.Width, false),
            p => IsTopOrBottom(p) || IsLeftOrRight(p) || IsRightOrLeft(p),
            p => p == MapPosition.TopRight || IsRightOrLeft(p),
            r => r.Top + r.Height,
            r => r.Left - originalRect.Width,
            r => r.Left < availableRect.Left || r.Top + r.Height > availableRect.Top + availableRect.Height,
            IsTopOrBottom);

        // Bottom positions use the bottom edge as their orthogonal coordinate. The rectangle
        // lambda subtracts the height, and candidates come from the tops of other items, so the
        // search moves upward.
        case MapPosition.BottomCenter:
          return new LayoutItem(layoutItems, originalRect,
            new PointF(originalRect.Left, originalRect.Top + originalRect.Height),
            (x, y) => new RectangleF(x, y - originalRect.Height, originalRect.Width, originalRect.Height),
            new BoundariesExtensionComparer(originalRect.Top + originalRect.Height, false),
            new BoundariesExtensionComparer(originalRect.Left + originalRect.Width, true),
            new BoundariesExtensionComparer(originalRect.Left, false),
            p => IsBottomOrTop(p) || IsLeftOrRight(p) || IsRightOrLeft(p),
            p => p == MapPosition.BottomLeft || p == MapPosition.BottomCenter || IsLeftOrRight(p),
            p => p == MapPosition.BottomRight || p == MapPosition.BottomCenter || IsRightOrLeft(p),
            r => r.Top,
            r => r.Left + r.Width,
            r => r.Left - originalRect.Width,
            r => r.Left + r.Width > availableRect.Left + availableRect.Width || r.Left < availableRect.Left || r.Top < availableRect.Top,
            IsBottomOrTop);

        case MapPosition.BottomLeft:
          return new LayoutItem(layoutItems, originalRect,
            new PointF(originalRect.Left, originalRect.Top + originalRect.Height),
            (x, y) => new RectangleF(x, y - originalRect.Height, originalRect.Width, originalRect.Height),
            new BoundariesExtensionComparer(originalRect.Top + originalRect.Height, false),
            new BoundariesExtensionComparer(originalRect.Left, true),
            p => IsBottomOrTop(p) || IsLeftOrRight(p) || IsRightOrLeft(p),
            p => p == MapPosition.BottomLeft || IsLeftOrRight(p),
            r => r.Top,
            r => r.Left + r.Width,
            r => r.Left + r.Width > availableRect.Left + availableRect.Width || r.Top < availableRect.Top,
            IsBottomOrTop);

        case MapPosition.BottomRight:
          return new LayoutItem(layoutItems, originalRect,
            new PointF(originalRect.Left, originalRect.Top + originalRect.Height),
            (x, y) => new RectangleF(x, y - originalRect.Height, originalRect.Width, originalRect.Height),
            new BoundariesExtensionComparer(originalRect.Top + originalRect.Height, false),
            new BoundariesExtensionComparer(originalRect.Left, false),
            p => IsBottomOrTop(p) || IsLeftOrRight(p) || IsRightOrLeft(p),
            p => p == MapPosition.BottomRight || IsRightOrLeft(p),
            r => r.Top,
            r => r.Left - originalRect.Width,
            r => r.Left < availableRect.Left || r.Top < availableRect.Top,
            IsBottomOrTop);

        // Left and right positions swap axes: the point's X holds a vertical coordinate and its Y
        // a horizontal one. Here the along-side value is the bottom edge, moved up to other items'
        // tops or down below their bottoms.
        case MapPosition.LeftCenter:
          return new LayoutItem(layoutItems, originalRect,
            new PointF(originalRect.Top + originalRect.Height, originalRect.Left),
            (y, x) => new RectangleF(x, y - originalRect.Height, originalRect.Width, originalRect.Height),
            new BoundariesExtensionComparer(originalRect.Left, true),
            new BoundariesExtensionComparer(originalRect.Top, false),
            new BoundariesExtensionComparer(originalRect.Top + originalRect.Height, true),
            p => IsLeftOrRight(p) || IsTopOrBottom(p) || IsBottomOrTop(p),
            p => p == MapPosition.LeftCenter || p == MapPosition.LeftBottom || IsBottomOrTop(p),
            p => p == MapPosition.LeftCenter || p == MapPosition.LeftTop || IsTopOrBottom(p),
            r => r.Left + r.Width,
            r => r.Top,
            r => r.Top + r.Height + originalRect.Height,
            r => r.Top + r.Height > availableRect.Top + availableRect.Height || r.Top < availableRect.Top || r.Left + r.Width > availableRect.Left + availableRect.Width,
            IsLeftOrRight);

        // The along-side value is the top edge, moved downward to the bottoms of LeftTop or
        // bottom-side items.
        case MapPosition.LeftTop:
          return new LayoutItem(layoutItems, originalRect,
            new PointF(originalRect.Top, originalRect.Left),
            (y, x) => new RectangleF(x, y, originalRect.Width, originalRect.Height),
            new BoundariesExtensionComparer(originalRect.Left, true),
            new BoundariesExtensionComparer(originalRect.Top, true),
            p => IsLeftOrRight(p) || IsTopOrBottom(p) || IsBottomOrTop(p),
            p => p == MapPosition.LeftTop || IsTopOrBottom(p),
            r => r.Left + r.Width,
            r => r.Top + r.Height,
            r => r.Top + r.Height > availableRect.Top + availableRect.Height || r.Left + r.Width > availableRect.Left + availableRect.Width,
            IsLeftOrRight);

        case MapPosition.LeftBottom:
          return new LayoutItem(layoutItems, originalRect,
            new PointF(originalRect.Top, originalRect.Left),
            (y, x) => new RectangleF(x, y, originalRect.Width, originalRect.Height),
            new BoundariesExtensionComparer(originalRect.Left, true),
            new BoundariesExtensionComparer(originalRect.Top + originalRect.Height, false),
            p => IsLeftOrRight(p) || IsTopOrBottom(p) || IsBottomOrTop(p),
            p => p == MapPosition.LeftBottom || IsBottomOrTop(p),
            r => r.Left + r.Width,
            r => r.Top - originalRect.Height,
            r => r.Top < availableRect.Top || r.Left + r.Width > availableRect.Left + availableRect.Width,
            IsLeftOrRight);

        // Orthogonal is the right edge, taken from other items' left edges. The along-side value
        // is the top edge, moved above or below colliding items.
        case MapPosition.RightCenter:
          return new LayoutItem(layoutItems, originalRect,
            new PointF(originalRect.Top, originalRect.Left + originalRect.Width),
            (y, x) => new RectangleF(x - originalRect.Width, y, originalRect.Width, originalRect.Height),
            new BoundariesExtensionComparer(originalRect.Left + originalRect.Width, false),
            new BoundariesExtensionComparer(originalRect.Top, false),
            new BoundariesExtensionComparer(originalRect.Top + originalRect.Height, true),
            p => IsRightOrLeft(p) || IsTopOrBottom(p) || IsBottomOrTop(p),
            p => p == MapPosition.RightCenter || p == MapPosition.RightBottom || IsBottomOrTop(p),
            p => p == MapPosition.RightCenter || p == MapPosition.RightTop || IsTopOrBottom(p),
            r => r.Left,
            r => r.Top - originalRect.Height,
            r => r.Top + r.Height,
            r => r.Top + r.Height > availableRect.Top + availableRect.Height || r.Top < availableRect.Top || r.Left < availableRect.Left,
            IsRightOrLeft);

        case MapPosition.RightTop:
          return new LayoutItem(layoutItems, originalRect,
            new PointF(originalRect.Top, originalRect.Left + originalRect.Width),
            (y, x) => new RectangleF(x - originalRect.Width, y, originalRect.Width, originalRect.Height),
            new BoundariesExtensionComparer(originalRect.Left + originalRect.Width, false),
            new BoundariesExtensionComparer(originalRect.Top, true),
            p => IsRightOrLeft(p) || IsTopOrBottom(p) || IsBottomOrTop(p),
            p => p == MapPosition.RightTop || IsTopOrBottom(p),
            r => r.Left,
            r => r.Top + r.Height,
            r => r.Top + r.Height > availableRect.Top + availableRect.Height || r.Left < availableRect.Left,
            IsRightOrLeft);

        case MapPosition.RightBottom:
          return new LayoutItem(layoutItems, originalRect,
            new PointF(originalRect.Top, originalRect.Left + originalRect.Width),
            (y, x) => new RectangleF(x - originalRect.Width, y, originalRect.Width, originalRect.Height),
            new BoundariesExtensionComparer(originalRect.Left + originalRect.Width, false),
            new BoundariesExtensionComparer(originalRect.Top + originalRect.Height, false),
            p => IsRightOrLeft(p) || IsTopOrBottom(p) || IsBottomOrTop(p),
            p => p == MapPosition.RightBottom || IsBottomOrTop(p),
            r => r.Left,
            r => r.Top - originalRect.Height,
            r => r.Top < availableRect.Top || r.Left < availableRect.Left,
            IsRightOrLeft);

        // Only the twelve docked positions above produce a LayoutItem.
        default:
          return null;
      }
    }

    /// <summary>
    /// Places each dock in the order given and stores it in layoutItems before the next one, so
    /// later docks avoid earlier ones. Returns the boundaries minus the deepest band reserved on
    /// each side.
    /// </summary>
    RectangleF FillBounds(RectangleF bounds,
                        RectangleF boundaries,
                        IEnumerable<IMapDockableSubItem> docks)
    {
      float topSpace = 0;
      float bottomSpace = 0;
      float leftSpace = 0;
      float rightSpace = 0;

      foreach (IMapDockableSubItem item in docks)
      {
        // The mapRect argument is used only for legend sizing; positions and out-of-area tests use
        // the boundaries argument.
        var rect = CreateLayoutRectangle(CreateLayoutItem(item, bounds, boundaries));

        // Depth reserved from the top is measured from the boundaries' top to the item's bottom;
        // the other sides mirror this.
        if (IsTopOrBottom(item.Position))
          topSpace = Math.Max(topSpace, rect.Top + rect.Height - boundaries.Top);

        if (IsBottomOrTop(item.Position))
          bottomSpace = Math.Max(bottomSpace, boundaries.Top + boundaries.Height - rect.Top);

        if (IsLeftOrRight(item.Position))
          leftSpace = Math.Max(leftSpace, rect.Left + rect.Width - boundaries.Left);

        if (IsRightOrLeft(item.Position))
          rightSpace = Math.Max(rightSpace, boundaries.Left + boundaries.Width - rect.Left);
        layoutItems[item] = new RectangleF(rect.Left, rect.Top, rect.Width, rect.Height);
      }

      // Example: boundaries (0,0,1000,800), left band 150 and bottom band 80 give (150,0,850,720).
      return new RectangleF(boundaries.Left + leftSpace, boundaries.Top + topSpace, boundaries.Width - leftSpace - rightSpace, boundaries.Height - topSpace - bottomSpace);
    }

    /// <summary>
    /// An undocked item's bounds are offsets inside the map rectangle. An auto-sized item keeps
    /// that offset but takes its measured size.
    /// </summary>
    private RectangleF GetRectByDesiredPosition(IMapDockableSubItem item, RectangleF mapRect)
    {
      RectangleF itemBounds = item.GetBounds(mapRect);
      if (item.HasAutoSize())
      {
        var availableScreen = GetLegendSize(item, mapRect, mapRect);
        return new RectangleF(mapRect.Left + itemBounds.Left, mapRect.Top + itemBounds.Top,
          availableScreen.Width, availableScreen.Height);
      }
      return new RectangleF(mapRect.X + itemBounds.Left, mapRect.Y + itemBounds.Top,
        itemBounds.Width, itemBounds.Height);
    }

    /// <summary>
    /// Initial placement of a docked item before collision handling: pinned to the corner or
    /// centered on the edge named by its position.
    /// </summary>
    private RectangleF CreateDesiredRectangle(IMapDockableSubItem item, RectangleF mapRect, RectangleF boundaries)
    {
      RectangleF itemBounds = item.GetBounds(boundaries);

      SizeF availableScreen = item.HasAutoSize() ? GetLegendSize(item, mapRect, boundaries) : new SizeF(itemBounds.Width, itemBounds.Height);

      // Offset that centers the item. Example: a width of 1000 and an item width of 200 give 400.
      float ondPartWidth = boundaries.Width / 2 - availableScreen.Width / 2;
      float ondPartHeight = boundaries.Height / 2 - availableScreen.Height / 2;

      switch (item.Position)
      {
        case MapPosition.TopCenter:
          return new RectangleF(boundaries.Left + ondPartWidth, boundaries.Top, availableScreen.Width, availableScreen.Height);

        case MapPosition.TopLeft:
          return new RectangleF(boundaries.Left, boundaries.Top, availableScreen.Width, availableScreen.Height);

        case MapPosition.TopRight:
          return new RectangleF(boundaries.Left + boundaries.Width - availableScreen.Width, boundaries.Top, availableScreen.Width, availableScreen.Height);

        case MapPosition.BottomCenter:
          return new RectangleF(boundaries.Left + ondPartWidth, boundaries.Top + boundaries.Height - availableScreen.Height, availableScreen.Width, availableScreen.Height);

        case MapPosition.BottomLeft:
          return new RectangleF(boundaries.Left, boundaries.Top + boundaries.Height - availableScreen.Height, availableScreen.Width, availableScreen.Height);

        case MapPosition.BottomRight:
          return new RectangleF(boundaries.Left + boundaries.Width - availableScreen.Width, boundaries.Top + boundaries.Height - availableScreen.Height, availableScreen.Width, availableScreen.Height);

        case MapPosition.LeftBottom:
          return new RectangleF(boundaries.Left, boundaries.Top + boundaries.Height - availableScreen.Height, availableScreen.Width, availableScreen.Height);

        case MapPosition.LeftCenter:
          return new RectangleF(boundaries.Left, boundaries.Top + ondPartHeight, availableScreen.Width, availableScreen.Height);

        case MapPosition.LeftTop:
          return new RectangleF(boundaries.Left, boundaries.Top, availableScreen.Width, availableScreen.Height);

        case MapPosition.RightBottom:
          return new RectangleF(boundaries.Left + boundaries.Width - availableScreen.Width, boundaries.Top + boundaries.Height - availableScreen.Height, availableScreen.Width, availableScreen.Height);

        case MapPosition.RightCenter:
          return new RectangleF(boundaries.Left + boundaries.Width - availableScreen.Width, boundaries.Top + ondPartHeight, availableScreen.Width, availableScreen.Height);

        case MapPosition.RightTop:
          return new RectangleF(boundaries.Left + boundaries.Width - availableScreen.Width, boundaries.Top, availableScreen.Width, availableScreen.Height);
        // Any other position gives an empty rectangle at the origin.
        default:
          return new RectangleF();
      }
    }

    /// <summary>
    /// Tries the original rectangle first. If it collides with any item or leaves the area, it
    /// tries every orthogonal coordinate (nearest first), each with all start and then all end
    /// coordinates, and takes the first free one. If none is free, it retries along the same side
    /// only, keeping the original along-side position. If that also fails, the original rectangle
    /// is returned even though it overlaps.
    /// </summary>
    private RectangleF CreateLayoutRectangle(LayoutItem layout)
    {
      var originalRect = layout.OriginalRect;

      if (layout.IntersectedWithAnyItems(originalRect))
      {
        foreach (float orthogonal in layout.CommonOrthogonalCoordinates)
        {
          foreach (float start in layout.StartCoordinates)
          {
            originalRect = layout.CreateRectangle(start, orthogonal);

            if (!layout.IntersectedWithAnyItems(originalRect))
              return originalRect;
          }

          // Corner positions have no end list and skip straight to the next orthogonal coordinate.
          if (layout.EndCoordinates == null) continue;

          foreach (float end in layout.EndCoordinates)
          {
            originalRect = layout.CreateRectangle(end, orthogonal);

            if (!layout.IntersectedWithAnyItems(originalRect))
              return originalRect;
          }
        }
      }
      // Also reached when the original was free: it is then free within its group too, so the
      // original is returned.
      originalRect = layout.OriginalRect;
      if (layout.IntersectedWithCurrentGroupItems(originalRect))
      {
        foreach (float current in layout.CurrentCroupOrthogonalCoordinates)
        {
          // Index 0 always holds the original along-side coordinate, inserted by the constructor,
          // so this pass only moves the item away from its side.
          float start = layout.StartCoordinates[0];
          originalRect = layout.CreateRectangle(start, current);

          if (!layout.IntersectedWithCurrentGroupItems(originalRect))
            return originalRect;
        }
      }
      return layout.OriginalRect;
    }

    /// <summary>
    /// True only for TopCenter, TopLeft and TopRight.
    /// </summary>
    private static bool IsTopOrBottom(MapPosition position)
    {
      return position == MapPosition.TopCenter || position == MapPosition.TopLeft || position == MapPosition.TopRight;
    }

    /// <summary>
    /// True only for BottomCenter, BottomLeft and BottomRight.
    /// </summary>
    private static bool IsBottomOrTop(MapPosition position)
    {
      return position == MapPosition.BottomCenter || position == MapPosition.BottomLeft || position == MapPosition.BottomRight;
    }

    /// <summary>
    /// True only for LeftCenter, LeftTop and LeftBottom.
    /// </summary>
    private static bool IsLeftOrRight(MapPosition position)
    {
      return position == MapPosition.LeftCenter || position == MapPosition.LeftTop || position == MapPosition.LeftBottom;
    }

    /// <summary>
    /// True only for RightCenter, RightTop and RightBottom.
    /// </summary>
    private static bool IsRightOrLeft(MapPosition position)
    {
      return position == MapPosition.RightCenter || position == MapPosition.RightTop || position == MapPosition.RightBottom;
    }
  }
}
