/*
 * Holds the worksheet-reading entry points and several small BIFF helpers. WorksheetReaderHost
 * forwards Read to a WorksheetReader, whose virtual ReadWorksheet hands the whole substream to
 * WorkbookLoaderBase.ReadSubstream and can be overridden by a subclass. SheetPropertiesRecord
 * converts the worksheet's outline settings to and from one 16-bit flag word.
 * ExtendedFormulaRecord keeps an 8-byte header apart from the formula bytes that follow it.
 * CellRange and CellAddress hold cell coordinates as 16-bit values.
 */
using System;
using System.IO;
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    #region WorksheetReader
    /// <summary>
    /// Written from its caller WorksheetReaderHost: reads one worksheet substream, BOF to EOF, into
    /// the context's worksheet (see WorkbookLoaderBase.ReadSubstream for how records are handled).
    /// </summary>
    internal class WorksheetReader
    {
        public virtual void ReadWorksheet(RecordManager manager, WorksheetContext context)
        {
            WorkbookLoaderBase.ReadSubstream(manager, context);
        }
    }
    #endregion WorksheetReader

    #region WorksheetReaderHost
    internal class WorksheetReaderHost
    {
        private WorksheetReader _Sheet;
        public WorksheetReaderHost(WorksheetReader reader)
        {
            _Sheet = reader;
        }

        public void Read(RecordManager manager, WorksheetContext context)
        {
            _Sheet.ReadWorksheet(manager, context);
        }
    }
    #endregion WorksheetReaderHost

    #region SheetPropertiesRecord
    internal class SheetPropertiesRecord : BiffRecord2
    {
        public SheetPropertiesRecord()
            : base(RecordId.WSBool)
        {
        }

        /// <summary>
        /// Writes the id, a body length of 2 and one UInt16 of flags; for example, ShowAutoBreaks
        /// plus RowSummaryBelow give 0x41. DisplayGuts sets both bits of 0x600.
        /// </summary>
        public override void Write(RecordManager manager, RecordContext context)
        {
            WorksheetContext wsc = (WorksheetContext)context;
            BinaryWriter bw = manager.BinaryWriter;

            bw.Write(Id);
            bw.Write((Int16)2);
            uint opt = 0;
            SheetLayoutOptions calcopt = wsc.Worksheet.OutlineSettings;

            if (calcopt.ShowAutoBreaks) opt |= 0x1;
            if (calcopt.IsDialog) opt |= 0x10;
            if (calcopt.ApplyAutoStyles) opt |= 0x20;
            if (calcopt.RowSummaryBelow) opt |= 0x40;
            if (calcopt.ColSummaryRight) opt |= 0x80;
            if (calcopt.FitToPage) opt |= 0x100;
            if (calcopt.DisplayGuts) opt |= 0x600;

            bw.Write((UInt16)opt);
        }

        /// <summary>
        /// Starts at the length field, then skips any body bytes past the two flag bytes so the
        /// stream lands on the next record. DisplayGuts comes back true when either bit of 0x600 is
        /// set, so a value that had only one of those bits is written back with both.
        /// </summary>
        public override void Read(RecordManager manager, RecordContext context)
        {
            BinaryReader br = manager.BinaryReader;
            WorksheetContext wsc = (WorksheetContext)context;

            UInt16 length = br.ReadUInt16();
            UInt16 opt = br.ReadUInt16();

            SheetLayoutOptions calcopt = wsc.Worksheet.OutlineSettings;

            calcopt.ShowAutoBreaks = (opt & 0x1) != 0;
            calcopt.IsDialog = (opt & 0x10) != 0;
            calcopt.ApplyAutoStyles = (opt & 0x20) != 0;
            calcopt.RowSummaryBelow = (opt & 0x40) != 0;
            calcopt.ColSummaryRight = (opt & 0x80) != 0;
            calcopt.FitToPage = (opt & 0x100) != 0;
            calcopt.DisplayGuts = (opt & 0x600) != 0;
            br.ReadBytes(length - 2);
        }
    }
    #endregion SheetPropertiesRecord


    internal class ExtendedFormulaRecord : BiffRecord
    {
        ExternalReferenceManager _extData;
        CellFormula _formula;

        /// <summary>
        /// data holds 8 header bytes followed by the formula; with exactly 8 bytes no formula is
        /// parsed and Formula stays null.
        /// </summary>
        public ExtendedFormulaRecord(short id, byte[] data, ExternalReferenceManager externalData)
            : base(id, data)
        {
            _extData = externalData;
            byte[] frmlaData = new byte[data.Length - 8];
            if (frmlaData.Length > 0)
            {
                Array.Copy(data, 8, frmlaData, 0, data.Length - 8);
                _formula = FormulaFactory.GetUnparsed(
                    new FormulaData(8, frmlaData.Length, frmlaData),
                    externalData);
            }
        }

        /// <summary>
        /// The length field is Data.Length while the tail comes from the parsed formula's bytes, so
        /// the formula bytes must keep the length of Data's tail for the record to stay consistent.
        /// </summary>
        public override void Write(BinaryWriter bw)
        {
            bw.Write((Int16)recordId);
            bw.Write((Int16)Data.Length);
            bw.Write(Data, 0, 8);
            if (_formula != null)
            {
                bw.Write(_formula.Data.Data);
            }
        }

        public CellFormula Formula
        {
            get { return _formula; }
        }

        /// <summary>
        /// The copy is built with id 4177 and its own copy of Data, then its formula is rebuilt
        /// over a separate copy of this record's current formula bytes.
        /// </summary>
        public override object Clone()
        {
            ExtendedFormulaRecord data = new ExtendedFormulaRecord(
                4177, (byte[])Data.Clone(), _extData);
            if (Formula != null)
            {
                byte[] frmlaData = (byte[])_formula.Data.Data.Clone();
                data._formula = FormulaFactory.GetUnparsed(
                    new FormulaData(8, frmlaData.Length, frmlaData),
                    _extData);
            }
            return data;
        }
    }

    internal class CellRange : ICloneable
    {
        public UInt16 FirstRow;
        public UInt16 LastRow;
        public UInt16 FirstColumn;
        public UInt16 LastColumn;

        /// <summary>
        /// Rows arrive as int and are cast to UInt16, which keeps only the low 16 bits, so 65536
        /// becomes 0.
        /// </summary>
        public CellRange(int firstRow, int lastRow, ushort firstColumn, ushort lastColumn)
        {
            FirstRow = (UInt16)firstRow;
            LastRow = (UInt16)lastRow;
            FirstColumn = firstColumn;
            LastColumn = lastColumn;
        }

        public CellRange(BinaryReader br)
        {
            FirstRow = br.ReadUInt16();
            LastRow = br.ReadUInt16();
            FirstColumn = br.ReadUInt16();
            LastColumn = br.ReadUInt16();
        }

        /// <summary>
        /// Writes the same four fields in the order the reading constructor reads them.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            bw.Write((UInt16)FirstRow);
            bw.Write((UInt16)LastRow);
            bw.Write(FirstColumn);
            bw.Write(LastColumn);
        }

        /// <summary>
        /// Moves both ends by count; UInt16 arithmetic wraps in an unchecked context, so shifting a
        /// range at row 1 up by 3 gives 65534.
        /// </summary>
        public void Shift(UInt16 count, ShiftDirection shift)
        {
            switch (shift)
            {
                case ShiftDirection.Down: FirstRow += count; LastRow += count; break;
                case ShiftDirection.Up: FirstRow -= count; LastRow -= count; break;
                case ShiftDirection.Right: FirstColumn += count; LastColumn += count; break;
                case ShiftDirection.Left: FirstColumn -= count; LastColumn -= count; break;
            }
        }


        /// <summary>
        /// Turns both corners into CellRange4.Cell values and lets each update itself against cr,
        /// the first corner with true and the last with false. The resulting indexes are then
        /// copied back.
        /// </summary>
        public void Shift(CellRange4 cr, ShiftDirection shift)
        {
            CellRange4.Cell c1 = new CellRange4.Cell(FirstColumn, FirstRow);
            CellRange4.Cell c2 = new CellRange4.Cell(LastColumn, LastRow);

            c1.Update(cr, shift, true);
            c2.Update(cr, shift, false);

            FirstRow = (UInt16)c1.Row.Index;
            FirstColumn = (UInt16)c1.Col.Index;
            LastRow = (UInt16)c2.Row.Index;
            LastColumn = (UInt16)c2.Col.Index;
        }

        public object Clone()
        {
            return new CellRange(FirstRow, LastRow, FirstColumn, LastColumn);
        }
    }

    internal class CellAddress : ICloneable
    {
        public UInt16 Row;
        public UInt16 Column;

        public CellAddress(UInt16 row, UInt16 column)
        {
            Row = row;
            Column = column;
        }

        public object Clone()
        {
            return new CellAddress(Row, Column);
        }
    }
}
