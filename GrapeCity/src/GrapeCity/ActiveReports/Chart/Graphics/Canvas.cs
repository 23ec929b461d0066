/*
 * Declares an abstract drawing surface that chart rendering code draws through, leaving each
 * operation to a subclass: clipping, stroking polylines, lines and paths, five FillPath overloads
 * that differ only in how the fill is described, anti-alias mode changes, text measuring and
 * drawing, and a start/end pair whose end call reports a region and bounds through out parameters.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Graphics
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class Canvas
	{
		public abstract void SetClip(RectangleF rect);
		public abstract void ResetClip();
		/// <summary>
		/// The polyline overload is the only stroke call that takes a join kind and flags for
		/// closing and centring; DrawLine takes just a colour.
		/// </summary>
		public abstract void DrawPolyline(PointF[] polyline, Color color, int width, LineStyle style, bool isClosed, bool isCentered, Core.Objects.LineJoin lineJoin);
		public abstract void DrawLine(PointF p1, PointF p2, Color color);
		public abstract void DrawPath(Drawing.Drawing2D.GraphicsPath path, Color color, int width, LineStyle style);
		/// <summary>
		/// centerPoint is nullable, so callers may pass null rather than a point.
		/// </summary>
		public abstract void FillPath(Drawing.Drawing2D.GraphicsPath path, Drawing.Drawing2D.GraphicsPath surroundPath, PointF? centerPoint, Color centerColor, Color[]colors, System.Numerics.Matrix3x2 brushTransform);
		public abstract void FillPath(Drawing.Drawing2D.GraphicsPath path, RectangleF bounds, Color[] colors, float[] projections, float angle, System.Numerics.Matrix3x2 brushTransform);
		public abstract void FillPath(Drawing.Drawing2D.GraphicsPath path, Color color);
		public abstract void FillPath(Drawing.Drawing2D.GraphicsPath path, Drawing.Drawing2D.HatchStyle hatchStyle, Color foreColor, Color backColor);
		public abstract void FillPath(Drawing.Drawing2D.GraphicsPath path, Drawing.Image image, bool repeat, float opacity, System.Numerics.Matrix3x2 brushTransform);
		/// <summary>
		/// Declared as a push/pop pair, so callers should balance each PushAAMode with a PopAAMode.
		/// </summary>
		public abstract void PushAAMode(AntiAliasMode mode);
		public abstract void PopAAMode();
		public abstract SizeF MeasureText(string text, TextStyle textStyle);
		public abstract void DrawText(string text, TextStyle textStyle, RectangleF bounds, PointF rotationAnchor);

		public abstract void RegisteredDrawStart();
		/// <summary>
		/// Both results come back through out parameters, so a caller must supply variables for the
		/// region and the bounds.
		/// </summary>
		public abstract void RegisteredDrawEnd(out Drawing.Region region, out RectangleF bounds);

	}
}
