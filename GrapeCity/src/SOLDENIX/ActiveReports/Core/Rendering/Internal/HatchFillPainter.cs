/*
 * Fills a rectangle with a hatch pattern built from a three-item argument array of style name,
 * foreground color and background color. FillHatch checks the count, normalises the size through
 * GetSize, parses the style and colors with fallbacks, then fills with a brush that the using
 * block disposes.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;
using FColor = System.Drawing.Color;
using FRectangleF = System.Drawing.RectangleF;
using FSizeF = System.Drawing.SizeF;
using FHatchStyle = GrapeCity.ActiveReports.Drawing.HatchStyleEx;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class HatchFillPainter
	{
		private static FHatchStyle ParseHatchStyle(string s)
		{
			try
			{
				// Unknown style names fall back to Cross; matching ignores case.
				return (FHatchStyle)Enum.Parse(typeof(FHatchStyle), s, ignoreCase: true);
			}
			catch (ArgumentException)
			{
			}
			return FHatchStyle.Cross;
		}

		private static FColor ParseColor(object o, FColor defaultColor)
		{
			// Null or empty text gives the default; only an ArgumentException from ToColor is
			// caught.
			string text = o?.ToString();
			if (string.IsNullOrEmpty(text))
			{
				return defaultColor;
			}
			try
			{
				return text.ToColor();
			}
			catch (ArgumentException)
			{
				return defaultColor;
			}
		}

		/// <summary>
		/// Expects exactly hatch style, foreground color and background color; oa[0] must not be
		/// null.
		/// </summary>
		internal static void FillHatch(RectangleF r, global::GrapeCity.ActiveReports.Drawing.IDrawingCanvas g, params object[] oa)
		{
			if (oa == null || oa.Length != 3)
			{
				return;
			}
			// SizeF.IsEmpty is true only when both sides are zero, so a zero-by-zero cell draws
			// nothing.
			SizeF sizeF = GetSize(r.Width, r.Height);
			if (sizeF.IsEmpty)
			{
				return;
			}
			FHatchStyle hatchStyle = ParseHatchStyle(oa[0].ToString());
			// An unparsable foreground falls back to white and an unparsable background to black.
			FColor color = ParseColor(oa[1], FColor.White);
			FColor color2 = ParseColor(oa[2], FColor.Black);
			// The extra unit on width and height makes the fill cover the far edges.
			RectangleF rect = new RectangleF(r.Left, r.Top, sizeF.Width + 1f, sizeF.Height + 1f);
			using (global::GrapeCity.ActiveReports.Drawing.BrushEx brushEx = g.CreateHatchBrush(hatchStyle, color, color2))
			{
				g.FillRectangle(brushEx, rect);
			}
		}

		private static SizeF GetSize(float width, float height)
		{
			// Twips become points by dividing by 20, then go back to twips. Example: 1440 twips
			// give 72 points, which give 1440 twips again.
			GrapeCity.ActiveReports.PageReportModel.Length length = new GrapeCity.ActiveReports.PageReportModel.Length((double)(height / 20f), GrapeCity.ActiveReports.PageReportModel.Length.Unit.Points);
			GrapeCity.ActiveReports.PageReportModel.Length length2 = new GrapeCity.ActiveReports.PageReportModel.Length((double)(width / 20f), GrapeCity.ActiveReports.PageReportModel.Length.Unit.Points);
			return new SizeF((float)length2.ToTwips(), (float)length.ToTwips());
		}
	}
}
