/*
 * Wraps a cell formula that exists in one of two forms, a parsed token list or unparsed BIFF
 * bytes, and converts between them on demand. Parse reads the bytes back into tokens through a
 * RecordManager, and Unparse writes the tokens out and keeps the bytes. ToString parses first when
 * needed. The sheet-level methods look a worksheet up by name among the workbook's external sheet
 * entries and do nothing when no entry exists.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Cells = GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation.Formulas;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class Formula2
	{
		private CellFormula formula;
		private Workbook3 workbook;

		public Formula2(IList tokens, Workbook3 workbook)
		{
			formula = FormulaFactory.GetParsed(tokens, workbook.Context);
			this.workbook = workbook;
		}

		/// <summary>
		/// FormulaFactory accepts only BIFF version 8 data here, and any other version throws
		/// NotSupportedException.
		/// </summary>
		public Formula2(FormulaData data, Workbook3 workbook)
		{
			formula = FormulaFactory.GetUnparsed(data, workbook.Context);
			this.workbook = workbook;
		}

		public bool IsParsed => formula.IsParsed;

	    public IList Tokens => formula.Tokens;

	    public FormulaData Data => formula.Data;

		public static Formula2 Parse(string s, Workbook3 wb, Worksheet4 ws, Cells.ReferenceStyle rs, int row, int col)
		{
			// An empty string yields a formula with no tokens rather than an error.
			if (s.Length == 0)
			{
				return new Formula2(new FormulaToken[0], wb);
			}

			StringReader stringReader = new StringReader(s);

			int ch = stringReader.Read();
			if (ch == -1)
			{
				throw new FormatException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("IsNot"), "string", "formula"));
			}

			// The first character must be '=' or '-'. It is consumed here, so the parser sees only
			// the text after it.
			char prefix = (char)ch;
			if (prefix != '=' && prefix != '-')
			{
				throw new FormatException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("IsNot"), "string", "formula"));
			}

			FormulaParser parser = new FormulaParser(new FormulaParserContext(wb, ws, rs, row, col));
			IList list = parser.Parse(stringReader);
			return new Formula2(list, wb);
		}

		public override string ToString()
		{
			return ToString(Cells.ReferenceStyle.A1, workbook.CultureInfo);
		}

		public string ToString(Cells.ReferenceStyle rs, CultureInfo culture)
		{
			// Parsing replaces the stored formula, so after ToString the instance holds tokens
			// rather than bytes.
			if (!formula.IsParsed)
			{
				this.Parse();
			}

			return formula.ToString(rs, culture);
		}

		public void Insert(CellRange4 inserted, Cells.ShiftDirection shift)
		{
			formula.Insert(inserted, shift, false);
		}

		public void Delete(CellRange4 deleted, Cells.ShiftDirection shift)
		{
			formula.Delete(deleted, shift);
		}

		public void ShiftReferences(int count, Cells.ShiftDirection shift)
		{
			formula.ShiftReferences(count, shift);
		}

		public void Insert3d(CellRange4 inserted, Cells.ShiftDirection shift, Worksheet4 updated)
		{
			ExternalSheet external = workbook.Context.GetExternalSheet(updated.Name);
			if (external != null)
			{
				formula.Insert3d(inserted, shift, false, external);
			}
		}

		public void Delete3d(CellRange4 deleted, Cells.ShiftDirection shift, Worksheet4 updated)
		{
			ExternalSheet external = workbook.Context.GetExternalSheet(updated.Name);
			if (external != null)
			{
				formula.Insert3d(deleted, shift, false, external);
			}
		}

		public void ShiftReferences3d(int count, Cells.ShiftDirection shift, Worksheet4 updated)
		{
			ExternalSheet external = workbook.Context.GetExternalSheet(updated.Name);
			if (external != null)
			{
				formula.ShiftReferences3d(count, shift, external);
			}
		}

		/// <summary>
		/// Does nothing for the same sheet, or when the old sheet has no external entry. If the new
		/// sheet lacks an entry, one is created for it.
		/// </summary>
		public void ChangeSheet3d(Worksheet4 oldSheet, Worksheet4 newSheet)
		{
			if (!ReferenceEquals(oldSheet, newSheet))
			{
				ExternalSheet oldExternal = workbook.Context.GetExternalSheet(oldSheet.Name);
				if (oldExternal != null)
				{
					ExternalSheet newExternal = workbook.Context.GetExternalSheet(newSheet.Name);
					if (newExternal == null)
					{
						newExternal = workbook.Context.CreateExternalSheet(newSheet.Name);
					}

					formula.ChangeSheet3d(oldExternal, newExternal);
				}
			}
		}

		public bool ContainsSheet3d(Worksheet4 sheet)
		{
			ExternalSheet external = workbook.Context.GetExternalSheet(sheet.Name);

			// A sheet without an external entry cannot appear in the formula, so false is returned
			// without asking the formula.
			return external != null && formula.ContainsSheet3d(external);
		}

		private static CellFormula ReadFormula(FormulaData data, Workbook3 book)
		{
			MemoryStream ms = new MemoryStream(data.Data);
			RecordManager binaryManager = RecordManager.GetManager(data.BiffVersion, ms);
			// Reads from a memory stream over the stored bytes, passing the formula length and the
			// whole buffer length, and keeps only the inner formula of the result.
			Formula2 fc = binaryManager.Formulas.Read(binaryManager, book, data.FormulaLength, data.Data.Length, true);
			ms.Close();
			return fc.formula;
		}

		public void Parse()
		{
			if (!formula.IsParsed)
			{
				formula = ReadFormula(formula.Data, workbook);
			}
		}

		private int WriteTo(Stream stream, int biffVersion)
		{
			RecordManager manager = RecordManager.GetManager(biffVersion, stream);
			long pos = manager.BinaryWriter.BaseStream.Position;

			manager.Formulas.Write(manager, this);

			// The number of bytes written is the stream position after the write minus the
			// position before it.
			int length = (int)((long)manager.BinaryWriter.BaseStream.Position - pos);

			return length;
		}

		private static CellFormula Serialize(Formula2 source, int biffVersion)
		{
			MemoryStream ms = new MemoryStream();
			int length = source.WriteTo(ms, biffVersion);
			// The stored data records the BIFF version, the byte count and the bytes, which
			// ReadFormula later uses to read the formula back.
			FormulaData data = new FormulaData(biffVersion, length, ms.ToArray());
			return FormulaFactory.GetUnparsed(data, source.workbook.Context);
		}

		public void Unparse(int biffVersion)
		{
			// Formulas that are already unparsed are left as they are, and a biffVersion other
			// than 8 throws inside FormulaFactory.
			if (formula.IsParsed)
			{
				formula = Serialize(this, biffVersion);
			}
		}
	}
}
