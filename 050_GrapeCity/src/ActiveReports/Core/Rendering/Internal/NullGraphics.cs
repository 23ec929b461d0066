/*
 * A drawing canvas that accepts every drawing, fill, text, clip and anti-alias call and discards
 * it, keeping no state between calls. Text measurement and clip queries answer with fixed empty
 * results instead of measuring anything.
 */
using GrapeCity.ActiveReports.Drawing;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;


namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class NullGraphics : CanvasBase
	{
		protected override void SetClipCore(RectangleF rect)
		{
		}

		protected override void ResetClipCore()
		{
		}

		internal override void DrawPolygonCore(Pen2 pen, PointF[] pts, bool pseudo, bool shiftDiagonal)
		{
		}

		public override void FillPolygon(FillStyle2 fillStyle, PointF[] polygon)
		{
		}

		public override void FillAndDrawPath(FillStyle2 fillStyle, Pen2 pen, PathEx path)
		{
		}

		public override void DrawRectangle(Pen2 pen, RectangleF bounds, bool isCentered)
		{
		}

		public override void FillRectangle(FillStyle2 fillStyle, RectangleF bounds)
		{
		}

		public override void PushAAMode(AntiAliasMode mode)
		{
		}

		public override void PopAAMode()
		{
		}

		public override MeasuredText MeasureTextEx(string text, PointF anchorPoint, TextStyle2 textStyle)
		{
			// Callers receive the type's default value for any text and style, so no real size
			// comes back.
			return default(MeasuredText);
		}

		public override void DrawText(string text, TextStyle2 style, PointF anchorPoint)
		{
		}

		internal override void ResetStateCore()
		{
		}

		internal override void GetClipRegionCore(out RegionEx r, out RectangleF bounds)
		{
			// Clip settings are never recorded, so the query always reports a new region with
			// empty bounds.
			r = new RegionEx();
			bounds = RectangleF.Empty;
		}
	}
}
