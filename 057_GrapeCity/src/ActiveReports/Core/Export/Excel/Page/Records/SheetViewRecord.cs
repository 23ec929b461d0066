/*
 * Reads and writes a Window2 record, the per-sheet view options. Read unpacks a flag word, the
 * top-left visible cell, the header color and two zoom values into a new SheetViewSettings and
 * appends it to the sheet's Shapes2 list; Write takes the entry at the SheetPaneContext's Index
 * and packs the same fields back with the same bit positions, so the two maps must stay in step.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class SheetViewRecord : BiffRecord2
    {
        public SheetViewRecord()
            : base(RecordId.Window2)
        {
        }

        public override void Read(RecordManager manager, RecordContext context)
        {
            BinaryReader binaryReader = manager.BinaryReader;
            SheetContext sheetView = (SheetContext)context;
            // Length of the body; Read uses 14 bytes and skips the rest, e.g. 4 for the 18-byte
            // body Write produces.
            short int16 = binaryReader.ReadInt16();
            ushort num = binaryReader.ReadUInt16();
            SheetViewSettings settings = new SheetViewSettings();
            settings.DisplayFormulas = (num & 0x0001) != 0;
            settings.DisplayGridlines = (num & 0x0002) != 0;
            settings.DisplayHeadings = (num & 0x0004) != 0;
            settings.FreezePanes = (num & 0x0008) != 0;
            settings.DisplayZeros = (num & 0x0010) != 0;
            settings.HeadersColorNotDefault = (num & 0x0020) != 0;
            settings.Arabic = (num & 0x0040) != 0;
            settings.DisplayGuts = (num & 0x0080) != 0;
            settings.FrozenNoSplit = (num & 0x0100) != 0;
            settings.Selected = (num & 0x0200) != 0;
            settings.Paged = (num & 0x0400) != 0;
            settings.SavedInPageBreakPreview = (num & 0x0800) != 0;
            settings.TopVisibleRow = binaryReader.ReadUInt16();
            settings.LeftVisibleColumn = binaryReader.ReadUInt16();
            settings.HeaderColorIndex = binaryReader.ReadInt32();
            settings.ZoomInPageBreakPreview = binaryReader.ReadUInt16();
            settings.ZoomInNormalView = binaryReader.ReadUInt16();
            binaryReader.ReadBytes(int16 - 14);
            // Entries are appended in file order.
            sheetView.Sheet.Shapes2.Add(settings);
        }
        public override void Write(RecordManager manager, RecordContext context)
        {
            BinaryWriter binaryWriter = manager.BinaryWriter;
            binaryWriter.Write(Id);
            // Fixed length 18 = 2 flags + 2 row + 2 column + 4 color + 2 + 2 zoom + 4 trailing
            // zero bytes.
            binaryWriter.Write((ushort)18);
            SheetPaneContext context2 = (SheetPaneContext)context;
            SheetViewSettings settings = context2.Sheet.Shapes2[context2.Index];
            // Each true setting sets one bit, from 1 for formulas up to 2048; e.g. gridlines,
            // headings and zeros give 2 + 4 + 16 = 0x16.
            ushort num = 0;
            if (settings.DisplayFormulas)
            {
                num |= 1;
            }
            if (settings.DisplayGridlines)
            {
                num |= 2;
            }
            if (settings.DisplayHeadings)
            {
                num |= 4;
            }
            if (settings.FreezePanes)
            {
                num |= 8;
            }
            if (settings.DisplayZeros)
            {
                num |= 16;
            }
            if (settings.HeadersColorNotDefault)
            {
                num |= 32;
            }
            if (settings.Arabic)
            {
                num |= 64;
            }
            if (settings.DisplayGuts)
            {
                num |= 128;
            }
            if (settings.FrozenNoSplit)
            {
                num |= 256;
            }
            if (settings.Selected)
            {
                num |= 512;
            }
            if (settings.Paged)
            {
                num |= 1024;
            }
            if (settings.SavedInPageBreakPreview)
            {
                num |= 2048;
            }
            binaryWriter.Write(num);
            // Row and column are narrowed to 16 bits; larger values wrap.
            binaryWriter.Write((short)settings.TopVisibleRow);
            binaryWriter.Write((short)settings.LeftVisibleColumn);
            binaryWriter.Write(settings.HeaderColorIndex);
            binaryWriter.Write((short)settings.ZoomInPageBreakPreview);
            binaryWriter.Write((short)settings.ZoomInNormalView);
            binaryWriter.Write((int)0);
        }
    }
}
