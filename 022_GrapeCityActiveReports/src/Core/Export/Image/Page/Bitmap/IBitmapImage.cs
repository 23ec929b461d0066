/*
 * Describes a disposable page image that exposes graphics to draw on and saves to a stream in a
 * chosen format, together with the settings used to create it.
 */
namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap
{
    using System;
    using System.Drawing;
    using System.IO;

    using GrapeCity.ActiveReports.Export.Image.Page;

    internal interface IBitmapImage : IDisposable
    {
        GrapeCity.Documents.Drawing.GcGraphics Graphics { get; }

        void Save(Stream outStream, ImageFormats format);
    }

    internal struct ImageSettings
    {
        public Color BackgroundColor;
        public float DpiX;
        public float DpiY;
        /// <summary>
        /// On a 0–100 scale; WicImage divides it by 100 for the JPEG encoder.
        /// </summary>
        public int JpegQuality;
        public ImageFormats Format;
    }
}
