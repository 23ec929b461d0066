/*
 * Draws a data bar: a solid rectangle from a midpoint to a value position, scaled between a
 * minimum and a maximum. DrawProgressBar reads five to eight arguments: value, minimum, maximum,
 * midpoint and bar color. A sixth argument alone is a negative color, seven adds explicit width
 * and height, and eight adds both. GetBarSize gives the size in 96-dpi pixels, and DefinePoints
 * turns value and midpoint into pixel offsets. The fill converts pixels back to twips at 15 per
 * pixel.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;
using FColor = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ProgressBarPainter
	{
		internal static void DrawProgressBar(RectangleF r, global::GrapeCity.ActiveReports.Drawing.IDrawingCanvas g, object[] oa)
		{
			if (oa == null)
			{
				return;
			}
			int count = oa.Length;
			if (count < 5 || count > 8)
			{
				return;
			}
			float value = ToSingle(oa[0]);
			float min = ToSingle(oa[1]);
			float max = ToSingle(oa[2]);
			float midPoint = ToSingle(oa[3]);
			// A zero or negative range would make DefinePoints divide by zero, so nothing is
			// drawn.
			if (max <= min)
			{
				return;
			}
			// The midpoint is clamped into the range from min to max.
			midPoint = Math.Min(midPoint, max);
			midPoint = Math.Max(midPoint, min);
			FColor color = FColor.Green;
			if (IsValidColor(oa[4]))
			{
				color = oa[4].ToString().ToColor();
			}
			SizeF sizeF = GetBarSize(r.Width, r.Height, oa);
			if (sizeF.IsEmpty)
			{
				return;
			}
			// Below the midpoint, the negative color replaces the bar color when one is supplied
			// and valid.
			if (value < midPoint)
			{
				FColor fColor = GetNegativeColor(oa);
				if (!fColor.IsEmpty)
				{
					color = fColor;
				}
			}
			int width = (int)sizeF.Width;
			int height = (int)sizeF.Height;
			// Only the width is scaled; the bar always spans the full height. With min 0, max 100,
			// mid 50, value 75 and width 200, the bar runs from 100 to 150.
			DefinePoints(value, min, max, midPoint, width, out var startX, out var endX);
			using (global::GrapeCity.ActiveReports.Drawing.BrushEx brushEx = g.CreateSolidBrush(color))
			{
				// Min and Abs let the bar grow left when the value lies below the midpoint; 15
				// twips equal one 96-dpi pixel.
				g.FillRectangle(brushEx, new RectangleF(r.Left + Math.Min(startX, endX) * 15f, r.Top, Math.Abs(startX - endX) * 15f, (float)height * 15f));
			}
		}

		private static FColor GetNegativeColor(object[] oa)
		{
			// The negative color sits at index 5 when there are six arguments and at index 7 when
			// there are eight.
			object obj = oa.Length switch
			{
				6 => oa[5], 
				8 => oa[7], 
				_ => null, 
			};
			if (IsValidColor(obj))
			{
				return obj.ToString().ToColor();
			}
			return FColor.Empty;
		}

		private static SizeF GetBarSize(float width, float height, object[] oa)
		{
			SizeF result = new SizeF(0f, 0f);
			// Explicit width and height at indexes 5 and 6 take precedence over the cell size.
			if (oa.Length > 6)
			{
				if (oa[5] == null || oa[6] == null)
				{
					return result;
				}
				GrapeCity.ActiveReports.PageReportModel.Length length = new GrapeCity.ActiveReports.PageReportModel.Length(oa[5].ToString());
				GrapeCity.ActiveReports.PageReportModel.Length length2 = new GrapeCity.ActiveReports.PageReportModel.Length(oa[6].ToString());
				if (!length.IsValid || !length2.IsValid)
				{
					return result;
				}
				return new SizeF((float)(length.ToInches() * 96.0), (float)(length2.ToInches() * 96.0));
			}
			// Treats the cell size as twips: 1440 becomes 72 pt, then 1 inch, then 96 px.
			if (width > 0f && height > 0f)
			{
				GrapeCity.ActiveReports.PageReportModel.Length length3 = new GrapeCity.ActiveReports.PageReportModel.Length((double)(height / 20f), GrapeCity.ActiveReports.PageReportModel.Length.Unit.Points);
				GrapeCity.ActiveReports.PageReportModel.Length length4 = new GrapeCity.ActiveReports.PageReportModel.Length((double)(width / 20f), GrapeCity.ActiveReports.PageReportModel.Length.Unit.Points);
				return new SizeF((float)(length4.ToInches() * 96.0), (float)(length3.ToInches() * 96.0));
			}
			return result;
		}

		public static void DefinePoints(float value, float min, float max, float midPoint, float size, out float midX, out float valueX)
		{
			float range = max - min;
			// A value above max is clamped to max, and one below min is clamped to zero offset.
			float clampedValue = Math.Min(value, max) - min;
			if (clampedValue < 0f)
			{
				clampedValue = 0f;
			}
			float valueRatio = clampedValue / range;
			float midRatio = (midPoint - min) / range;
			midX = midRatio * size;
			valueX = valueRatio * size;
		}

		private static float ToSingle(object o)
		{
			if (o == null)
			{
				return 0f;
			}
			// Null, or a value that cannot be converted, counts as zero.
			try
			{
				return Convert.ToSingle(o);
			}
			catch (FormatException)
			{
				return 0f;
			}
			catch (InvalidCastException)
			{
				return 0f;
			}
		}

		private static bool IsValidColor(object o)
		{
			string text = o?.ToString();
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}
			try
			{
				// A color string counts as valid only if it parses to a color that is not Empty.
				return !text.ToColor().Equals(FColor.Empty);
			}
			catch (ArgumentException)
			{
				return false;
			}
		}
	}
}
