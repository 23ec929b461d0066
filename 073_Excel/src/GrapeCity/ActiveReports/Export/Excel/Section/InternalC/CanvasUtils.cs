using System;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	using Image = GrapeCity.ActiveReports.Document.Drawing.Image;

	/// <summary>Clipping and bounds helpers for the canvas items the Excel export places (all in inches).</summary>
	internal static class CanvasUtils
	{
		/// <summary>How much of a picture the clip region leaves.</summary>
		public enum ClipResult
		{
			None,
			WholePicture,
			Partial
		}

		/// <summary>Cuts the bounds to the clip region; false when nothing of them is left.</summary>
		public static bool ClipShapeBounds(ref RectangleF bounds, RectangleF clipRect)
		{
			bounds = RectangleF.Intersect(bounds, clipRect);
			return bounds.Width > 0 && bounds.Height > 0;
		}

		/// <summary>Whether the area lies wholly outside the rectangle.</summary>
		public static bool OutsideRect(RectangleF rect, float left, float top, float width, float height) =>
			left + width < rect.Left || left > rect.Right || top + height < rect.Top || top > rect.Bottom;

		/// <summary>Whether the line lies wholly outside the clip region (then nothing is drawn); the line is kept whole otherwise.</summary>
		public static bool ClipLine(RectangleF clipRect, out LineItem clippedLine, LineItem line)
		{
			clippedLine = line;
			return OutsideRect(clipRect, Math.Min(line.X1, line.X2), Math.Min(line.Y1, line.Y2), Math.Abs(line.X2 - line.X1), Math.Abs(line.Y2 - line.Y1));
		}

		/// <summary>Whether two rectangles are the same within a hundredth of an inch on each edge.</summary>
		public static bool AreBoundsClose(RectangleF a, RectangleF b)
		{
			const float tolerance = 0.01f;
			return Math.Abs(a.Left - b.Left) <= tolerance && Math.Abs(a.Top - b.Top) <= tolerance
				&& Math.Abs(a.Right - b.Right) <= tolerance && Math.Abs(a.Bottom - b.Bottom) <= tolerance;
		}

		/// <summary>
		/// Cuts a picture drawn in the bounds to the clip region: the bounds become the visible part and the image
		/// the matching part of its pixels.
		/// </summary>
		public static ClipResult ClipImage(ref Image image, ref RectangleF bounds, RectangleF clipRect)
		{
			if (clipRect.Contains(bounds))
				return ClipResult.WholePicture;
			var visible = RectangleF.Intersect(bounds, clipRect);
			if (visible.Width <= 0 || visible.Height <= 0)
				return ClipResult.None;
			using (var source = new Bitmap(new MemoryStream(image.Data)))
			{
				float scaleX = source.Width / bounds.Width, scaleY = source.Height / bounds.Height;
				var part = Rectangle.Intersect(new Rectangle(0, 0, source.Width, source.Height), Rectangle.Round(new RectangleF(
					(visible.X - bounds.X) * scaleX, (visible.Y - bounds.Y) * scaleY, visible.Width * scaleX, visible.Height * scaleY)));
				if (part.Width <= 0 || part.Height <= 0)
					return ClipResult.None;
				using (var cut = source.Clone(part, source.PixelFormat))
				{
					var data = new MemoryStream();
					cut.Save(data, System.Drawing.Imaging.ImageFormat.Png);
					data.Position = 0;
					image = Image.FromStream(data);
				}
			}
			bounds = visible;
			return ClipResult.Partial;
		}
	}
}
