// Written for this tree from its callers (FileTtfReader, GdiTtfReader, NullTtfReader, ITtfReader, TtfFontEmbedding):
// one 16-byte record of a TrueType table directory (tag, checkSum, offset, length, all big-endian).
namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
	internal sealed class TableEntry
	{
		/// <summary>Reads the record that starts at <paramref name="offset"/> in <paramref name="data"/>.</summary>
		public TableEntry(byte[] data, int offset)
		{
			Tag = Mot.GetULONG(data, offset);
			Checksum = Mot.GetULONG(data, offset + 4);
			Offset = Mot.GetULONG(data, offset + 8);
			Length = Mot.GetULONG(data, offset + 12);
			// TtfTableId values hold the four tag bytes in little-endian order (as GetFontData takes them).
			TableId = (TtfTableId)(data[offset] | data[offset + 1] << 8 | data[offset + 2] << 16 | data[offset + 3] << 24);
		}

		/// <summary>The table tag as a big-endian number, as the directory stores it.</summary>
		public uint Tag { get; private set; }

		public TtfTableId TableId { get; private set; }

		public uint Checksum { get; private set; }

		/// <summary>The table's offset from the start of the font file.</summary>
		public uint Offset { get; private set; }

		public uint Length { get; private set; }
	}
}
