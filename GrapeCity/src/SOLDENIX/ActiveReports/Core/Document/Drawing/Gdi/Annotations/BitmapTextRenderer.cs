/*
 * Draws a text layout onto a GDI+ Graphics by first rendering it into a bitmap at device
 * resolution, then drawing that bitmap back at page size. Both renderers take the layout's width
 * and height, skip empty or clipped-out areas, and get per-axis scale from the Graphics transform.
 * They size the bitmap from that scale, draw the text into it, then draw it back with an
 * interpolation mode chosen from the transform, restoring the Graphics settings afterwards.
 * BitmapTextRenderer draws into a standalone GcBitmap and passes the pixels to GDI+ as a PNG
 * through a memory stream. DirectBitmapTextRenderer lets GcBitmap write straight into the locked
 * pixels of a GDI+ Bitmap.
 */
using System;
using System.Drawing;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;
using Image = System.Drawing.Image;
using InterpolationMode = System.Drawing.Drawing2D.InterpolationMode;
using PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
    /// <summary>
    /// Text rendering in bitmap layout using GcBitmap
    /// </summary>
    internal sealed class BitmapTextRenderer : ITextLayoutRenderer
    {
        ///<inheritdoc />
        public void Render( TextLayout tl, Graphics graphics, PointF location )
        {
            var l = location.X;
            var t = location.Y;
            // r and b are the width and height, not the right and bottom; a set MaxWidth or
            // MaxHeight wins over the measured content size.
            var r = tl.MaxWidth ?? tl.ContentWidth;
            var b = tl.MaxHeight ?? tl.ContentHeight;
            var bounds = new RectangleF(l, t, r, b);

            // RectangleF.IsEmpty is true for a zero or negative width or height, so such a layout
            // draws nothing.
            if( bounds.IsEmpty )
            {
                return;
            }
            // An empty clip rectangle skips the visibility test, so the text is still drawn.
            if( !graphics.ClipBounds.IsEmpty )
            {
                if( !graphics.ClipBounds.IntersectsWith( bounds ) )
                {
                    return;
                }
            }

            var matrix = graphics.Transform.Elements;
            // Elements holds M11, M12, M21, M22, dx, dy; a plain 2x scale gives scalex 2, and M11
            // 0 with M21 -1 gives sqrt(0 + 1) = 1.
            var scalex = matrix[2] == 0 ? matrix[0] : ( float )Math.Sqrt( matrix[0] * matrix[0] + matrix[2] * matrix[2] );
            var scaley = matrix[1] == 0 ? matrix[3] : ( float )Math.Sqrt( matrix[1] * matrix[1] + matrix[3] * matrix[3] );
            var imageWidth = bounds.Width * scalex;
            var imageHeight = bounds.Height * scaley;

            //0.5或更高的灰边将导致空白。
            //0.5 or higher gray will cause blanks.
            if( imageHeight < 0.5 || imageWidth < 0.5 )
                return;

            // The width gets at least one extra pixel, or the rounded-up scale if larger; a 100x20
            // layout at scale 2 becomes 202x40 pixels.
            imageWidth += Math.Max( 1, ( int )Math.Ceiling( scalex ) );
            var ceilingWidth = ( int )Math.Ceiling( imageWidth );
            var ceilingHeight = ( int )Math.Ceiling( imageHeight );
            var stream = new System.IO.MemoryStream();
            // The resolution is the device DPI times the scale, for example 192 at 96 DPI and
            // scale 2, so layout units fill the enlarged pixel grid.
            using( var gcBitmap = new GcBitmap( ceilingWidth, ceilingHeight, false, graphics.DpiX * scalex, graphics.DpiY * scaley, false ) )
            {
                gcBitmap.ApplyLicenseKey( "YOUR_LICENSE_KEY" );
                using( var gc = gcBitmap.CreateGraphics( Color.Transparent ) )
                {
                    gc.Renderer.Aliased = true;
                    gc.FillRectangle( new Rectangle( 0, 0, ceilingWidth, ceilingHeight ), Color.Transparent );
                    gc.DrawTextLayout( tl, PointF.Empty );
                }
                // PNG keeps the alpha channel, so the transparent background survives the trip
                // into a GDI+ Image.
                gcBitmap.SaveAsPng( stream );
            }

            // The stream must be rewound after writing, or Image.FromStream would start reading at
            // its end.
            stream.Position = 0;
            using( var img = Image.FromStream( stream ) )
            {
                ( ( Bitmap )img ).SetResolution( graphics.DpiX * scalex, graphics.DpiY * scaley );

                var oldPixelOffsetMode = graphics.PixelOffsetMode;
                var oldinterpolationMode = graphics.InterpolationMode;
                try
                {
                    // A product of M11 and M12 above 1e-6 selects bicubic smoothing; otherwise
                    // nearest-neighbour sampling copies pixels unblended.
                    bool rotated = ( Math.Abs( matrix[0] * matrix[1] ) > 1e-6f );
                    graphics.InterpolationMode = rotated ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
                    graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    // Dividing the pixel size by the scale undoes the transform, so 202 pixels at
                    // scale 2 cover 101 units and map back to 202 device pixels.
                    var rect = new RectangleF(location, new SizeF(img.Width / scalex, img.Height / scaley));
                    graphics.DrawImage(img, rect);
                }
                finally
                {
                    // Restored in finally so the caller's Graphics settings come back even if
                    // DrawImage throws.
                    graphics.PixelOffsetMode = oldPixelOffsetMode;
                    graphics.InterpolationMode = oldinterpolationMode;
                }
            }
        }
    }

    /// <summary>
    /// Rendering of text in bitmap layout using .Net approach
    /// </summary>
    internal sealed class DirectBitmapTextRenderer : ITextLayoutRenderer
    {
        ///<inheritdoc />
        public void Render( TextLayout tl, Graphics graphics, PointF location )
        {
            var l = location.X;
            var t = location.Y;
            var r = tl.MaxWidth ?? tl.ContentWidth;
            var b = tl.MaxHeight ?? tl.ContentHeight;
            var bounds = new RectangleF(l, t, r, b);

            if( bounds.IsEmpty )
            {
                return;
            }
            if( !graphics.ClipBounds.IsEmpty )
            {
                if( !graphics.ClipBounds.IntersectsWith( bounds ) )
                {
                    return;
                }
            }

            var matrix = graphics.Transform.Elements;
            // Gives the length of a matrix column: 0 when both entries are zero, the absolute
            // value when one is zero, otherwise sqrt(o² + i²), so (3, 4) gives 5.
            Func<float, float, float> getScale = (o, i) => o == 0 && i == 0 ? 0 : o == 0 ? Math.Abs(i) : 
                i == 0 ? Math.Abs(o) : (float)Math.Sqrt(o * o + i * i);
            var scalex = getScale(matrix[0], matrix[2]);
            var scaley = getScale(matrix[1], matrix[3]);
            var imageWidth = bounds.Width * scalex;
            var imageHeight = bounds.Height * scaley;

            //0.5或更高的灰边将导致空白。
            //0.5 or higher gray will cause blanks.
            if( imageHeight < 0.5 || imageWidth < 0.5 )
                return;

            imageWidth += Math.Max(1, (int)Math.Ceiling(scalex));
            var ceilingWidth = (int)Math.Ceiling(imageWidth);
            var ceilingHeight = (int)Math.Ceiling(imageHeight);

            // 32bpp ARGB keeps an alpha channel, so the untouched area stays transparent when the
            // bitmap is drawn back.
            using( var tempBitmap = new Bitmap( ceilingWidth, ceilingHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb ) )
            {
                tempBitmap.SetResolution( graphics.DpiX * scalex, graphics.DpiY * scaley );

                using( var g = Graphics.FromImage( tempBitmap ) )
                {
                    //wipe it transparent so that the text antialiasing will have no ClearType artifacts
                    g.Clear( Color.Transparent );
                }

                // LockBits exposes the pixel memory through Scan0, which the GcBitmap below draws
                // into directly.
                var bitmapData = tempBitmap.LockBits( new Rectangle( 0, 0, ceilingWidth, ceilingHeight ),
                                                               System.Drawing.Imaging.ImageLockMode.WriteOnly,
                                                               System.Drawing.Imaging.PixelFormat.Format32bppArgb );

                try
                {
                    // The GcBitmap wraps the locked buffer and is disposed inside the try, before
                    // the finally unlocks the bits.
                    using( var gcBitmap = new GcBitmap( bitmapData.Scan0, ceilingWidth, ceilingHeight, false, false,
                               graphics.DpiX * scalex, graphics.DpiY * scaley ) )
                    {
                        gcBitmap.ApplyLicenseKey( "YOUR_LICENSE_KEY" );
                        using( var gc = gcBitmap.CreateGraphics( Color.Transparent ) )
                        {
                            gc.DrawTextLayout( tl, PointF.Empty );
                        }
                    }
                }
                finally
                {
                    // Unlocking in finally releases the lock even when text drawing throws.
                    tempBitmap.UnlockBits( bitmapData );
                }

                var oldPixelOffsetMode = graphics.PixelOffsetMode;
                var oldinterpolationMode = graphics.InterpolationMode;
                try
                {
                    bool rotated = (Math.Abs(matrix[0] * matrix[1]) > 1e-6f);
                    graphics.InterpolationMode = rotated ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
                    graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    // As in BitmapTextRenderer, the size is divided by the scale so one bitmap
                    // pixel lands on one device pixel.
                    var rect = new RectangleF(location, new SizeF(tempBitmap.Width / scalex, tempBitmap.Height / scaley));
                    graphics.DrawImage( tempBitmap, rect );
                }
                finally
                {
                    graphics.PixelOffsetMode = oldPixelOffsetMode;
                    graphics.InterpolationMode = oldinterpolationMode;
                }
            }
        }
    }

}
