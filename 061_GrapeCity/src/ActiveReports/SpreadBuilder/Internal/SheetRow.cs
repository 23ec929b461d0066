/*
 * Per-row state for a sheet: its cell collection, height, XF index and a flag byte, with helpers
 * that read or set single flag bits.
 */
using GrapeCity.SpreadBuilder;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	/// <summary>
	/// An in-memory row of a sheet together with its cells.
	/// </summary>
	internal class SheetRow
	{
		internal const int DEFAULT_EXCEL_ROW_HEIGHT = 255;
		internal const int DEFAULT_CELL_XF = 15;
		private readonly CellCollection _cells;
		internal short height; // height of the Row in units of 1/20 points
		internal ushort xfIndex;
		internal byte rowFlags;
		internal byte dirtyState;
		/// <summary>
		/// Bits 0-2 of rowFlags hold the outline level, and the other constants are single bits 4
		/// through 7. 191 is the byte complement of the unsynch bit 64 and is used to clear it.
		/// </summary>
		private const byte ROWFLAG_OUTLINELEVELMASK = 7;
		private const byte ROWFLAG_COLLAPSED = 16;
		private const byte ROWFLAG_ROWHEIGHTZERO = 32;
		internal const byte ROWFLAG_UNSYNCH = 64;
		internal const byte ROWFLAG_UNSYNCH_INVERSE = 191;
		private const byte ROWFLAG_GHOSTDIRTY = 128;
		private DDSheet m_parentSheet;
		private int m_rowIndex = -1;

		/// <summary>
		/// Constructs a <see cref="SheetRow" />
		/// </summary>
		public SheetRow(DDSheet parentSheet, int iRow)
		{
			m_parentSheet = parentSheet;
			m_rowIndex = iRow;
			_cells = new CellCollection(this);
			// A new row starts at height 255 and XF 15 with all flags clear, so IsSynced reports
			// true until SetUnsynced is called.
			height = DEFAULT_EXCEL_ROW_HEIGHT;
			xfIndex = DEFAULT_CELL_XF;
			dirtyState = 0;
			rowFlags = 0;
		}

		internal bool HasOutlineLevel()
		{
			return (this.rowFlags & ROWFLAG_OUTLINELEVELMASK) != 0;
		}

		internal void SetUnsynced()
		{
			this.rowFlags |= ROWFLAG_UNSYNCH;
		}

		internal void MarkGhostDirty()
		{
			this.rowFlags |= ROWFLAG_GHOSTDIRTY;
			// Along with the flag bit, dirtyState is set to 1.
			this.dirtyState = 1;
		}

		internal DDSheet Sheet
		{
			set
			{
				m_parentSheet = value;
			}
			get
			{
				return m_parentSheet;
			}
		}

		internal int RowNumber
		{
			set
			{
				m_rowIndex = value;
			}
			get
			{
				return m_rowIndex;
			}
		}

		public CellCollection BiffCells
		{
			get
			{
				return _cells;
			}
		}
		internal void ClearCells()
		{
			BiffCells.Clear();
		}

		internal bool IsSynced()
		{
			return ((this.rowFlags & ROWFLAG_UNSYNCH) == 0);
		}
	}
}
