namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// A paragraph's justification as ParagraphProperties.Justification holds it (declared nowhere in
	/// the tree; written from RtfWriter, which writes \ql \qc \qr \qj \qd from it). The values are the
	/// ones the RTF keyword table gives and the layout (TextFlowLayout) reads: 1 centres, 2 aligns right.
	/// </summary>
	internal enum ParagraphAlignment : byte
	{
		Left = 0,
		Center = 1,
		Right = 2,
		Justified = 3,
		Distributed = 4
	}
}
