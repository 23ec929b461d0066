/*
 * Holds the layout settings of one table cell: widths, border space, preferred width, fit and wrap
 * flags, horizontal and vertical merge flags, span counts and justification. Clone makes a
 * memberwise copy and then gives the copy its own prefWidth.
 */
using System;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class CellFormat : ICloneable
	{

		internal enum OverrideMask : int
		{
			Left = 0x0001,
			Right = 0x0002,
			Top = 0x0004,
			Bottom = 0x0008,
		}

		internal int width;

		/// <summary>
		/// Original cell width saved
		/// </summary>
		internal int xWidth;

		internal int borderSpace;

		internal GrapeCity.ActiveReports.Document.Section.NumericUnit prefWidth = new GrapeCity.ActiveReports.Document.Section.NumericUnit();

		internal bool bFitText;
		internal bool bNoWrap;

		internal bool bMergeStart;
		internal bool bMerge;
		internal bool bVMergeStart;
		internal bool bVMerge;
		internal int rowSpanCount;
		internal int colSpanCount;
		internal byte justification;

		public object Clone()
		{
            CellFormat rtv = (CellFormat)MemberwiseClone();
			// prefWidth is the only reference field here, so it is cloned separately and the two
			// CellFormat objects never share it.
			rtv.prefWidth = (GrapeCity.ActiveReports.Document.Section.NumericUnit)prefWidth.Clone();
			return rtv;
		}
	}
}
