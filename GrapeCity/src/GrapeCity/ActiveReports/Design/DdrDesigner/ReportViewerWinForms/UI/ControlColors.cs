/*
 * Holds the palette for designer controls. Base colors are read from system colors at construction
 * and can be replaced internally. The gradient, content, focus and selection shades are computed
 * from the base colors on each read with Light, Dark and CalcColor, so replacing a base color
 * updates every shade derived from it. Four shades can be pinned to a fixed value through their
 * setters and fall back to the derived value while unset.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	public class ControlColors
	{
		/// <summary>
		/// Optional overrides for derived shades; null means the shade is computed from the base
		/// colors.
		/// </summary>
		private Color? _toolbarBackgroundStart;

		private Color? _contentDark;

		private Color? _contentLight;

		private Color? _selectedHighlight;

		public Color ControlText { get; internal set; } = SystemColors.ControlText;


		/// <summary>
		/// These initializers run once at construction, so unlike the computed shades they do not
		/// follow later changes.
		/// </summary>
		public Color TitleBarBackgroundStart { get; internal set; } = Light(SystemColors.AppWorkspace, 40);


		public Color TitleBarBackgroundEnd { get; internal set; } = Dark(SystemColors.AppWorkspace, 20);


		public ControlColors()
		{
			ControlBackground = SystemColors.Control;
			ControlDark = SystemColors.ControlDark;
			ControlLightLight = SystemColors.ControlLightLight;
			// The caption gradient starts are read through NativeMethods rather than SystemColors.
			ActiveCaptionStart = NativeMethods.GetSysColorEx(NativeMethods.SysColorIndex.COLOR_GRADIENTACTIVECAPTION);
			ActiveCaptionText = SystemColors.ActiveCaptionText;
			InactiveCaptionStart = NativeMethods.GetSysColorEx(NativeMethods.SysColorIndex.COLOR_GRADIENTINACTIVECAPTION);
			InactiveCaptionEnd = SystemColors.InactiveCaption;
			InactiveBorder = SystemColors.InactiveBorder;
			ToolbarBackgroundEnd = Color.Empty;
			Window = SystemColors.Window;
			WindowText = SystemColors.WindowText;
			GrayText = SystemColors.GrayText;
			Info = SystemColors.Info;
			InfoText = SystemColors.InfoText;
			Highlight = SystemColors.Highlight;
			HighlightText = SystemColors.HighlightText;
		}

		public Color ControlBackground { get; internal set; }

		/// <summary>
		/// ControlStart is lighter and ControlEnd darker than the background, and their Light and
		/// Dark variants move each by a further 20 per channel.
		/// </summary>
		public Color ControlStart => Light(ControlBackground, 30);

		public Color ControlLightLight { get; internal set; }

		public Color ControlStartLight => Light(ControlStart, 20);

		public Color ControlStartDark => Dark(ControlStart, 20);

		public Color ControlEnd => Dark(ControlBackground, 10);

		public Color ControlEndLight => Light(ControlEnd, 20);

		public Color ControlEndDark => Dark(ControlEnd, 20);

		public Color ControlDark { get; internal set; }

		public Color ActiveCaptionStart { get; internal set; }

		public Color ActiveCaptionText { get; internal set; }

		public Color InactiveCaptionStart { get; internal set; }

		public Color InactiveCaptionEnd { get; internal set; }

		public Color InactiveBorder { get; internal set; }

		public Color ToolbarBackgroundStart { get => _toolbarBackgroundStart ?? Dark(ControlBackground, 30);
            internal set => _toolbarBackgroundStart = value; }

		public Color ToolbarBackgroundEnd { get; internal set; }

		/// <summary>
		/// Blends Window with ControlBackground, giving Window a weight of 200 out of 255.
		/// </summary>
		public Color Content => CalcColor(Window, ControlBackground, 200);

		public Color ContentLight { get => _contentLight ?? Light(Content, 15);
            internal set => _contentLight = value; }

		public Color ContentDark { get => _contentDark ?? Dark(Content, 10);
            internal set => _contentDark = value; }

		public Color Focus => CalcColor(Highlight, Window, 130);

		public Color Selected => CalcColor(Highlight, Window, 90);

		public Color SelectedText => CalcColor(Highlight, Window, 220);

		public Color Window { get; internal set; }

		public Color WindowText { get; internal set; }

		public Color GrayText { get; internal set; }

		public Color Info { get; internal set; }

		public Color InfoText { get; internal set; }

		public Color Highlight { get; internal set; }

		public Color HighlightText { get; internal set; }

		public Color SelectedHighlight { get => _selectedHighlight ?? Dark(Selected, 15);
            internal set => _selectedHighlight = value; }

		/// <summary>
		/// Adds value to each RGB channel and clamps at 255, so (200, 200, 240) lightened by 30
		/// gives (230, 230, 255). The input's alpha is not kept; the result is opaque.
		/// </summary>
		public static Color Light(Color baseColor, byte value)
		{
			byte r = baseColor.R;
			byte g = baseColor.G;
			byte b = baseColor.B;
			if (r + value > 255)
			{
				r = byte.MaxValue;
			}
			else
			{
				r += value;
			}

			if (g + value > 255)
			{
				g = byte.MaxValue;
			}
			else
			{
				g += value;
			}

			if (b + value > 255)
			{
				b = byte.MaxValue;
			}
			else
			{
				b += value;
			}

			return Color.FromArgb(r, g, b);
		}

		/// <summary>
		/// Subtracts value from each channel and clamps at 0; alpha is dropped here too.
		/// </summary>
		public static Color Dark(Color baseColor, byte value)
		{
			byte r = baseColor.R;
			byte g = baseColor.G;
			byte b = baseColor.B;
			if (r - value < 0)
			{
				r = 0;
			}
			else
			{
				r -= value;
			}

			if (g - value < 0)
			{
				g = 0;
			}
			else
			{
				g -= value;
			}

			if (b - value < 0)
			{
				b = 0;
			}
			else
			{
				b -= value;
			}

			return Color.FromArgb(r, g, b);
		}

		/// <summary>
		/// Mixes a and b, giving a the weight c/255 and b the rest, forcing alpha to 255 and
		/// truncating each channel. Highlight (0, 120, 215) over white with c = 90 gives (165, 207,
		/// 240).
		/// </summary>
		private static Color CalcColor(Color a, Color b, int c)
		{
			Color color = Color.FromArgb(255, a);
			Color color2 = Color.FromArgb(255, b);
			float num = color.R;
			float num2 = color.G;
			float num3 = color.B;
			float num4 = color2.R;
			float num5 = color2.G;
			float num6 = color2.B;
			byte r = (byte)(num * (float)c / 255f + num4 * ((float)(255 - c) / 255f));
			byte g = (byte)(num2 * (float)c / 255f + num5 * ((float)(255 - c) / 255f));
			byte b2 = (byte)(num3 * (float)c / 255f + num6 * ((float)(255 - c) / 255f));
			return Color.FromArgb(255, r, g, b2);
		}
	}
}
