/*
 * Defines a disposable drawing target shaped like a GDI device context, holding pen, brush, font,
 * colors, ROP2, fill modes, a clip region, window and viewport mapping with a MapMode, and a
 * transform. Drawing calls take only geometry, so they depend on that state being set first.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Numerics;
	using GrapeCity.Documents.Metafile.Tools;

	internal interface IGraphicsContext : IDisposable
	{
		void DrawLines(PointF[] points);
		/// <summary>
		/// The To forms, like DrawLineTo and MoveTo, work from a current position rather than a
		/// start point in their arguments.
		/// </summary>
		void DrawLinesTo(PointF[] points);
		void DrawBeziers(PointF[] points);
		void DrawBeziersTo(PointF[] points);
		void DrawLineTo(Point toPoint);
		void MoveTo(Point toPoint);
		void Polygon(PointF[] points);
		void Polygons(PolyPath[] polys);
		void Rectangle(Rectangle boundingBox);
		void FillRectangle(Rectangle boundingBox, Color color);
		void FillRectangle(Rectangle boundingBox, GrapeCity.Documents.Drawing.Brush brush);
		void RoundRectangle(Rectangle boundingBox, int cornerWidth, int cornerHeight);
		void Ellipse(Rectangle boundingBox);
		/// <summary>
		/// These take no arguments, so they act on the path that BeginPath, CloseFigure and EndPath
		/// build inside the context.
		/// </summary>
		void DrawCurrentPath();
		void FillCurrentPath();
		void ResetCurrentPath();
		void DrawImage(byte[] image, Rectangle destRect, Rectangle srcRect, bool makeTransparent);
		/// <summary>
		/// rcl is in logical units when logical is set, else in device units.
		/// </summary>
		void DrawString(string text, Rectangle rcl, bool logical);
		void DrawPie(DrawBox box, PointF ptStart, PointF ptEnd);
		bool IsWordpadDocObject { get; set; }
		void SaveContext();
		/// <summary>
		/// RestoreContext takes a relative offset instead of an id returned by SaveContext.
		/// </summary>
		void RestoreContext(int relative);
		/// <summary>
		/// The handle table is saved and restored apart from the context state.
		/// </summary>
		void SaveHandleTable();
		void RestoreHandleTable();
		void IntersectClip(Rectangle clipRect);
		/// <summary>
		/// This variant takes clipRect in device units, unlike IntersectClip.
		/// </summary>
		void IntersectClipDeviceUnits(Rectangle clipRect);
		void ResetClip();
		void IntersectClipWithCurrentPath();
		ArrayList HandleTable { get; }
		GrapeCity.Documents.Drawing.Pen Pen { get; set; }
		ROP2 Rop2 { get; set; }
		GrapeCity.Documents.Drawing.Brush Brush { get; set; }
		FontDescriptor Font { get; set; }
		void BeginPath();
		void EndPath();
		void CloseFigure();
		SizeF Frame { get; set; }
		Point WindowOrigin { get; set; }
		Size WindowExtent { get; set; }
		Point ViewportOrigin { get; set; }
		Size ViewportExtent { get; set; }
		MapMode MapMode { get; set; }
		void SetScaleTransform(float matrix);
		void MultiplyScaleTransform(float matrix);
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
