namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// The kind of a tab stop, the low three bits of ParagraphProperties.tabDesc (declared nowhere in
	/// the tree; written from RtfWriter, which writes \tx \tqc \tqr \tqdec \tb from it). The values are
	/// the ones RtfDecoder stores (4 for a bar tab) and TextFlowLayout reads (2 right-aligns).
	/// </summary>
	internal enum TabAlignment : byte
	{
		Left = 0,
		Center = 1,
		Right = 2,
		Decimals = 3,
		Bar = 4
	}
}
