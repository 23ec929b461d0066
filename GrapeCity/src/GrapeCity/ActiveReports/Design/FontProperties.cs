namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Enumeration defines the various font styles the designer can have.
	/// </summary>
	internal enum FontProperties
	{
		/// <summary>
		/// Represents the bold style for the font.
		/// </summary>
		FontBold,
		/// <summary>
		/// Represents the italic style for the font.
		/// </summary>
		FontItalic,
		/// <summary>
		/// Represents the underline style for the font.
		/// </summary>
		FontUnderLine
	};
}
