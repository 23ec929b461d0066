/*
 * Renders the page preview inside a picture box: a white paper rectangle scaled to fit the box, an
 * optional background image and dashed margin lines. PagePreviewRenderer reads paper width and
 * height (in points) and the margins through delegates on every Draw call, so each repaint
 * reflects the current settings without the renderer storing them. Draw converts sizes to pixels
 * with the graphics DPI and gets a shrink factor against the padded client area from
 * AspectRatioCalculator. It then scales and centers the paper with PaperDrawer and hands the
 * margins to MarginHelper. Each rejected size or margin case ends with only the gray background
 * shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Color = global::System.Drawing.Color;
	using Size = global::System.Drawing.Size;
	internal class PagePreviewRenderer
	{
		public Image BackgroundImage { get; set; }

		private PictureBox pictureBox;
		private Color backgroundColor = Color.LightGray;
		/// <summary>
		/// Pixels taken off both the client width and height before fitting, so the centered paper
		/// keeps at least about 40 px of gray on each side.
		/// </summary>
		private int internalPadding = 80;

		private Func<float> getPaperWidth;
		private Func<float> getPaperHeight;
		private Func<Margin> getMargins;

		public PagePreviewRenderer(Func<float> getPaperWidth, Func<float> getPaperHeight, Func<Margin> getMargins, PictureBox pictureBox)
		{
			this.getPaperWidth = getPaperWidth;
			this.getPaperHeight = getPaperHeight;
			this.getMargins = getMargins;
			this.pictureBox = pictureBox;
		}

		/// <summary>
		/// Disposes any image already assigned to the box and fills the surface with the background
		/// color. It is called at the start of Draw and again on most early exits.
		/// </summary>
		private void ClearPreview(Graphics graphics)
		{
			if (pictureBox.Image != null)
			{
				pictureBox.Image.Dispose();
			}

			graphics.Clear(backgroundColor);
		}

		/// <summary>
		/// Values outside the int range fail. Otherwise the float is rounded to the nearest int,
		/// ties to even, so 612.4 becomes 612.
		/// </summary>
		private bool TryGetPaperSize(Func<float> getPaperSize, out int paperSize)
		{
			var paperSizeLink = getPaperSize.Invoke();

			if (paperSizeLink < int.MinValue)
			{
				paperSize = default;
				return false;
			}

			if (paperSizeLink > int.MaxValue)
			{
				paperSize = default;
				return false;
			}

			paperSize = Convert.ToInt32(paperSizeLink);
			return true;
		}

		public void Draw(Graphics graphics)
		{
			// Pixel units make the DPI-based conversions below match the drawing coordinates.
			graphics.PageUnit = GraphicsUnit.Pixel;
			float dpi = graphics.DpiX;
			ClearPreview(graphics);

			pictureBox.BackColor = backgroundColor;

			// Get paper size in Pixels
			if (!TryGetPaperSize(getPaperHeight, out int paperHeight))
			{
				ClearPreview(graphics);
				return;
			}

			if (!TryGetPaperSize(getPaperWidth, out int paperWidth))
			{
				ClearPreview(graphics);
				return;
			}

			// Example: 612 x 792 points at 96 dpi become 816 x 1056 px (points / 72 * dpi,
			// truncated).
			Size paperSizeInPixels = PaperDrawer.GetPixelsPaperSize(new Size(paperWidth, paperHeight), dpi);

			// Calculate aspect ratio
			double aspectRatio = AspectRatioCalculator.CalculateAspectRatio(
				new Size(pictureBox.ClientSize.Width - internalPadding, pictureBox.ClientSize.Height - internalPadding),
				paperSizeInPixels);

			// Calculate paper size depending on aspect ratio
			Size pixelPaperSizeDescaled = PaperDrawer.CalculatePaperAreaSize(paperSizeInPixels, aspectRatio);

			// Calculate paper
			Rectangle paperArea = new Rectangle(
				pictureBox.ClientSize.Width / 2 - pixelPaperSizeDescaled.Width / 2,
				pictureBox.ClientSize.Height / 2 - pixelPaperSizeDescaled.Height / 2,
				pixelPaperSizeDescaled.Width,
				pixelPaperSizeDescaled.Height);

			// Continuing the example with a 400 x 500 client, the padded 320 x 420 gives ratios of
			// 2.55 and about 2.51. The larger, 2.55, wins, so the paper becomes 320 x 414 and is
			// centered at (40, 43). A zero or negative paper size stops here, with the background
			// already cleared at the start.
			if (PaperDrawer.IsInvalidPaperSize(paperArea))
			{
				return;
			}

			// Get margins in Pixels
			Margin pixelsMargins = MarginHelper.GetPixelsMargins(getMargins(), dpi);
			// The paper is drawn without margin lines only when every side is zero or less, and
			// then the image is fitted to the whole paper. A mix of zero and positive sides still
			// goes through the checks below.
			if (pixelsMargins.Bottom <= 0 && pixelsMargins.Top <= 0 && pixelsMargins.Right <= 0 && pixelsMargins.Left <= 0)
			{
				PaperDrawer.DrawPaper(graphics, paperArea, BackgroundImage);
				return;
			}

			// Margins that meet or exceed the scaled paper would make a content area with no room,
			// so nothing is drawn.
			if (MarginHelper.IsInvalidMargins(pixelsMargins, paperArea, aspectRatio))
			{
				ClearPreview(graphics);
				return;
			}

			// Calculate content area
			Rectangle contentArea = MarginHelper.GetContentArea(graphics, paperArea, pixelsMargins, aspectRatio);

			// Render
			PaperDrawer.DrawPaper(graphics, paperArea, BackgroundImage, contentArea);
			// Margin lines are drawn after the paper so they sit on top of the fill and the image.
			MarginHelper.DrawMargins(graphics, paperArea, contentArea);
		}
	}

	internal static class AspectRatioCalculator
	{
		/// <summary>
		/// Returns how many times the second size exceeds the first along its tighter axis, or 1
		/// when it is smaller in both, so the paper is shrunk but never enlarged. Example: 816 x
		/// 1056 against 320 x 420 gives 2.55 and about 2.51, and 2.55 is returned.
		/// </summary>
		internal static double CalculateAspectRatio(Size firstSize, Size secondSize)
		{
			double widthAspect = Convert.ToDouble(secondSize.Width) / firstSize.Width;
			double heigthAspect = Convert.ToDouble(secondSize.Height) / firstSize.Height;

			if (widthAspect < 1 && heigthAspect < 1)
			{
				return 1d;
			}

			return widthAspect > heigthAspect ? widthAspect : heigthAspect;
		}
	}

	internal static class PaperDrawer
	{
		internal static bool IsInvalidPaperSize(Rectangle paperArea)
		{
			return paperArea.Width <= 0 || paperArea.Height <= 0;
		}

		internal static Size GetPixelsPaperSize(Size paperSize, float dpi)
		{
			return new Size(PointsToPixels(paperSize.Width, dpi), PointsToPixels(paperSize.Height, dpi));
		}

		private static Color paperColor = Color.White;
		private static Color paperBorderColor = Color.Black;

		private static Pen CreateBorderPen()
		{
			return new Pen(paperBorderColor, 1);
		}

		private static Brush CreatePaperBrush()
		{
			return new SolidBrush(paperColor);
		}

		/// <summary>
		/// The fill comes first, then the image, then the border, so the black outline is never
		/// covered by the image. The image goes into the content rectangle when one is given,
		/// otherwise into the whole paper.
		/// </summary>
		internal static void DrawPaper(Graphics g, Rectangle paperArea, Image backgroundImage, Rectangle? contentRect = default)
		{
			using (Pen pen = CreateBorderPen())
			using (Brush brush = CreatePaperBrush())
			{
				// Fill rectangle to screen.
				g.FillRectangle(brush, paperArea);

				DrawImageProportional(g, contentRect ?? paperArea, backgroundImage);
				g.DrawRectangle(pen, paperArea);
			}
		}

		/// <summary>
		/// Scales by the smaller of the two ratios to keep the image's proportions and anchors it
		/// at the area's top-left corner without centering. Example: a 600 x 400 image in 304 x 404
		/// uses about 0.507 and comes out 304 x 203.
		/// </summary>
		private static void DrawImageProportional(Graphics g, Rectangle area, Image image)
		{
			if (image == null)
			{
				return;
			}

			var resizeFactor = Math.Min((float)area.Width / image.Width, (float)area.Height / image.Height);
			g.DrawImage(image, new Rectangle(area.X, area.Y, Convert.ToInt32(image.Width * resizeFactor), Convert.ToInt32(image.Height * resizeFactor)));
		}

		/// <summary>
		/// Truncates rather than rounds: 612 points at 96 dpi give 816, while 100 points give
		/// 133.33, cut to 133.
		/// </summary>
		private static int PointsToPixels(float points, float dpi)
		{
			return (int)(points / 72 * dpi);
		}

		/// <summary>
		/// Both sides are divided by the same ratio and rounded, so 816 x 1056 at 2.55 gives 320 x
		/// 414 and keeps the paper's proportions.
		/// </summary>
		internal static Size CalculatePaperAreaSize(Size paperSize, double aspectRatio)
		{
			int heightPaper = Convert.ToInt32(paperSize.Height / aspectRatio);
			return new Size(Convert.ToInt32(paperSize.Width / aspectRatio), heightPaper);
		}
	}
}
