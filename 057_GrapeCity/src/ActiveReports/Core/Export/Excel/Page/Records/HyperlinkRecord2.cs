/*
 * Carries a hyperlink's screen tip in a HyperlinkTooltip record that follows the hyperlink itself.
 * Read attaches the tip to the most recently added hyperlink of the worksheet, so that hyperlink
 * must already be in the list and the list must not be empty. Write emits nothing for a hyperlink
 * with an empty ScreenTip; otherwise it writes the id, a length placeholder, the id again, the
 * cell range, the tip and a zero terminator, then fills in the length.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells;
    using GrapeCity.SharpCells.Implementation;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class HyperlinkRecord2 : BiffRecord2
    {
        public HyperlinkRecord2()
            : base(RecordId.HyperlinkTooltip)
        {
        }

        public override void Read(RecordManager manager, RecordContext context)
        {
            WorksheetContext context2 = (WorksheetContext)context;
            global::System.IO.BinaryReader binaryReader = manager.BinaryReader;
            short int16 = binaryReader.ReadInt16();
            // Position right after the length field; the final skip uses it to consume whatever
            // the tip left unread, e.g. a length of 30 with 28 bytes read since here leaves 2 to
            // skip.
            long position = binaryReader.BaseStream.Position;
            short value = binaryReader.ReadInt16();
            // The range is read only to advance the stream; the tip is matched to a hyperlink by
            // order, not by cell.
            ReadHyperlinkRange(binaryReader);
            ((HyperlinkInfo)context2.Worksheet.Hyperlinks[context2.Worksheet.Hyperlinks.Count - 1]).ScreenTip = BiffStringHelper.ReadUnicodeStringCharsZeroTerminated(binaryReader);
            long position2 = binaryReader.BaseStream.Position;
            byte[] array = binaryReader.ReadBytes((int)(int16 - position2 + position));
        }

        private Worksheet4.CellRange ReadHyperlinkRange(BinaryReader reader)
        {
            return new Worksheet4.CellRange(reader.ReadInt16(), reader.ReadInt16(), reader.ReadInt16(), reader.ReadInt16());
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            global::System.IO.BinaryWriter binaryWriter = manager.BinaryWriter;
            IndexedWorksheetContext context2 = (IndexedWorksheetContext)context;
            HyperlinkInfo context3 = (HyperlinkInfo)context2.Worksheet.Hyperlinks[context2.Index];
            if (context3.ScreenTip.Length > 0)
            {
                binaryWriter.Write(Id);
                // Remembers where the 16-bit length placeholder sits so act can overwrite it once
                // the body size is known.
                OffsetPatcher act = new OffsetPatcher(binaryWriter.BaseStream.Position);
                binaryWriter.Write((short)0);
                // The record id is repeated as the first field of the body.
                binaryWriter.Write(Id);
                WriteHyperlinkRange(binaryWriter, context3);
                BiffStringHelper.WriteUnicodeStringChars(binaryWriter, context3.ScreenTip);
                // 16-bit zero terminator after the tip characters, matching the zero-terminated
                // read.
                binaryWriter.Write((short)0);
                act.WriteInt16(binaryWriter);
            }
        }

        private void WriteHyperlinkRange(BinaryWriter writer, HyperlinkInfo hlink)
        {
            CellRange4 location = hlink.Location;
            // Order is first row, last row, first column, last column, each truncated to 16 bits.
            writer.Write((short)location.Cell1.Row.Index);
            writer.Write((short)location.Cell2.Row.Index);
            writer.Write((short)location.Cell1.Col.Index);
            writer.Write((short)location.Cell2.Col.Index);
        }
    }
}
