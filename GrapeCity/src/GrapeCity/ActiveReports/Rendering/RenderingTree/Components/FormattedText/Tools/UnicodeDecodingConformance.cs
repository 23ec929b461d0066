namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.Tools
{
	/// <summary>
	/// Specifies the handling method for Unicode code points in the surrogate area that are not high-low surrogate pairs.
	/// </summary>
	internal enum UnicodeDecodingConformance
	{
		/// <summary>
		/// Behaves according to the value specified by the <see cref="System.Xml.XmlReaderSettings.CheckCharacters" /> property.
		/// </summary>
		Auto = 0,
		/// <summary>
		/// Generates an exception if Unicode code points in the surrogate area not in high-low surrogate pairs are detected.
		/// </summary>
		Strict = 1,
		/// <summary>
		/// Ignores Unicode code points if Unicode code points in the surrogate area not in high-low surrogate pairs are detected.
		/// </summary>
		Compat = 2,
		/// <summary>
		/// Replaces the Unicode code point if Unicode code points in the surrogate area not in high-low surrogate pairs are detected.
		/// </summary>
		Loose = 3
	};
}
