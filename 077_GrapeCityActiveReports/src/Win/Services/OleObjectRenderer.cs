using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Security;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Win.Services
{
    /// <summary>
    /// Renderer for <see cref="OleObject"/>.
    /// </summary>
#if !DEBUG    // hide in release version
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public sealed class OleObjectRenderer : IOleObjectRenderer
    {
        /// <summary>
        /// Instance of <see cref="OleObjectRenderer"/>.
        /// </summary>
        public static readonly OleObjectRenderer Instance = new OleObjectRenderer();

        /// <summary>
        /// Renders <see cref="OleObject"/> to <see cref="Document.Drawing.Image"/>.
        /// </summary>
        /// <param name="ole">OleObjejct to render.</param>
        /// <param name="pageOffset">Dptial page offset.</param>
        /// <param name="startPos">Dptial start position on page.</param>
        /// <param name="endPos">Dptial end position on page.</param>
        /// <param name="fullTrust">Full trust flag.</param>
        /// <returns>Rendering <see cref="OleObject"/> to <see cref="Document.Drawing.Image"/>.</returns>
        public Document.Drawing.Image Render(OleObject ole, PointF pageOffset, float startPos, float endPos, bool fullTrust)
        {
            System.Drawing.Image image;
            float dpiX, dpiY;
            int width, height;
            var stream = new MemoryStream();

            using (var refBitmap = new Bitmap(1, 1))
            using (var refGraphics = Graphics.FromImage(refBitmap))
            {
                dpiX = refGraphics.DpiX;
                dpiY = refGraphics.DpiY;
                width = (int)Math.Floor(ole.Size.Width * dpiX);
                height = (int)Math.Floor(ole.Size.Height * dpiY);

                if (!fullTrust || ole.CompatibilityMode == CompatibilityModes.CrossPlatform)
                {
                    var bitmap = new Bitmap(width, height);
                    bitmap.SetResolution(dpiX, dpiY);
                    image = bitmap;
                }
                else
                {
                    try
                    {
                        lock (DocumentBase<Document.Section.Page>.MetafileLockObject)
                        {
                            image = CreateMetafile(stream, refGraphics);
                        }
                    }
                    catch
                    {
                        var bitmap = new Bitmap(width, height);
                        bitmap.SetResolution(dpiX, dpiY);
                        image = bitmap;
                    }
                }
            }

            var graphics = Graphics.FromImage(image);
            var rectangle = new Rectangle(0, 0, width, height);
            var clipRect = rectangle;
            graphics.DrawRectangle(Pens.Transparent, rectangle);

            switch (ole.SizeMode)
            {
                case SizeModes.Zoom:
                {
                    var contentSize = ole.ContentSize;
                    var ratioX = contentSize.Width / ole.Size.Width;
                    var ratioY = contentSize.Height / ole.Size.Height;
                    const float epsilon = 1e-10f;
                    if (ratioX < ratioY)
                    {
                        var zoomWidth = contentSize.Height > epsilon
                            ? ole.Size.Height / contentSize.Height * contentSize.Width * dpiX
                            : 0f;
                        rectangle.X = (int)(rectangle.Left + (rectangle.Width - zoomWidth) / 2f);
                        rectangle.Width = (int)zoomWidth;
                    }
                    else
                    {
                        var zoomHeight = contentSize.Width > epsilon
                            ? ole.Size.Width / contentSize.Width * contentSize.Height * dpiY
                            : 0f;
                        rectangle.Y = (int)(rectangle.Top + (rectangle.Height - zoomHeight) / 2f);
                        rectangle.Height = (int)zoomHeight;
                    }
                    break;
                }
                case SizeModes.Clip:
                {
                    var clipped = rectangle;
                    var contentSize = ole.ContentSize;
                    var pixelSize = new Size((int)(contentSize.Width * dpiX), (int)(contentSize.Height * dpiY));
                    clipped.Width = pixelSize.Width;
                    clipped.Height = pixelSize.Height;
                    switch (ole.PictureAlignment)
                    {
                        case PictureAlignment.TopRight:
                            clipped.Offset(rectangle.Width - pixelSize.Width, 0);
                            break;
                        case PictureAlignment.Center:
                            clipped.Offset((rectangle.Width - pixelSize.Width) / 2, (rectangle.Height - pixelSize.Height) / 2);
                            break;
                        case PictureAlignment.BottomLeft:
                            clipped.Offset(0, rectangle.Height - pixelSize.Height);
                            break;
                        case PictureAlignment.BottomRight:
                            clipped.Offset(rectangle.Width - pixelSize.Width, rectangle.Height - pixelSize.Height);
                            break;
                        case PictureAlignment.TopLeft:
                            break;
                    }
                    rectangle = clipped;
                    break;
                }
            }

            DrawContent(ole, graphics, rectangle, clipRect);
            graphics.Dispose();

            if (image is Bitmap)
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                image.Dispose();
                stream.Position = 0;
                return Document.Drawing.Image.FromStream(stream, Document.Drawing.Imaging.ImageFormat.Png, width, height, dpiX, dpiY);
            }

            image.Dispose();
            stream.Position = 0;
            return Document.Drawing.Image.FromStream(stream, Document.Drawing.Imaging.ImageFormat.Emf, width, height, dpiX, dpiY);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static System.Drawing.Image CreateMetafile(Stream stream, System.Drawing.Graphics refGfx)
        {
            var metafile = new Metafile(stream, refGfx.GetHdc(), EmfType.EmfPlusDual);
            refGfx.ReleaseHdc();
            return metafile;
        }
        /// <summary>
        /// Draws ole content  on graphics.
        /// </summary>
        /// <param name="ole">OLE object.</param>
        /// <param name="graphics">Graphics canvas.</param>
        /// <param name="rectangle">Rectangle of OLE object on page.</param>
        /// <param name="clipRect">Clipping rectangle.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void DrawContent(OleObject ole, Graphics graphics, Rectangle rectangle, Rectangle clipRect)
        {
            if (ole.OleHandler != null)
            {
                var clipped = false;
                Region savedClip = null;
                if (clipRect.Left > rectangle.Left || clipRect.Top > rectangle.Top || clipRect.Right < rectangle.Right || clipRect.Bottom < rectangle.Bottom)
                {
                    clipped = true;
                    savedClip = graphics.Clip.Clone();
                    graphics.IntersectClip(clipRect);
                }

                var hdc = graphics.GetHdc();
                try
                {
                    LUtils.CallMethod(ole.OleHandler, "Draw", new object[] { hdc, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height, clipRect.Left, clipRect.Top, clipRect.Width, clipRect.Height });
                }
                catch (Exception)
                {
                    // ignored
                }
                graphics.ReleaseHdc(hdc);

                if (clipped)
                {
                    graphics.Clip = savedClip;
                    savedClip.Dispose();
                }
            }
        }

        private class LUtils
        {
            /// <summary>
            /// Call methods
            /// </summary>
            /// <param name="obj">The object with method</param>
            /// <param name="methodName">The method name</param>
            /// <param name="parms">The parameters to call</param>
            /// <returns>When the method will have return value returns it</returns>
            public static object CallMethod(object obj, string methodName, object[] parms)
            {
                object rvalue = null;
                try
                {

                    var method = obj.GetType().GetMethod(methodName);
                    if (method != null)
                    {
                        rvalue = method.Invoke(obj, parms);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
                return rvalue;
            }
        } //End class

    }
}
