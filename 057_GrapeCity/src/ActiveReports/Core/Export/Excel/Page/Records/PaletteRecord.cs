/*
 * Writes and reads the palette held by Workbook.Pictures as a count followed by four bytes per
 * color, stored in R, G, B, A order.
 */
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class PaletteRecord : BiffRecord2
	{
		public PaletteRecord() : base(RecordId.PaletteColor)
		{
		}
        
		public override void Write(RecordManager manager, RecordContext context)
		{
			BiffIndexMapper palette = ((WorkbookContext) context).Workbook.Pictures;
			System.IO.BinaryWriter writer = manager.BinaryWriter;
			writer.Write(Id);
			// The length is 2 count bytes plus 4 per color, so 56 colors give 226.
			writer.Write((short) ((4 * palette.Count) + 2));
			writer.Write((short) palette.Count);

			byte r, g, b, a;
			for (int i = 0; i < palette.Count; i++)
			{
				r = palette[i].R;
				g = palette[i].G;
				b = palette[i].B;
				a = palette[i].A;

				writer.Write(r);
				writer.Write(g);
				writer.Write(b);
				writer.Write(a);
			}
		}
		
		public override void Read(RecordManager manager, RecordContext context)
		{
			WorkbookContext workbookContext = (WorkbookContext) context;
			System.IO.BinaryReader reader = manager.BinaryReader;
			reader.ReadInt16(); // size
			short count = reader.ReadInt16(); // count of elements
			byte r, g, b, a;

			BiffIndexMapper palette = workbookContext.Workbook.Pictures;

			for (int i = 0; i < count; i++)
			{
				r = reader.ReadByte();
				g = reader.ReadByte();
				b = reader.ReadByte();
				a = reader.ReadByte();
				// FromArgb takes alpha first, so the bytes read in R, G, B, A order are passed in
				// a different order. Entries from 0 to count - 1 are overwritten.
				palette[i] = System.Drawing.Color.FromArgb(a, r, g, b);
			}
		}
	}
}
