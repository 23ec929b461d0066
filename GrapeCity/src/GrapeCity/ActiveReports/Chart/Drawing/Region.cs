using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Chart.Drawing
{
  /// <summary>
  /// Describes the interior of a graphics shape composed of rectangles and paths. This class cannot be inherited.
  /// </summary>
  public sealed class Region : IDisposable
  {
    private enum EntityAction : byte
    {
      Include,
      Exclude,
      Intersect
    }

    private enum EntityType : byte
    {
      Rectangle,
      Region,
      Path
    }

    private readonly List<Entity> entities = new List<Entity>();

    /// <summary>
    /// Initializes a new instance of the Region class.
    /// </summary>
    public Region()
    {

    }

    /// <summary>
    /// Creates an exact copy of the region.
    /// </summary>
    /// <returns>The region this method creates, regardless of the original Region.</returns>
    public Region Clone() => new Region(entities);

    /// <summary>
    /// Creates a new region from the specified path.
    /// </summary>
    public static Region CreateRegion(GraphicsPath path)
    {
      var region = new Region();
      region.Union(path);
      return region;
    }

    /// <summary>
    /// Copies the entry list, but the entries themselves are shared with the source. This holds
    /// only because entries are read-only after construction.
    /// </summary>
    private Region(IEnumerable<Entity> regions) => entities.AddRange(regions);

    /// <summary>
    /// Makes this Region an empty region.
    /// </summary>
    public void MakeEmpty() => entities.Clear();

    /// <summary>
    /// Updates this region to the union of itself and the GraphicsPath.
    /// </summary>
    public void Union(GraphicsPath path) => entities.Add(new Entity(path, EntityAction.Include));

    /// <summary>
    /// Gets a bounding Rectangle structure that bounds this Region.
    /// </summary>
    public RectangleF GetBounds()
    {
      // The empty seed keeps the list non-empty, so CombineBounds returns Empty when nothing is
      // included.
      var arr = new List<RectangleF> { RectangleF.Empty };
      foreach (var pair in entities)
      {
        if (pair.Action == EntityAction.Include)
        {
          if (pair.Kind == EntityType.Rectangle)
            return pair.Bounds;
          else if (pair.Kind == EntityType.Path)
            arr.Add(pair.Outline.GetBounds());
          else if (pair.Kind == EntityType.Region)
            arr.Add(pair.SubRegion.GetBounds());
        }
      }
      return CombineBounds(arr);
    }

    private RectangleF CombineBounds(List<RectangleF> arr)
    {
      // The loop body always returns, so it acts as a single if.
      while (arr.Count > 1)
      {
        // Empty rectangles are dropped so they do not pull the union toward the origin.
        arr = arr.Where(r => !r.IsEmpty).ToList();

        if (!arr.Any())
          return RectangleF.Empty;

        var x1 = arr.Min(r => r.Left);
        var y1 = arr.Min(r => r.Top);
        // Despite the names, x2 holds the largest Bottom and y2 the largest Right, so the width is
        // y2 - x1 and the height is x2 - y1. For (0,0,10,5) and (5,2,10,10): x1=0, y1=0, y2=15,
        // x2=12, giving (0,0,15,12).
        var x2 = arr.Max(r => r.Bottom);
        var y2 = arr.Max(r => r.Right);
        return new RectangleF(x1, y1, y2 - x1, x2 - y1);
      }
      return arr[0];
    }

    /// <summary>
    /// Tests whether the specified point is contained within this Region.
    /// </summary>
    /// <param name="x">The x-coordinate of the point to test.</param>
    /// <param name="y">The y-coordinate of the point to test.</param>
    /// <returns>True if the specified point is contained within this Region; otherwise false.</returns>
    public bool IsVisible(float x, float y) => IsVisible(new PointF(x, y));

    /// <summary>
    /// Tests whether the specified point is contained within this Region.
    /// </summary>
    /// <param name="point">The PointF structure that represents the point to test.</param>
    /// <returns>True if the specified point is contained within this Region; otherwise false.</returns>
    public bool IsVisible(PointF point)
    {
      // Entries are applied in insertion order, so a later entry overrides an earlier one for this
      // point; with no entries the point is never inside.
      var visible = false;
      foreach (var entity in entities)
      {
        if (entity.Action == EntityAction.Include && Contains(entity, point))
          visible = true;

        if (entity.Action == EntityAction.Exclude && Contains(entity, point))
          visible = false;

        // Intersect can only keep a point that earlier entries already included; it never adds
        // one.
        if (entity.Action == EntityAction.Intersect)
          visible = visible && Contains(entity, point);
      }

      return visible;
    }

    private static bool Contains(Entity entry, PointF point)
    {
      switch (entry.Kind)
      {
        case EntityType.Rectangle:
          var r = entry.Bounds;
          return r.Contains(point);
        case EntityType.Region: return entry.SubRegion.IsVisible(point);
        case EntityType.Path: return entry.Outline.IsVisible(point);
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <inheritdoc />
    public void Dispose() { }

    /// <summary>
    /// One recorded operation: a shape of one Kind plus how it combines with the entries before it.
    /// </summary>
    private class Entity
    {
      private readonly bool isInitialized;
      public readonly EntityAction Action;
      public readonly EntityType Kind;
      public readonly RectangleF Bounds;
      public readonly Region SubRegion;
      public readonly GraphicsPath Outline;

      public Entity(RectangleF rectangle, EntityAction exclude)
      {
        Bounds = rectangle;
        Action = exclude;
        Kind = EntityType.Rectangle;
        isInitialized = true;
      }

      public Entity(Region region, EntityAction exclude)
      {
        // Stores a copy so later changes to the passed region do not alter this entry.
        SubRegion = region.Clone();
        Action = exclude;
        Kind = EntityType.Region;
        isInitialized = true;
      }

      public Entity(GraphicsPath region, EntityAction exclude)
      {
        Outline = region.Clone();
        Action = exclude;
        Kind = EntityType.Path;
        isInitialized = true;
      }

      public bool IsUninitialized => !isInitialized;
    }
  }
}
