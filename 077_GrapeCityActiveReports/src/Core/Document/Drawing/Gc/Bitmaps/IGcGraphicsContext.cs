/*
 * Describes a disposable drawing surface with GDI-style state: paths built with move, line and
 * Bezier calls between BeginPath and EndPath, shape, image, text and pie drawing, clipping, saving
 * and restoring context and handle tables, and coordinate mapping through window, viewport, map
 * mode and transforms. Pen, brush, font, colors, raster operation and fill modes are exposed as
 * readable and writable properties rather than passed to each drawing call.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc.Bitmaps
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Numerics;
    using GrapeCity.Documents.Drawing;
    using GrapeCity.Documents.Metafile.Tools;

    internal interface IGcGraphicsContext : IDisposable
    {
        void DrawLines(PointF[] points);

        void DrawLinesTo(PointF[] points);

        void DrawBeziers(PointF[] points);

        void DrawBeziersTo(PointF[] points);

        void DrawLineTo(Point toPoint);

        void MoveTo(Point toPoint);

        void Polygon(PointF[] points);

        void Polygons(PointPolygon[] polys);

        void Rectangle(Rectangle boundingBox);

        void FillRectangle(Rectangle boundingBox, Color color);

        void FillRectangle(Rectangle boundingBox, GrapeCity.Documents.Drawing.Brush brush);

        void RoundRectangle(Rectangle boundingBox, int cornerWidth, int cornerHeight);

        void Ellipse(Rectangle boundingBox);

        /// <summary>
        /// DrawCurrentPath, FillCurrentPath and ResetCurrentPath act on the path assembled between
        /// BeginPath and EndPath.
        /// </summary>
        void DrawCurrentPath();

        void FillCurrentPath();

        void ResetCurrentPath();

        void DrawImage(byte[] image, Rectangle destRect, Rectangle srcRect, bool makeTransparent);

        void DrawString(string text, Rectangle rcl);

        void DrawPie(EllipseBounds box, PointF ptStart, PointF ptEnd);

        bool IsWordpadDocObject { get; set; }

        void SaveContext();

        void RestoreContext(int relative);

        /// <summary>
        /// The handle table is saved and restored apart from the drawing context and is exposed as
        /// an untyped ArrayList through HandleTable.
        /// </summary>
        void SaveHandleTable();

        void RestoreHandleTable();

        void IntersectClip(Rectangle clipRect);

        /// <summary>
        /// Differs from IntersectClip only in taking the rectangle in device units instead of
        /// logical units.
        /// </summary>
        void IntersectClipDeviceUnits(Rectangle clipRect);

        void ResetClip();

        void IntersectClipWithCurrentPath();

        ArrayList HandleTable { get; }

        GrapeCity.Documents.Drawing.Pen Pen { get; set; }

        ROP2 Rop2 { get; set; }

        GrapeCity.Documents.Drawing.Brush Brush { get; set; }

        GcFont Font { get; set; }

        void BeginPath();

        void EndPath();

        void CloseFigure();

        SizeF Frame { get; set; }

        /// <summary>
        /// Window origin and extent, viewport origin and extent and MapMode together define the
        /// mapping from logical to device coordinates.
        /// </summary>
        Point WindowOrigin { get; set; }

        Size WindowExtent { get; set; }

        Point ViewportOrigin { get; set; }

        Size ViewportExtent { get; set; }

        MapMode MapMode { get; set; }

        void SetScaleTransform(float matrix);

        /// <summary>
        /// SetScaleTransform replaces the scale with one float, while this multiplies the current
        /// scale by it.
        /// </summary>
        void MultiplyScaleTransform(float matrix);

        /// <summary>
        /// append chooses whether the matrix is applied after or before the current transform.
        /// </summary>
        void MultiplyTransform(Matrix3x2 matrix, bool append);

        void SetTransform(Matrix3x2 matrix);

        Color TextColor { get; set; }

        Color BackColor { get; set; }

        GdiTextAlign TextAlign { get; set; }

        GdiBackgroundFillMode BackgroundFillMode { get; set; }

        GdiPolyFillMode PolyFillMode { get; set; }

        Size Size { get; set; }

        bool IsMeasuringDevice { get; }
    }
}
