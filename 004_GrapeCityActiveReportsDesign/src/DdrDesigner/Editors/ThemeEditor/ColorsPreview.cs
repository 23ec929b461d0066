using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
	/// <summary>
	/// A sample of the theme's colours on the colours page of the theme editor (written from its caller,
	/// ColorsEditor): the background colour, a line of text in the text colour, and the eight accent
	/// colours as a row of swatches. Each change repaints it.
	/// </summary>
	internal sealed class ColorsPreview : Control
	{
		private readonly Color[] _accents = new Color[8];
		private Color _textColor;
		private Color _background;

		public ColorsPreview()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public Color TextColor { get => _textColor; set { _textColor = value; Invalidate(); } }

		public Color BackgroundControl { get => _background; set { _background = value; Invalidate(); } }

		public Color Accent1 { get => _accents[0]; set => SetAccent(0, value); }
		public Color Accent2 { get => _accents[1]; set => SetAccent(1, value); }
		public Color Accent3 { get => _accents[2]; set => SetAccent(2, value); }
		public Color Accent4 { get => _accents[3]; set => SetAccent(3, value); }
		public Color Accent5 { get => _accents[4]; set => SetAccent(4, value); }
		public Color Accent6 { get => _accents[5]; set => SetAccent(5, value); }
		public Color Accent7 { get => _accents[6]; set => SetAccent(6, value); }
		public Color Accent8 { get => _accents[7]; set => SetAccent(7, value); }

		private void SetAccent(int index, Color value)
		{
			_accents[index] = value;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var g = e.Graphics;
			var bounds = ClientRectangle;
			using (var back = new SolidBrush(_background))
			{
				g.FillRectangle(back, bounds);
			}

			// The upper half holds the text sample, the lower half the accent swatches.
			var textArea = new Rectangle(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, bounds.Height / 2 - 2);
			TextRenderer.DrawText(g, "Text", Font, textArea, _textColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);

			var swatchWidth = (bounds.Width - 4) / _accents.Length;
			var swatchTop = bounds.Y + bounds.Height / 2 + 1;
			var swatchHeight = bounds.Height / 2 - 3;
			if (swatchWidth <= 0 || swatchHeight <= 0)
			{
				return;
			}

			for (var i = 0; i < _accents.Length; i++)
			{
				using (var brush = new SolidBrush(_accents[i]))
				{
					g.FillRectangle(brush, bounds.X + 2 + i * swatchWidth, swatchTop, swatchWidth - 1, swatchHeight);
				}
			}
		}
	}
}
