/*
 * Draws a map's raster tile layer: it works out which tiles at one zoom level cover the visible
 * bounds, fetches them from the tile provider and paints each one into its cell. ComputeTileRange
 * yields a TileRange holding the level of detail, the projected whole-world rectangle and the
 * visible column and row span. GetTiles turns that span into tile keys, and DrawTiles places each
 * returned tile by its column and row.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;

internal static class MapTileRenderer
{
  public static void Render(IMapRenderDevice device, IPointTransform transform, IMapTileLayer layer, IMapTileProviderInternal provider, RectangleF bounds, IMapLimits limits, double zoomPercent)
  {
    TileRange range = ComputeTileRange(transform, bounds, limits, zoomPercent, 96f);
    // The lazy tile sequence is materialized here, so every provider request happens before any
    // drawing begins.
    IMapTile[] tiles = GetTiles(range, provider).ToArray<IMapTile>();
    DrawTiles(device.Canvas, (IEnumerable<IMapTile>) tiles, range, (float) layer.Transparency);
  }

    /// <summary>
    /// Columns form the outer loop and rows the inner one, both with exclusive upper bounds; null
    /// results from the provider are passed on unchanged.
    /// </summary>
    private static IEnumerable<IMapTile> GetTiles(TileRange range, IMapTileProviderInternal provider)
    {
        for (int column = range.FirstTileColumn; column < range.LastTileColumn; ++column)
        {
            for (int row = range.FirstTileRow; row < range.LastTileRow; ++row)
            {
                MapTileKey key = new MapTileKey(column, row, range.LevelOfDetail);
                yield return provider.GetTile(key);
            }
        }
    }

  private static void DrawTiles(IDrawingCanvas canvas, IEnumerable<IMapTile> tiles, TileRange range, float transparency)
  {
    RectangleF tileRect;
    foreach (IMapTile tile in tiles.Where<IMapTile>((Func<IMapTile, bool>) ((x => x != null))))
    {
      // A tile is placed by its own column and row from the map origin, so column 3 with tile
      // width 100 starts at MapRect.X + 300.
      tileRect = new RectangleF(range.MapRect.X + tile.Id.Col * range.TileWidth, range.MapRect.Y + tile.Id.Row * range.TileHeight, range.TileWidth, range.TileHeight);
      ImageInfo image = tile.Image;
      if (image != null && image.Stream != Stream.Null)
      {
        // An ArgumentException from creating or drawing the image drops only that tile, and the
        // rest of the layer still renders.
        try
        {
          using (ImageEx imageEx = canvas.CreateImage(tile.Image))
            canvas.DrawImage(imageEx, tileRect.X, tileRect.Y, tileRect.Width, tileRect.Height, 100f - transparency);
        }
        catch (ArgumentException)
        {
        }
      }
    }
  }

  internal static TileRange ComputeTileRange(IPointTransform transform, RectangleF bounds, IMapLimits limits, double zoomPercent, float dpi)
  {
    // Projects the world's corners, longitude -180..180 and latitude -90..90, then takes X from
    // the first projected point and Y from the second.
    PointF[] corners = transform.Transform((IEnumerable<PointF>) new List<PointF>()
    {
      new PointF(-180f, -90f),
      new PointF(180f, 90f)
    }).ToArray<PointF>();
    PointF first = ((IEnumerable<PointF>) corners).First<PointF>();
    PointF last = ((IEnumerable<PointF>) corners).Last<PointF>();
    RectangleF mapRect = new RectangleF(first.X, last.Y, Math.Abs(last.X - first.X), Math.Abs(last.Y - first.Y));
    int levelOfDetail = ComputeLevelOfDetail(bounds, limits, zoomPercent, dpi),
        tileCount = (int) Math.Pow(2.0, (double) levelOfDetail);
    float tileWidth = mapRect.Width / tileCount,
          tileHeight = mapRect.Height / tileCount;
    bool startsRightOfBounds = mapRect.X > bounds.X;
    bool startsBelowBounds = mapRect.Y > bounds.Y;
    bool endsInsideRight = mapRect.Right <= bounds.Right;
    bool endsInsideBottom = mapRect.Bottom <= bounds.Bottom;
    // First indices truncate and last ones are exclusive and rounded up, so bounds running from
    // 250 to 640 past MapRect.X with tile width 100 give columns 2 through 6.
    int firstColumn = startsRightOfBounds ? 0 : (int) ((bounds.X - mapRect.X) / tileWidth),
        lastColumn = endsInsideRight ? (int) Math.Ceiling((double) (mapRect.Width / tileWidth)) : (int) Math.Ceiling((double) ((bounds.X + bounds.Width - mapRect.X) / tileWidth)),
        firstRow = startsBelowBounds ? 0 : (int) ((bounds.Y - mapRect.Y) / tileHeight),
        lastRow = endsInsideBottom ? (int) Math.Ceiling((double) (mapRect.Height / tileHeight)) : (int) Math.Ceiling((double) ((bounds.Y + bounds.Height - mapRect.Y) / tileHeight));
    return new TileRange(firstColumn, lastColumn, firstRow, lastRow, levelOfDetail, mapRect);
  }

  private static int ComputeLevelOfDetail(RectangleF bounds, IMapLimits limits, double zoomPercent, float dpi)
  {
    int size = bounds.Width > bounds.Height ? TwipsToPixels(bounds.Height, dpi) : TwipsToPixels(bounds.Width, dpi);
    // The level is log2 of how many 256-pixel tiles span the shorter side of the bounds at this
    // zoom, scaled by the share of 360 degrees the limits show. For example, 1024 pixels at 100%
    // over 360 degrees gives 2. The value is truncated and is never below 1.
    double scale = zoomPercent / 100.0,
           level = Math.Log(size * scale / 256.0 * (360.0 / (limits.MaximumX - limits.MinimumX)), 2.0);
    return (int) Math.Max(1.0, level);
  }

  /// <summary>
  /// There are 1440 twips per inch, so 1440 twips at 96 dpi is 96 pixels.
  /// </summary>
  private static int TwipsToPixels(float twips, float dpi) => Convert.ToInt32(twips * dpi / 1440f);

  /// <summary>
  /// LastTileColumn and LastTileRow are exclusive, and the tile size is derived the same way as in
  /// ComputeTileRange.
  /// </summary>
  internal struct TileRange
  {
    public readonly int FirstTileColumn;
    public readonly int LastTileColumn;
    public readonly int FirstTileRow;
    public readonly int LastTileRow;
    public readonly int LevelOfDetail;
    public readonly RectangleF MapRect;
    public readonly float TileWidth;
    public readonly float TileHeight;

    public TileRange(int firstColumn, int lastColumn, int firstRow, int lastRow, int levelOfDetail, RectangleF mapRect)
    {
      this = new TileRange();
      this.FirstTileColumn = firstColumn;
      this.LastTileColumn = lastColumn;
      this.FirstTileRow = firstRow;
      this.LastTileRow = lastRow;
      this.LevelOfDetail = levelOfDetail;
      this.MapRect = mapRect;
      int tileCount = (int) Math.Pow(2.0, (double) levelOfDetail);
      this.TileWidth = mapRect.Width / tileCount;
      this.TileHeight = mapRect.Height / tileCount;
    }
  }
}
