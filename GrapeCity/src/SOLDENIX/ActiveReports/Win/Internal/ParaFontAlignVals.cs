namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// The vertical font alignment of a paragraph, ParagraphProperties.parfontAlignment (declared
	/// nowhere in the tree; written from RtfWriter, which writes \faauto \fahang \facenter \faroman
	/// \favar \fafixed from it). The values are the ones the RTF keyword table gives those words.
	/// </summary>
	internal enum ParaFontAlignVals : byte
	{
		Auto = 0,
		Hanging = 1,
		Center = 2,
		Roman = 3,
		Vertical = 4,
		Bottom = 5
	}
}
