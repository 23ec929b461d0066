/*
 * Draws a horizontal bar indicator on a drawing canvas from an object array of 5, 7 or 9 entries,
 * in which minimum, maximum and color always come first. DrawIndicator checks the range, gets a
 * size from GetIndicatorSize and a start and length from GetValue, clamps them to the range, and
 * turns them into an offset and extent with Scale. A nonzero extent fills a band, and a zero
 * extent draws a small triangle marker. When drawSecondary is set, a thinner second band in its
 * own color is drawn from the same start.
 */
using System;
using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class IndicatorRenderer
	{
		internal static void DrawIndicator(RectangleF bounds, IDrawingCanvas canvas, bool drawSecondary, object[] values)
		{
			if (values == null)
				return;
			// Any other array length draws nothing.
			if (values.Length != 7 && values.Length != 9 && values.Length != 5)
				return;
			float minimum = ToSingle(values[0]);
			float maximum = ToSingle(values[1]);
			if (minimum >= maximum)
				return;
			Color color = Color.Green;
			if (IsColor(values[2]))
				color = values[2].ToString().ToColor();
			if (values[3] == null || values[4] == null)
				return;
			SizeF size = GetIndicatorSize(drawSecondary, values, bounds.Width, bounds.Height);
			if (size.IsEmpty)
				return;
			// With 9 entries, or 7 without the secondary bar, start and length come from indexes 5
			// and 6. Otherwise they come from indexes 3 and 4.
			float start = GetValue(drawSecondary, values, 5, 3);
			start = Math.Max(minimum, start);
			start = Math.Min(start, maximum);
			float length = GetValue(drawSecondary, values, 6, 4);
			// Length may be negative, so the end point is clamped on both sides. With range 0 to
			// 100, start 80 and length 40, the length becomes 20.
			if (start + length < minimum)
				length = minimum - start;
			if (start + length > maximum)
				length = maximum - start;
			int width = (int)size.Width;
			int height = (int)size.Height;
			// The main band fills the middle half of the height, from one quarter down to three
			// quarters.
			float halfHeight = height * 0.5f;
			float quarterHeight = height * 0.25f;
			Scale(start, length, minimum, maximum, width, out float offset, out float extent);
			using (BrushEx brush = canvas.CreateSolidBrush(color))
			{
				// A zero extent draws a right-pointing triangle at the offset, a quarter of the
				// height wide.
				if (extent != 0)
					canvas.FillRectangle(brush, new RectangleF(bounds.Left + offset, bounds.Top + quarterHeight, extent, halfHeight));
				else
					canvas.FillPolygon(brush, new[]
					{
						new PointF(bounds.Left + (offset + quarterHeight), bounds.Top + halfHeight),
						new PointF(bounds.Left + offset, bounds.Top + quarterHeight),
						new PointF(bounds.Left + offset, bounds.Top + (halfHeight + quarterHeight))
					});
			}
			if (drawSecondary)
			{
				Color secondaryColor = Color.Red;
				// With 5 entries this gives null, so the secondary color stays red and the
				// secondary length becomes 0, which draws a triangle at the start.
				object secondaryColorValue = GetSecondaryValue(true, values, 7, 5);
				if (IsColor(secondaryColorValue))
					secondaryColor = secondaryColorValue.ToString().ToColor();
				float secondaryLength = ToSingle(GetSecondaryValue(true, values, 8, 6));
				if (start + secondaryLength > maximum)
					secondaryLength = maximum - start;
				if (start + secondaryLength < minimum)
					secondaryLength = minimum - start;
				// The secondary band is a quarter of the height, centred on the middle line.
				float eighthHeight = height * 0.125f;
				Scale(start, secondaryLength, minimum, maximum, width, out float secondaryOffset, out float secondaryExtent);
				using (BrushEx secondaryBrush = canvas.CreateSolidBrush(secondaryColor))
				{
					if (secondaryExtent != 0)
						canvas.FillRectangle(secondaryBrush, new RectangleF(bounds.Left + secondaryOffset, bounds.Top + (halfHeight - eighthHeight), secondaryExtent, quarterHeight));
					else
						canvas.FillPolygon(secondaryBrush, new[]
						{
							new PointF(bounds.Left + secondaryOffset + eighthHeight, bounds.Top + halfHeight),
							new PointF(bounds.Left + secondaryOffset, bounds.Top + halfHeight - eighthHeight),
							new PointF(bounds.Left + secondaryOffset, bounds.Top + halfHeight + eighthHeight)
						});
				}
			}
		}

		private static object GetSecondaryValue(bool allowShortForm, object[] values, int fullIndex, int shortIndex)
		{
			if (values.Length == 9)
				return values[fullIndex];
			if (values.Length == 7 & allowShortForm)
				return values[shortIndex];
			return null;
		}

		private static float GetValue(bool drawSecondary, object[] values, int fullIndex, int shortIndex)
		{
			object value;
			switch (values.Length)
			{
				case 9:
					value = values[fullIndex];
					break;
				case 7:
					value = drawSecondary
						? values[shortIndex]
						: values[fullIndex];
					break;
				default:
					value = values[shortIndex];
					break;
			}
			return ToSingle(value);
		}

		/// <summary>
		/// With 9 entries, or 7 without the secondary bar, values[3] is parsed as the height and
		/// values[4] as the width. Otherwise the bounds are read as twips, divided by 20 into
		/// points and converted back, so a 2000 by 300 bounds gives 2000 by 300.
		/// </summary>
		private static SizeF GetIndicatorSize(bool drawSecondary, object[] values, float width, float height)
		{
			var empty = new SizeF(0f, 0f);
			switch (values.Length)
			{
				case 9:
				case 7 when !drawSecondary:
					object heightValue = values[3];
					object widthValue = values[4];
					if (heightValue == null || widthValue == null)
						return empty;
					PageReportModel.Length heightLength = new PageReportModel.Length(heightValue.ToString());
					PageReportModel.Length widthLength = new PageReportModel.Length(widthValue.ToString());
					if (!heightLength.IsValid || !widthLength.IsValid)
						return empty;
					return new SizeF(widthLength.ToTwips(), heightLength.ToTwips());
				default:
					if (width > 0f && height > 0f)
					{
						var boundsHeight = new PageReportModel.Length(height / 20, PageReportModel.Length.Unit.Point);
						var boundsWidth = new PageReportModel.Length(width / 20, PageReportModel.Length.Unit.Point);
						return new SizeF(boundsWidth.ToTwips(), boundsHeight.ToTwips());
					}
					return empty;
			}
		}

		/// <summary>
		/// Null, unconvertible or badly formatted values become 0. Invariant culture makes "1.5"
		/// parse the same in every locale.
		/// </summary>
		private static float ToSingle(object value)
		{
			if (value == null)
				return 0f;
			try
			{
				return Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}
			catch (InvalidCastException)
			{
				return 0f;
			}
			catch (FormatException)
			{
				return 0f;
			}
		}

		/// <summary>
		/// A value counts as a color only if its text converts to something other than Color.Empty.
		/// </summary>
		private static bool IsColor(object value)
		{
			if (value == null)
				return false;
			string text = value.ToString();
			if (string.IsNullOrEmpty(text))
				return false;
			try
			{
				return text.ToColor() != Color.Empty;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		/// <summary>
		/// Min and Abs handle negative lengths. With range 0 to 100, start 20, length -10 and width
		/// 200, from is 0.2 and to is 0.1, so offset is 20 and extent is 20.
		/// </summary>
		private static void Scale(float start, float length, float minimum, float maximum, int width, out float offset, out float extent)
		{
			float range = maximum - minimum;
			float from = (start - minimum) / range;
			float to = from + length / range;
			offset = Math.Min(from, to) * width;
			extent = Math.Abs(from - to) * width;
		}
	}
}
