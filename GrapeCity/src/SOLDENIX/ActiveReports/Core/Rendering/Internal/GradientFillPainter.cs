/*
 * Fills a rectangle on a drawing canvas with a two-color gradient described by three loose
 * arguments: a gradient type name, a start color and an end color. FillGradient checks the
 * arguments and parses them with fallbacks of Vertical, white and black. If one color is
 * transparent, it is replaced by the other color at zero alpha. CreateGradientBrush then builds a
 * linear or radial brush for the type, and FillGradient fills the rectangle and disposes the
 * brush.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;
using FColor = System.Drawing.Color;
using FPoint = System.Drawing.PointF;
using FRectF = System.Drawing.RectangleF;
using FSizeF = System.Drawing.SizeF;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class GradientFillPainter
	{
		public enum GradientType
		{
			Horizontal,
			Vertical,
			DiagonalUp,
			DiagonalDown,
			FromCenter,
			FromCorner
		}

		private static global::GrapeCity.ActiveReports.Drawing.BrushEx CreateGradientBrush(global::GrapeCity.ActiveReports.Drawing.IDrawingCanvas g, RectangleF rect, GradientType type, FColor start, FColor end)
		{
			global::GrapeCity.ActiveReports.Drawing.BrushEx brushEx = null;
			float num;
			switch (type)
			{
			// Runs from bottom-left to top-right, while DiagonalDown runs top-left to
			// bottom-right.
			case GradientType.DiagonalUp:
				brushEx = g.CreateLinearGradientBrush(new PointF(rect.Left, rect.Bottom), new PointF(rect.Right, rect.Top), start, end, (global::GrapeCity.ActiveReports.Drawing.BlendEx)null);
				break;
			case GradientType.DiagonalDown:
				brushEx = g.CreateLinearGradientBrush(new PointF(rect.Left, rect.Top), new PointF(rect.Right, rect.Bottom), start, end, (global::GrapeCity.ActiveReports.Drawing.BlendEx)null);
				break;
			case GradientType.FromCenter:
			case GradientType.FromCorner:
			{
				// Radius is half the diagonal, so the circle reaches the corners: a 30 by 40
				// rectangle gives 25.
				num = (float)Math.Sqrt(rect.Width * rect.Width + rect.Height * rect.Height) / 2f;
				PointF centerPoint = new PointF(rect.Left + rect.Width / 2f, rect.Top + rect.Height / 2f);
				// FromCorner passes the two colors in the reverse order of FromCenter.
				brushEx = g.CreateRadialGradientBrush(centerPoint, num, num, (type == GradientType.FromCenter) ? start : end, (type == GradientType.FromCenter) ? end : start);
				break;
			}
			case GradientType.Horizontal:
				brushEx = g.CreateLinearGradientBrush(new PointF(rect.Left, rect.Top), new PointF(rect.Right, rect.Top), start, end, (global::GrapeCity.ActiveReports.Drawing.BlendEx)null);
				break;
			case GradientType.Vertical:
				brushEx = g.CreateLinearGradientBrush(new PointF(rect.Left, rect.Top), new PointF(rect.Left, rect.Bottom), start, end, (global::GrapeCity.ActiveReports.Drawing.BlendEx)null);
				break;
			}
			// Stays null for a value outside the listed cases, and FillGradient then skips the
			// fill.
			return brushEx;
		}

		private static GradientType ParseGradientType(string s)
		{
			try
			{
				// Matching ignores case, so "horizontal" and "Horizontal" both parse.
				return (GradientType)Enum.Parse(typeof(GradientType), s, ignoreCase: true);
			}
			catch (ArgumentException)
			{
			}
			// Any name that cannot be parsed falls back to a vertical gradient.
			return GradientType.Vertical;
		}

		private static FColor ParseColor(object o, FColor defaultColor)
		{
			string text = o?.ToString();
			if (string.IsNullOrEmpty(text))
			{
				return defaultColor;
			}
			try
			{
				// A string that cannot be parsed as a color throws ArgumentException and falls
				// back to the default.
				return text.ToColor();
			}
			catch (ArgumentException)
			{
				return defaultColor;
			}
		}

		internal static void FillGradient(RectangleF r, global::GrapeCity.ActiveReports.Drawing.IDrawingCanvas g, params object[] oa)
		{
			// Exactly three arguments are required: type, start color and end color.
			if (oa == null || oa.Length != 3)
			{
				return;
			}
			SizeF sizeF = GetSize(r.Width, r.Height);
			// SizeF.IsEmpty is true only when both dimensions are zero.
			if (sizeF.IsEmpty)
			{
				return;
			}
			GradientType type = ParseGradientType(oa[0].ToString());
			FColor color = ParseColor(oa[1], FColor.White);
			FColor color2 = ParseColor(oa[2], FColor.Black);
			// A transparent end takes the other color's RGB at zero alpha, so the gradient fades
			// opacity rather than blending toward the transparent color's channels.
			if (color.IsTransparent())
			{
				color = FColor.FromArgb(0, color2);
			}
			if (color2.IsTransparent())
			{
				color2 = FColor.FromArgb(0, color);
			}
			// The filled area is one unit larger than the computed size in each direction.
			RectangleF rect = new RectangleF(r.Left, r.Top, sizeF.Width + 1f, sizeF.Height + 1f);
			using (global::GrapeCity.ActiveReports.Drawing.BrushEx brushEx = CreateGradientBrush(g, rect, type, color, color2))
			{
				if (brushEx != null)
				{
					g.FillRectangle(brushEx, rect);
				}
			}
		}

		private static SizeF GetSize(float width, float height)
		{
			// Divides by 20 into points and converts back to twips, so at 20 twips per point a
			// width of 1440 becomes 72 pt and then 1440 again.
			GrapeCity.ActiveReports.PageReportModel.Length length = new GrapeCity.ActiveReports.PageReportModel.Length((double)(height / 20f), GrapeCity.ActiveReports.PageReportModel.Length.Unit.Points);
			GrapeCity.ActiveReports.PageReportModel.Length length2 = new GrapeCity.ActiveReports.PageReportModel.Length((double)(width / 20f), GrapeCity.ActiveReports.PageReportModel.Length.Unit.Points);
			return new SizeF((float)length2.ToTwips(), (float)length.ToTwips());
		}
	}
}
