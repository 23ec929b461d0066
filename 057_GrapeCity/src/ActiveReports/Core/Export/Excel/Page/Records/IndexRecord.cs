/*
 * Writes a worksheet's Index record with every row-block offset set to zero, and skips the record
 * on read. Before writing, it stores the record's stream position in IndexPosition.
 */
using System;
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class IndexRecord : BiffRecord2
	{
        public IndexRecord() : base(RecordId.Unknown_0x020b)
		{
		}
		
		public override void Read(RecordManager manager, RecordContext context)
		{
			EatRecord(manager);
		}
		
		public override void Write(RecordManager manager, RecordContext context)
		{
			WorksheetContext worksheetContext = (WorksheetContext) context;
			System.IO.BinaryWriter writer = manager.BinaryWriter;
			System.Collections.IList rowBlocks = worksheetContext.RowBlocks;

			worksheetContext.IndexPosition = writer.BaseStream.Position;
			writer.Write(Id);
			// The length is 16 fixed bytes plus 4 per row block, so 3 blocks give 28.
			writer.Write((short) (16 + 4 * rowBlocks.Count));
			writer.Write(0);
			
			if (rowBlocks.Count > 0)
			{
				// Writes the first entry of the first row block, then the last entry of the last
				// block plus one.
				writer.Write(((System.Collections.Generic.IList<int>) rowBlocks[0])[0]);
				System.Collections.Generic.IList<int> lastBlock = (System.Collections.Generic.IList<int>)rowBlocks[rowBlocks.Count - 1];
				writer.Write(lastBlock[lastBlock.Count - 1] + 1);
				writer.Write(0);
				
				for (int i = 0; i < rowBlocks.Count; i++)
				{
					// One zero offset is written per row block.
					writer.Write(0);
				}
			}
			else
			{
				// With no row blocks, three zeros complete the 16 fixed bytes.
				writer.Write(0);
				writer.Write(0);
				writer.Write(0);
			}
		}
	}
}
