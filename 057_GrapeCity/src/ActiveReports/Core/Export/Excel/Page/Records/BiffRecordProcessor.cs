/*
 * Reads one BIFF record from the input and routes it by record id. Cell records (blank, multiple
 * blank, number, label, RK, formula, shared-string label) become cell objects or raw entries in
 * the current Worksheet2's contents, and row records add row descriptors. Drawing records go to
 * their readers, and a few record kinds are skipped. Any other record is either kept with the
 * current sheet or, when no sheet is current, copied straight to the output. Every branch starts
 * by reading the record's own length, so the caller must have consumed the two-byte record id
 * already. Subclasses override Process for records that need their own handling and can reuse
 * ProcessGlobal and ProcessStreaming.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class BiffRecordProcessor
    {
        /// <summary>
        /// The record id this processor handles. Process switches on the Id property, but
        /// ProcessXssf and the raw content entries cast this field directly, so an override of Id
        /// does not reach those paths.
        /// </summary>
        protected RecordId rId;

        public BiffRecordProcessor(RecordId id)
        {
            this.rId = id;
        }

        /// <summary>
        /// Settable, so one instance can be pointed at another record kind; the next call to
        /// Process then takes the branch for the new id.
        /// </summary>
        public virtual RecordId Id
        {
            get
            {
                return this.rId;
            }

            set
            {
                this.rId = value;
            }
        }

        public virtual void Process(BiffContext context)
        {
            BinaryReader biffReader = context.Input;

            switch (this.Id)
            {
                case RecordId.MulBlank:
                    {
                        // MulBlank Ignore: MarkerRecord
                        // It is optimised form of record sequence
                        // Blank Blank ... Blank Blank

                        short length = biffReader.ReadInt16(); // Ignore Length
                        ushort row = biffReader.ReadUInt16(); // RowNumber to insert new Row
                        ushort firstColumn = biffReader.ReadUInt16(); // First Column Number
                        short xf1 = biffReader.ReadInt16(); // Extended Format
                        // The length covers row, first column, first XF and the trailing last
                        // column (8 bytes) plus two bytes per further XF. For example, length 14
                        // gives (14 - 8) / 2 = 3 extra XFs, so four blank cells in all.
                        short[] extraXf = new short[(length - 8) / 2];

                        for (int i = 0; i < extraXf.Length; i++)
                        {
                            extraXf[i] = biffReader.ReadInt16(); // XF Indexes
                        }

                        // The last column closes the record after the XF list and is read only to
                        // move the reader past it.
                        ushort lastColumn = biffReader.ReadUInt16(); // Last column Number

                        if (context.CurrentSheet is Worksheet2)
                        {
                            ((Worksheet2)context.CurrentSheet).Contents.Add(new BlankCellRecord2(row, firstColumn, xf1));
                        }

                        // Extra XF i belongs to column firstColumn + i + 1. With first column 2
                        // and three extra XFs, the cells land at columns 3, 4 and 5 after the
                        // first one at column 2.
                        for (int i = 0; i < extraXf.Length; i++)
                        {
                            BlankCellRecord2 n = new BlankCellRecord2(row, (ushort)(firstColumn + i + 1), extraXf[i]);
                            ((Worksheet2)context.CurrentSheet).Contents.Add(n);
                        }
                    }

                    break;
                case RecordId.Formula:
                    {
                        short length = biffReader.ReadInt16();
                        ushort row = biffReader.ReadUInt16();
                        ushort column = biffReader.ReadUInt16();
                        short xf = biffReader.ReadInt16();

                        // ProcessFormula reads the rest of the record after the six bytes of row,
                        // column and XF, including any trailing bytes.
                        this.ProcessFormula(context, length, row, column, xf);
                    }

                    break;
                case RecordId.Rk:
                case RecordId.MulRk:
                    short length1 = biffReader.ReadInt16();
                    ushort row1 = biffReader.ReadUInt16();
                    ushort column1 = biffReader.ReadUInt16();
                    short xf2 = biffReader.ReadInt16();

                    // Everything after the six bytes of row, column and XF is kept unparsed and
                    // stored under the record id; for example, a length of 10 leaves 4 bytes.
                    byte[] data = biffReader.ReadBytes(length1 - 6);

                    if (context.CurrentSheet is Worksheet2)
                    {
                        ((Worksheet2)context.CurrentSheet).Contents.Add(
                            (short)this.rId,
                            row1,
                            column1,
                            xf2,
                            data);
                    }

                    break;
                case RecordId.VerticalPageBreaks:
                case RecordId.HorizontalPageBreaks:
                case RecordId.Guts:
                    // These records are dropped: the length is read and that many bytes are
                    // skipped, and nothing reaches the sheet or the output.
                    biffReader.ReadBytes(biffReader.ReadUInt16());
                    break;
                case RecordId.DBCell:
                case RecordId.Index:
                    {
                        // Skipped by moving the stream position past the body rather than reading
                        // it.
                        this.ProcessStreaming(context);
                        break;
                    }

                case RecordId.Window2:
                    // Window2 ends the sheet's pre-content records; the record itself is still
                    // kept with the sheet.
                    context.CurrentSheet.ReadingPreConntents = false;
                    this.ProcessXssf(context);
                    break;
                case RecordId.LabelSst:
                    {
                        short length = biffReader.ReadInt16();
                        ushort row = biffReader.ReadUInt16();
                        ushort column = biffReader.ReadUInt16();
                        short xf = biffReader.ReadInt16();
                        int sstIndex = biffReader.ReadInt32();

                        // The label's text is resolved from the shared string table at this point,
                        // so Sst must already be filled when cell records are read.
                        string s = context.Sst[sstIndex];
                        LabelSstCell newLabel = new LabelSstCell(row, column, xf, sstIndex, s);
                        // Labels that are template tags are wrapped in a SortTemplateTag and kept
                        // apart from the ordinary cell contents.
                        if (SortTemplateTag.IsTemplate(s))
                        {
                            ((Worksheet2)context.CurrentSheet).TemplateStrings.Add(new SortTemplateTag(newLabel, context));
                        }
                        else
                        {
                            ((Worksheet2)context.CurrentSheet).Contents.Add(newLabel);
                        }
                    }

                    break;
                case RecordId.Blank:
                    {
                        short length = biffReader.ReadInt16();
                        ushort row = biffReader.ReadUInt16();
                        ushort column = biffReader.ReadUInt16();
                        short xf = biffReader.ReadInt16();

                        if (context.CurrentSheet is Worksheet2)
                        {
                            ((Worksheet2)context.CurrentSheet).Contents.Add(new BlankCellRecord2(row, column, xf));
                        }
                    }

                    break;
                case RecordId.String:
                    {
                        // string result of a formula is skipped
                        // see http://msdn.microsoft.com/en-us/library/dd952663(v=office.12)
                        this.ProcessStreaming(context);
                        break;
                    }

                case RecordId.Number:
                case RecordId.Label:
                case RecordId.Rk2:

                    short length2 = biffReader.ReadInt16();
                    ushort row2 = biffReader.ReadUInt16();
                    ushort column2 = biffReader.ReadUInt16();
                    short xf3 = biffReader.ReadInt16();
                    // As with RK, the payload after row, column and XF is stored raw under the
                    // record id for these cell kinds.
                    byte[] data3 = biffReader.ReadBytes(length2 - 6);

                    if (context.CurrentSheet is Worksheet2)
                    {
                        ((Worksheet2)context.CurrentSheet).Contents.Add(
                            (short)this.rId,
                            row2,
                            column2,
                            xf3,
                            data3);
                    }

                    break;
                case RecordId.Row:
                    {
                        short length = biffReader.ReadInt16();
                        ushort row = biffReader.ReadUInt16();
                        ushort firstColumn = biffReader.ReadUInt16();
                        ushort lastColumn = biffReader.ReadUInt16();
                        ushort height = biffReader.ReadUInt16();
                        biffReader.ReadInt32(); // not used
                        // The outline level is taken from the low three bits of these flags; for
                        // example, 0x0102 gives level 2. Once a row is seen, the sheet stops
                        // collecting pre-content records.
                        ushort packed = biffReader.ReadUInt16(); // Option flags
                        short xf = biffReader.ReadInt16(); // XF index

                        // outline level
                        int level = packed & 7;
                        ((Worksheet2)context.CurrentSheet).Contents.AddRow(row, firstColumn, lastColumn, height, packed, (ushort)xf);
                        ((Worksheet2)context.CurrentSheet).Contents[row].Level = (short)level;
                        ((Worksheet2)context.CurrentSheet).ReadingPreConntents = false;
                    }

                    break;
                case RecordId.MsoDrawingGroup:
                    // The drawing-group result is held on the context for the whole workbook and
                    // is replaced by any later group record.
                    context.ShapeGroupHelper = ShapeGroupReader.Read(biffReader);
                    break;
                case RecordId.MsoDrawing:
                    // Drawing data is handed to DrawingReader together with the current sheet.
                    DrawingReader.Read(biffReader, context.CurrentSheet);
                    break;
                default:
                    // A sheet index of -1 means no sheet is current, so the record belongs to the
                    // workbook globals and is passed through to the output unchanged.
                    if (context.CurrentSheetIndex != -1)
                    {
                        // records inside a sheet are kept with the sheet
                        this.ProcessXssf(context);
                    }
                    else
                    {
                        this.ProcessGlobal(context);
                    }

                    break;
            }
        }

        /// <summary>
        /// Reads the formula part of a FORMULA record: cached result, option flags, four unused
        /// bytes, token length and tokens. The fixed part is 22 bytes, counting the six already
        /// read. For example, length 30 with a 5-byte formula leaves 3 trailing bytes, which are
        /// skipped so the next record starts in the right place. The cached result is dropped, and
        /// only the flags and raw tokens are kept in the new FormulaCell.
        /// </summary>
        private void ProcessFormula(BiffContext context, short length, ushort row, ushort column, short xf)
        {
            BinaryReader input = context.Input;
            input.ReadDouble(); // ignore result

            ushort grbit = input.ReadUInt16(); // option flags
            input.ReadInt32(); // unused
            short lenFmla = input.ReadInt16(); // size of formula
            byte[] formulaBytes = input.ReadBytes(lenFmla);  // formula bytes
            int extra = length - 22 - lenFmla; // trailing data after formula
            if (extra > 0)
            {
                input.ReadBytes(extra);
            }

            FormulaCell fm = new FormulaCell(row, column, xf, grbit, formulaBytes, context.BiffVersion, context.ExternalData);

            ((Worksheet2)context.CurrentSheet).Contents.Add(fm);
        }

        /// <summary>
        /// Reads the record body as is and stores it with the current sheet under this record id;
        /// nothing is written to the output here.
        /// </summary>
        private void ProcessXssf(BiffContext context)
        {
            short length = context.Input.ReadInt16();
            byte[] data = context.Input.ReadBytes(length); // assuming fixed length
            context.CurrentSheet.Add((short)this.rId, data);
        }

        // Copy directly from input to output
        protected void ProcessGlobal(BiffContext context)
        {
            ushort length = context.Input.ReadUInt16();
            byte[] data = context.Input.ReadBytes(length); // assuming fixed length

            // The record is emitted in the same layout it was read in: two-byte id, two-byte
            // length, then the body.
            context.Output.Write((ushort)(short)this.Id);
            context.Output.Write(length);
            context.Output.Write(data);
        }

        // Skips the record without copying it
        protected void ProcessStreaming(BiffContext context)
        {
            // The position is taken before the length is read, so the new position is start plus
            // the two-byte length field plus the body. For example, start 100 and length 20 puts
            // the reader at 122. Nothing is copied to the output.
            long start = context.Input.BaseStream.Position;
            long seek = context.Input.ReadUInt16();
            context.Input.BaseStream.Position = start + seek + 2;
        }
    }
}
