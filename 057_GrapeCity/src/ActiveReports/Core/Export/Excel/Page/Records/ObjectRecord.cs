/*
 * Writes a fixed-layout Obj record for the shape at the context index, using index + 1 as its id,
 * with the same fields as DrawingRecord.WriteClientDataOfShape.
 */
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class ObjectRecord : BiffRecord2
	{
        public ObjectRecord() : base(RecordId.Obj)
		{
		}
        
		public override void Write(RecordManager manager, RecordContext context)
		{
			IndexedWorksheetContext worksheetContext = (IndexedWorksheetContext) context;
			System.IO.BinaryWriter writer = manager.BinaryWriter;
			
			writer.Write(Id);
			// 26 bytes are five 16-bit fields plus four zero ints.
			writer.Write((short) 26); // Length of record
			writer.Write((short) 21); // Length of next part of record
			writer.Write((short) 18);
			writer.Write((short) 0x1E);
			// index + 1 matches the Escher shape numbering, where 0 belongs to the main shape.
			writer.Write((short) (worksheetContext.Index + 1));
			writer.Write((ushort) 24593);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
		}
    }
}
