/*
 * Draws a map's raster tile layer onto the device canvas. Render builds a TileViewport from where
 * the world's corner coordinates land on the canvas and from a level of detail derived from canvas
 * size, zoom and map limits. GetTiles then asks the provider for each tile in the visible column
 * and row range, and RenderTiles draws each returned image in its grid cell with the layer's
 * transparency. The level of detail fixes 2^lod tiles per axis across the whole projected map.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class MapTileRenderer
    {
        public static void Render(
            IMapRenderDevice device,
            IPointTransform transform,
            IMapTileLayer tileLayer,
            IMapTileProviderInternal tileProvider,
            RectangleF canvasViewRect,
            IMapLimits mapLimits,
            double zoom)
        {
            // The DPI is fixed at 96 here and only feeds the level-of-detail calculation.
            var renderInfo = CreateViewport(transform, canvasViewRect, mapLimits, zoom, 96f);
            // GetTiles is lazy, so ToArray requests every tile from the provider before any
            // drawing starts.
            var tiles = GetTiles(renderInfo, tileProvider).ToArray();
            RenderTiles(device.Canvas, tiles, renderInfo, (float)tileLayer.Transparency);
        }

        private static IEnumerable<IMapTile> GetTiles(
            TileViewport renderInfo,
            IMapTileProviderInternal provider)
        {
            // Upper bounds are exclusive, so the viewport's last column and row are one past the
            // last tile fetched; columns form the outer loop.
            for (var col = renderInfo.FirstTileColumn; col < renderInfo.LastTileColumn; col++)
                for (var row = renderInfo.FirstTileRow; row < renderInfo.LastTileRow; row++)
                {
                    var key = new MapTileKey(col, row, renderInfo.LevelOfDetail);
                    var tile = provider.GetTile(key);
                    // Null tiles are yielded as they are and filtered out in RenderTiles.
                    yield return tile;
                }
        }

        private static void RenderTiles(
            IDrawingCanvas canvas,
            IEnumerable<IMapTile> tiles,
            TileViewport info,
            float transparency)
        {
            foreach (var tile in tiles.Where(x => x != null))
            {
                // The cell is placed from the tile's own Id, not from the loop key, offset from
                // the map's top-left corner by whole tile sizes.
                var mapRect = new RectangleF(
                    info.MapRect.X + tile.Id.Col*info.TileWidth,
                    info.MapRect.Y + tile.Id.Row*info.TileHeight,
                    info.TileWidth,
                    info.TileHeight);
                var image = tile.Image;
                // A tile with no image, or with an image backed by Stream.Null, is skipped.
                if (image == null || image.Stream == System.IO.Stream.Null)
                    continue;

                // An ArgumentException while creating or drawing the image drops only that tile,
                // and the loop goes on with the rest.
                try
                {
                    // The last argument is opacity, so a layer transparency of 30 draws tiles at
                    // 70.
                    using (var img = canvas.CreateImage(tile.Image))
                        canvas.DrawImage(img, mapRect.X, mapRect.Y, mapRect.Width, mapRect.Height, 100 - transparency);
                }
                catch (System.ArgumentException)
                {
                }
            }
        }

        internal static TileViewport CreateViewport(
            IPointTransform transform,
            RectangleF canvasViewRect,
            IMapLimits mapLimits,
            double zoom,
            float dpi)
        {
            // Projecting the coordinate extremes (-180,-90) and (180,90) gives the canvas
            // rectangle the whole world map covers; its top comes from the second point's Y.
            var corners = transform.Transform(new List<PointF> { new PointF(-180f, -90f), new PointF(180f, 90f) }).ToArray();
            var min = corners.First();
            var max = corners.Last();
            var mapRect = new RectangleF(
                min.X,
                max.Y,
                System.Math.Abs(max.X - min.X),
                System.Math.Abs(max.Y - min.Y));
            var lod = CalculateLevelOfDetail(canvasViewRect, mapLimits, zoom, dpi);
            // Each axis is split into 2^lod equal tiles, so lod 2 gives a 4 by 4 grid.
            var tilesCount = (int)System.Math.Pow(2, lod);
            var tileWidth = mapRect.Width/tilesCount;
            var tileHeight = mapRect.Height/tilesCount;

            var mapIsOutOfLeftBorder = mapRect.X > canvasViewRect.X;
            var mapIsOutOfTopBorder = mapRect.Y > canvasViewRect.Y;
            var mapIsOutOfRightBorder = mapRect.Right <= canvasViewRect.Right;
            var mapIsOutOfBottomBorder = mapRect.Bottom <= canvasViewRect.Bottom;

            // Example: map X 0 and width 1000 at lod 2 gives 250-wide tiles; a view at X 300 and
            // width 400 gives start (int)(300/250) = 1 and, since the map's right edge lies past
            // 700, end Ceiling(700/250) = 3, so columns 1 and 2 are fetched.
            var startColIdx = !mapIsOutOfLeftBorder
                ? (int)((canvasViewRect.X - mapRect.X) / tileWidth)
                : 0;

            // When the map's right edge lies inside the view, every column up to the tile count is
            // included.
            var endColIdx = mapIsOutOfRightBorder
                ? (int)System.Math.Ceiling(mapRect.Width / tileWidth)
                : (int)System.Math.Ceiling((canvasViewRect.X + canvasViewRect.Width - mapRect.X) / tileWidth);

            // Rows follow the same rules as columns, using the top and bottom edges.
            var startRowIdx = !mapIsOutOfTopBorder
                ? (int)((canvasViewRect.Y - mapRect.Y) / tileHeight)
                : 0;

            var endRowIdx = mapIsOutOfBottomBorder
                ? (int)System.Math.Ceiling(mapRect.Height / tileHeight)
                : (int)System.Math.Ceiling((canvasViewRect.Y + canvasViewRect.Height - mapRect.Y) / tileHeight);

            return new TileViewport(startColIdx, endColIdx, startRowIdx, endRowIdx, lod, mapRect);
        }

        //https://docs.microsoft.com/en-us/bingmaps/articles/bing-maps-tile-system?redirectedfrom=MSDN#zoom-levels
        //Modified
        private static int CalculateLevelOfDetail(
            RectangleF canvas,
            IMapLimits limits,
            double zoom,
            float dpi)
        {
            // The level is log2 of how many 256-pixel tiles fit across the shorter canvas side,
            // scaled by zoom percent and by the share of the 360-degree longitude span the limits
            // show, truncated and never below 1.
            const double tilePixelSize = 256;
            var side = canvas.Width > canvas.Height
                ? CalcWidthInPixels(canvas.Height, dpi)
                : CalcWidthInPixels(canvas.Width, dpi);

            var canvasZoom = zoom/100;
            // Example: a 7200-unit side at 96 dpi is 480 pixels; at zoom 400 over a full span
            // log2(1920/256) is about 2.9, giving level 2, while at zoom 100 log2(1.875) is below
            // 1 and clamps to 1.
            var log = System.Math.Log(side*canvasZoom/tilePixelSize*(360/(limits.MaximumX-limits.MinimumX)), 2);
            return (int)System.Math.Max(1, log);
        }

        /// <summary>
        /// Converts a length in twips (1440 per inch) to pixels at the given DPI, rounding to the
        /// nearest integer through Convert.ToInt32.
        /// </summary>
        private static int CalcWidthInPixels(
            float width,
            float dpi)
            => System.Convert.ToInt32(width*dpi/1440);

        /// <summary>
        /// Holds the visible tile range and tile geometry for one render pass; LastTileColumn and
        /// LastTileRow are exclusive bounds.
        /// </summary>
        internal struct TileViewport
        {
            public readonly int FirstTileColumn;
            public readonly int LastTileColumn;
            public readonly int FirstTileRow;
            public readonly int LastTileRow;
            public readonly int LevelOfDetail;
            public readonly RectangleF MapRect;
            public readonly float TileWidth;
            public readonly float TileHeight;

            public TileViewport(
                int firstTileColumn,
                int lastTileColumn,
                int firstTileRow,
                int lastTileRow,
                int levelOfDetail,
                RectangleF mapRect)
            {
                FirstTileColumn = firstTileColumn;
                LastTileColumn = lastTileColumn;
                FirstTileRow = firstTileRow;
                LastTileRow = lastTileRow;
                LevelOfDetail = levelOfDetail;
                MapRect = mapRect;
                // Tile size is recomputed from the level the same way CreateViewport computes it,
                // so both use identical cell sizes.
                var count = (int)System.Math.Pow(2, levelOfDetail);
                TileWidth = mapRect.Width/count;
                TileHeight = mapRect.Height/count;
            }
        }
    }
}
