using System;
using System.Collections;
using System.Globalization;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (FormulaFactory.GetUnparsed, Formula2, ExtendedFormulaRecord): a
	/// formula kept as the BIFF8 bytes it was read as. Reference moves are done on the bytes: the
	/// scanner finds the ptgRef/ptgArea tokens (own sheet) and the ptgRef3d/ptgArea3d tokens (whose
	/// EXTERNSHEET index names a sheet through the external data), and their rows and columns are
	/// rewritten in place. Shared-formula offsets (ptgRefN/ptgAreaN) and error references stay.
	/// </summary>
	internal sealed class UnparsedFormula : CellFormula
	{
		private const int Ref = 0x24;
		private const int Area = 0x25;
		private const int Ref3d = 0x3A;
		private const int Area3d = 0x3B;

		private readonly FormulaData data;

		public UnparsedFormula(FormulaData data, ExternalReferenceManager externalData)
			: base(externalData)
		{
			this.data = data;
		}

		public override bool IsParsed => false;

		public override IList Tokens => null;

		public override FormulaData Data => data;

		/// <summary>Formula2 parses a formula before it is shown as text.</summary>
		public override string ToString(ReferenceStyle rs, CultureInfo culture)
		{
			throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 131, "An unparsed formula has no text; parse it first"));
		}

		public override void Insert(CellRange4 inserted, ShiftDirection shift, bool grow)
		{
			FormulaScanner scanner = FormulaScanner.GetFormulaScanner(data);
			while ((byte)scanner.Next() != 0)
			{
				int position = scanner.CurrentPosition;
				int id = BiffFormulaScanner.BaseId(data.Data[position]);
				if (id == Ref)
				{
					UpdateCell(position + 1, inserted, shift, grow);
				}
				else if (id == Area)
				{
					UpdateArea(position + 1, inserted, shift, grow);
				}
			}
		}

		public override void Insert3d(CellRange4 inserted, ShiftDirection shift, bool grow, ExternalSheet updated)
		{
			FormulaScanner scanner = FormulaScanner.GetFormulaScanner(data);
			while ((byte)scanner.Next() != 0)
			{
				int position = scanner.CurrentPosition;
				int id = BiffFormulaScanner.BaseId(data.Data[position]);
				if ((id == Ref3d || id == Area3d) && SheetOf(position) == updated)
				{
					if (id == Ref3d)
					{
						UpdateCell(position + 3, inserted, shift, grow);
					}
					else
					{
						UpdateArea(position + 3, inserted, shift, grow);
					}
				}
			}
		}

		public override void ChangeSheet3d(ExternalSheet oldSheet, ExternalSheet newSheet)
		{
			FormulaScanner scanner = FormulaScanner.GetFormulaScanner(data);
			while ((byte)scanner.Next() != 0)
			{
				int position = scanner.CurrentPosition;
				int id = BiffFormulaScanner.BaseId(data.Data[position]);
				if ((id == Ref3d || id == Area3d) && SheetOf(position) == oldSheet)
				{
					WriteUInt16(position + 1, newSheet.BiffIndex);
				}
			}
		}

		public override bool ContainsSheet3d(ExternalSheet sheet)
		{
			FormulaScanner scanner = FormulaScanner.GetFormulaScanner(data);
			while ((byte)scanner.Next() != 0)
			{
				int position = scanner.CurrentPosition;
				int id = BiffFormulaScanner.BaseId(data.Data[position]);
				if ((id == Ref3d || id == Area3d) && SheetOf(position) == sheet)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>The sheet named by the EXTERNSHEET index that follows a 3-D token's id.</summary>
		private ExternalSheet SheetOf(int position)
		{
			if (externalData == null)
			{
				return null;
			}
			return externalData.GetExternalSheet(BitConverter.ToUInt16(data.Data, position + 1));
		}

		/// <summary>A row word and a column word (bits 14/15: column and row relative) at offset.</summary>
		private void UpdateCell(int offset, CellRange4 reference, ShiftDirection shift, bool grow)
		{
			int row = BitConverter.ToUInt16(data.Data, offset);
			int columnWord = BitConverter.ToUInt16(data.Data, offset + 2);
			CellRange4.Cell cell = ToCell(row, columnWord);
			cell.Update(reference, shift, grow);
			WriteUInt16(offset, cell.Row.Index);
			WriteUInt16(offset + 2, (columnWord & 0xC000) | (cell.Col.Index & 0x3FFF));
		}

		/// <summary>First row, last row, first column word, last column word at offset.</summary>
		private void UpdateArea(int offset, CellRange4 reference, ShiftDirection shift, bool grow)
		{
			int firstRow = BitConverter.ToUInt16(data.Data, offset);
			int lastRow = BitConverter.ToUInt16(data.Data, offset + 2);
			int firstColumnWord = BitConverter.ToUInt16(data.Data, offset + 4);
			int lastColumnWord = BitConverter.ToUInt16(data.Data, offset + 6);
			CellRange4.Cell first = ToCell(firstRow, firstColumnWord);
			CellRange4.Cell last = ToCell(lastRow, lastColumnWord);
			first.Update(reference, shift, grow);
			last.Update(reference, shift, grow);
			WriteUInt16(offset, first.Row.Index);
			WriteUInt16(offset + 2, last.Row.Index);
			WriteUInt16(offset + 4, (firstColumnWord & 0xC000) | (first.Col.Index & 0x3FFF));
			WriteUInt16(offset + 6, (lastColumnWord & 0xC000) | (last.Col.Index & 0x3FFF));
		}

		private static CellRange4.Cell ToCell(int row, int columnWord)
		{
			return new CellRange4.Cell(columnWord & 0x3FFF, (columnWord & 0x4000) != 0, row, (columnWord & 0x8000) != 0);
		}

		private void WriteUInt16(int offset, int value)
		{
			data.Data[offset] = (byte)(value & 0xFF);
			data.Data[offset + 1] = (byte)((value >> 8) & 0xFF);
		}
	}
}
