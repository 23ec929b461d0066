/*
 * Presents one image record from a section page (JPEG, PNG or EMF, embedded or linked) as a viewer
 * page item. Its bounds can be narrowed by clip records that come before it on the page. The
 * constructor rejects other record types and works out the clipped bounds with GetBounds. It also
 * captures a closure that GetImage runs at the requested resolution. Every run loads the source
 * image again and draws it into a new bitmap the size of the clipped bounds: shifted and unscaled
 * when clipping cut the width, stretched to fill otherwise.
 */
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Document.Section;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Size = GrapeCity.Viewer.Common.Size;
using Rect = GrapeCity.Viewer.Common.Rect;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class CanvasImageItem : DocumentModel.IImageItem, DocumentModel.IPageItem
    {
        private readonly Rect _bounds;
        private readonly int _index;
        private readonly Func<float, float, System.Drawing.Image> _imageGetter;
        public CanvasImageItem(ResourcedCanvasItem record, int index)
        {
            if (record == null)
            {
                throw new ArgumentNullException(nameof(record));
            }
            if (!CanvasImageItem.Acceptable(record))
            {
                throw new ArgumentException($"Unacceptable record type:{record.GetType()}");
            }
            _bounds = record.Bounds.ToRect();
            _index = index;
            // GetBounds replaces the record's own bounds with the narrowest candidate found on the
            // page, so Bounds and every rendered bitmap reflect the clip.
            _bounds = GetBounds(record, this.ItemIndex);
            _imageGetter = (dpiX, dpiY) =>
                {
                    // The pixel size comes from the clipped bounds scaled by the two dpi factors
                    // and rounded, not from the source image, so the bitmap always fits the
                    // visible area.
                    var size = _bounds.Size.Scale(dpiX, dpiY).ToSystemRound();
                    var result = new Bitmap(size.Width, size.Height);
                    using (var g = Graphics.FromImage(result))
                    {
                        var img = ImageUtils.LoadImage(record);
                        // When the image cannot be loaded, the caller still gets a bitmap of the
                        // right size, cleared to transparent.
                        if (img == null)
                        {
                            g.Clear(Color.Transparent);
                            return result;
                        }
                        var b = record.Bounds.ToRect();
                        // Only width is compared: a clip that narrows just the height falls to the
                        // stretch branch.
                        if (b.Width > _bounds.Width)
                        {
                            // this is an intersected image: cut edges relatively to the record clip bounds 
                            int dx = (int)((b.X - _bounds.X) * dpiX);
                            // The offsets are negative when the record starts left of or above the
                            // clip. For example, record X 1, clip X 1.5 and dpiX 96 give dx of
                            // -48, so the image's first 48 pixels fall outside the bitmap.
                            int dy = (int)((b.Y - _bounds.Y) * dpiY);
                            var location = new Point(dx, dy);
                            // note: draw without scaling, clipping
                            g.DrawImageUnscaled(img, new Rectangle(location, size));
                        }
                        else
                        {
                            g.DrawImage(img, new Rectangle(Point.Empty, size));
                        }
                        img.Dispose();
                    }
                    return result;
                };
        }

        /// <summary>
        /// Scans backward from itemIndex to the nearest ControlInfo, collecting the bounds of Rect
        /// and IntersectClip items, then adds the record's own bounds. Candidates are ordered by
        /// width alone, so with widths 5 and 3 the 3-wide one wins even if it is taller.
        /// </summary>
        internal static Rect GetBounds(ResourcedCanvasItem record, int itemIndex)
        {
            var rs = new List<Rect>();
            var items = record.Page.CanvasItems;
            // to determinate if the image is intersected we need to scan back to ControlInfo item
            for (int i = itemIndex; i >= 0; i--)
            {
                if (items[i] is ControlInfo)
                {
                    break;
                }
                var r = items[i] as GrapeCity.ActiveReports.Document.Section.Rect;
                if (r != null)
                {
                    rs.Add(r.Bounds.ToRect());
                }
                var ir = items[i] as IntersectClip;
                if (ir != null)
                {
                    rs.Add(ir.Bounds.ToRect());
                }
            }
            rs.Add(record.Bounds.ToRect());
            // take the first (smallest) from ordered by width
            return rs.OrderBy(r => r.Width).First();
        }
        public int ItemIndex
        {
            get
            {
                return _index;
            }
        }

        public Rect Bounds
        {
            get
            {
                return _bounds;
            }
        }

        /// <summary>
        /// Each call builds a new Bitmap that the caller owns and must dispose.
        /// </summary>
        public System.IDisposable GetImage(float dpiX, float dpiY)
        {
            return _imageGetter(dpiX, dpiY);
        }

        /// <summary>
        /// Only these six record types are accepted; the constructor throws for any other.
        /// </summary>
        public static bool Acceptable(ResourcedCanvasItem item)
        {
            return item is JPEGImage
                || item is PngImage
                || item is EnhMeta
                || item is JPEGLink
                || item is PngLink
                || item is EnhMetaLink;
        }
    }
}
