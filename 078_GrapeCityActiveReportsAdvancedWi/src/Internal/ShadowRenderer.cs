/*
 * Builds and caches either a bitmap holding an 8-pixel soft shadow frame or a blank bitmap of the
 * same size, chosen by Mode. Reading Bitmap builds the chosen bitmap only when it is missing.
 * Changing Size or calling Invalidate drops both bitmaps, so the next read redraws them at the new
 * size. The shadow is drawn pixel by pixel: first four edge strips, then four 8x8 corners, and the
 * interior is left untouched.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    using ShadowBitmapRenderMode = GrapeCity.ActiveReports.Design.ShadowBitmapRenderMode;
	internal class ShadowRenderer
	{
		/// <summary>
		/// Opacity weight for each frame ring, from the outermost (index 0) to the innermost (index
		/// 7), so the shadow darkens toward the inside.
		/// </summary>
		private static readonly float[] Gradient = new float[8] { 0.01f, 0.01f, 0.05f, 0.1f, 0.15f, 0.25f, 0.35f, 0.4f };

		private static readonly Color FrameColor = Color.FromArgb(150, 0, 0, 0);

		public const int FrameSize = 8;

		private Bitmap _shadowBitmap;

		private Bitmap _eraseBitmap;

		private Size _size;

		public ShadowBitmapRenderMode Mode { get; set; }

		public Bitmap Bitmap
		{
			get
			{
				Bitmap result = null;
				if (Mode == ShadowBitmapRenderMode.Shadow)
				{
					UpdateShadow();
					result = _shadowBitmap;
				}
				else
				{
					UpdateErase();
					result = _eraseBitmap;
				}
				return result;
			}
		}

		public Size Size
		{
			get
			{
				return _size;
			}
			set
			{
				if (!(value == _size))
				{
					_size = value;
					Invalidate();
				}
			}
		}

		public void Invalidate()
		{
			// Only drops the references. Both bitmaps are rebuilt lazily on the next Bitmap read.
			_shadowBitmap = null;
			_eraseBitmap = null;
		}

		public static void DrawVerticalLine(Bitmap bitmap, int x, int y, int height, Color color)
		{
			for (int i = 0; i < height; i++)
			{
				bitmap.SetPixel(x, y + i, color);
			}
		}

		public void DrawHorizontalLine(Bitmap bitmap, int x, int y, int width, Color color)
		{
			for (int i = 0; i < width; i++)
			{
				bitmap.SetPixel(x + i, y, color);
			}
		}

		private static Color CreateShadowColorFromGradient(float g)
		{
			// For g = 0.4, alpha is (byte)(0.4 × 150) = 60. The black channels are scaled by
			// 60/255 but stay 0.
			byte alpha = (byte)(g * FrameColor.A);
			float alphaFraction = alpha / 255f;
			return Color.FromArgb(alpha, (byte)(FrameColor.R * alphaFraction), (byte)(FrameColor.G * alphaFraction), (byte)(FrameColor.B * alphaFraction));
		}

		private static Color CreateShadowColorFromFrameIndex(int frameIndex)
		{
			return CreateShadowColorFromGradient(Gradient[frameIndex]);
		}

		public void UpdateShadow()
		{
			if (_shadowBitmap != null)
			{
				return;
			}
			// Size must be at least 8 by 8 so the corner pixels fall inside the bitmap. Below 16,
			// the edge strips get a zero or negative length and draw nothing.
			_shadowBitmap = new Bitmap(_size.Width, _size.Height);
			for (int i = 0; i < 8; i++)
			{
				Color color = CreateShadowColorFromFrameIndex(i);
				int x = i;
				int y = 8;
				int height = _size.Height - 16;
				DrawVerticalLine(_shadowBitmap, x, y, height, color);
			}
			for (int j = 0; j < 8; j++)
			{
				// The index is mirrored here, so the right edge runs from the innermost ring at x
				// = Width - 8 to the outermost ring at the last column.
				Color color2 = CreateShadowColorFromFrameIndex(8 - j - 1);
				int x2 = _size.Width - 8 + j;
				int y2 = 8;
				int height2 = _size.Height - 16;
				DrawVerticalLine(_shadowBitmap, x2, y2, height2, color2);
			}
			for (int k = 0; k < 8; k++)
			{
				Color color3 = CreateShadowColorFromFrameIndex(k);
				int x3 = 8;
				int y3 = k;
				int width = _size.Width - 16;
				DrawHorizontalLine(_shadowBitmap, x3, y3, width, color3);
			}
			for (int l = 0; l < 8; l++)
			{
				Color color4 = CreateShadowColorFromFrameIndex(8 - l - 1);
				int x4 = 8;
				int y4 = _size.Height - 8 + l;
				int width2 = _size.Width - 16;
				DrawHorizontalLine(_shadowBitmap, x4, y4, width2, color4);
			}
			for (int m = 0; m < 8; m++)
			{
				for (int n = 0; n < 8; n++)
				{
					// Each corner pixel takes the lighter of its two ring weights, damped by 0.8.
					// Pixel (0, 7) gives min(0.01, 0.4) × 0.8 = 0.008, which makes alpha 1.
					Color color5 = CreateShadowColorFromGradient((((Gradient[m] < Gradient[n]) ? Gradient[m] : Gradient[n]) * 0.8f));
					_shadowBitmap.SetPixel(m, n, color5);
				}
			}
			for (int x = 0; x < 8; x++)
			{
				for (int y = 0; y < 8; y++)
				{
					Color color6 = CreateShadowColorFromGradient((((Gradient[8 - x - 1] < Gradient[y]) ? Gradient[8 - x - 1] : Gradient[y]) * 0.8f));
					_shadowBitmap.SetPixel(_size.Width - 8 + x, y, color6);
				}
			}
			for (int x = 0; x < 8; x++)
			{
				for (int y = 0; y < 8; y++)
				{
					Color color7 = CreateShadowColorFromGradient((((Gradient[8 - x - 1] < Gradient[8 - y - 1]) ? Gradient[8 - x - 1] : Gradient[8 - y - 1]) * 0.8f));
					_shadowBitmap.SetPixel(_size.Width - 8 + x, _size.Height - 8 + y, color7);
				}
			}
			for (int x = 0; x < 8; x++)
			{
				for (int y = 0; y < 8; y++)
				{
					Color color8 = CreateShadowColorFromGradient((((Gradient[x] < Gradient[8 - y - 1]) ? Gradient[x] : Gradient[8 - y - 1]) * 0.8f));
					_shadowBitmap.SetPixel(x, _size.Height - 8 + y, color8);
				}
			}
		}

		public void UpdateErase()
		{
			if (_eraseBitmap == null)
			{
				_eraseBitmap = new Bitmap(_size.Width, _size.Height);
			}
		}
	}
}
