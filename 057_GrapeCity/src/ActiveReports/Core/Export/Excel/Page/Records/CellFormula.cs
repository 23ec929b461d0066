using System.Collections;
using System.Globalization;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (Formula2, FormulaFactory, ExtendedFormulaRecord, IFormulaCell): a
	/// formula held either as parsed tokens (ParsedFormula) or as the BIFF8 bytes it was read as
	/// (UnparsedFormula). Both move their cell references when cells are inserted or deleted, on the
	/// formula's own sheet or, for 3-D references, on the sheet an EXTERNSHEET entry names.
	/// </summary>
	internal abstract class CellFormula
	{
		/// <summary>The last row and column index of a BIFF12-sized sheet.</summary>
		protected const int LastRowIndex = 1048575;
		protected const int LastColumnIndex = 16383;

		protected readonly ExternalReferenceManager externalData;

		protected CellFormula(ExternalReferenceManager externalData)
		{
			this.externalData = externalData;
		}

		public abstract bool IsParsed { get; }

		/// <summary>The tokens of a parsed formula; null for an unparsed one.</summary>
		public abstract IList Tokens { get; }

		/// <summary>The BIFF8 bytes: stored for an unparsed formula, encoded from the tokens for a parsed one.</summary>
		public abstract FormulaData Data { get; }

		public abstract string ToString(ReferenceStyle rs, CultureInfo culture);

		/// <summary>Moves the references of the formula's own sheet for inserted cells.</summary>
		public abstract void Insert(CellRange4 inserted, ShiftDirection shift, bool grow);

		/// <summary>Moves the references of the formula's own sheet for deleted cells (shift Up or Left).</summary>
		public void Delete(CellRange4 deleted, ShiftDirection shift)
		{
			Insert(deleted, shift, false);
		}

		/// <summary>Moves every reference of the formula's own sheet by count rows (Down/Up) or columns (Right/Left).</summary>
		public void ShiftReferences(int count, ShiftDirection shift)
		{
			Insert(ShiftRange(count, shift), shift, false);
		}

		/// <summary>Moves the 3-D references into the given sheet for inserted or deleted cells.</summary>
		public abstract void Insert3d(CellRange4 inserted, ShiftDirection shift, bool grow, ExternalSheet updated);

		public void ShiftReferences3d(int count, ShiftDirection shift, ExternalSheet updated)
		{
			Insert3d(ShiftRange(count, shift), shift, false, updated);
		}

		/// <summary>Points the 3-D references into oldSheet at newSheet.</summary>
		public abstract void ChangeSheet3d(ExternalSheet oldSheet, ExternalSheet newSheet);

		public abstract bool ContainsSheet3d(ExternalSheet sheet);

		/// <summary>
		/// The cells a shift by count moves past: the first count rows of all columns, or the first
		/// count columns of all rows.
		/// </summary>
		private static CellRange4 ShiftRange(int count, ShiftDirection shift)
		{
			if (shift == ShiftDirection.Down || shift == ShiftDirection.Up)
			{
				return new CellRange4(new CellRange4.Cell(0, 0), new CellRange4.Cell(LastColumnIndex, count - 1));
			}
			return new CellRange4(new CellRange4.Cell(0, 0), new CellRange4.Cell(count - 1, LastRowIndex));
		}
	}
}
