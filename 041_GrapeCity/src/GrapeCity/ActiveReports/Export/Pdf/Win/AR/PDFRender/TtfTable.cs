using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
	/// <summary>
	/// Reads raw font table bytes by table id. It owns disposable resources, so callers must
	/// dispose it.
	/// </summary>
	internal interface ITtfReader : IDisposable
	{
		byte[] ReadTable(TtfTableId tableId);

		/// <summary>
		/// Reads only a byte range of a table, starting at offset and running len bytes.
		/// </summary>
		byte[] ReadTable(TtfTableId tableId, int offset, int len);

		IList<TableEntry> Tables { get; }
	}

	/// <summary>
	/// Each value is a fixed table tag that ReadTable looks up. Changing a value makes that table
	/// unreadable.
	/// </summary>
	internal enum TtfTableId : int
	{
		/// <summary>
		/// No table: GDI's GetFontData reads the font file from its start (offset table and directory).
		/// </summary>
		Common = 0,
		NAME = 1701667182,
		LOCA = 1633906540,
		HEAD = 1684104552,
		HHEA = 1634035816,
		OS2 = 841962319,
		HMTX = 2020896104,
		MAXP = 1886937453,
		CVT = 544503395,
		PREP = 1885696624,
		FPGM = 1835495526,
		CMAP = 1885433187,
		GLYF = 1719233639,
		POST = 1953722224,
		GSUB = 1112888135,
		TTCF = 1717793908
	}
}
