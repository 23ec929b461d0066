/*
 * Holds one worksheet cell's position, format and content, and swaps the content object for a
 * type-specific value class as different values are written. Value dispatches on the runtime type
 * of what is assigned. The formula setters parse text against the owning sheet at this cell's row
 * and column. Every content replacement passes through Content, which keeps the sheet's CellList
 * in step and caches the cell type, while writes of a value of the same type update the existing
 * content in place.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{

	/// <summary>
	/// One cell of a Worksheet4. Its content object decides the cell type, and the sheet's CellList
	/// holds exactly the cells whose content is a FormulaCellValue.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class WorksheetCell
	{
		#region Constracturs

		internal WorksheetCell(Worksheet4 sheet, int row, int col, CellFormat xfRef)
		{
			this.sheet = sheet;
			rowIndex = row;
			colIndex = col;
			this.xfRef = xfRef;
			Content = new BlankCellValue();
		}
		#endregion

		#region Properties

		#region Value
		public object Value
		{
			get
			{
				return Content.Value;
			}
			set
			{
				// Assigning null clears the cell to a blank value.
				if (value == null)
				{
					SetEmpty();
					return;
				}
				// A merged cell keeps its MergedCellValue content and only forwards the value to it.
				if (CellType == CellType.Merged)
				{
					Content.Value = value;
					return;
				}
				System.Type type = value.GetType();
				if (type == typeof(string))
				{
					SetString((string)value);
				}
				else if (IsNumericType(type))
				{
					// Numbers are converted to double through their string form; byte, sbyte and
					// char are not treated as numeric and fall through to the text branch.
					SetNumber(Convert.ToDouble(value.ToString()));
					return;
				}
				else if (type == typeof(Formula2))
				{
					SetFormula((Formula2)value);
				}
				else if (type == typeof(System.DateTime))
				{
					// Dates are stored as OLE Automation serial numbers, so the cell holds a plain
					// number.
					SetNumber(((DateTime)value).ToOADate());
				}
				else if (type == typeof(bool))
				{
					SetBool((bool)value);
				}
				else if (type == typeof(GrapeCity.SharpCells.BoolErr))
				{
					SetBoolErr((GrapeCity.SharpCells.BoolErr)value);
				}
				else
				{
					// Any other type is stored as its ToString text.
					SetString(value.ToString());
				}
			}
		}
		static bool IsNumericType(System.Type type)
		{
			if (type.IsArray)
				return false;

			switch (System.Type.GetTypeCode(type))
			{
				case System.TypeCode.UInt16:
				case System.TypeCode.UInt32:
				case System.TypeCode.UInt64:
				case System.TypeCode.Int16:
				case System.TypeCode.Int32:
				case System.TypeCode.Int64:
				case System.TypeCode.Decimal:
				case System.TypeCode.Double:
				case System.TypeCode.Single:
					return true;
			}
			return false;
		}
		internal void SetMerged(WorksheetCell cell)
		{
			Content = new MergedCellValue(cell);
		}

		internal void ClearMerged()
		{
			if (Content.CellType == CellType.Merged)
				Content = new BlankCellValue();
		}

		void SetEmpty()
		{
			Content = new BlankCellValue();
		}
		void SetFormula(Formula2 formula)
		{
			Content = new FormulaCellValue(formula, Position);
		}
		void SetString(string s)
		{
			// An empty string clears the cell instead of storing an empty label.
			if (s.Length == 0)
			{
				SetEmpty();
			}
			else
			{
				// Updating content of the same type in place skips the Content setter, so CellList
				// and the cached type stay as they are.
				if (Content.CellType != CellType.Label)
					Content = new LabelCellValue(s);
				else
					Content.Value = s;
			}
		}
		void SetNumber(double d)
		{
			if (Content.CellType != CellType.Number)
				Content = new NumberCellValue(d);
			else
				Content.Value = d;
		}
		void SetBool(bool b)
		{
			if (Content.CellType != CellType.Boolean)
				Content = new BooleanCellValue(b);
			else
				Content.Value = b;
		}
		void SetBoolErr(GrapeCity.SharpCells.BoolErr errCode)
		{
			if (Content.CellType != CellType.Error)
				Content = new ErrorCellValue(errCode);
			else
				Content.Value = errCode;
		}
		#endregion

		#region Row, Column
		public int Row
		{
			get
			{
				return rowIndex;
			}
		}
		public int Column
		{
			get
			{
				return colIndex;
			}
		}
		#endregion

		internal CellFormat Format
		{
			get
			{
				return xfRef;
			}
			set
			{
				xfRef = value;
			}
		}

		#region Formula projections
		public string Formula
		{
			get
			{
				return Content.Formula;
			}
			set
			{
				// An empty formula string clears the cell.
				if (value.Length != 0)
				{
					// Parsing uses A1 style relative to this cell's own row and column, and it
					// runs outside the try, so its exceptions reach the caller.
					Formula2 r = Formula2.Parse(value, Sheet.Workbook, Sheet, ReferenceStyle.A1, rowIndex, colIndex);
					try
					{
						if (r.Data.FormulaLength > 0)
							SetFormula(r);
						else
							SetEmpty();
					}
					catch (NotSupportedException)
					{
						// If the formula cannot be stored, the raw text is kept as a label.
						Content = new LabelCellValue(value);
					}
				}
				else
				{
					SetEmpty();
				}
			}
		}

		public string FormulaR1C1
		{
			get
			{
				return Content.FormulaR1C1;
			}
			set
			{
				Formula2 r = Formula2.Parse(value, Sheet.Workbook, Sheet, ReferenceStyle.R1C1, rowIndex, colIndex);
				SetFormula(r);
			}
		}
		internal GrapeCity.SharpCells.Implementation.CellType CellType
		{
			get
			{
				return cellType;
			}
		}
		public bool HasFormula
		{
			get
			{
				return Content is FormulaCellValue;
			}
		}

		internal Formula2 ParsedFormula
		{
			get
			{
				// Throws ApplicationException for any cell that is not a formula cell; HasFormula
				// tells the caller which case applies.
				if (Content.CellType == CellType.Formula)
					return ((FormulaCellValue)Content).formula;
				else
					throw new ApplicationException(
						string.Format(System.Globalization.CultureInfo.InvariantCulture,
						ResourceStrings.GetString("InvalidGet"), "cell contains formula"));
			}
		}
		#endregion

		#endregion

		#region Private members and properties
		CellFormat xfRef;
		#region Content impl
		CellValueBase content;

		CellValueBase Content
		{
			get
			{
				return content;
			}
			set
			{
				// Replacing a formula with anything else removes the cell from CellList, and
				// assigning any formula adds it; the cached cellType then follows the new content.
				if (content is FormulaCellValue && !(value is FormulaCellValue))
					sheet.CellList.Remove(this);
				else if (value is FormulaCellValue)
					sheet.CellList.Add(this);
				content = value;
				cellType = content.CellType;
			}
		}
		#endregion
		GrapeCity.SharpCells.Implementation.CellType cellType;
		int colIndex;
		int rowIndex;
		CellRange4.Cell Position
		{
			get
			{
				return new CellRange4.Cell(colIndex, rowIndex);
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Only the indices change; an existing formula content keeps the Position it was built
		/// with.
		/// </summary>
		internal WorksheetCell MoveTo(int newRow, int newCol)
		{
			this.rowIndex = newRow;
			this.colIndex = newCol;

			return this;
		}


		#region variable sheet
		readonly Worksheet4 sheet;
		Worksheet4 Sheet
		{
			get
			{
				return sheet;
			}
		}
		#endregion

		#region Clone
		public WorksheetCell Clone()
		{
			// The clone gets its own CellFormat, built from the workbook's format table entry at
			// the same index.
			CellFormat xf = new CellFormat(sheet.Workbook.XfTable, (StyleTable.CellFormat)sheet.Workbook.XfTable.GetFormat(xfRef.Index));
			WorksheetCell cell = new WorksheetCell(sheet, rowIndex, colIndex, xf);
			// Going through Value rebuilds the content by type. A formula clone gets a FormulaCellValue
			// at the same position and joins CellList.
			cell.Value = Value;
			return cell;
		}

		#endregion

		#endregion
	}
}
