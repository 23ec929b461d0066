/*
 * Reads and writes XF (cell format) records, the 20-byte entries of the workbook's format table.
 * Read decodes font, number format, protection, parent, alignment, rotation, indent, usage bits,
 * borders and fill into a NamedStyle or CellFormat, passes it to XfTable.AcquireFormat and
 * advances the context's Index; Write packs the entry at XfTable[Index] back into the same layout.
 * Border decoding is split over ReadBorderLines and ReadBorderColors, which share mBorder, and
 * border encoding over WriteBorderLines and WriteBorderColorsPattern, which share the six mC
 * flags, so each pair must run in that order.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using BorderLineStyle = GrapeCity.SharpCells.BorderLineStyle;
    using System;
    using System.IO;
    using System.Globalization;
    using GrapeCity.SharpCells;
    using GrapeCity.SharpCells.Implementation;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class XfRecord : BiffRecord2
    {
        /// <summary>
        /// Diagonal bits 30-31 of the first border word, saved by ReadBorderLines for
        /// ReadBorderColors: 1 means diagonal down, 2 diagonal up.
        /// </summary>
        private uint mBorder;
        private const short Size = 20;
        /// <summary>
        /// Set by WriteBorderLines when an edge's style changes the packed word, then passed to
        /// BiffIndexMapper.cup with that edge's color; nothing in this class clears them, so they
        /// stay set for later records written through the same instance.
        /// </summary>
        private bool mCleft;
        private bool mCright;
        private bool mCtop;
        private bool mCbottom;
        /// <summary>
        /// Diagonal counterparts, set when that diagonal's style is not None.
        /// </summary>
        private bool mCdiagup;
        private bool mCdiagdown;
        public XfRecord()
        : base(RecordId.Xf)
        {
        }

        public override void Read(RecordManager manager, RecordContext context)
        {
            var context2 = (IndexedWorkbookContext)context;
            var binaryReader = manager.BinaryReader;
            binaryReader.ReadInt16(); //size not used
            StyleTable.FormatBase formatInfo;
            var FontIndex = binaryReader.ReadInt16();
            var FormatIndex = binaryReader.ReadInt16();
            var XfInfo = binaryReader.ReadInt16();
            // Parent index is the top 12 bits; the low bits hold the locked, hidden and style
            // flags.
            var XfParentIndex = (short)(XfInfo >> 4);
            var IsLocked = (XfInfo & 0x0001) != 0;
            var IsHidden = (XfInfo & 0x0002) != 0;
            var IsStyle = (XfInfo & 0x0004) != 0;

            if (IsStyle)
            {
                formatInfo = new StyleTable.NamedStyle();
            }
            else
            {
                formatInfo = new StyleTable.CellFormat();
            }
            // Font, number format and parent are looked up by index, so FONT and FORMAT records
            // and any parent XF must have been read before this record.
            formatInfo.Font = context2.Workbook.FontTable[FontIndex];
            formatInfo.NumberFormat = context2.Workbook.NumberFormatTable[FormatIndex];
            formatInfo.Locked = IsLocked;
            formatInfo.Hidden = IsHidden;
            formatInfo.IsStyle = IsStyle;
            if (!formatInfo.IsStyle)
            {
                ((StyleTable.CellFormat)formatInfo).Parent = (CellFormat2)context2.Workbook.XfTable[XfParentIndex];
            }

            // Alignment byte: bits 0-2 horizontal, bit 3 wrap, bits 4-6 vertical, bit 7
            // justify-last.
            var VAlignInfo = binaryReader.ReadByte();
            var IsWrap = (VAlignInfo & 0x08) != 0;
            var VAlign = (byte)((VAlignInfo & 0x70) >> 4);

            formatInfo.HAlign = ConvertBiff2Align((byte)(VAlignInfo & 0x07));
            formatInfo.VAlign = ConvertBiff2Valign(VAlign);
            formatInfo.JustLast = ((VAlignInfo & 0x80) != 0);
            formatInfo.WrapText = IsWrap;

            var orientation = binaryReader.ReadByte();
            // The raw rotation byte is kept; Write's mapping of negative angles is not undone
            // here, so -45 written as 135 reads back as 135.
            formatInfo.Orientation = orientation;
            var MergeInfo = (short)binaryReader.ReadByte();
            formatInfo.Indent = MergeInfo & 0x0F;
            formatInfo.ShrinkToFit = ((MergeInfo & 0x10) != 0);
            formatInfo.MergeCells = ((MergeInfo & 0x20) != 0);
            // Reading order stays in bits 6-7 unshifted, matching Write, which ORs the enum value
            // in directly.
            formatInfo.ReadingOrder = (ReadingOrder)(MergeInfo & 0xC0);

            var UsageInfo = binaryReader.ReadByte();
            // The low two bits are dropped and the usage flags shifted down; Write shifts them
            // back up by 2 and leaves those two bits zero.
            UsageInfo &= 0xFC;
            UsageInfo >>= 2;
            formatInfo.UsedAttrib = (XfUsedAttrib)UsageInfo;

            // Must run before ReadBorderColors, which needs the BorderColors array and mBorder set
            // here.
            ReadBorderLines(binaryReader.ReadUInt32(), formatInfo);
            ReadBorderColors(binaryReader.ReadUInt32(), formatInfo);
            ReadInterior(binaryReader.ReadUInt16(), formatInfo);

            // AcquireFormat registers the format in XfTable; Index counts the XF records read so
            // far.
            formatInfo = context2.Workbook.XfTable.AcquireFormat(formatInfo);
            context2.Index++;
        }
        public override void Write(RecordManager manager, RecordContext context)
        {
            var context2 = (IndexedWorkbookContext)context;
            var xfIn = context2.Workbook.XfTable[context2.Index];
            var binaryWriter = manager.BinaryWriter;
            binaryWriter.Write(Id);
            // Body length 20 = font 2 + format 2 + type 2 + four single bytes + border words 4 + 4
            // + fill 2.
            binaryWriter.Write((short)20);
            binaryWriter.Write((short)xfIn.Font.Index);
            binaryWriter.Write((short)xfIn.NumberFormat.Index);
            binaryWriter.Write(WriteXFType(xfIn));
            binaryWriter.Write(WriteAlignment(xfIn));
            // A negative rotation v is stored as 90 - v, e.g. -45 becomes 135; zero and positive
            // values go out as they are.
            if (xfIn.Orientation >= 0)
                binaryWriter.Write((byte)xfIn.Orientation);
            else
                binaryWriter.Write((byte)(xfIn.Orientation * -1 + 90));
            binaryWriter.Write(WriteMergeShrink(xfIn));
            var usage = (byte)((byte)xfIn.UsedAttrib << 2);
            binaryWriter.Write(usage);
            // WriteBorderLines must come before WriteBorderColorsPattern because it sets the mC
            // flags the second call uses.
            binaryWriter.Write(WriteBorderLines(xfIn));
            binaryWriter.Write(WriteBorderColorsPattern(xfIn));
            binaryWriter.Write(WriteFgBg(xfIn));
        }

        private ushort WriteXFType(ICellFormat aobXfIn)
        {
            XfTypeProtection protect = aobXfIn.Protection;
            // A style XF gets 0xFFF0 in place of a parent index; a cell XF puts its parent's index
            // in bits 4-15, e.g. parent 2 with protection bits 0x01 gives 0x0021.
            ushort parentID = (protect & XfTypeProtection.Style) != 0 ? (ushort)0xFFF0 : (ushort)(((CellFormat)aobXfIn).Parent.Index << 4);
            return (ushort)((byte)protect | parentID);
        }

        private byte WriteAlignment(ICellFormat aobXfIn)
        {
            byte alignment = 0;
            // HAlign's enum value goes straight into bits 0-2 and WriteVAlign's result fills bits
            // 4-6, e.g. VAlign.Bottom with wrap adds 0x28 to the horizontal bits.
            alignment |= (byte)aobXfIn.HAlign;
            if (aobXfIn.WrapText)
            {
                alignment |= 8;
            }
            alignment |= WriteVAlign(aobXfIn.VAlign);
            if (aobXfIn.JustLast)
            {
                alignment |= 0x80;
            }
            return alignment;
        }

        private byte WriteMergeShrink(ICellFormat aobXfIn)
        {
            // Indent fills the low four bits; bits 4 and 5 are shrink and merge, and ReadingOrder
            // is ORed in unshifted.
            byte mergeShrink = (byte)aobXfIn.Indent;
            if (aobXfIn.ShrinkToFit)
            {
                mergeShrink |= 0x10;
            }
            if (aobXfIn.MergeCells)
            {
                mergeShrink |= 0x20;
            }
            mergeShrink |= (byte)aobXfIn.ReadingOrder;
            return mergeShrink;
        }

        private uint WriteBorderLines(ICellFormat aobXfIn)
        {
            uint borderLines = 0;
            uint tempBorder = 0;
            // Each edge style takes four bits: left 0-3, right 4-7, top 8-11, bottom 12-15; after
            // each OR, TestCLineExist flags the edge if the word changed.
            borderLines |= (uint)aobXfIn.Borders.GetLineStyle(BordersIndex.EdgeLeft);
            this.TestCLineExist(ref this.mCleft, borderLines, ref tempBorder);
            borderLines |= ((uint)aobXfIn.Borders.GetLineStyle(BordersIndex.EdgeRight)) << 4;
            this.TestCLineExist(ref this.mCright, borderLines, ref tempBorder);
            borderLines |= ((uint)aobXfIn.Borders.GetLineStyle(BordersIndex.EdgeTop)) << 8;
            this.TestCLineExist(ref this.mCtop, borderLines, ref tempBorder);
            borderLines |= ((uint)aobXfIn.Borders.GetLineStyle(BordersIndex.EdgeBottom)) << 12;
            this.TestCLineExist(ref this.mCbottom, borderLines, ref tempBorder);

            // Left and right colors take bits 16-22 and 23-29, each masked to 7 bits.
            borderLines |= (uint)((BiffIndexMapper.cup(aobXfIn.Borders.GetColorIndex(BordersIndex.EdgeLeft),
                                                this.mCleft) & 0x007F) << 16);
            borderLines |= (uint)((BiffIndexMapper.cup(aobXfIn.Borders.GetColorIndex(BordersIndex.EdgeRight),
                                                this.mCright) & 0x007F) << 23);

            // Bit 30 marks a diagonal down and bit 31 a diagonal up; ReadBorderLines saves exactly
            // these two bits in mBorder.
            if (aobXfIn.Borders.GetLineStyle(BordersIndex.DiagonalDown) != BorderLineStyle.None)
            {
                borderLines |= 0x40000000;
                mCdiagdown = true;
            }
            if (aobXfIn.Borders.GetLineStyle(BordersIndex.DiagonalUp) != BorderLineStyle.None)
            {
                borderLines |= 0x80000000;
                mCdiagup = true;
            }
            return borderLines;
        }

        /// <summary>
        /// Compares the word with its value before the last OR: a left style of 1 turns 0 into 1
        /// and sets the flag, while a None right style leaves 1 unchanged and sets nothing.
        /// </summary>
        private void TestCLineExist(ref bool cLine, uint borderLines, ref uint tempBorder)
        {
            if (borderLines != tempBorder)
            {
                cLine = true;
            }
            tempBorder = borderLines;
        }

        private void ReadBorderLines(uint borderInfo, StyleTable.FormatBase formatInfo)
        {
            // Eight slots indexed by BordersIndex; slots not decoded here or in ReadBorderColors
            // keep their default value.
            formatInfo.BorderLineStyles = new BorderLineStyle[8];
            formatInfo.BorderLineStyles[(int)BordersIndex.EdgeLeft] = (BorderLineStyle)(borderInfo & 0x0Fu);
            formatInfo.BorderLineStyles[(int)BordersIndex.EdgeRight] = (BorderLineStyle)((borderInfo & 0xF0u) >> 4);
            formatInfo.BorderLineStyles[(int)BordersIndex.EdgeTop] = (BorderLineStyle)((borderInfo & 0xF00u) >> 8);
            formatInfo.BorderLineStyles[(int)BordersIndex.EdgeBottom] = (BorderLineStyle)((borderInfo & 0xF000u) >> 12);

            formatInfo.BorderColors = new int[8];
            formatInfo.BorderColors[(int)BordersIndex.EdgeLeft] = BiffIndexMapper.TransformIndexFromBiff((int)(borderInfo & 0x007F0000) >> 16);
            // Mask 0x3F800000 takes bits 23-29, the right edge color.
            formatInfo.BorderColors[(int)BordersIndex.EdgeRight] = BiffIndexMapper.TransformIndexFromBiff((int)(borderInfo & 0x3F800000) >> 23);

            mBorder = ((borderInfo & 0xC0000000) >> 30);
        }
        private void ReadBorderColors(uint borderInfo, StyleTable.FormatBase formatInfo)
        {
            formatInfo.BorderColors[(int)BordersIndex.EdgeTop] = BiffIndexMapper.TransformIndexFromBiff((int)(borderInfo & 0x0000007F));
            formatInfo.BorderColors[(int)BordersIndex.EdgeBottom] = BiffIndexMapper.TransformIndexFromBiff((int)(borderInfo & 0x00003F80) >> 7);

            // Both diagonals read the same color (bits 14-20) and style (bits 21-24) fields; which
            // of them are filled depends on mBorder from the first word.
            if ((mBorder & 0x01) != 0)
            {
                formatInfo.BorderColors[(int)BordersIndex.DiagonalDown] = BiffIndexMapper.TransformIndexFromBiff((int)(borderInfo & 0x001FC000) >> 14);
                formatInfo.BorderLineStyles[(int)BordersIndex.DiagonalDown] = (BorderLineStyle)((borderInfo & 0x01E00000) >> 21);
            }

            if ((mBorder & 0x02) != 0)
            {
                formatInfo.BorderColors[(int)BordersIndex.DiagonalUp] = BiffIndexMapper.TransformIndexFromBiff((int)(borderInfo & 0x001FC000) >> 14);
                formatInfo.BorderLineStyles[(int)BordersIndex.DiagonalUp] = (BorderLineStyle)((borderInfo & 0x01E00000) >> 21);
            }

            // The fill pattern is the top six bits, 26-31.
            uint patternVal = (borderInfo & 0xFC000000) >> 26;
            formatInfo.Pattern = (Pattern)patternVal;
        }

        private uint WriteBorderColorsPattern(ICellFormat aobXfIn)
        {
            // Second border word: top color bits 0-6, bottom 7-13, diagonal color 14-20, diagonal
            // style 21-24 and pattern 26-31. Both diagonal colors are ORed into the same 7-bit
            // field, and the style comes from the down diagonal unless it is None, in which case
            // it comes from the up diagonal.
            uint borderColorsPattern = (uint)(0 |
                                           BiffIndexMapper.cup(aobXfIn.Borders.GetColorIndex(BordersIndex.EdgeTop),
                                                mCtop) & 0x007F |
                                           (BiffIndexMapper.cup(aobXfIn.Borders.GetColorIndex(BordersIndex.EdgeBottom),
                                                mCbottom) & 0x007F) << 7 |
                                           (BiffIndexMapper.cup(aobXfIn.Borders.GetColorIndex(BordersIndex.DiagonalDown),
                                                mCdiagdown) & 0x007F) << 14 |
                                           (BiffIndexMapper.cup(aobXfIn.Borders.GetColorIndex(BordersIndex.DiagonalUp),
                                                mCdiagup) & 0x007F) << 14 |
                                           (int)(aobXfIn.Borders.GetLineStyle(BordersIndex.DiagonalDown) != BorderLineStyle.None
                                                ? aobXfIn.Borders.GetLineStyle(BordersIndex.DiagonalDown)
                                                : aobXfIn.Borders.GetLineStyle(BordersIndex.DiagonalUp)) << 21);
            // Try to set the fill pattern to a solid one.
            uint pattern = (uint)aobXfIn.Interior.Pattern;
            // A zero pattern with any non-zero interior color becomes 1, e.g. ColorIndex 5 with
            // pattern 0 writes 1 into bits 26-31.
            if (aobXfIn.Interior.ColorIndex != 0 || aobXfIn.Interior.PatternColorIndex != 0)
            {
                if (pattern == 0)
                {
                    pattern = 1;
                }
            }
            return (uint)(borderColorsPattern | pattern << 26);
        }

        private ushort WriteFgBg(ICellFormat aobXfIn)
        {
            // PatternColorIndex goes into bits 7-13 and ColorIndex into bits 0-6, both through
            // TransformIndexToBiff; ReadInterior takes these same bit ranges back.
            var bgfg = (ushort)(BiffIndexMapper.TransformIndexToBiff(aobXfIn.Interior.PatternColorIndex) << 7 & 0x003F80);
            bgfg |= (ushort)(BiffIndexMapper.TransformIndexToBiff(aobXfIn.Interior.ColorIndex) & 0x007F);
            // A zero PatternColorIndex forces bit 13; when ColorIndex is also zero, 0x20C0 is ORed
            // on top.
            if (aobXfIn.Interior.PatternColorIndex == 0)
            {
                bgfg |= 0x2000;
            }
            if (aobXfIn.Interior.PatternColorIndex == 0 && aobXfIn.Interior.ColorIndex == 0)
            {
                bgfg |= 0x20C0;
            }
            return bgfg;
        }

        private void ReadInterior(ushort intInfo, StyleTable.FormatBase formatInfo)
        {
            // The low seven bits go to PatternBgColorIndex and bits 7-13 to PatternFgColorIndex.
            formatInfo.PatternBgColorIndex = BiffIndexMapper.TransformIndexFromBiff((int)(intInfo & 0x007F));
            formatInfo.PatternFgColorIndex = BiffIndexMapper.TransformIndexFromBiff((int)(intInfo & 0x3F80) >> 7);
        }

        private byte WriteVAlign(VAlign aobXfVAlign)
        {
            // The result is already shifted into bits 4-6, e.g. Bottom is 0x20; any other value,
            // including the VAlign.Undefined that ConvertBiff2Valign returns for field values 5 to
            // 7, makes Write throw.
            switch (aobXfVAlign)
            {
                case VAlign.Top:
                    return (byte)0;
                case VAlign.Center:
                    return (byte)0x10;
                case VAlign.Bottom:
                    return (byte)0x20;
                case VAlign.Justify:
                    return (byte)0x30;
                case VAlign.Distributed:
                    return (byte)0x40;
                default:
                    throw new ApplicationException(
                        String.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("UndefinedItem"),
                                      "Vertical Alignment"));
            }
        }
        /// <summary>
        /// Inverse of WriteVAlign on the unshifted 3-bit field; unknown values map to Undefined
        /// instead of throwing.
        /// </summary>
        private VAlign ConvertBiff2Valign(byte verticalAlignment)
        {
            switch (verticalAlignment)
            {
                case 0:
                    return VAlign.Top;
                case 1:
                    return VAlign.Center;
                case 2:
                    return VAlign.Bottom;
                case 3:
                    return VAlign.Justify;
                case 4:
                    return VAlign.Distributed;
                default:
                    return VAlign.Undefined;
            }
        }

        /// <summary>
        /// Read masks the input to three bits, so from there every value hits a case and the
        /// default is not reached.
        /// </summary>
        private HAlign ConvertBiff2Align(byte horizontalAlignment)
        {
            switch (horizontalAlignment)
            {
                case 0:
                    return HAlign.General;
                case 1:
                    return HAlign.Left;
                case 2:
                    return HAlign.Center;
                case 3:
                    return HAlign.Right;
                case 4:
                    return HAlign.Fill;
                case 5:
                    return HAlign.Justify;
                case 6:
                    return HAlign.CenterAcrossSelection;
                case 7:
                    return HAlign.Distributed;
                default:
                    return HAlign.Undefined;
            }
        }

    }
}
