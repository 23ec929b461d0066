using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text
{
	/// <summary>
	/// Stand-in for the Windows GDI text renderer that RText uses on Windows only (spaced,
	/// justified and right-to-left text through gdi32, which is not here): it keeps the settings
	/// RText saves and restores and draws the string through GDI+. DistributeExtraSpace, which RText
	/// also uses for justified text on every system, does the real work. Written from its caller.
	/// </summary>
	internal sealed class GdiTextRenderer : IDisposable
	{
		public enum MapModes
		{
			MM_TEXT = 1
		}

		public enum BkModes
		{
			TRANSPARENT = 1,
			OPAQUE = 2
		}

		/// <summary>The values of RText.Justify.</summary>
		public enum Justify
		{
			None = 0,
			Justify = 1,
			JustifyDistribute = 2
		}

		private readonly Graphics _graphics;
		private Font _font;
		private Color _backColor;

		public GdiTextRenderer(Graphics graphics, bool printing)
		{
			_graphics = graphics;
			MapMode = MapModes.MM_TEXT;
			BkMode = BkModes.TRANSPARENT;
			TextColor = Color.Black;
		}

		public MapModes MapMode { get; set; }
		public BkModes BkMode { get; set; }
		public Color TextColor { get; set; }
		public float CharacterSpacing { get; set; }
		/// <summary>The GDI text-align bits: 0 left, 2 right, 6 centre, 256 right-to-left.</summary>
		public uint Align { get; set; }
		/// <summary>In tenths of a degree.</summary>
		public float Angle { get; set; }
		public RectangleF Clip { get; set; }
		public Justify TxtJustify { get; set; }

		public void SetFont(Font font)
		{
			_font = font;
		}

		public void SetBackColor(Color color)
		{
			_backColor = color;
		}

		public void SetSelection(int start, int length, Color backColor, Color foreColor)
		{
		}

		/// <summary>Draws the text with its reference point at x (as Align says) and its top at y.</summary>
		public void DrawString(int x, float y, Size size, string text)
		{
			if (_font == null || string.IsNullOrEmpty(text))
				return;
			SizeF measured = _graphics.MeasureString(text, _font);
			float left = (Align & 6) == 6 ? x - measured.Width / 2 : (Align & 2) == 2 ? x - measured.Width : x;
			if (BkMode == BkModes.OPAQUE)
			{
				using (var back = new SolidBrush(_backColor))
					_graphics.FillRectangle(back, left, y, measured.Width, measured.Height);
			}
			using (var brush = new SolidBrush(TextColor))
				_graphics.DrawString(text, _font, brush, left, y);
		}

		/// <summary>
		/// Splits extraSpace into gapCount whole parts that add up to it; the first parts take
		/// one more where it does not divide evenly.
		/// </summary>
		public static IEnumerable<int> DistributeExtraSpace(int extraSpace, int gapCount)
		{
			if (gapCount <= 0)
				yield break;
			int share = extraSpace / gapCount;
			int rest = extraSpace % gapCount;
			for (int i = 0; i < gapCount; i++)
				yield return share + (i < rest ? 1 : 0);
		}

		public void Dispose()
		{
		}
	}
}
