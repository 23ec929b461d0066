/*
 * Represents a rectangle of cells on one worksheet, stored as its top-left cell plus width and
 * height. Address joins the addresses of the two corner cells, and Merge and Unmerge keep the
 * worksheet's MergedRanges entry, keyed by the top-left cell, in step with each cell's merged link
 * and format. Borders supplies a RangeBorders whose whole-range properties read or write every
 * cell's border format directly. Its per-side methods instead look up a BorderExecutor that
 * chooses which cells and which cell side stand for that side, then run a BorderOperation command
 * on each, and getters report a uniform value or a sentinel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Range of cells that are members of the same worksheet.
	/// </summary>
	internal class WorksheetRange : WorksheetRange2
	{
		#region private members
		/// <summary>
		/// The bottom row is top + height - 1 and the right column is left + width - 1, so a single
		/// cell has width and height 1.
		/// </summary>
		private int top;

		private int left;

		private int width;

		private int height;

		#endregion

		#region Constructor and destructor

		/// <summary>
		/// bottom and right are inclusive: top 2 and bottom 4 give height 3. If bottom is above top
		/// the height is zero or negative and the cell loops below visit nothing.
		/// </summary>
		public WorksheetRange(Worksheet4 worksheet, int top, int left, int bottom, int right) : base(worksheet)
		{
			this.top = top;
			this.left = left;
			height = bottom - top + 1;
			width = right - left + 1;
		}
		#endregion

		#region Public Methods and Properties

		/// <summary>
		/// Each corner is addressed as a one-cell range with External false, and the sheet name and
		/// "!" are prefixed once here. Example: top 0, left 0, width 2, height 3 gives corners (0,
		/// 0) and (2, 1).
		/// </summary>
		public override string Address(bool rowAbsolute, bool columnAbsolute, GrapeCity.SharpCells.ReferenceStyle ReferenceStyle, bool External, Range RelativeTo)
		{
			string address = Range.GetRange(Worksheet, top, left, top, left).Address(rowAbsolute, columnAbsolute, ReferenceStyle, false, RelativeTo);
			string address2 = Range.GetRange(Worksheet, top + height - 1, left + width - 1, top + height - 1, left + width - 1).Address(rowAbsolute, columnAbsolute, ReferenceStyle, false, RelativeTo);
			string text = address + ":" + address2;
			if (External)
			{
				text = Worksheet.Name + "!" + text;
			}

			return text;
		}

		/// <summary>
		/// Only a merge registered under this range's top-left cell is removed; every cell,
		/// including the first, loses its merged link and MergeCells flag.
		/// </summary>
		public override void Unmerge()
		{
			Worksheet4.CellKey key = new Worksheet4.CellKey(top, left);
			Worksheet.MergedRanges.Remove(key);
			foreach (WorksheetCell cell in this)
			{
				cell.ClearMerged();
				cell.Format.MergeCells = false;
			}
		}

		public override int Width
		{
			get { return width;}
		}

		public override int Height
		{
			get { return height;}
		}

		/// <summary>
		/// CellRange takes top, bottom, left, right, the same order Merge uses.
		/// </summary>
		internal Worksheet4.CellRange GetRegion()
		{
			return new Worksheet4.CellRange(top, top + height - 1, left, left + width - 1);
		}

		/// <summary>
		/// Registers the region under its top-left key, replacing any earlier merge anchored there.
		/// Every other cell is linked to the anchor, flagged merged and centered horizontally,
		/// while the anchor's format is left unchanged.
		/// </summary>
		public override void Merge(bool across)
		{
			Worksheet4.CellRange mergeRange = new Worksheet4.CellRange(top, height + top - 1, left, left + width - 1);
			Worksheet4.CellKey key = new Worksheet4.CellKey(top, left);
			Worksheet.MergedRanges[key] = mergeRange;
			// Created first so the other cells have an existing anchor to link to.
			WorksheetCell firstCell = Worksheet.GetOrCreateCell(top, left);
			foreach (WorksheetCell cell in this)
			{
				if (!(cell.Row == top && cell.Column == left))
				{
					cell.SetMerged(firstCell);
					cell.Format.MergeCells = true;
					cell.Format.HAlign = HAlign.Center;
				}
			}
		}

		public override int Row
		{
			get { return top;}
		}

		public override int Column
		{
			get { return left;}
		}

		public override int Count
		{
			get { return width * height;}
		}

		/// <summary>
		/// Merge, Unmerge and other foreach callers walk the cells of this same rectangle through
		/// the worksheet's enumeration.
		/// </summary>
		public override IEnumerator GetEnumerator()
		{
			return Worksheet.EnumerateCells(top, height, left, width, true).GetEnumerator();
		}

		#endregion

		#region Borders implementation
		/// <summary>
		/// Created on first read of Borders and reused afterwards.
		/// </summary>
		private WorksheetRange.RangeBorders borders;

		public override IBorders Borders
		{
			get
			{
				if(borders == null)
				{
					borders = new WorksheetRange.RangeBorders(this);
				}
				return borders;
			}
		}

		private sealed class RangeBorders : IBorders
		{
			#region Constructor and destructor
			private readonly WorksheetRange range;

			public RangeBorders(WorksheetRange range)
			{
				this.range = range;
			}
			#endregion

			#region Public properties
			/// <summary>
			/// Converts between Color and the palette index in Workbook.Pictures; a mixed range,
			/// index -1, reads as Color.Empty.
			/// </summary>
			public System.Drawing.Color Color
			{
				get
				{
					int colorIndex = ColorIndex;
					if (colorIndex == -1)
					{
						return System.Drawing.Color.Empty;
					}
					return range.Worksheet.Workbook.Pictures[colorIndex];
				}
				set
				{
					ColorIndex = range.Worksheet.Workbook.Pictures.GetColorIndex(value);
				}
			}

			/// <summary>
			/// Reads the top-left cell's index and returns -1 on the first cell that differs.
			/// Example: a 2x2 range with indexes 8, 8, 8, 10 gives -1. GetOrCreateCell creates
			/// missing cells even while reading.
			/// </summary>
			public int ColorIndex
			{
				get
				{
					Worksheet4 worksheet = range.Worksheet;
					int colorIndex = worksheet.GetOrCreateCell(range.top, range.left).Format.Borders.ColorIndex;
					for (int i = range.top; i < range.top + range.height; i++)
					{
						for (int j = range.left; j < range.left + range.width; j++)
						{
							if (worksheet.GetOrCreateCell(i, j).Format.Borders.ColorIndex != colorIndex)
							{
								return -1;
							}
						}
					}
					return colorIndex;
				}
				// Writes the same index to the border format of every cell in the rectangle.
				set
				{
					for (int i = range.top; i < range.top + range.height; i++)
					{
						for (int j = range.left; j < range.left + range.width; j++)
						{
							range.Worksheet.GetOrCreateCell(i, j).Format.Borders.ColorIndex = value;
						}
					}
				}
			}

			/// <summary>
			/// Same uniform test as ColorIndex, with Undefined standing for mixed styles.
			/// </summary>
			public GrapeCity.SharpCells.BorderLineStyle LineStyle
			{
				get
				{
					Worksheet4 worksheet = range.Worksheet;
					GrapeCity.SharpCells.BorderLineStyle borderLineStyle = worksheet.GetOrCreateCell(range.top, range.left).Format.Borders.LineStyle;
					for (int i = range.top; i < range.top + range.height; i++)
					{
						for (int j = range.left; j < range.left + range.width; j++)
						{
							if (worksheet.GetOrCreateCell(i, j).Format.Borders.LineStyle != borderLineStyle)
							{
								return GrapeCity.SharpCells.BorderLineStyle.Undefined;
							}
						}
					}
					return borderLineStyle;
				}
				set
				{
					for (int i = range.top; i < range.top + range.height; i++)
					{
						for (int j = range.left; j < range.left + range.width; j++)
						{
							range.Worksheet.GetOrCreateCell(i, j).Format.Borders.LineStyle = value;
						}
					}
				}
			}

			/// <summary>
			/// Same uniform test as ColorIndex, with Undefined standing for mixed weights.
			/// </summary>
			public GrapeCity.SharpCells.BorderWeight Weight
			{
				get
				{
					Worksheet4 worksheet = range.Worksheet;
					GrapeCity.SharpCells.BorderWeight borderWeight = worksheet.GetOrCreateCell(range.top, range.left).Format.Borders.Weight;
					for (int i = range.top; i < range.top + range.height; i++)
					{
						for (int j = range.left; j < range.left + range.width; j++)
						{
							if (worksheet.GetOrCreateCell(i, j).Format.Borders.Weight != borderWeight)
							{
								return BorderWeight.Undefined;
							}
						}
					}
					return borderWeight;
				}
				set
				{
					for (int i = range.top; i < range.top + range.height; i++)
					{
						for (int j = range.left; j < range.left + range.width; j++)
						{
							range.Worksheet.GetOrCreateCell(i, j).Format.Borders.Weight = value;
						}
					}
				}
			}
			#endregion

			#region Public methods
			/// <summary>
			/// Maps the -1 returned for mixed or unvisited borders to Color.Empty.
			/// </summary>
			public System.Drawing.Color GetColor(BordersIndex index)
			{
				int colorIndex = GetColorIndex(index);
				if (colorIndex == -1)
				{
					return System.Drawing.Color.Empty;
				}
				return range.Worksheet.Workbook.Pictures[colorIndex];
			}

			public void SetColor(BordersIndex index, System.Drawing.Color color)
			{
				SetColorIndex(index, range.Worksheet.Workbook.Pictures.GetColorIndex(color));
			}

			/// <summary>
			/// The checker throws NotSupportedException at the first mismatch, which becomes -1.
			/// For an index with no executor the NoOpExecutor visits nothing and the checker's
			/// initial -1 is returned.
			/// </summary>
			public int GetColorIndex(BordersIndex index)
			{
				WorksheetRange.RangeBorders.UniformColorChecker op = new WorksheetRange.RangeBorders.UniformColorChecker();
				try
				{
					WorksheetRange.RangeBorders.BorderExecutor.GetExecutor(index).Execute(range, op);
					return op.uniformColorIndex;
				}
				catch (NotSupportedException)
				{
					return -1;
				}
			}

			/// <summary>
			/// A fresh setter command carries the value; the executor decides which cells and which
			/// side receive it.
			/// </summary>
			public void SetColorIndex(BordersIndex index, int colorIndex)
			{
				WorksheetRange.RangeBorders.ColorIndexSetter op = new WorksheetRange.RangeBorders.ColorIndexSetter(colorIndex);
				WorksheetRange.RangeBorders.BorderExecutor.GetExecutor(index).Execute(range, op);
			}

			/// <summary>
			/// As GetColorIndex, with Undefined returned for mixed styles or an unmapped index.
			/// </summary>
			public GrapeCity.SharpCells.BorderLineStyle GetLineStyle(BordersIndex index)
			{
				WorksheetRange.RangeBorders.UniformLineStyleChecker op = new WorksheetRange.RangeBorders.UniformLineStyleChecker();
				try
				{
					WorksheetRange.RangeBorders.BorderExecutor.GetExecutor(index).Execute(range, op);
					return op.uniformLineStyle;
				}
				catch (NotSupportedException)
				{
					return GrapeCity.SharpCells.BorderLineStyle.Undefined;
				}
			}

			public void SetLineStyle(BordersIndex index, GrapeCity.SharpCells.BorderLineStyle lineStyle)
			{
				WorksheetRange.RangeBorders.LineStyleSetter op = new WorksheetRange.RangeBorders.LineStyleSetter(lineStyle);
				WorksheetRange.RangeBorders.BorderExecutor.GetExecutor(index).Execute(range, op);
			}

			/// <summary>
			/// As GetColorIndex, with Undefined returned for mixed weights or an unmapped index.
			/// </summary>
			public GrapeCity.SharpCells.BorderWeight GetWeight(BordersIndex index)
			{
				WorksheetRange.RangeBorders.UniformWeightChecker op = new WorksheetRange.RangeBorders.UniformWeightChecker();
				try
				{
					WorksheetRange.RangeBorders.BorderExecutor.GetExecutor(index).Execute(range, op);
					return op.uniformWeight;
				}
				catch (NotSupportedException)
				{
					return GrapeCity.SharpCells.BorderWeight.Undefined;
				}
			}

			public void SetWeight(BordersIndex index, GrapeCity.SharpCells.BorderWeight borderWeight)
			{
				WorksheetRange.RangeBorders.WeightSetter op = new WorksheetRange.RangeBorders.WeightSetter(borderWeight);
				WorksheetRange.RangeBorders.BorderExecutor.GetExecutor(index).Execute(range, op);
			}
			#endregion

			#region commands
			/// <summary>
			/// Command applied to one cell's borders for one side. Every operation shown here
			/// returns false, so executors visit every cell; the checkers end early by throwing
			/// instead.
			/// </summary>
			internal abstract class BorderOperation
			{
				#region Constructor and destructor
				protected BorderOperation()
				{
				}
				#endregion

				#region Methods
				/// <summary>
				/// Do action and return true if the iteration over the cells should stop
				/// </summary>
				public abstract bool Run(IBorders borders, BordersIndex index);
				#endregion
			}

			/// <summary>
			/// Writes its value to the given side of each visited cell.
			/// </summary>
			internal class ColorIndexSetter : WorksheetRange.RangeBorders.BorderOperation
			{
				#region Public members
				public int Value;
				#endregion
				
				#region Constructor and destructor
				public ColorIndexSetter(int value)
				{
					Value = value;
				}
				#endregion

				#region Methods
				public override bool Run(IBorders borders, BordersIndex index)
				{
					borders.SetColorIndex(index, Value);
					return false;
				}
				#endregion
			}

			internal class LineStyleSetter : WorksheetRange.RangeBorders.BorderOperation
			{
				#region Public members
				public GrapeCity.SharpCells.BorderLineStyle Value;
				#endregion

				#region Constructor and destructor
				public LineStyleSetter(GrapeCity.SharpCells.BorderLineStyle value)
				{
					Value = value;
				}
				#endregion

				#region Methods
				public override bool Run(IBorders borders, BordersIndex index)
				{
					borders.SetLineStyle(index, Value);
					return false;
				}
				#endregion
			}

			internal class WeightSetter : WorksheetRange.RangeBorders.BorderOperation
			{
				#region Public members
				public GrapeCity.SharpCells.BorderWeight Value;
				#endregion

				#region Constructor and destructor
				public WeightSetter(GrapeCity.SharpCells.BorderWeight value)
				{
					Value = value;
				}
				#endregion

				#region Methods
				public override bool Run(IBorders borders, BordersIndex index)
				{
					borders.SetWeight(index, Value);
					return false;
				}
				#endregion
			}

			/// <summary>
			/// The first visited cell sets the reference value and every later one must match it.
			/// It keeps state, which is why each Get call creates a new checker.
			/// </summary>
			internal class UniformColorChecker : WorksheetRange.RangeBorders.BorderOperation
			{
				#region Private members
				private bool isFirst = true;
				#endregion

				#region Internal members
				/// <summary>
				/// Stays -1 when no cell is visited.
				/// </summary>
				internal int uniformColorIndex = -1;
				#endregion

				#region Methods
				public override bool Run(IBorders borders, BordersIndex index)
				{
					if (isFirst)
					{
						uniformColorIndex = borders.GetColorIndex(index);
						isFirst = false;
					}

					if (uniformColorIndex != borders.GetColorIndex(index))
					{
						throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("Unsupported"), " border colors"));
					}
					return false;
				}
				#endregion
			}

			internal class UniformLineStyleChecker : WorksheetRange.RangeBorders.BorderOperation
			{
				#region Private members
				private bool isFirst = true;
				#endregion
			
				#region Internal members
				/// <summary>
				/// Stays Undefined when no cell is visited.
				/// </summary>
				internal GrapeCity.SharpCells.BorderLineStyle uniformLineStyle = GrapeCity.SharpCells.BorderLineStyle.Undefined;
				#endregion

				#region Methods
				public override bool Run(IBorders borders, BordersIndex index)
				{
					if (isFirst)
					{
						uniformLineStyle = borders.GetLineStyle(index);
						isFirst = false;
					}

					if (uniformLineStyle != borders.GetLineStyle(index))
					{
						throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("Unsupported"), " border line styles"));
					}
					return false;
				}
				#endregion
			}

			internal class UniformWeightChecker : WorksheetRange.RangeBorders.BorderOperation
			{
				#region Private members
				private bool isFirst = true;
				#endregion
				
				#region Internal members
				/// <summary>
				/// Stays Undefined when no cell is visited.
				/// </summary>
				internal GrapeCity.SharpCells.BorderWeight uniformWeight = GrapeCity.SharpCells.BorderWeight.Undefined;
				#endregion
			
				#region Methods
				public override bool Run(IBorders borders, BordersIndex index)
				{
					if (isFirst)
					{
						uniformWeight = borders.GetWeight(index);
						isFirst = false;
					}
					
					if (uniformWeight != borders.GetWeight(index))
					{
						throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("Unsupported"), " border colors"));
					}
					return false;
				}
				#endregion
			}
			#endregion

			#region range decorator
			/// <summary>
			/// Translates one range-level border side into the cells and per-cell sides that
			/// represent it, running the command on each.
			/// </summary>
			internal abstract class BorderExecutor
			{
				#region Constructor and destructor
				protected BorderExecutor()
				{
				}

				/// <summary>
				/// The table is built once and shared by all ranges; executors hold no per-range
				/// state, only DiagonalExecutor's fixed index.
				/// </summary>
				static BorderExecutor()
				{
					_executors = CreateExecutors();
				}
				#endregion

				#region Internal Methods
				/// <summary>
				/// Execute operation
				/// </summary>
				public abstract void Execute(WorksheetRange range, RangeBorders.BorderOperation op);
				#endregion

				#region Static routines
				private static IDictionary<BordersIndex, BorderExecutor> _executors;

				/// <summary>
				/// Return the new executors hashtable
				/// </summary>
				private static IDictionary<BordersIndex, BorderExecutor> CreateExecutors()
				{
					return new Dictionary<GrapeCity.SharpCells.BordersIndex, BorderExecutor>
					{
						{BordersIndex.EdgeTop, new TopEdgeExecutor()},
						{BordersIndex.EdgeBottom, new BottomEdgeExecutor()},
						{BordersIndex.EdgeLeft, new LeftEdgeExecutor()},
						{BordersIndex.EdgeRight, new RightEdgeExecutor()},
						{BordersIndex.InsideHorizontal, new InsideHorizontalExecutor()},
					    {BordersIndex.InsideVertical, new InsideVerticalExecutor()},
					    {BordersIndex.DiagonalDown, new DiagonalExecutor(BordersIndex.DiagonalDown)},
					    {BordersIndex.DiagonalUp, new DiagonalExecutor(BordersIndex.DiagonalUp)}
					};
				}

				/// <summary>
				/// An index missing from the table gets a NoOpExecutor, so setters change nothing
				/// and getters return their initial sentinel.
				/// </summary>
				public static BorderExecutor GetExecutor(BordersIndex index)
				{
					BorderExecutor executor;
					if (!_executors.TryGetValue(index, out executor))
					{
						return new NoOpExecutor();
					}
					return executor;
				}
				#endregion

				#region Concrete range decorator
				internal class NoOpExecutor : BorderExecutor
				{
					public override void Execute(WorksheetRange range, RangeBorders.BorderOperation op)
					{
					}
				}

				/// <summary>
				/// Runs on the left side of each cell in the leftmost column.
				/// </summary>
				internal class LeftEdgeExecutor : BorderExecutor
				{
					public override void Execute(WorksheetRange range, RangeBorders.BorderOperation op)
					{
						Worksheet4 worksheet = range.Worksheet;
						for (int i = range.top; i < range.top + range.height; i++)
						{
							if (op.Run(worksheet.GetOrCreateCell(i, range.left).Format.Borders, BordersIndex.EdgeLeft))
							{
								return;
							}
						}
					}
				}

				/// <summary>
				/// Example: left 3 and width 2 put the right edge on column 4.
				/// </summary>
				internal class RightEdgeExecutor : BorderExecutor
				{
					public override void Execute(WorksheetRange range, RangeBorders.BorderOperation op)
					{
						Worksheet4 worksheet = range.Worksheet;
						int column = range.left + range.width - 1;
						for (int i = range.top; i < range.top + range.height; i++)
						{
							if (op.Run(worksheet.GetOrCreateCell(i, column).Format.Borders, BordersIndex.EdgeRight))
							{
								return;
							}
						}
					}
				}

				/// <summary>
				/// Runs on the top side of each cell in the top row.
				/// </summary>
				internal class TopEdgeExecutor : BorderExecutor
				{
					public override void Execute(WorksheetRange range, RangeBorders.BorderOperation op)
					{
						Worksheet4 worksheet = range.Worksheet;
						for (int i = range.left; i < range.left + range.width; i++)
						{
							if (op.Run(worksheet.GetOrCreateCell(range.top, i).Format.Borders, BordersIndex.EdgeTop))
							{
								return;
							}
						}
					}
				}

				/// <summary>
				/// Runs on the bottom side of each cell in the bottom row.
				/// </summary>
				internal class BottomEdgeExecutor : BorderExecutor
				{
					public override void Execute(WorksheetRange range, RangeBorders.BorderOperation op)
					{
						Worksheet4 worksheet = range.Worksheet;
						int row = range.top + range.height - 1;
						for (int i = range.left; i < range.left + range.width; i++)
						{
							if (op.Run(worksheet.GetOrCreateCell(row, i).Format.Borders, BordersIndex.EdgeBottom))
							{
								return;
							}
						}
					}
				}

				/// <summary>
				/// Interior horizontal lines are stored as the bottom of the first row, the top of
				/// the last row, and both sides of every middle row. Example: rows 5 to 7 give row
				/// 5 bottom, row 7 top, row 6 both. With one row the first two loops hit the same
				/// row and the middle loop is empty.
				/// </summary>
				internal class InsideHorizontalExecutor : BorderExecutor
				{
					public override void Execute(WorksheetRange range, RangeBorders.BorderOperation op)
					{
						Worksheet4 worksheet = range.Worksheet;
						for (int i = range.left; i < range.left + range.width; i++)
						{
							if (op.Run(worksheet.GetOrCreateCell(range.top, i).Format.Borders, BordersIndex.EdgeBottom))
							{
								return;
							}
						}
						int lastRow = range.top + range.height - 1;
						for (int i = range.left; i < range.left + range.width; i++)
						{
							if (op.Run(worksheet.GetOrCreateCell(lastRow, i).Format.Borders, BordersIndex.EdgeTop))
							{
								return;
							}
						}
						for (int j = range.top + 1; j < range.top + range.height - 1; j++)
						{
							for (int k = range.left; k < range.left + range.width; k++)
							{
								IBorders borders = worksheet.GetOrCreateCell(j, k).Format.Borders;
								// Short-circuit OR: the bottom side runs only when the top side
								// did not ask to stop.
								if (op.Run(borders, BordersIndex.EdgeTop) || op.Run(borders, BordersIndex.EdgeBottom))
								{
									return;
								}
							}
						}
					}
				}

				/// <summary>
				/// Interior vertical lines are stored as the right side of the first column, the
				/// left side of the last column, and both sides of every middle column, mirroring
				/// InsideHorizontalExecutor.
				/// </summary>
				internal class InsideVerticalExecutor : BorderExecutor
				{
					public override void Execute(WorksheetRange range, RangeBorders.BorderOperation op)
					{
						Worksheet4 worksheet = range.Worksheet;
						for (int i = range.top; i < range.top + range.height; i++)
						{
							if (op.Run(worksheet.GetOrCreateCell(i, range.left).Format.Borders, BordersIndex.EdgeRight))
							{
								return;
							}
						}
						int lastColumn = range.left + range.width - 1;
						for (int i = range.top; i < range.top + range.height; i++)
						{
							if (op.Run(worksheet.GetOrCreateCell(i, lastColumn).Format.Borders, BordersIndex.EdgeLeft))
							{
								return;
							}
						}
						for (int j = range.top; j < range.top + range.height; j++)
						{
							for (int k = range.left + 1; k < range.left + range.width - 1; k++)
							{
								IBorders borders = worksheet.GetOrCreateCell(j, k).Format.Borders;
								if (op.Run(borders, BordersIndex.EdgeLeft) || op.Run(borders, BordersIndex.EdgeRight))
								{
									return;
								}
							}
						}
					}
				}

				/// <summary>
				/// A diagonal is a per-cell border, so the fixed diagonal index is applied to every
				/// cell in the rectangle.
				/// </summary>
				internal class DiagonalExecutor : BorderExecutor
				{
					protected BordersIndex index;

					public DiagonalExecutor(BordersIndex index)
					{
						this.index = index;
					}

					public override void Execute(WorksheetRange range, RangeBorders.BorderOperation op)
					{
						Worksheet4 worksheet = range.Worksheet;
						for (int i = range.top; i < range.top + range.height; i++)
						{
							for (int j = range.left; j < range.left + range.width; j++)
							{
								if (op.Run(worksheet.GetOrCreateCell(i, j).Format.Borders, this.index))
								{
									return;
								}
							}
						}
					}
				}
				#endregion
			}
			#endregion
		}
		#endregion
	}
}
