/*
 * Stores one table row's layout settings: offsets, preferred, pre-row and post-row widths with
 * their unit bytes, height, default cell padding and spacing, column gap, justification, and
 * header, keep, autofit and right-to-left flags. It also holds the row's position and text-edge
 * coordinates. Clone is a plain memberwise copy, and every field is a value type, so the copy
 * shares no state with the original.
 */
using System;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Summary description for TableTargetStyle.
	/// </summary>
	sealed class RowFormat : ICloneable
	{
		public RowFormat()
		{
		}

		internal enum RowJustify : int
		{
			Left,
			Center,
			Right,
		}

		internal int m_leftOffset;
		internal int m_preferredWidth;
		internal byte m_preferredWidthUnit;
		internal int m_height = 288;
		internal System.Drawing.Rectangle m_defaultCellPadding = new System.Drawing.Rectangle(0, 0, 0, 0);
		internal System.Drawing.Rectangle m_defaultCellSpacing = new System.Drawing.Rectangle(0, 0, 0, 0);
		internal int m_preRowWidth;
		internal byte m_preRowWidthUnits;
		internal int m_postRowWidth;
		internal byte m_postRowWidthUnits;
		internal int m_columnGap;
		internal byte m_justify;
		internal bool m_bIsHeader;
		internal bool m_bKeepTogether;
		internal bool m_bKeepFollow;
		internal bool m_bAutoFit;
		internal bool m_bRightToLeft;

		internal int m_trowY;
		internal int m_trowX;
		internal int m_trowTextTop;
		internal int m_trowTextLeft;
		internal int m_trowTextRight;
		internal int m_trowTextBottom;

		internal float realWidth = -1;
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
