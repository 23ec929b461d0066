/*
 * These types hold the formatting state for rich text and tables (character, paragraph, numbering
 * and document properties, row and cell attributes), a searchable character buffer, and a renderer
 * that turns a laid-out table into output. PageTableRenderer.TableRender, for a PageRenderContext,
 * builds a PageTable from the source table, draws its border, then for each layout row adds a
 * TableRow2, stores it in the context's tag and renders the source row. RowRender expects that tag
 * to hold the current TableRow2, appends one PageCell per TableCell2 to it, then points the tag at
 * the cell's page before rendering the cell, so the tag is shared state whose meaning depends on
 * call order. For a GraphicsRenderContext2 the rows and cells draw themselves and the table border
 * is painted last. ParagraphProperties owns its CharacterProperties and ParagraphNumbering, and
 * the CopyTo methods write into an existing target instead of creating one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class TableRowAttributes : System.ICloneable
	{
		internal enum RowJustify
		{
			/// <summary>
			/// Left justification of the table rows.
			/// </summary>
			Left,

			/// <summary>
			/// Center justification of the table rows.
			/// </summary>
			Center,

			/// <summary>
			/// Right justification of the table rows.
			/// </summary>
			Right
		};

		/// <summary>
		/// Every field is a value type (Rectangle is a struct), so the memberwise copy shares no
		/// state with the original.
		/// </summary>
		public object Clone()
		{
			return (MemberwiseClone());
		}

		internal int m_leftOffset = 0;
		internal int m_height = 288;
		internal int m_preferredWidth = 0;
		internal byte m_preferredWidthUnit = 0;
		internal int m_preRowWidth = 0;
		internal byte m_preRowWidthUnits = 0;
		internal int m_postRowWidth = 0;
		internal byte m_postRowWidthUnits = 0;
		internal int m_columnGap = 0;
		internal byte m_justify = 0;
		internal bool m_bIsHeader = false;
		internal bool m_bKeepTogether = false;
		internal bool m_bKeepFollow = false;
		internal System.Drawing.Rectangle m_defaultCellPadding = new Rectangle(0, 0, 0, 0);
		internal System.Drawing.Rectangle m_defaultCellSpacing = new Rectangle(0, 0, 0, 0);
		internal bool m_bAutoFit;
		internal bool m_bRightToLeft;
		internal int m_trowY;
		internal int m_trowX;
		internal int m_trowTextTop;
		internal int m_trowTextLeft;
		internal int m_trowTextRight;
		internal int m_trowTextBottom;

		internal float realWidth = -1;
	}

	#region TableCellAttributes2
	internal class TableCellAttributes2 : System.ICloneable
	{
		/// <summary>
		/// Each value is its own bit, so sides combine with bitwise OR; for example Left | Top
		/// gives 0x0005.
		/// </summary>
		internal enum OverrideMask
		{
			Left = 0x0001,
			Right = 0x0002,
			Top = 0x0004,
			Bottom = 0x0008
		};

		/// <summary>
		/// The memberwise copy would share prefWidth with the original, so it is replaced with its
		/// own clone; every other field is a value type.
		/// </summary>
		public object Clone()
		{
			TableCellAttributes2 obj = (TableCellAttributes2)MemberwiseClone();
			obj.prefWidth = (GrapeCity.ActiveReports.Document.Section.NumericUnit)prefWidth.Clone();
			return obj;
		}
		internal int width;
		internal int xWidth;
		internal int borderSpace;
		internal bool bFitText;
		internal bool bNoWrap;
		internal bool bMergeStart;
		internal bool bMerge;
		internal bool bVMergeStart;
		internal bool bVMerge;
		internal int rowSpanCount;
		internal int colSpanCount;
		internal byte jc;
		internal GrapeCity.ActiveReports.Document.Section.NumericUnit prefWidth = new GrapeCity.ActiveReports.Document.Section.NumericUnit();
	}
	#endregion
	/// <summary>
	/// Border style codes as plain int constants, numbered without gaps from 0 through 24.
	/// </summary>
	internal class BorderStyles
	{
		// border option value
		#region border style
		internal const int BORDERSTYLE_SINGLETH = 0;
		internal const int BORDERSTYLE_DOUBLETH = 1;
		internal const int BORDERSTYLE_SHADOWED = 2;
		internal const int BORDERSTYLE_DOUBLE = 3;
		internal const int BORDERSTYLE_DOTTED = 4;
		internal const int BORDERSTYLE_DASHED = 5;
		internal const int BORDERSTYLE_HAIR = 6;
		internal const int BORDERSTYLE_DASHSMALL = 7;
		internal const int BORDERSTYLE_DOTDASH = 8;
		internal const int BORDERSTYLE_DOTDOTDASH = 9;

		internal const int BORDERSTYLE_TRIPLE = 10;
		internal const int BORDERSTYLE_THICKTHIN = 11;
		internal const int BORDERSTYLE_THINTHICK = 12;
		internal const int BORDERSTYLE_THINTHICKTHIN = 13;
		internal const int BORDERSTYLE_THICKTHIN_M = 14;
		internal const int BORDERSTYLE_THINTHICK_M = 15;
		internal const int BORDERSTYLE_THINTHICKTHIN_M = 16;
		internal const int BORDERSTYLE_THICKTHIN_L = 17;
		internal const int BORDERSTYLE_THINTHICK_L = 18;
		internal const int BORDERSTYLE_THINTHICKTHIN_L = 19;
		internal const int BORDERSTYLE_WAVY = 20;
		internal const int BORDERSTYLE_DOUBLEWAVY = 21;
		internal const int BORDERSTYLE_STRIPED = 22;
		internal const int BORDERSTYLE_EMBOSS = 23;
		internal const int BORDERSTYLE_ENGRAVE = 24;
		#endregion
	}
	internal sealed class PageTableRenderer : GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableRender
	{
		#region ITableRender Members

		bool GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableRender.TableRender(GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.BaseTable table, GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.IRenderContext context)
		{
			// Page output: the table is rebuilt as a PageTable on the page, not drawn directly.
			if (context is PageRenderContext)
			{
				PageRenderContext ctx = (PageRenderContext)context;
				RectangleF bounds = ctx.bounds;
				// Paired with the RestoreClip call after the row loop, so any drawing between them
				// runs with the clip state saved here.
				ctx.page.SaveClip();
				GrapeCity.ActiveReports.Document.Section.PageTable pageTable = ctx.page.DrawTable(bounds);
				pageTable.SuspendLayout();
				pageTable.Attributes.Width.Type = table.Attributes.Width.Type;
				pageTable.Attributes.Width.Value = table.Attributes.Width.Value;
				pageTable.Attributes.Height.Type = table.Attributes.Height.Type;
				pageTable.Attributes.Height.Value = table.Attributes.Height.Value;
				pageTable.Attributes.CellPadding.Top.Value = table.Attributes.CellPadding.Top.Value;
				pageTable.Attributes.CellPadding.Left.Value = table.Attributes.CellPadding.Left.Value;
				pageTable.Attributes.CellPadding.Bottom.Value = table.Attributes.CellPadding.Bottom.Value;
				pageTable.Attributes.CellPadding.Right.Value = table.Attributes.CellPadding.Right.Value;
				pageTable.CellSpacing = table.CellSpacing;
				pageTable.Summary = table.Summary;
				// set table border
				TableRow2 topRow = null;
				// Looks for the first visible row. If no row is visible, topRow stays null and the
				// table keeps its own border.
				foreach (TableRow2 row in table.Rows)
				{
					if (row.Visible)
					{
						topRow = row;
						break;
					}
				}
				// The cast throws InvalidCastException unless the table is a ReportTable. For
				// non-HTML tables the source table's own Border is overwritten with the top row's
				// border, and that border is then used both for the PageTable and for the drawing
				// below.
				if (!((ReportTable)table).IsHTMLTable && topRow != null)
					table.Border = topRow.Border;
				pageTable.Border = table.Border;

				// Grows the table bounds by the border's extent in inches, then shifts the result
				// by pageOffset into page coordinates.
				RectangleF b = table.Border.InflateInches(GrapeCity.ActiveReports.Core.Document.DeviceInfo.Default, table.Bounds);
				b.Offset(ctx.pageOffset);
				float t = ((ReportTable)table).BorderWidth.Top, l = ((ReportTable)table).BorderWidth.Left, bottom = ((ReportTable)table).BorderWidth.Bottom, r = ((ReportTable)table).BorderWidth.Right;
				ctx.page.DrawBorder(table.Border, b, t, l, bottom, r);

				pageTable.Rules = table.Rules;

				int rowsCount = table.Rows.Count;
				// Runs over every source row, but a page row is added only when a matching layout
				// row exists. If LayoutRows is empty or shorter than Rows, the trailing rows
				// produce no page rows and are not rendered.
				for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
				{
					TableRow2 prow = new TableRow2();
					if (table.LayoutRows.Count != 0 && rowIndex < table.LayoutRows.Count)
					{
						var layoutRow = table.LayoutRows[rowIndex];
						// A null layout row leaves prow with the height a new TableRow2 starts
						// with.
						if (layoutRow != null)
							prow.Height = layoutRow.ActualHeight;
						// The row must be added and stored in the tag before Render, because
						// RowRender casts the tag back to TableRow2 and appends its cells to it.
						pageTable.Rows.Add(prow);
						(((PageRenderContext)context).tag) = prow;
						((TableRow2)(table.Rows[rowIndex])).Render(context);
					}
				}
				ctx.page.RestoreClip();
				return true;
			}
			else if (context is GraphicsRenderContext2)
			{
				// Rows are rendered first and the table border is drawn afterwards, so it sits on
				// top of the cell content.
				GraphicsRenderContext2 ctx = context as GraphicsRenderContext2;

				foreach (TableRow2 row in table.Rows)
				{
					row.Render(context);
				}

				RectangleF bounds = table.Bounds;
				// Only X is clamped and the width is unchanged. For example, X = -5 becomes 0
				// before the context offset is added.
				if (bounds.X < 0)
					bounds.X = 0;
				bounds.Offset(ctx.Offset);
				Core.Document.Drawing.Gdi.BorderRenderer.Render(
						table.Attributes.Border, ctx.Graphics, bounds, false);

				return true;
			}
			else
				return false;
		}

		bool GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableRender.RowRender(GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Row row, GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.IRenderContext context)
		{
			if (context is PageRenderContext)
			{
				PageRenderContext ctx = (PageRenderContext)context;
				// Throws InvalidCastException unless TableRender has just stored this row's
				// TableRow2 in the tag.
				TableRow2 prow = (TableRow2)ctx.tag;

				foreach (Core.Document.JaldaFen.Table.IInternalTableCell c in row.Cells)
				{
					// Cells that are not TableCell2 are skipped and get no PageCell, so the page
					// row can end up with fewer cells than the source row.
					var cell = c as TableCell2;
					if (cell == null)
						continue;
					GrapeCity.ActiveReports.Document.Section.PageCell pcell = new GrapeCity.ActiveReports.Document.Section.PageCell();
					prow.Cells.Add(pcell);
					((GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableCell)pcell).Visible = cell.Visible;
					pcell.Attributes.Align = cell.Attributes.Align;
					pcell.Attributes.VAlign = cell.Attributes.VAlign;
					pcell.Attributes.ColSpan = cell.Attributes.ColSpan;
					pcell.Attributes.RowSpan = cell.Attributes.RowSpan;
					pcell.Attributes.Width.Type = cell.Attributes.Width.Type;
					pcell.Attributes.Width.Value = cell.Attributes.Width.Value;
					pcell.Attributes.Height.Type = cell.Attributes.Height.Type;
					pcell.Attributes.Height.Value = cell.Attributes.Height.Value;
					pcell.Attributes.Border = cell.Attributes.Border;
					pcell.Bounds = cell.Bounds;
					pcell.Attributes.Padding.Top.Value = cell.Attributes.Padding.Top.Value;
					pcell.Attributes.Padding.Bottom.Value = cell.Attributes.Padding.Bottom.Value;
					pcell.Attributes.Padding.Left.Value = cell.Attributes.Padding.Left.Value;
					pcell.Attributes.Padding.Right.Value = cell.Attributes.Padding.Right.Value;
					// After this, the tag holds the cell's page for cell.Render. The loop keeps
					// prow in a local variable, so later cells in the row are not affected, and
					// TableRender sets the tag again for the next row.
					pcell.SetResource(ctx.page);
					ctx.tag = pcell.Page;
					cell.Render(context);
				}
				return true;
			}
			else if (context is GraphicsRenderContext2)
			{
				GraphicsRenderContext2 ctx = context as GraphicsRenderContext2;

				// Unlike the page path, every cell is cast directly, so a cell that is not a
				// TableCell2 throws here.
				foreach (object c in row.Cells)
					((TableCell2)c).Render(ctx);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Returns false for every context, so this renderer never draws a cell on its own.
		/// </summary>
		bool GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableRender.CellRender(GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.ITableCell cell, GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.IRenderContext context)
		{
			return false;
		}

		#endregion
	}

	/// <summary>
	/// Four margins in float. Each field starts at -0.001f until it is set through SetAll,
	/// ConvertFromBorderMargins or the properties.
	/// </summary>
	internal class SideMargins
	{
		public override string ToString()
		{
			// The invariant culture keeps '.' as the decimal separator whatever the current
			// culture, e.g. "Top: 0.5 Left: 0 Bottom: 0 Right: 0".
			return string.Format(CultureInfo.InvariantCulture, "Top: {0} Left: {1} Bottom: {2} Right: {3}", this.Top, this.Left, this.Bottom, this.Right);
		}

		internal void ConvertFromBorderMargins(Border.BorderMargins margins)
		{
			this.Top = margins.Top;
			this.Left = margins.Left;
			this.Bottom = margins.Bottom;
			this.Right = margins.Right;
		}

		internal void SetAll(float val)
		{
			this.Top = val;
			this.Left = val;
			this.Bottom = val;
			this.Right = val;
		}

		float top = -0.001f;
		private float bottom = -0.001f;
		private float left = -0.001f;
		private float right = -0.001f;
		internal float Top { get { return top; } set { top = value; } }
		internal float Left { get { return left; } set { left = value; } }
		internal float Bottom { get { return bottom; } set { bottom = value; } }
		internal float Right { get { return right; } set { right = value; } }

	}

	internal class FloatConstants
	{
		/// <summary>
		/// Tolerance used when comparing floats, 0.00001.
		/// </summary>
		public const float FLOATERROR = 1e-5f;
	}
	#region CharBuffer
	/// <summary>
	/// Mutable text stored as a List&lt;char&gt;. The index-based members pass indexes straight to
	/// the list, so an out-of-range index throws ArgumentOutOfRangeException.
	/// </summary>
	internal sealed class CharBuffer : ICloneable
	{
		public char GetChar(int index) { return _charBuffer[index]; }
		/// <summary>
		/// Returns -1 when the character does not occur at or after start.
		/// </summary>
		public int FindNext(char ch, int start) { return _charBuffer.IndexOf(ch, start); }
		/// <summary>
		/// Finds findWhat starting at beginPos and returns the start index or -1. An empty findWhat
		/// throws, because findWhat[0] is read first. Each candidate is located by its first
		/// character, and the remaining characters are compared either exactly or after
		/// Char.ToUpper.
		/// </summary>
		public int FindNext(string findWhat, int beginPos, SectionReportModel.RichTextBox.FindOptions findOptions)
		{
			var isMatchCase = (findOptions & SectionReportModel.RichTextBox.FindOptions.MatchCase) != 0;
			var isReverse = (findOptions & SectionReportModel.RichTextBox.FindOptions.Reverse) != 0;
			var isWholeWord = (findOptions & SectionReportModel.RichTextBox.FindOptions.WholeWord) != 0;
			var startPos = beginPos;
			var totalLen = _charBuffer.Count;
			if (!isReverse)
			{
				while (startPos < totalLen)
				{
					// For example, buffer "a cat" and findWhat "cat" from 0: IndexOf('c') gives 2,
					// then 'a' and 't' match, len reaches 3 and 2 is returned.
					var index = _charBuffer.IndexOf(findWhat[0], startPos);
					if (index == -1) return -1;
					startPos = index;
					var len = 1;
					for (; len < findWhat.Length && len + startPos < totalLen; len++)
					{
						if (isMatchCase)
						{
							if (findWhat[len] != _charBuffer[startPos + len])
								break;
						}
						else
						{
							if (Char.ToUpper(findWhat[len]) != Char.ToUpper(_charBuffer[startPos + len]))
								break;
						}
					}
					if (len == findWhat.Length)
					{
						// Whole-word mode rejects a match whose neighbouring characters are not
						// punctuation, separator or symbol characters, and moves one position on.
						// Char.IsSeparator does not count tab or newline.
						if (isWholeWord)
						{
							if (len + startPos + 1 < totalLen && !(Char.IsPunctuation(_charBuffer[len + startPos]) || Char.IsSeparator(_charBuffer[len + startPos]) || Char.IsSymbol(_charBuffer[len + startPos])))
							{
								startPos++;
								continue;
							}
							if (startPos > 1 && !(Char.IsPunctuation(_charBuffer[startPos - 1]) || Char.IsSeparator(_charBuffer[startPos - 1]) || Char.IsSymbol(_charBuffer[startPos - 1])))
							{
								startPos++;
								continue;
							}
						}
						return startPos;
					}
					startPos++;
				}
			}
			else
			{
				// Same matching scanned backwards. LastIndexOf searches from startPos down, and
				// each rejected candidate moves startPos one before itself until it falls below 0.
				while (startPos >= 0)
				{
					var index = _charBuffer.LastIndexOf(findWhat[0], startPos);
					if (index == -1) return -1;
					startPos = index;
					var len = 1;
					for (; len < findWhat.Length && len + startPos < totalLen; len++)
					{
						if (isMatchCase)
						{
							if (findWhat[len] != _charBuffer[startPos + len])
								break;
						}
						else
						{
							if (Char.ToUpper(findWhat[len]) != Char.ToUpper(_charBuffer[startPos + len]))
								break;
						}
					}
					if (len == findWhat.Length)
					{
						if (isWholeWord)
						{
							if (len + startPos + 1 < totalLen && !(Char.IsPunctuation(_charBuffer[len + startPos]) || Char.IsSeparator(_charBuffer[len + startPos]) || Char.IsSymbol(_charBuffer[len + startPos])))
							{
								startPos--;
								continue;
							}
							if (startPos > 1 && !(Char.IsPunctuation(_charBuffer[startPos - 1]) || Char.IsSeparator(_charBuffer[startPos - 1]) || Char.IsSymbol(_charBuffer[startPos - 1])))
							{
								startPos--;
								continue;
							}
						}
						return startPos;
					}
					startPos--;
				}
			}
			return -1;
		}
		/// <summary>
		/// Case-sensitive, forward-only search with no options. It shares the other overload's
		/// first-character scan, and an empty findWhat throws.
		/// </summary>
		public int FindNext(string findWhat, int beginPos)
		{
			int startPos = beginPos;
			int totalLen = _charBuffer.Count;
			int len = findWhat.Length;
			while (startPos < totalLen)
			{
				var index = _charBuffer.IndexOf(findWhat[0], startPos);
				if (index == -1) return -1;
				startPos = index;
				var i = 1;
				for (; i < len && i + startPos < totalLen; i++)
				{
					if (findWhat[i] != _charBuffer[startPos + i])
						break;
				}
				if (i == len)
					return startPos;
				startPos++;
			}
			return -1;
		}
		/// <summary>
		/// Copies the whole list to an array on each call before taking the slice, so the cost
		/// grows with the buffer length, not with length.
		/// </summary>
		public string GetChars(int start, int length) { return new string(_charBuffer.ToArray(), start, length); }
		public void InsChar(int start, char ch) { _charBuffer.Insert(start, ch); }
		public void InsString(int start, string str) { _charBuffer.InsertRange(start, str); }
		/// <summary>
		/// Overwrites characters in place and never grows the buffer. Writing past the end throws
		/// after the earlier characters have already been changed.
		/// </summary>
		public void SetChars(int start, string str)
		{
			for (var i = 0; i < str.Length; i++)
			{
				_charBuffer[start + i] = str[i];
			}
		}
		/// <summary>
		/// A start at or past the end is ignored. A negative start still throws.
		/// </summary>
		public void DelChar(int start)
		{
			if (start < _charBuffer.Count)
				_charBuffer.RemoveAt(start);
		}

		public long Length { get { return _charBuffer.Count; } }
		#region ICloneable メンバ

		/// <summary>
		/// The copy gets its own list, so later edits to either buffer do not affect the other. An
		/// empty source leaves the new buffer's empty list from its field initializer.
		/// </summary>
		public object Clone()
		{
			CharBuffer chars = new CharBuffer();
			if (_charBuffer != null)
			{
				if (_charBuffer.Count > 0)
				{
					chars._charBuffer = new List<char>(_charBuffer);
				}
			}
			return chars;
		}

		#endregion
		private List<char> _charBuffer = new List<char>();
	}
	#endregion
	internal class PictureData
	{
	}
	#region CharacterProperties
	internal sealed class CharacterProperties : System.ICloneable
	{
		/// <summary>
		/// Restores the same defaults as the field initializers, including fontSizeH 20 and
		/// hrefIndex -1.
		/// </summary>
		public void Reset()
		{
			this.bBold = false;
			this.bItalic = false;
			this.bCaps = false;
			this.textColor = 0;
			this.backColor = 0;
			this.bHidden = false;
			bRMarkDel = false;
			bProtect = false;
			this.bStrike = false;
			this.supersubscript = 0;
			vPosition = 0;
			underlineStyle = 0;
			fontSizeH = 20;
			iFontIndex = 0;
			fSpec = 0;
			pict = null;
			table = null;
			hrefIndex = -1;
		}

		/// <summary>
		/// Copies every value field. pict and table are not copied: the target's references are
		/// cleared only when the source's are null, so a Clone never carries them.
		/// </summary>
		public void CopyTo(CharacterProperties tp)
		{
			tp.bBold = bBold;
			tp.bItalic = bItalic;
			tp.bCaps = bCaps;
			tp.textColor = textColor;
			tp.backColor = backColor;
			tp.bHidden = bHidden;
			tp.bRMarkDel = bRMarkDel;
			tp.bProtect = bProtect;
			tp.bStrike = bStrike;
			tp.supersubscript = supersubscript;
			tp.vPosition = vPosition;
			tp.underlineStyle = underlineStyle;
			tp.fontSizeH = fontSizeH;
			tp.iFontIndex = iFontIndex;
			tp.hrefIndex = hrefIndex;
			tp.fSpec = fSpec;

			if (pict == null)
				tp.pict = null;
			if (table == null)
				tp.table = null;
		}

		/// <summary>
		/// Returns -1 at the first differing field and 0 when all match. It never returns a
		/// positive value, so it works as an equality test, not an ordering, and pict and table are
		/// not compared.
		/// </summary>
		public int Compare(CharacterProperties tp)
		{
			if (tp.bBold != bBold) return -1;
			if (tp.bItalic != bItalic) return -1;
			if (tp.bCaps != bCaps) return -1;
			if (tp.textColor != textColor) return -1;
			if (tp.backColor != backColor) return -1;
			if (tp.bHidden != bHidden) return -1;
			if (tp.bRMarkDel != bRMarkDel) return -1;
			if (tp.bProtect != bProtect) return -1;
			if (tp.bStrike != bStrike) return -1;
			if (tp.supersubscript != supersubscript) return -1;
			if (tp.vPosition != vPosition) return -1;
			if (tp.underlineStyle != underlineStyle) return -1;
			if (tp.fontSizeH != fontSizeH) return -1;
			if (tp.iFontIndex != iFontIndex) return -1;
			if (tp.fSpec != fSpec) return -1;
			if (tp.hrefIndex != hrefIndex) return -1;
			return 0;
		}

		#region ICloneable 成员

		public object Clone()
		{
			CharacterProperties cho = new CharacterProperties();
			CopyTo(cho);
			return cho;
		}

		#endregion

		public short backColor;
		public bool bBold;
		public bool bCaps;
		public bool bHidden;
		public bool bItalic;
		public bool bProtect;
		public bool bRMarkDel;
		public bool bStrike;
		public short fSpec;
		/// <summary>
		/// The default 20 half-points is 10 points.
		/// </summary>
		public short fontSizeH = 20; // font size in half-points
		public short hrefIndex = -1;
		public short iFontIndex;
		public PictureData pict;
		public short supersubscript;
		public ReportTable table;
		public short textColor;
		public short underlineStyle;
		public int vPosition;
	}
	#endregion

	#region ParagraphProperties
	/// <summary>
	/// The constructor creates the owned character, numbering and line-spacing objects. m_chp is
	/// readonly, so CopyTo and Reset change it in place rather than replacing it.
	/// </summary>
	internal sealed class ParagraphProperties
	{
		public int autospacealpha;
		public int autospacenum;
		public int dxaFirst;
		public int dxaLeft;
		public int dxaRight;
		public List<int> dxTab;

		public int dyaAfter;
		public int dyaBefore;
		public byte jc;
		public int keeptogether;
		public int language;
		public LineSpacing2 lineSpacing;
		public readonly CharacterProperties m_chp;
		public bool nowordbreak;
		public bool nowordwrap;
		public bool overflowpunc;
		public int parfontAlignment;
		public bool righttoleft;
		public int styleIndex;
		public ParagraphNumbering m_bulletFormat;
		public List<byte> tabDesc;
		public ParagraphProperties()
		{
			m_chp = new CharacterProperties();
			m_bulletFormat = new ParagraphNumbering();
			lineSpacing = new LineSpacing2();
		}

		/// <summary>
		/// dxTab and tabDesc are set to null rather than emptied, and FindTabStop treats null the
		/// same as an empty list.
		/// </summary>
		public void Reset()
		{
			styleIndex = 0;
			keeptogether = 0;
			dxaLeft = 0;
			dxaRight = 0;
			dxaFirst = 0;
			jc = 0;
			dyaBefore = 0;
			dyaAfter = 0;
			autospacealpha = 0;
			autospacenum = 0;
			parfontAlignment = 0;
			lineSpacing.fMultLinespace = false;
			lineSpacing.dyaLine = 0;
			nowordbreak = false;
			nowordwrap = false;
			overflowpunc = false;
			righttoleft = false;

			this.m_bulletFormat.Reset();
			this.m_chp.Reset();
			this.dxTab = null;
			this.tabDesc = null;
		}

		public void CopyTo(ParagraphProperties parfmt)
		{
			parfmt.styleIndex = styleIndex;
			parfmt.keeptogether = keeptogether;
			parfmt.dxaLeft = dxaLeft;
			parfmt.dxaRight = dxaRight;
			parfmt.dxaFirst = dxaFirst;
			parfmt.jc = jc;
			parfmt.dyaBefore = dyaBefore;
			parfmt.dyaAfter = dyaAfter;
			parfmt.autospacealpha = autospacealpha;
			parfmt.autospacenum = autospacenum;
			parfmt.parfontAlignment = parfontAlignment;
			parfmt.language = language;
			parfmt.lineSpacing.dyaLine = lineSpacing.dyaLine;
			parfmt.lineSpacing.fMultLinespace = lineSpacing.fMultLinespace;
			parfmt.righttoleft = righttoleft;
			parfmt.nowordbreak = nowordbreak;
			parfmt.nowordwrap = nowordwrap;
			parfmt.overflowpunc = overflowpunc;
			this.m_chp.CopyTo(parfmt.m_chp);
			// The tab lists are copied into new lists, so the target can change them without
			// affecting this instance.
			parfmt.dxTab = dxTab == null ? null : new List<int>(dxTab);
			parfmt.tabDesc = tabDesc == null ? null : new List<byte>(tabDesc);
		}

		/// <summary>
		/// Works in twips (1440 per inch): curPos comes in inches, width and dxTab are in twips,
		/// and tabStop is returned in inches. A position before width always gives width itself
		/// with kind 0. Otherwise the first stop beyond the position that is not a bar tab (kind 4)
		/// is used. tabDesc must have an entry for each dxTab index that is checked.
		/// </summary>
		public bool FindTabStop(float curPos, int width, out float tabStop, out byte tabKind)
		{
			// The multiply truncates toward zero. For example, 0.25 inch gives 360 twips; with
			// width 720 that is less than 720, so tabStop is 0.5 inch.
			int _curPos = (int)(curPos * 1440.0f);
			float tabWidth = width / 1440.0f;
			tabStop = 0.0f;
			tabKind = 0;
			if (dxTab == null || dxTab.Count == 0)
			{
				if (_curPos < width)
				{
					tabStop = tabWidth;
					return true;
				}
				return false;
			}
			else
			{
				if (_curPos < width)
				{
					tabStop = tabWidth;
					return true;
				}
				int i;
				for (i = 0; i < dxTab.Count; i++)
				{
					// For example, with curPos 1.0 (1440 twips), dxTab [720, 2160] and tabDesc [0,
					// 2], the result is tabStop 1.5 inches and kind 2 (TABKIND_RIGHT).
					if (tabDesc[i] != 4 && dxTab[i] > _curPos)
					{
						tabStop = dxTab[i] / 1440.0f;
						tabKind = tabDesc[i];
						return true;
					}
				}
				return false;
			}
		}


		internal const int TABKIND_BAR = 4;
		internal const int TABKIND_CENTER = 1;
		internal const int TABKIND_DECIMAL = 3;
		internal const int TABKIND_LEFT = 0;
		internal const int TABKIND_RIGHT = 2;

		internal const int TABLEAD_DOTTED = 1;
		internal const int TABLEAD_EQUALS = 5;
		internal const int TABLEAD_HYPHEN = 2;
		internal const int TABLEAD_NONE = 0;
		internal const int TABLEAD_THICKLINE = 4;
		internal const int TABLEAD_UNDERLINE = 3;
	}
	#endregion
	internal sealed class ParagraphNumbering
	{
		public bool pn;
		public int pnlevel;
		public GrapeCity.ActiveReports.Win.DDWord.PnNumberingStyle pnnumbering = GrapeCity.ActiveReports.Win.DDWord.PnNumberingStyle.pndec;
		public int pnindent;
		public int pnstart = 1;
		public String pntext = "";
		public String pntxta = "";
		public String pntxtb = "";

		public readonly CharacterProperties m_pn_chp;

		/// <summary>
		/// The numbering's own character properties start with fontSizeH 0 instead of the usual 20.
		/// </summary>
		public ParagraphNumbering()
		{
			m_pn_chp = new CharacterProperties();
			m_pn_chp.fontSizeH = 0;
		}

		public void Reset()
		{
			pn = false;
			pnlevel = 0;
			pnnumbering = GrapeCity.ActiveReports.Win.DDWord.PnNumberingStyle.pndec;
			pnindent = 0;
			pnstart = 1;
			pntxta = "";
			pntxtb = "";
			// The order matters: m_pn_chp.Reset sets fontSizeH back to 20, so the next line must
			// run after it to restore 0.
			m_pn_chp.Reset();
			m_pn_chp.fontSizeH = 0;
		}

		public void CopyTo(ParagraphNumbering bf)
		{
			bf.pn = pn;
			bf.pnlevel = pnlevel;
			bf.pnnumbering = pnnumbering;
			bf.pnindent = pnindent;
			bf.pnstart = pnstart;
			bf.pntext = pntext;
			bf.pntxta = pntxta;
			bf.pntxtb = pntxtb;
			m_pn_chp.CopyTo(bf.m_pn_chp);
		}

		/// <summary>
		/// String to bullet style
		/// </summary>
		public void SetPnNumbering(string str)
		{
			// Enum.Parse is case-sensitive here. An unknown name throws ArgumentException and null
			// throws ArgumentNullException.
			pnnumbering = (GrapeCity.ActiveReports.Win.DDWord.PnNumberingStyle)Enum.Parse(typeof(GrapeCity.ActiveReports.Win.DDWord.PnNumberingStyle), str);

		}

		/// <summary>
		/// Bullet style to string
		/// </summary>
		public string GetPnNumberingString()
		{
			// Returns the enum member's name, which SetPnNumbering accepts back.
			return pnnumbering.ToString();
		}
	}

	#region DocumentProperties
	/// <summary>
	/// Every field is a value type, so the memberwise clone is fully independent of the original.
	/// </summary>
	internal class DocumentProperties : System.ICloneable
	{
		#region ICloneable メンバ
		public object Clone()
		{
			return (MemberwiseClone());
		}
		#endregion
		public bool bShowHiddenText;
		public bool bWidowCtrl = false;
		public int defaultTabWidth = 720 /* 1440 * 0.5 */;
		public int dxLeft = 0;    // Left margin width in twips(1/1440 inch)
		/// <summary>
		/// 12240 twips is 8.5 inches, and the default page height of 15480 twips is 10.75 inches.
		/// </summary>
		public int dxPage = 12240;   // Page width in twips(1/1440 inch)
		public int dxRight = 0;   // Right margin width in twips(1/1440 inch)
		public int dyBottom = 0;  // Bottom margin height in twips(1/1440 inch)
		public int dyPage = 15480;   // Page height in twips(1/1440 inch)
		public int dyTop = 0;  // Top margin height in twips (1/1440 inch)
		public int pgnStart; // No of the first page
	}
	#endregion
}
