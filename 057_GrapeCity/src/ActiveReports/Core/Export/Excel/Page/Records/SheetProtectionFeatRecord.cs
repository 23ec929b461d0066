/*
 * Writes and reads a FeatHeader record that holds a worksheet's protection options as a 16-bit
 * flag word. Write emits a fixed 23-byte body around the flags that GetOptFlags builds from the
 * worksheet's protection settings; Read skips the leading 19 bytes, takes the flags, skips the
 * rest and hands each bit to SetProtection. Both sides use the same bit for each option, so a
 * change to one map must be made in the other.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class SheetProtectionFeatRecord : BiffRecord2
    {
        public SheetProtectionFeatRecord()
            : base(RecordId.FeatHeader)
        {
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            WorksheetContext context2 = (WorksheetContext)context;
            var binaryWriter = manager.BinaryWriter;
            binaryWriter.Write(Id);
            // Length 0x17 = 23: 2 for the repeated record type, 9 zero bytes, the 8 bytes below, 2
            // for the flags and 2 trailing zero bytes.
            binaryWriter.Write((short)0x17);
            binaryWriter.Write((ushort)0x0867);
            var data = new byte[9];
            binaryWriter.Write(data);
            var data1 = new byte[] { 0x00, 0x02, 0x00, 0x01, 0xff, 0xff, 0xff, 0xff };
            binaryWriter.Write(data1);
            binaryWriter.Write(GetOptFlags(context2.Worksheet));
            binaryWriter.Write((ushort)0);
        }
        public override void Read(RecordManager manager, RecordContext context)
        {
            BinaryReader binaryReader = manager.BinaryReader;
            WorksheetContext context2 = (WorksheetContext)context;
            // num is the stored length; after 19 skipped bytes and 2 flag bytes, it ends as the
            // count still to skip, 2 for a record this class wrote.
            short num = binaryReader.ReadInt16();
            binaryReader.ReadBytes(0x13);
            num -= 19;
            ushort optFlags = binaryReader.ReadUInt16();
            num -= 2;
            binaryReader.ReadBytes(num);
            // The first argument is null; the bits are passed in SetProtection's parameter order,
            // which differs from their numeric order (0x0400 and 0x4000 come early).
            context2.Worksheet.SetProtection(null, (optFlags & 0x0001) != 0, (optFlags & 0x0400) != 0, (optFlags & 0x0002) != 0, (optFlags & 0x4000) != 0, (optFlags & 0x0004) != 0, (optFlags & 0x0008) != 0, (optFlags & 0x0010) != 0, (optFlags & 0x0020) != 0, (optFlags & 0x0040) != 0, (optFlags & 0x0080) != 0, (optFlags & 0x0100) != 0, (optFlags & 0x0200) != 0, (optFlags & 0x0800) != 0, (optFlags & 0x1000) != 0, (optFlags & 0x2000) != 0);
        }
        /// <summary>
        /// Bits 0x0001, 0x0002, 0x0400 and 0x4000 come from the worksheet's own protection
        /// properties, the rest from Protection2 permissions; e.g. protected contents that allow
        /// sorting give 0x0400 | 0x0800 = 0x0C00.
        /// </summary>
        private ushort GetOptFlags(Worksheet4 XLSheetItem)
        {
            ushort optFlags = 0;

            if (XLSheetItem.ProtectDrawingObjects)
            {
                optFlags |= 0x0001;
            }

            if (XLSheetItem.ProtectScenarios)
            {
                optFlags |= 0x0002;
            }

            if (XLSheetItem.Protection2.AllowFormattingCells)
            {
                optFlags |= 0x0004;
            }

            if (XLSheetItem.Protection2.AllowFormattingColumns)
            {
                optFlags |= 0x0008;
            }

            if (XLSheetItem.Protection2.AllowFormattingRows)
            {
                optFlags |= 0x0010;
            }

            if (XLSheetItem.Protection2.AllowInsertingColumns)
            {
                optFlags |= 0x0020;
            }

            if (XLSheetItem.Protection2.AllowInsertingRows)
            {
                optFlags |= 0x0040;
            }

            if (XLSheetItem.Protection2.AllowInsertingHyperlinks)
            {
                optFlags |= 0x0080;
            }

            if (XLSheetItem.Protection2.AllowDeletingColumns)
            {
                optFlags |= 0x0100;
            }

            if (XLSheetItem.Protection2.AllowDeletingRows)
            {
                optFlags |= 0x0200;
            }

            if (XLSheetItem.ProtectContents)
            {
                optFlags |= 0x0400;
            }

            if (XLSheetItem.Protection2.AllowSorting)
            {
                optFlags |= 0x0800;
            }

            if (XLSheetItem.Protection2.AllowFiltering)
            {
                optFlags |= 0x1000;
            }

            if (XLSheetItem.Protection2.AllowUsingPivotTables)
            {
                optFlags |= 0x2000;
            }

            if (XLSheetItem.ProtectionMode)
            {
                optFlags |= 0x4000;
            }

            return optFlags;
        }
    }
}
