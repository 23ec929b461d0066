/*
 * Wraps an inclusive block of whole worksheet rows, from _top to _bottom, and turns range-style
 * requests into edits of each row's RowInfo: height, hiding, outline level, collapsing and
 * horizontal page breaks. The constructor first makes sure every row in the block has a RowInfo
 * and a cell at column 0, because the getters and setters index RowInfos directly. Font, interior
 * and border access goes through lazily built wrappers. Each wrapper captures the row formats plus
 * the format of every cell the cell enumerator finds. Reading gives the shared value, or a
 * sentinel when values differ, and writing updates every captured format.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using GrapeCity.ActiveReports;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	using BorderLineStyle = GrapeCity.SharpCells.BorderLineStyle;
	/// <summary>
	/// Represents a range of rows in a worksheet
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class RowSpan : WorksheetRange2
	{
		/// <summary>
		/// Created on first access to Font, Interior and Borders, then reused for the life of this
		/// span.
		/// </summary>
		private IFontFormat _font;
		private IInteriorFormat _interior;
		private IBorders _borders;
		/// <summary>
		/// Same worksheet as the base class's Worksheet, kept with its concrete type so RowInfos,
		/// OutlineSettings and HPageBreaks can be used directly.
		/// </summary>
		private Worksheet4 _ws;
		/// <summary>
		/// _top and _bottom are inclusive row indices, and the loops read them as 0-based; Height
		/// is _bottom - _top + 1.
		/// </summary>
		private int _top;
		private int _bottom;

		/// <summary>
		/// Initializes a new instance of the <see cref="RowSpan"/> class.
		/// </summary>
		/// <param name="ws">The ws.</param>
		/// <param name="top">The top.</param>
		/// <param name="bottom">The bottom.</param>
		public RowSpan(Worksheet4 ws, int top, int bottom) : base(ws)
		{
			_top = top;
			_bottom = bottom;
			_ws = ws;

			// Inclusive loop; if top is greater than bottom nothing is created and every later
			// loop over the span is empty.
			for (int i = top; i <= bottom; i++)
			{
				// RowInfos yields null for a row with no entry, so one is added here; the other
				// members index RowInfos[i] without null checks.
				if (_ws.RowInfos[i] == null)
				{
					_ws.RowInfos.Add(i, new Worksheet4.RowInfo(ws));
				}

				// Makes sure a cell exists at column 0 of every row, so the cell enumerator, and
				// therefore the format wrappers, always see at least one cell per row.
				_ws.GetOrCreateCell(i, 0);
			}
		}

		public override string Address(bool rowAbsolute, bool columnAbsolute, global::GrapeCity.SharpCells.ReferenceStyle ReferenceStyle, bool External, Range RelativeTo)
		{
			// The left corner is column 0 of the top row and the right corner is the last column
			// of the bottom row. External is passed as false to both halves so the sheet name is
			// prefixed only once, giving "Name!left:right".
			string left = Range.GetRange(Worksheet, _top, 0, _top, 0).Address(rowAbsolute, columnAbsolute, ReferenceStyle, false, RelativeTo);
			string right = Range.GetRange(Worksheet, _bottom, WorksheetLimits.MaxColumnNumber,
							_bottom, WorksheetLimits.MaxColumnNumber).Address(rowAbsolute, columnAbsolute, ReferenceStyle, false, RelativeTo);
			var address = left + ":" + right;
			if (External)
			{
				address = Worksheet.Name + "!" + address;
			}

			return address;
		}

		/// <summary>
		/// Returns the MaxColumnNumber limit, while Width returns MaxColumnsCount; neither depends
		/// on how many rows the span has.
		/// </summary>
		public override int Count
		{
			get { return WorksheetLimits.MaxColumnNumber; }

		}

		/// <summary>
		/// Gets or sets the height of all the rows in the range.
		/// </summary>
		public override double RowHeight
		{
			get
			{
				// int.MaxValue marks "no row read yet": the first row's stored height is taken,
				// and any later row with a different height makes the result NaN.
				int height = int.MaxValue;
				for (int i = _top; i <= _bottom; i++)
				{
					if (height.Equals(int.MaxValue))
						height = _ws.RowInfos[i].Height;

					if (!height.Equals(_ws.RowInfos[i].Height))
						return double.NaN;
				}
				// Stored heights are 20 times the public value, e.g. a stored 300 is returned as
				// 15.0.
				return GetFileStandardHeight(height);
			}
			set
			{
				// Every row gets the same stored value; GetStoredHeight truncates, so 12.37 is
				// stored as 247 and reads back as 12.35.
				for (int i = _top; i <= _bottom; i++)
					_ws.RowInfos[i].Height = GetStoredHeight(value);
			}
		}

		/// <summary>
		/// The index of the first row of the range.
		/// </summary>
		/// <value>The row's 0-based index.</value>
		/// <remarks>This property is read-only.  It cannot be changed.</remarks>
		/// 
		public override int Row
		{
			get { return _top; }
		}

		/// <summary>
		/// The width of the range.
		/// </summary>
		/// <value>Number of columns the range spans.</value>
		/// <remarks>This property is read-only.  It cannot be changed.</remarks>
		/// 
		public override int Width
		{
			get
			{
				return WorksheetLimits.MaxColumnsCount;
			}
		}

		/// <summary>
		/// Gets the number of rows in the range.
		/// </summary>
		/// <value>A number of rows.</value>
		/// <remarks>This property is read-only.  It cannot be changed.</remarks>
		/// 
		public override int Height
		{
			get { return _bottom - _top + 1; }
		}

		/// <summary>
		/// Specifies whether the rows in the range are hidden.
		/// </summary>
		public override NullableBool Hidden
		{
			get
			{
				// Returns true only when every row is hidden; one visible row makes it false. This
				// getter never returns Undefined.
				for (int i = _top; i <= _bottom; i++)
				{
					if (!_ws.RowInfos[i].Hidden)
						return (NullableBool)false;
				}
				return (NullableBool)true;
			}
			set
			{
				// The value is converted to bool and written to every row in the span.
				for (int i = _top; i <= _bottom; i++)
					_ws.RowInfos[i].Hidden = (bool)value;
			}
		}

		/// <summary>
		/// Groups the row or group of rows.
		/// </summary>
		public override void Group()
		{
			// Each row's level rises by one, so grouping twice nests the rows two levels deep.
			for (int i = _top; i <= _bottom; i++)
				_ws.RowInfos[i].OutLevel += 1;
		}

		/// <summary>
		/// Marks nested groups inside the span as collapsed and then hides every row. The stack
		/// holds the outline levels of groups opened below the top row's level that are neither
		/// collapsed nor toggled. A row whose level drops below the stack top is flagged Toggle and
		/// closes one group. Every row gets Collapsed = !Toggle. Example with levels 0,1,2,1,0:
		/// levels 1 and 2 are pushed, the fourth and fifth rows each pop one, and so they get
		/// Toggle; the first three get Collapsed.
		/// </summary>
		public void Collapse()
		{
			Stack<int> stack = new Stack<int>();
			int outlevel = _ws.RowInfos[_top].OutLevel;

			for (int i = _top; i <= _bottom; i++)
			{
				if (_ws.RowInfos[i].OutLevel > outlevel)
				{
					if (_ws.RowInfos[i].Collapsed == false && _ws.RowInfos[i].Toggle == false)
					{
						if (stack.Count == 0 || stack.Peek() < _ws.RowInfos[i].OutLevel)
							stack.Push(_ws.RowInfos[i].OutLevel);
					}
				}

				// Only one level is popped per row, so a drop of two levels in one row closes just
				// the innermost group.
				if (stack.Count != 0 && stack.Peek() > _ws.RowInfos[i].OutLevel)
				{
					_ws.RowInfos[i].Toggle = true;
					stack.Pop();
				}

				_ws.RowInfos[i].Collapsed = !_ws.RowInfos[i].Toggle;
			}
			// Runs after the flag loop and hides every row of the span, including the top row.
			Hidden = (NullableBool)true;
		}

		/// <summary>
		/// Ungroups the column or group of columns.
		/// </summary>
		public override void Ungroup()
		{
			// Levels never go below zero; rows already at level 0 are left as they are.
			for (int i = _top; i <= _bottom; i++)
				if (_ws.RowInfos[i].OutLevel > 0)
					_ws.RowInfos[i].OutLevel -= 1;
		}

		/// <summary>
		/// Gets or sets the outline level of the range.
		/// </summary>
		public override int OutlineLevel
		{
			get
			{
				// Reads only the top row. The setter writes all rows, so after a set the rows
				// agree.
				return _ws.RowInfos[_top].OutLevel;
			}
			set
			{
				for (int i = _top; i <= _bottom; i++)
					_ws.RowInfos[i].OutLevel = value;
			}
		}

		/// <summary>
		/// Specifies whether the rows in the range have standard height.
		/// </summary>
		public override NullableBool UseStandardHeight
		{
			get
			{
				// Compares stored heights with RowInfo.DefaultHeight directly; any row that
				// differs gives false.
				for (int i = _top; _bottom + 1 > i; i++)
				{
					if (_ws.RowInfos[i].Height != Worksheet4.RowInfo.DefaultHeight)
						return (NullableBool)false;
				}
				return (NullableBool)true;
			}
			set
			{
				// Only true has an effect: every height is reset to the default. Setting false
				// changes nothing.
				if ((bool)value)
				{
					for (int i = _top; _bottom + 1 > i; i++)
					{
						_ws.RowInfos[i].Height = Worksheet4.RowInfo.DefaultHeight;
					}
				}
			}
		}

		/// <summary>
		/// Gets the font used for the range.
		/// </summary>
		public override IFontFormat Font
		{
			// The wrapper takes its list of formats when it is built, so cells created after the
			// first access are not included in it.
			get { return _font ?? (_font = new RangeFont(this)); }
		}

		/// <summary>
		/// Returns an <see cref="Interior"/> object that represents the interior
		/// of an object or a range of objects.
		/// </summary>
		public override IInteriorFormat Interior
		{
			get { return _interior ?? (_interior = new RangeInterior(this)); }
		}

		/// <summary>
		/// Gets object that represents borders of the range.
		/// </summary>
		public override IBorders Borders
		{
			get { return _borders ?? (_borders = new RangeBorders(this)); }

		}

		/// <summary>
		/// Gets or sets whether details for the row is displayed.
		/// </summary>
		public override bool ShowDetail
		{
			get
			{
				// Works only on a single-row span that is the summary of a group; anything else
				// throws NotSupportedException.
				if (Height > 1)
					throw new NotSupportedException(ResourceStrings.GetString("NotSummary"));
				// summaryBelow ends up true exactly when RowSummaryBelow is false. The row checked
				// is then the next one (+1), otherwise the previous one (-1), and it must be
				// exactly one outline level deeper than this row.
				bool summaryBelow = false;
				if (!(_ws.OutlineSettings.RowSummaryBelow))
					summaryBelow = true;
				if (
					this[summaryBelow ? 1 : -1, 0].EntireRow.OutlineLevel !=
					OutlineLevel + 1)
					throw new NotSupportedException(ResourceStrings.GetString("NotSummary"));

				// The detail is shown when this summary row is not flagged Collapsed.
				return !Worksheet.RowInfos[Row].Collapsed;
			}
			set
			{
				if (Height > 1)
					throw new NotSupportedException(ResourceStrings.GetString("NotSummary"));
				bool summaryBelow = false;
				if (!(_ws.OutlineSettings.RowSummaryBelow))
					summaryBelow = true;
				if (
					this[summaryBelow ? 1 : -1, 0].EntireRow.OutlineLevel !=
					OutlineLevel + 1)
					throw new NotSupportedException(ResourceStrings.GetString("NotSummary"));

				// Only the summary row's Collapsed flag changes here; detail rows are neither
				// hidden nor shown by this setter.
				Worksheet.RowInfos[Row].Collapsed = !value;
			}
		}
		#region Private Methods

		/// <summary>
		/// Casting truncates toward zero rather than rounding.
		/// </summary>
		private int GetStoredHeight(double height)
		{
			return (int)(height * 20);
		}

		private double GetFileStandardHeight(int height)
		{
			return height / (double)20;
		}
		#endregion

		/// <summary>
		/// Gets an enumerator.
		/// </summary>
		public override IEnumerator GetEnumerator()
		{
			// Yields only cells that already exist, scanning column by column.
			return new RangeCellEnumerator(this);
		}

		public override NullableBool Summary
		{
			get
			{
				// IsDetail is true when the neighbouring row on the detail side is one level
				// deeper. isFirst stays true only if every row passes IsDetail, and isSecond only
				// if none does. A mix gives Undefined; otherwise the result is isFirst.
				bool isFirst = true;
				bool isSecond = true;
				for (int i = _top; i <= _bottom; i++)
				{
					if (IsDetail(i))
						isSecond = false;
					else
						isFirst = false;
				}

				if (!isFirst && !isSecond)
					return NullableBool.Undefined;
				return (NullableBool)isFirst;
			}
		}

		/// <summary>
		/// A missing RowInfo counts as false. When summaries sit above details the row below is
		/// compared, otherwise the row above, and row 0 is excluded in that second case.
		/// </summary>
		private bool IsDetail(int i)
		{
			Worksheet4.RowInfo tmpCurrentRow = _ws.RowInfos[i];
			if (tmpCurrentRow == null)
				return false;

			if (!_ws.OutlineSettings.RowSummaryBelow)
			{
				//upper summary
				var tmpBelowRow = _ws.RowInfos[i + 1];
				if (tmpBelowRow != null && tmpCurrentRow.OutLevel + 1 == tmpBelowRow.OutLevel)
					return true;
			}
			else
			{
				var tmpAboveRow = _ws.RowInfos[i - 1];
				if (i != 0 && tmpAboveRow != null && tmpCurrentRow.OutLevel + 1 == tmpAboveRow.OutLevel)
					return true;
			}
			return false;
		}

		internal override PageBreak PageBreak
		{
			get
			{
				// A break matches only if it is on this span's top row and spans exactly the
				// columns Column through Column + Width - 1.
				foreach (RowRange3 pageBreak in Worksheet.HPageBreaks)
				{
					if (pageBreak.Row != Row)
						continue;
					if (pageBreak.FirstColumn != Column || pageBreak.LastColumn != Column + Width - 1)
						continue;
					return PageBreak.Manual;
				}
				return PageBreak.None;
			}
			set
			{
				// Removal matches breaks on the top row alone, whatever their columns, unlike the
				// getter, which also checks the column span.
				if (value == default(PageBreak))
				{
					// Matches are gathered first so that HPageBreaks is not modified while the
					// foreach is walking it.
					ArrayList toRemove = new ArrayList();
					foreach (RowRange3 pageBreak in Worksheet.HPageBreaks)
					{
						if (pageBreak.Row == Row)
							toRemove.Add(pageBreak);
					}
					foreach (RowRange3 pageBreak in toRemove)
					{
						_ws.HPageBreaks.Remove(pageBreak);
					}
				}
				else if (value == PageBreak.Manual)
				{
					// Appends a new break for the top row; values other than the default and
					// Manual do nothing.
					Worksheet.HPageBreaks.Add(new RowRange3(Row));
				}
			}
		}

		public override void Merge(bool across)
		{
			// Merges the whole block, from column 0 to MaxColumnNumber, by handing it to a
			// WorksheetRange.
			new WorksheetRange(Worksheet, _top, 0, _bottom, WorksheetLimits.MaxColumnNumber).Merge(across);
		}

		#region Rows' classes
		#region font

		/// <summary>
		/// Gets the font used for the range.
		/// </summary>
		internal sealed class RangeFont : IFontFormat
		{
			/// <summary>
			/// Holds one row format per row, top row first, followed by the format of each
			/// enumerated cell. Getters compare every entry with _list[0], so the span must contain
			/// at least one row.
			/// </summary>
			private readonly ArrayList _list;
			private readonly RowSpan _rowRange;

			public RangeFont(RowSpan range)
			{
				_rowRange = range;
				_list = new ArrayList();
				for (int i = range._top; i <= range._bottom; i++)
				{
					_list.Add(range._ws.RowInfos[i].Xf);
				}

				foreach (WorksheetCell cell in range)
				{
					_list.Add(cell.Format);
				}
			}

			public Background Background
			{
				get
				{
					// The common Background of all entries, or Background.Undefined as soon as one
					// differs; the other getters follow the same pattern with their own sentinels.
					Background returnValue = ((CellFormat)_list[0]).Font.Background;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.Background)
							return Background.Undefined;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Font.Background = value;
					}
				}
			}

			public NullableBool Bold
			{
				get
				{
					NullableBool returnValue = ((CellFormat)_list[0]).Font.Bold;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.Bold)
							return NullableBool.Undefined;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Font.Bold = value;
					}
				}
			}

			public Color Color
			{
				get
				{
					// ColorIndex is -1 when the entries disagree, and that case maps to
					// Color.Empty; otherwise the index is looked up in the workbook's Pictures
					// table.
					int back = ColorIndex;
					if (back == -1)
						return Color.Empty;
					return _rowRange.Worksheet.Workbook.Pictures[back];
				}
				set
				{
					// The colour is converted to an index first, so the setter writes the same
					// index to every entry.
					ColorIndex = _rowRange.Worksheet.Workbook.Pictures.GetColorIndex(value);
				}
			}

			public int ColorIndex
			{
				get
				{
					// Returns -1 when any entry has a different font colour index.
					int returnValue = ((CellFormat)_list[0]).Font.ColorIndex;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.ColorIndex)
							return -1;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Font.ColorIndex = value;
					}
				}
			}

			public string FontStyle
			{
				get
				{
					// A mixed font style is reported as null rather than as an empty string.
					string returnValue = ((CellFormat)_list[0]).Font.FontStyle;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.FontStyle)
							return null;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Font.FontStyle = value;
					}
				}
			}

			public NullableBool Italic
			{
				get
				{
					NullableBool returnValue = ((CellFormat)_list[0]).Font.Italic;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.Italic)
							return NullableBool.Undefined;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Font.Italic = value;
					}
				}
			}

			public NullableBool OutlineFont
			{
				get
				{
					NullableBool returnValue = ((CellFormat)_list[0]).Font.OutlineFont;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.OutlineFont)
							return NullableBool.Undefined;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Font.OutlineFont = value;
					}
				}
			}

			public NullableBool Shadow
			{
				get
				{
					NullableBool returnValue = ((CellFormat)_list[0]).Font.Shadow;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.Shadow)
							return NullableBool.Undefined;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Font.Shadow = value;
					}
				}
			}

			public double Size
			{
				get
				{
					// Sizes are compared with !=, so any difference, even a tiny one, returns NaN.
					double returnValue = ((CellFormat)_list[0]).Font.Size;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.Size)
							return double.NaN;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Font.Size = value;
					}
				}
			}

			public NullableBool Strikethrough
			{
				get
				{
					NullableBool returnValue = ((CellFormat)_list[0]).Font.Strikethrough;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.Strikethrough)
							return NullableBool.Undefined;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Font.Strikethrough = value;
					}
				}
			}

			public NullableBool Subscript
			{
				get
				{
					NullableBool returnValue = ((CellFormat)_list[0]).Font.Subscript;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.Subscript)
							return NullableBool.Undefined;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Font.Subscript = value;
					}
				}
			}

			public NullableBool Superscript
			{
				get
				{
					NullableBool returnValue = ((CellFormat)_list[0]).Font.Superscript;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.Superscript)
							return NullableBool.Undefined;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Font.Superscript = value;
					}
				}
			}

			public UnderlineStyle Underline
			{
				get
				{
					UnderlineStyle returnValue = ((CellFormat)_list[0]).Font.Underline;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.Underline)
							return UnderlineStyle.Undefined;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Font.Underline = value;
					}
				}
			}

			public int Index
			{
				get
				{
					// Read-only; returns the constant -4142 when the entries disagree.
					int returnValue = ((CellFormat)_list[0]).Font.Index;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Font.Index)
							return -4142;
					}
					return returnValue;
				}
			}

			public void Rebind(int index)
			{
				// Forwards the new index to the font of every captured format, row formats
				// included.
				foreach (CellFormat cellFormat in _list)
				{
					cellFormat.Font.Rebind(index);
				}
			}
		}

		#endregion

		#region RangeBorders

		/// <summary>
		/// Represents object that contains borders of the range.
		/// </summary>
		private class RangeBorders : IBorders
		{
			private readonly RowSpan _rowRange;
			/// <summary>
			/// Built like RangeFont's list: row formats first, then the format of each existing
			/// cell.
			/// </summary>
			private readonly ArrayList _list = null;

			public RangeBorders(RowSpan range)
			{
				_rowRange = range;
				_list = new ArrayList();
				for (int i = range._top; i <= range._bottom; i++)
				{
					_list.Add(range._ws.RowInfos[i].Xf);
				}

				foreach (WorksheetCell cell in range)
				{
					_list.Add(cell.Format);
				}
			}

			public Color Color
			{
				get
				{
					// Color goes through ColorIndex, so disagreeing borders give Color.Empty.
					int back = ColorIndex;
					if (back == -1)
						return Color.Empty;
					return _rowRange.Worksheet.Workbook.Pictures[back];
				}
				set
				{
					ColorIndex = _rowRange.Worksheet.Workbook.Pictures.GetColorIndex(value);
				}
			}

			public int ColorIndex
			{
				get
				{
					int returnValue = ((CellFormat)_list[0]).Borders.ColorIndex;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Borders.ColorIndex)
							return -1;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Borders.ColorIndex = value;
					}
				}
			}

			public BorderLineStyle LineStyle
			{
				get
				{
					BorderLineStyle returnValue = ((CellFormat)_list[0]).Borders.LineStyle;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Borders.LineStyle)
							return BorderLineStyle.Undefined;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Borders.LineStyle = value;
					}
				}
			}

			public BorderWeight Weight
			{
				get
				{
					BorderWeight returnValue = ((CellFormat)_list[0]).Borders.Weight;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Borders.Weight)
							return BorderWeight.Undefined;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Borders.Weight = value;
					}
				}
			}

			/// <summary>
			/// The per-index colour check runs first; only when all entries agree is the first
			/// entry's colour returned.
			/// </summary>
			public Color GetColor(BordersIndex index)
			{
				if (GetColorIndex(index) == -1)
					return Color.Empty;
				return ((CellFormat)_list[0]).Borders.GetColor(index);
			}

			public void SetColor(BordersIndex index, Color color)
			{
				// The colour becomes an index and is then written through SetColorIndex to every
				// entry.
				SetColorIndex(index, _rowRange.Worksheet.Workbook.Pictures.GetColorIndex(color));
			}

			/// <summary>
			/// Agreement is checked for the requested border side only; other sides may still
			/// differ.
			/// </summary>
			public int GetColorIndex(BordersIndex index)
			{
				int returnValue = ((CellFormat)_list[0]).Borders.GetColorIndex(index);
				foreach (CellFormat cellFormat in _list)
				{
					if (returnValue != cellFormat.Borders.GetColorIndex(index))
						return -1;
				}
				return returnValue;
			}

			public void SetColorIndex(BordersIndex index, int colorIndex)
			{
				foreach (CellFormat cellFormat in _list)
				{
					cellFormat.Borders.SetColorIndex(index, colorIndex);
				}
			}

			public BorderLineStyle GetLineStyle(BordersIndex index)
			{
				BorderLineStyle returnValue = ((CellFormat)_list[0]).Borders.GetLineStyle(index);
				foreach (CellFormat cellFormat in _list)
				{
					if (returnValue != cellFormat.Borders.GetLineStyle(index))
						return BorderLineStyle.Undefined;
				}
				return returnValue;
			}

			public void SetLineStyle(BordersIndex index, BorderLineStyle lineStyle)
			{
				foreach (CellFormat cellFormat in _list)
				{
					cellFormat.Borders.SetLineStyle(index, lineStyle);
				}
			}

			public BorderWeight GetWeight(BordersIndex index)
			{
				BorderWeight returnValue = ((CellFormat)_list[0]).Borders.GetWeight(index);
				foreach (CellFormat cellFormat in _list)
				{
					if (returnValue != cellFormat.Borders.GetWeight(index))
						return BorderWeight.Undefined;
				}
				return returnValue;
			}

			public void SetWeight(BordersIndex index, BorderWeight borderWeight)
			{
				foreach (CellFormat cellFormat in _list)
				{
					cellFormat.Borders.SetWeight(index, borderWeight);
				}
			}
		}
		#endregion

		#region RangeInterior

		/// <summary>
		/// Represents pattern and pattern colors for a range.
		/// </summary>
		internal class RangeInterior : IInteriorFormat
		{
			private readonly RowSpan _rowRange;
			/// <summary>
			/// Same layout as the other wrappers: one format per row, then one per existing cell.
			/// </summary>
			private readonly ArrayList _list;

			/// <summary>
			/// Initializes a new instance of the <see cref="RangeInterior"/> class.
			/// </summary>
			/// <param name="range">The range.</param>
			public RangeInterior(RowSpan range)
			{
				_rowRange = range;
				_list = new ArrayList();
				for (int i = range._top; i <= range._bottom; i++)
				{
					_list.Add(range._ws.RowInfos[i].Xf);
				}

				foreach (WorksheetCell cell in range)
				{
					_list.Add(cell.Format);
				}
			}

			/// <summary>
			/// Specifies the primary color of the interior.
			/// </summary>
			public Color Color
			{
				get
				{
					// ColorIndex scans the whole list, and it is read twice when the value is
					// uniform.
					if (ColorIndex == -1)
						return Color.Empty;
					return _rowRange.Worksheet.Workbook.Pictures[ColorIndex];
				}
				set
				{
					ColorIndex = _rowRange.Worksheet.Workbook.Pictures.GetColorIndex(value);
				}
			}

			/// <summary>
			/// Specifies the primary color of the interior. Returns or sets a color index.
			/// </summary>
			public int ColorIndex
			{
				get
				{
					int range = ((CellFormat)_list[0]).Interior.ColorIndex;
					// Starting at 0 compares the first entry with itself, which always matches, so
					// the result is the same as starting at 1.
					for (int i = 0; i < _list.Count; i++)
					{
						if (!range.Equals(((CellFormat)_list[i]).Interior.ColorIndex))
						{
							return -1;
						}
					}
					return range;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Interior.ColorIndex = value;
					}
				}
			}

			/// <summary>
			/// Specifies whether to invert the interior color if the value, associated with the range, is negative.
			/// </summary>
			public NullableBool InvertIfNegative
			{
				get
				{
					NullableBool returnValue = ((CellFormat)_list[0]).Interior.InvertIfNegative;
					for (int i = 0; i < _list.Count; i++)
					{
						if (returnValue != ((CellFormat)_list[i]).Interior.InvertIfNegative)
						{
							return NullableBool.Undefined;
						}
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Interior.InvertIfNegative = value;
					}
				}
			}

			/// <summary>
			/// Specifies the interior pattern for the range.
			/// </summary>
			public Pattern Pattern
			{
				get
				{
					Pattern returnValue = ((CellFormat)_list[0]).Interior.Pattern;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Interior.Pattern)
							return Pattern.Undefined;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Interior.Pattern = value;
					}
				}
			}

			/// <summary>
			/// Specifies the pattern color.
			/// </summary>
			public Color PatternColor
			{
				get
				{
					// A mixed pattern colour index gives -1, which is reported as Color.Empty.
					if (PatternColorIndex == -1)
						return Color.Empty;
					return _rowRange.Worksheet.Workbook.Pictures[PatternColorIndex];
				}
				set
				{
					PatternColorIndex = _rowRange.Worksheet.Workbook.Pictures.GetColorIndex(value);
				}
			}

			/// <summary>
			/// Specifies the pattern color. Returns or sets color index.
			/// </summary>
			public int PatternColorIndex
			{
				get
				{
					int returnValue = ((CellFormat)_list[0]).Interior.PatternColorIndex;
					foreach (CellFormat cellFormat in _list)
					{
						if (returnValue != cellFormat.Interior.PatternColorIndex)
							return -1;
					}
					return returnValue;
				}
				set
				{
					foreach (CellFormat cellFormat in _list)
					{
						cellFormat.Interior.PatternColorIndex = value;
					}
				}
			}
		}
		#endregion

		#region Enumerator

		/// <summary>
		/// Walks the span column by column, rows top to bottom within each column, and stops only
		/// on positions where a cell exists.
		/// </summary>
		private sealed class RangeCellEnumerator : IEnumerator<WorksheetCell>
		{
			private readonly RowSpan _rowRange;
			private readonly Worksheet4 _worksheet;
			private int _row;
			private int _col;
			/// <summary>
			/// True while the enumerator sits on a cell it has already returned, forcing GetNext to
			/// move at least once before testing again.
			/// </summary>
			private bool _first;

			public RangeCellEnumerator(RowSpan range)
			{
				_rowRange = range;
				_worksheet = range.Worksheet;
				Reset();
			}

			#region IEnumerator<WorksheetCell> Members

			WorksheetCell IEnumerator<WorksheetCell>.Current
			{
				// Reads the cell without creating it; the position comes from the last GetNext.
				get { return _worksheet.GetCell(_row, _col, false); }
			}

			#endregion

			#region IEnumerator Members

			object IEnumerator.Current
			{
				get { return _worksheet.GetCell(_row, _col, false); }
			}

			#region GetNext

			private bool GetNext()
			{
				// Keeps moving while the current position is empty or already returned. Passing
				// _bottom wraps to _top in the next column, and passing MaxColumnNumber sets _col
				// to -1 and ends. Example with rows 2 to 3 and cells only at (2,0) and (3,5): the
				// second call moves to (3,0), then from (2,1) on, until it stops at (3,5).
				while ((_worksheet.GetCell(_row, _col, false) == null && _col != -1) || _first)
				{
					_first = false;
					_row++;
					if (_row > _rowRange._bottom)
					{
						_row = _rowRange._top;
						_col++;
					}
					if (_col > WorksheetLimits.MaxColumnNumber)
					{
						_col = -1;
						break;
					}
				}

				// The result doubles as the "already returned" flag for the next call.
				_first = _col != -1 && _worksheet.GetCell(_row, _col, false) != null;
				return _first;
			}

			#endregion
			public bool MoveNext()
			{
				// Reset and GetNext never set _row to -1, so this branch is reached only if _row
				// is -1 some other way.
				if (_row == -1)
				{
					return false;
				}
				// _col is -1 both after Reset and after a scan passes the last column. In either
				// case the walk starts again at the top row, column 0.
				if (_col == -1)
				{
					_row = _rowRange._top;
					_col = 0;
					return GetNext();
				}
				return GetNext();
			}

			public void Reset()
			{
				// _first is left unchanged here; it starts false, and a later call after a
				// finished scan sees it false again because GetNext cleared it.
				_row = _rowRange._top;
				_col = -1;
			}

			#endregion

			#region IDisposable Members

			/// <summary>
			/// Holds no resources, so there is nothing to release.
			/// </summary>
			public void Dispose()
			{
			}

			#endregion
		}

		#endregion
		#endregion
	}
}
