using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (WorksheetSerializer, ChartComposer): the DIMENSIONS record, the used
	/// range of a sheet - first row, last row + 1, first column, last column + 1 - as the sheet keeps
	/// it (MinRow/MaxRow/MinCol/MaxCol, the maxima already one past the last). A sheet with no cells
	/// writes an empty range. Reading skips the record; the sheet finds its range from its cells.
	/// </summary>
	internal class SheetDimensionsRecord : BiffRecord2
	{
		public SheetDimensionsRecord()
			: base(RecordId.Dimensions)
		{
		}

		public override void Write(RecordManager manager, RecordContext context)
		{
			Worksheet3 sheet = ((SheetContext)context).Sheet;
			bool empty = sheet == null || sheet.MinRow == sheet.MaxRow || sheet.MinCol == sheet.MaxCol;
			BinaryWriter writer = manager.BinaryWriter;
			writer.Write(Id);
			writer.Write((short)14);
			writer.Write(empty ? 0 : sheet.MinRow);
			writer.Write(empty ? 0 : sheet.MaxRow);
			writer.Write(empty ? (short)0 : sheet.MinCol);
			writer.Write(empty ? (short)0 : sheet.MaxCol);
			writer.Write((short)0);
		}
	}
}
