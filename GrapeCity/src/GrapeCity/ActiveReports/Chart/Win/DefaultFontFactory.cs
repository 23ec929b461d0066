using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win;

/// <summary>Defines the default font used by add-ons.</summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class DefaultFontFactory {
	/// <summary>
	/// When null, fonts are built from the built-in family name and the requested size and style.
	/// </summary>
	private static Func<float, FontStyle, Font> _fontFactory;

	/// <summary>
	/// Gets the font that is applied to interface elements of the add-on, such as controls, buttons, texts, and links.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public static Font DefaultWinFormsFont => GetDefaultWinFormsFont(float.Parse(strings.bmjb));

	/// <summary>Gets the font that is applied to tabs of the property window.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public static Font DefaultTabsFont => GetDefaultWinFormsFont(float.Parse(strings.bmix));

	/// <summary>
	/// Gets the font that is applied to interface elements of the add-on, such as controls, buttons, texts, and links.
	/// </summary>
	/// <param name="fontSize">The font size.</param>
	/// <param name="fontStyle">The font style.</param>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static Font GetDefaultWinFormsFont(float fontSize, FontStyle fontStyle = FontStyle.Regular) {
		// A registered factory fully replaces the default font for every size and style.
		if (_fontFactory != null) {
			return _fontFactory(fontSize, fontStyle);
		}
		return new Font(strings.bmja, fontSize, fontStyle);
	}

	/// <summary>Sets a factory for the font used by add-ons.</summary>
	/// <param name="fontFactory">Factory for the font.</param>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static void SetDefaultWinFormsFont(Func<float, FontStyle, Font> fontFactory) {
		// Passing null restores the built-in font; the setting is process-wide and is not
		// synchronized across threads.
		_fontFactory = fontFactory;
	}
}
