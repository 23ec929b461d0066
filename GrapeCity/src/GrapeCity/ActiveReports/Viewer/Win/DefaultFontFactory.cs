/*
 * Supplies default UI fonts. A factory installed with SetApplicationDefaultFont decides the font
 * for any size and style. Without one, a new Font is built from the resource family name, and
 * passing null to the setter restores that fallback. Each call returns a new Font, which the
 * caller owns and disposes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DRFont = GrapeCity.ActiveReports.Document.Drawing.Font;
using DRFontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using DRGraphicsUnit = GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	public static class DefaultFontFactory
	{
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Font ApplicationDefaultFont
		{
			get
			{
				// The size comes from a resource string parsed with the invariant culture, so
				// "8.25"-style text is read the same way under every culture.
				return GetApplicationDefaultFont(float.Parse(Properties.Resources.DefaultWinFormsNetFrameworkFontSize, System.Globalization.CultureInfo.InvariantCulture), System.Drawing.FontStyle.Regular);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Font GetApplicationDefaultFont(float fontSize, System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular)
		{
			return _fontFactory != null ? _fontFactory(fontSize, fontStyle) : new Font(Properties.Resources.DefaultWinFormsNetFrameworkFontFamily, fontSize, fontStyle);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void SetApplicationDefaultFont(Func<float, System.Drawing.FontStyle, Font> fontFactory)
		{
			_fontFactory = fontFactory;
		}

		/// <summary>
		/// Static and shared by all callers, so replacing it changes every later font request in
		/// the process.
		/// </summary>
		private static Func<float, System.Drawing.FontStyle, Font> _fontFactory;
	}
}
