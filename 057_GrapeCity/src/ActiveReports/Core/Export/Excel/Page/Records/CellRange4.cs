/*
 * Models a worksheet reference as two cells, each made of a row Element and a column Element that
 * carry an index and a relative flag. It converts references between text and this form in A1 and
 * R1C1 styles. Relative parts are stored as offsets from a base cell: Parse subtracts the base's
 * indices and ToString adds them back, so both directions need the same base. Whole-column and
 * whole-row ranges pin the open side to 0 and the sheet limit, a single reference leaves Cell2
 * Empty, and Cell.Update moves a cell's indices when rows or columns are inserted or deleted.
 */
using System;
using GrapeCity.SharpCells;
using System.Globalization;
using System.Text;


namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Struct that represents a rectangular part of worksheet within 
	/// worksheet barriers.
	/// </summary>
	internal struct CellRange4
	{
		#region Fields
		/// <summary>
		/// ToString compares Cell1 against this cell to decide when to emit ErrorString.
		/// </summary>
		public static readonly CellRange4 Empty = new CellRange4(Cell.Empty, Cell.Empty);
		public Cell Cell1, Cell2;
		/// <summary>
		/// Returned by ToString instead of a reference when Cell1 is Empty or a column index falls
		/// outside the sheet.
		/// </summary>
		const string ErrorString = "#ERR";

		/// <summary>
		/// True only when both cells are empty; a single-cell range whose Cell2 is Empty is not.
		/// </summary>
		public bool IsEmpty()
		{
			return this.Cell1.IsEmpty() && this.Cell2.IsEmpty();
		}
		#endregion

		#region Ctors.

		public CellRange4(Cell cell1, Cell cell2)
		{
			Cell1 = cell1;
			Cell2 = cell2;
		}


		/// <summary>
		/// Cell2 stays Empty, so ToString writes no colon part for this range.
		/// </summary>
		public CellRange4(Cell cell1)
			: this(cell1, Cell.Empty)
		{
		}
		#endregion

		#region Parse

		/// <summary>
		/// Parse cell reference.
		/// </summary>
		/// <param name="s">Cell reference</param>
		/// <param name="rs">Reference style</param>
		/// <returns>CellRange4</returns>
		public static CellRange4 Parse(string s, ReferenceStyle rs)
		{
			// TopLeft has both indices 0, so relative parts come out as plain zero-based indices.
			return Parse(s, rs, Cell.TopLeft);
		}

		/// <summary>
		/// Parse cell reference relative to specified cell
		/// </summary>
		/// <param name="s">Reference.</param>
		/// <param name="rs">Reference style.</param>
		/// <param name="baseCell">Base cell.</param>
		/// <returns>Reference</returns>
		public static CellRange4 Parse(string s, ReferenceStyle rs, Cell baseCell)
		{
			try
			{
				CellRange4 res = Empty;
				// ind starts at -1 so that the no-colon branch reads the whole string through
				// Substring(ind + 1).
				int ind = -1;
				if (s.IndexOf(':', ind + 1) >= 0)
				{
					// Only parts[0] is tested for the whole-column or whole-row form; parts[1] is
					// assumed to have the same shape.
					string[] parts = s.Split(':');
					if (IsValidColumnRef(parts[0]))
					{
						ind = 0;
						// The $ on the first part sets absoluteness for both ends, and the same
						// one-character offset is cut from the second part.
						bool isRelative = parts[0][ind] != '$';
						if (!isRelative)
							ind++;
						int startColumn = CellRange4.Cell.GetColumn(parts[0].Substring(ind));
						int endColumn = CellRange4.Cell.GetColumn(parts[1].Substring(ind));

						if (isRelative)
						{
							// Relative ends become offsets from baseCell; with base column 2,
							// "D:F" stores 1 and 3.
							startColumn -= baseCell.Col.Index;
							endColumn -= baseCell.Col.Index;
						}
						// A column range spans rows 0 to MaxRowNumber with absolute row parts,
						// which ToString recognises to print just the letters.
						res.Cell1 = new CellRange4.Cell(startColumn, isRelative, 0, false);
						res.Cell2 = new CellRange4.Cell(endColumn, isRelative, WorksheetLimits.MaxRowNumber, false);
					}
					else if (IsValidRowRef(parts[0]))
					{
						ind = 0;
						bool isRelative = parts[0][ind] != '$';
						if (!isRelative)
							ind++;
						// Row numbers are one-based in text and zero-based here, so "3:5" gives 2
						// and 4 before any base shift.
						int firstRow = Int32.Parse(parts[0].Substring(ind), CultureInfo.InvariantCulture) - 1;
						int secondRow = Int32.Parse(parts[1].Substring(ind), CultureInfo.InvariantCulture) - 1;

						if (isRelative)
						{
							firstRow -= baseCell.Row.Index;
							secondRow -= baseCell.Row.Index;
						}

						res.Cell1 = new CellRange4.Cell(0, false, firstRow, isRelative);
						res.Cell2 = new CellRange4.Cell(WorksheetLimits.MaxColumnNumber, false, secondRow, isRelative);
					}
					else
					{
						// Mixed references such as "A1:B2" fail both shape tests and are parsed
						// cell by cell.
						res.Cell1 = CellRange4.Cell.Parse(parts[0], rs, baseCell);
						res.Cell2 = CellRange4.Cell.Parse(parts[1], rs, baseCell);
					}
				}
				else
				{
					res.Cell1 = CellRange4.Cell.Parse(s.Substring(ind + 1), rs, baseCell);
				}
				return res;
			}
			catch (Exception ex)
			{
				// Any failure, including an empty part or a non-numeric second row, surfaces as
				// FormatException with the original as inner exception.
				throw new FormatException(string.Format(CultureInfo.InvariantCulture,
					ResourceStrings.GetString("InvalidFormat"), "cellReference"), ex);
			}
		}

		static bool IsValidColumnRef(string colRef)
		{
			if (colRef[0] == '$')
				colRef = colRef.Substring(1);
			// An empty remainder, as for a lone "$", passes this test because All is true when
			// there are no characters.
			return System.Linq.Enumerable.All(colRef, char.IsLetter);
		}
		static bool IsValidRowRef(string rowRef)
		{
			if (rowRef[0] == '$')
				rowRef = rowRef.Substring(1);
			return System.Linq.Enumerable.All(rowRef, char.IsDigit);
		}
		#endregion


		#region ToString methods
		public override string ToString()
		{
			return ToString(ReferenceStyle.A1, Cell.TopLeft);
		}

		public string ToString(ReferenceStyle rs)
		{
			return ToString(rs, Cell.TopLeft);
		}

		/// <summary>
		/// Whole-row and whole-column ranges print in the short "5:7" or "B:D" form; other ranges
		/// print each cell with Cell.ToString.
		/// </summary>
		public string ToString(ReferenceStyle rs, Cell baseCell)
		{
			StringBuilder attr = new StringBuilder(20);

			try
			{
				if (!Cell1.Equals(Cell.Empty))
				{
					// The whole-row test comes first, so a range spanning both sheet limits prints
					// as rows.
					if (Cell1.Col.Index == 0 && Cell2.Col.Index == WorksheetLimits.MaxColumnNumber)
					{
						// A relative row adds the base row back: offset 0 with base row 4 prints
						// as 5.
						if (Cell1.Row.IsRelative)
							attr.Append(Cell1.Row.Index + 1 + baseCell.Row.Index);
						else
							attr.Append(Cell1.Row.Index + 1);
						attr.Append(":");
						if (Cell2.Row.IsRelative)
							attr.Append(Cell2.Row.Index + 1 + baseCell.Row.Index);
						else
							attr.Append(Cell2.Row.Index + 1);
					}
					else if (Cell1.Row.Index == 0 && Cell2.Row.Index == WorksheetLimits.MaxRowNumber)
					{
						if (Cell1.Col.IsRelative)
							attr.Append(Cell.GetColumn(Cell1.Col.Index + baseCell.Col.Index));
						else
							attr.Append(Cell.GetColumn(Cell1.Col.Index));
						attr.Append(":");
						if (Cell2.Col.IsRelative)
							attr.Append(Cell.GetColumn(Cell2.Col.Index + baseCell.Col.Index));
						else
							attr.Append(Cell.GetColumn(Cell2.Col.Index));
					}
					else
					{
						attr.Append(Cell1.ToString(rs, baseCell));
						// Equals compares field by field with Empty, so Cell2 is printed whenever
						// any of its fields differs from Empty.
						if (!Cell2.Equals(Cell.Empty))
						{
							attr.Append(':');
							attr.Append(Cell2.ToString(rs, baseCell));
						}
					}
				}
				else
				{
					return ErrorString;
				}
			}
			catch (ArgumentException)
			{
				return ErrorString;
			}
			return attr.ToString();
		}
		#endregion

		#region Nested structs Element and Cell
		/// <summary>
		/// Struct representated a cell within <see cref="CellRange4"/>
		/// </summary>
		public struct Cell
		{
			#region Fields
			/// <summary>
			/// Both parts hold InvalidIndex, so IsEmpty is true and ToString prints neither part.
			/// </summary>
			public static readonly CellRange4.Cell Empty = new CellRange4.Cell(Element.Empty, Element.Empty);
			/// <summary>
			/// Absolute (0,0); used as the default base, under which relative offsets equal plain
			/// indices.
			/// </summary>
			public static readonly CellRange4.Cell TopLeft = new CellRange4.Cell(0, 0);

			/// <summary>
			/// Represent a row part of cell.
			/// </summary>
			public Element Row;
			/// <summary>
			/// Represent a column part of cell
			/// </summary>
			public Element Col;
			#endregion

			#region Ctors

			public Cell(int col, int row)
				: this(col, false, row, false)
			{
			}

			public Cell(int col, bool colRel, int row, bool rowRel)
			{
				this.Col = new CellRange4.Cell.Element(col, colRel);
				this.Row = new CellRange4.Cell.Element(row, rowRel);
			}

			public Cell(Element col, Element row)
			{
				this.Col = col;
				this.Row = row;
			}

			/// <summary>
			/// True when either part is invalid, so a column-only cell from ParseA1 also counts as
			/// empty.
			/// </summary>
			public bool IsEmpty()
			{
				return !this.Row.IsValid || !this.Col.IsValid;
			}
			#endregion

			#region ToString methods
			/// <summary>
			/// A part with InvalidIndex is neither absolute nor relative and prints nothing, which
			/// lets column-only or row-only cells print as "C" or "5".
			/// </summary>
			public string ToString(ReferenceStyle rs, Cell baseCell)
			{
				StringBuilder res = new StringBuilder(20);
				switch (rs)
				{
					case ReferenceStyle.A1:
						if (this.Col.IsAbsolute)
						{
							res.Append('$');
							res.Append(GetColumn(Col.Index));
						}
						else if (this.Col.IsRelative)
						{
							// A relative column adds the base back: base column 1 plus offset 2
							// gives "D".
							res.Append(GetColumn(Col.Index + baseCell.Col.Index));
						}

						if (this.Row.IsAbsolute)
						{
							res.Append('$');
							res.Append(Row.Index + 1);
						}
						else if (this.Row.IsRelative)
						{
							res.Append(Row.Index + baseCell.Row.Index + 1);
						}
						break;
					case ReferenceStyle.R1C1:
						if (this.Row.IsAbsolute)
						{
							res.AppendFormat("R{0}", Row.Index + 1);
						}
						else if (this.Row.IsRelative)
						{
							// R1C1 writes relative offsets as signed numbers in brackets and
							// ignores baseCell; absolute indices print one-based.
							res.AppendFormat("R[{0}]", Row.Index);
						}

						if (this.Col.IsAbsolute)
						{
							res.AppendFormat("C{0}", Col.Index + 1);
						}
						else if (this.Col.IsRelative)
						{
							res.AppendFormat("C[{0}]", Col.Index);
						}

						break;
				}
				// A zero offset loses its brackets, so R[0]C[0] becomes "RC" and R[0]C3 becomes
				// "RC3".
				return res.ToString().Replace("[0]", "");
			}

			public string ToString(ReferenceStyle rs)
			{
				return ToString(rs, Cell.TopLeft);
			}

			public override string ToString()
			{
				// Unlike CellRange4.ToString, the default style here is R1C1.
				return ToString(ReferenceStyle.R1C1, Cell.TopLeft);
			}
			#endregion

			#region Parse methods
			public static Cell Parse(string s, ReferenceStyle rs, Cell baseCell)
			{
				switch (rs)
				{
					case ReferenceStyle.A1:
						return ParseA1(s, baseCell);
					case ReferenceStyle.R1C1:
						// R1C1 parsing takes no base cell; bracketed offsets are stored as
						// written.
						return ParseR1C1(s);
				}
				// Reached for any style other than A1 or R1C1.
				throw new ArgumentException(
					string.Format(CultureInfo.InvariantCulture,
					ResourceStrings.GetString("InternalError"),
					130, "Unknown reference style" + rs.ToString()));
			}

			public static Cell ParseA1(string s)
			{
				return ParseA1(s, Cell.TopLeft);
			}

			/// <summary>
			/// Parse Excel reference in format "A1" and
			/// store results in Cell struct.
			/// </summary>
			/// <param name="s">Reference string</param>
			/// <param name="baseCell">Adress of cell from which results would be proceeded</param>
			/// <returns>Parsed cell, or Empty when the reference is out of range.</returns>
			public static Cell ParseA1(string s, Cell baseCell)
			{
				try
				{
					Cell value = default(Cell);
					int i = 0;

					// name starts with column reference 
					bool relCol = s[i] != '$';
					if (!relCol)
					{
						i++;
					}

					int j;
					// scan whole reference
					for (j = i; j < s.Length && (s[j] >= 'A' && s[j] <= 'Z'); j++)
					{
					}

					// Only uppercase A to Z are scanned as column letters; j == s.Length means no
					// digits followed them, and i == j means no letters came first.
					if (j == s.Length)
					{
						// reference name contains only column reference
						value.Row.Index = Element.InvalidIndex;
						value.Col.Index = GetColumn(s.Substring(i));
						value.Col.IsRelative = relCol;
					}
					else if (i == j)
					{
						// reference name contains only row reference
						value.Col.Index = Element.InvalidIndex;
						value.Row.Index = Int32.Parse(
							s.Substring(j), CultureInfo.InvariantCulture) - 1;
						// With no column part, the leading $ belongs to the row, so "$5" is
						// absolute row 4.
						value.Row.IsRelative = relCol;
					}
					else
					{
						// It has both row and column references
						value.Col.Index = GetColumn(s.Substring(i, j - i));
						value.Col.IsRelative = relCol;
						// A $ between letters and digits marks an absolute row: "B$3" gives
						// relative column 1 and absolute row 2.
						value.Row.IsRelative = s[j] != '$';

						if (!value.Row.IsRelative) j++;

						int row;
						// NumberStyles.Any also accepts signs, spaces and separators; text that
						// still fails to parse yields Empty rather than an exception.
						if (int.TryParse(s.Substring(j), System.Globalization.NumberStyles.Any,
							System.Globalization.CultureInfo.InvariantCulture, out row))
						{
							value.Row.Index = row - 1;
						}
						else
						{
							return Empty;
						}
					}

					// Out-of-range indices give Empty instead of throwing, and the check runs on
					// the one-based-corrected values before the base shift.
					if (value.Row.Index < 0 || value.Row.Index > WorksheetLimits.MaxRowNumber)
					{
						return Empty;
					}

					if (value.Col.Index < 0 || value.Col.Index > WorksheetLimits.MaxColumnNumber)
					{
						return Empty;
					}

					// Subtracting the base turns relative parts into offsets that may be negative:
					// "C5" with base (col 1, row 1) stores column 1 and row 3.
					if (value.Row.IsRelative) value.Row.Index -= baseCell.Row.Index;
					if (value.Col.IsRelative) value.Col.Index -= baseCell.Col.Index;

					return value;
				}
				catch (Exception ex)
				{
					// Other failures, such as an empty string or a column rejected by GetColumn,
					// are rewrapped as FormatException.
					throw new FormatException(
						string.Format(CultureInfo.InvariantCulture,
						ResourceStrings.GetString("InvalidFormat"), "cellReference"), ex);
				}
			}

			/// <summary>
			/// Parse reference in R1C1 format.
			/// </summary>
			/// <param name="s">Excel reference in R1C1 format.</param>
			/// <returns>Parsed cell.</returns>
			public static Cell ParseR1C1(string s)
			{
				try
				{
					Cell res = default(Cell);
					int r = 0;
					int c = 0;
					int rowLength = 0;
					int colLength = 0;
					bool rowRelative = false;
					bool colRelative = false;

					// find row begin
					if (s == "R")
					{
						// A bare "R" moves r past the letter with rowLength 0, which below becomes
						// relative row offset 0.
						r++;
					}
					else if (s[r] == 'R')
					{
						r++;
						rowRelative = s[r] == '[';
						if (rowRelative)
							r++;
						// The row number runs up to the next C or ]; for "R[-2]C3", r ends at 2
						// and rowLength at 2, covering "-2".
						while (r + rowLength < s.Length && s[r + rowLength] != 'C' && s[r + rowLength] != ']')
							rowLength++;
					}
					else
					{
						// nothing found
						r = -1;
					}

					//find column name begin
					while (c < s.Length && s[c] != 'C') c++;

					// The column search starts at the beginning of the string and stops at the
					// first C; -1 means there is no column part, and a trailing C leaves colLength
					// 0.
					if (c == s.Length) c = -1;
					else if ((c = c + 1) != s.Length)
					{
						colRelative = s[c] == '[';
						if (colRelative)
							c++;
						while (c + colLength < s.Length && s[c + colLength] != ']')
							colLength++;
					}

					// Parts that are not found keep InvalidIndex, giving a row-only or column-only
					// cell.
					res.Row.Index = Element.InvalidIndex;
					res.Col.Index = Element.InvalidIndex;

					// r and c are -1 when their letter is absent and at least 1 otherwise.
					if (r > 0)
					{
						if (rowLength > 0)
						{
							int numVal = int.Parse(s.Substring(r, rowLength), CultureInfo.InvariantCulture);
							// Absolute numbers are one-based in text while relative ones stay
							// signed offsets, so "R[-2]C3" gives relative row -2 and absolute
							// column 2.
							res.Row.Index = rowRelative ? numVal : numVal - 1;
							// An absolute number of zero or less is rejected: "R0" gives index -1
							// and throws.
							if (!rowRelative && res.Row.Index < 0)
							{
								throw new FormatException(string.Format(CultureInfo.InvariantCulture,
									ResourceStrings.GetString("InvalidFormat"),
										string.Format("Cell reference. Row index must me between 0 and {0}",
											WorksheetLimits.MaxRowNumber)));
							}
							res.Row.IsRelative = rowRelative;
						}
						else
						{
							// An R with no number is a relative offset of 0, as in "RC".
							res.Row.Index = 0;
							res.Row.IsRelative = true;
						}
					}

					if (c > 0)
					{
						if (colLength > 0)
						{
							int numVal = int.Parse(s.Substring(c, colLength), CultureInfo.InvariantCulture);
							res.Col.Index = colRelative ? numVal : numVal - 1;
							if (!colRelative && res.Col.Index < 0)
							{
								throw new FormatException(string.Format(CultureInfo.InvariantCulture,
									ResourceStrings.GetString("InvalidFormat"),
										string.Format("Cell reference. Column index must me between 0 and {0}",
											WorksheetLimits.MaxColumnNumber)));
							}
							res.Col.IsRelative = colRelative;
						}
						else
						{
							// A C with no number is likewise a relative column offset of 0.
							res.Col.Index = 0;
							res.Col.IsRelative = true;
						}
					}

					// Neither R nor C was found, so the reference has no usable part.
					if (c < 0 && r < 0)
					{
						throw new FormatException(string.Format(CultureInfo.InvariantCulture,
							ResourceStrings.GetString("InvalidFormat"),
								string.Format("Cell reference. Column index must me between 0 and {0}",
									WorksheetLimits.MaxColumnNumber)));
					}

					return res;
				}
				catch (Exception ex)
				{
					// Every failure, including the FormatExceptions thrown above, is rewrapped
					// with the original as inner exception.
					throw new FormatException(string.Format(CultureInfo.InvariantCulture,
						ResourceStrings.GetString("InvalidFormat"), "cellReference"), ex);
				}

			}

			/// <summary>
			/// Convert column number to letter. 0 = A
			/// </summary>
			/// <param name="column">Column number.</param>
			/// <returns>Column letter reference.</returns>
			public static string GetColumn(int column)
			{
				// Throws ArgumentException, the type CellRange4.ToString catches to print
				// ErrorString.
				if (column > WorksheetLimits.MaxColumnNumber || column < 0)
				{
					throw new ArgumentException(
						string.Format(CultureInfo.InvariantCulture,
						ResourceStrings.GetString("InvalidFormat"),
						string.Format("Cell reference. Column index must me between 0 and {0}",
						WorksheetLimits.MaxColumnNumber)));
				}

				return ColumnLetters.GetLetter(column);
			}

			/// <summary>
			/// Convert column letter reference to column number. A = 0.
			/// </summary>
			/// <param name="s">Letter reference.</param>
			/// <returns>Column number.</returns>
			public static int GetColumn(string s)
			{
				// Throws FormatException instead, which the Parse methods wrap again.
				int column = ColumnLetters.GetColumnNumber(s);
				if (column < 0 || column > WorksheetLimits.MaxColumnNumber)
				{
					throw new FormatException(
						string.Format(CultureInfo.InvariantCulture,
						ResourceStrings.GetString("InvalidFormat"),
						string.Format("Cell reference. Column index must me between 0 and {0}",
						WorksheetLimits.MaxColumnNumber)));
				}
				return column;
			}

			#endregion

			#region Update methods

			/// <summary>
			/// Update element index after insertion operation.
			/// </summary>
			/// <param name="reference">Inserted cells.</param>
			/// <param name="shift">Shift direction.</param>
			/// <param name="grow">Grow.</param>
			public void Update(CellRange4 reference, ShiftDirection shift, bool grow)
			{
				// Only the indices of the reference are read; relative flags on either side are
				// ignored.
				int col1 = reference.Cell1.Col.Index;
				int row1 = reference.Cell1.Row.Index;
				int col2 = reference.Cell2.Col.Index;
				int row2 = reference.Cell2.Row.Index;

				switch (shift)
				{
					case ShiftDirection.Down:

						// Inserted rows push down every cell in the column band at or below the
						// first inserted row by the block height: inserting rows 3 to 4 moves row
						// 5 to 7. With grow set, a cell exactly on row1 stays where it is.
						if (Col.Index >= col1 && Col.Index <= col2 &&
							Row.Index >= row1 &&
							!(Row.Index == row1 && grow))
						{
							Row.Index += row2 - row1 + 1;
						}
						break;
					case ShiftDirection.Right:

						// Inserted columns follow the same rule: cells in the row band at or right
						// of col1 move right by the block width.
						if (Row.Index >= row1 && Row.Index <= row2 &&
							Col.Index >= col1 &&
							!(Col.Index == col1 && grow))
						{
							Col.Index += col2 - col1 + 1;
						}
						break;
					case ShiftDirection.Up:

						// Deleting shifts only cells past the last deleted row. Cells
						// inside the deleted block are not touched.
						if (Col.Index >= col1 && Col.Index <= col2 &&
							Row.Index > row2)
						{
							Row.Index -= row2 - row1 + 1;
						}
						break;
					case ShiftDirection.Left:

						// Deleting columns moves only cells to the right of the last deleted
						// column within the row band: deleting columns 2 to 4 moves column 6 to 3.
						if (Row.Index >= row1 && Row.Index <= row2 &&
							Col.Index > col2)
						{
							Col.Index -= col2 - col1 + 1;
						}
						break;
				}
			}
			#endregion

			#region struct Element
			/// <summary>
			/// Struct that represents row or column part of cell.
			/// </summary>
			public struct Element
			{
				#region Fields

				/// <summary>
				/// Empty holds InvalidIndex with the relative flag false, so both IsRelative and
				/// IsAbsolute read false for it.
				/// </summary>
				public static readonly CellRange4.Cell.Element Empty = new CellRange4.Cell.Element(InvalidIndex);

				private int index;
				private bool relative;

				/// <summary>
				/// Dummy value for unitialized Element.
				/// </summary>
				public const int InvalidIndex = 1048576;
				/// <summary>
				/// Gets or sets the row or column index.
				/// </summary>
				public int Index
				{
					get
					{
						return this.index;
					}
					set
					{
						index = value;
					}
				}

				/// <summary>
				/// Indicates whether index is relative.
				/// </summary>
				public bool IsRelative
				{
					get
					{
						// Both flags read false for an invalid index, which Cell.ToString relies
						// on to skip missing parts.
						return IsValid && this.relative;
					}
					set
					{
						this.relative = value;
					}
				}

				/// <summary>
				/// Indicates whether index is absolute.
				/// </summary>
				public bool IsAbsolute
				{
					get
					{
						return IsValid && !this.relative;
					}
					set
					{
						// IsAbsolute has no flag of its own; setting it writes the inverse into
						// the flag IsRelative reads.
						this.relative = !value;
					}
				}
				#endregion

				/// <summary>
				/// The single-argument form builds an absolute element.
				/// </summary>
				public Element(int index)
				{
					this.index = index;
					this.relative = false;
				}

				public Element(int index, bool relative)
				{
					this.relative = relative;
					this.index = index;
				}

				public bool IsValid
				{
					get
					{
						return this.index != CellRange4.Cell.Element.InvalidIndex;
					}
				}
			}
			#endregion
		}
		#endregion
	}
}
