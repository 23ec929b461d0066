/*
 * Presents a base row source in an order defined by template sort tags, computed once in the
 * constructor. The constructor turns each non-empty tag into a SortColumn in the slot for its
 * column index; SortRows groups sorted columns by Level and then by SortLevel through
 * CollectSortLevels and sorts an index array with SortedRowComparer. The indexer maps through that
 * array, while values, row count and enumeration come from the base source in its own order.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class SortedDataSource : RowBasedSource
	{
		class NullComparer : IComparer
		{
			public NullComparer(int sortOrder, bool sortAsc)
			{
			}

			public int Compare(object x, object y)
			{
				return 0;
			}
		}

		class SortedRowComparer : IComparer
		{
			private SortedList[] sortLevels;
			private RowBasedSource rowSource;

			public SortedRowComparer( RowBasedSource source, SortedList[] sortInfo)
			{
				sortLevels = sortInfo;
				rowSource = source;
			}
			#region IComparer Members

			/// <summary>
			/// Levels are checked from 0 upward, null levels skipped; within a level the SortedList
			/// yields columns by ascending SortLevel key, and the first differing column decides.
			/// </summary>
			public int Compare(object x, object y)
			{
				int rowIndex1 = (int)x;
				int rowIndex2 = (int)y;
				object row1 = rowSource [rowIndex1];
				object row2 = rowSource[rowIndex2];
				for (int i = 0; i < sortLevels.Length; ++i)
				{
					if (sortLevels[i] == null)
						continue;

					foreach (DictionaryEntry de in sortLevels[i])
					{

						int colIndex = ((SortedDataSource.SortColumn )de.Value).ColumnIndex;
						bool sortAsc = ((SortedDataSource.SortColumn )de.Value).SortAscending;

						int result = Comparer.Default.Compare( rowSource.GetValue( row1 , colIndex), rowSource.GetValue( row2 , colIndex));
						// Example: ascending with result -5 gives -1; descending with result -5
						// fails the first test and gives 1, and descending with result 5 gives -1.
						if ((result < 0) == sortAsc && result != 0) return -1;
						if (result != 0) return 1;

					}
				}
				return 0;
			}

			#endregion
		}

		private RowBasedSource baseSource;
		private int[] rowOrder;
		/// <summary>
		/// Nine grouping levels, so each SortColumn.Level, taken from columnLevels, must lie in 0
		/// to 8.
		/// </summary>
		private SortedList[] sortLevels = new SortedList[9];
		public SortedDataSource.SortColumn[] SortColumns;

		/// <summary>
		/// Every item of templateStrings must be a SortTemplateTag or the foreach cast throws.
		/// Columns with no tag keep a null slot in SortColumns, which CollectSortLevels skips;
		/// columnLevels is indexed by column index.
		/// </summary>
		public SortedDataSource(RowBasedSource ds, int[] columnLevels, ArrayList templateStrings) : base(ds.Name)
		{
			baseSource = ds;
			rowOrder = new int[ds.RowCount];
			columnTypeArray = ds.ColumnTypes;
			columnNameList = ds.ColumnNames;
			SortColumns = new SortedDataSource.SortColumn [ columnNameList.Count];
			Index = ds.Index;
			foreach (SortTemplateTag tag in templateStrings)
			{
				if (tag.EmptyTag )
					continue;
				if (tag.IsSorted)
				{
					SortColumns [ tag.ColumnNameIndex] = new SortedDataSource.SortColumn (tag.SortLevel, columnLevels[tag.ColumnNameIndex], tag.ColumnNameIndex, tag.SortAscending,true);
				}
				else
				{
					SortColumns [ tag.ColumnNameIndex] = SortedDataSource.SortColumn.Unsorted;
				}
			}
			SortRows();
		}
		
		public override object GetValue(object row, int columnIndex)
		{
			return baseSource.GetValue(row,columnIndex);
		}
		
		public override object this[int rowIndex]
		{
			get { return baseSource[rowOrder[rowIndex]];}
		}
		
		public override int RowCount
		{
			get { return baseSource.RowCount;}
		}

		/// <summary>
		/// rowOrder holds base row indexes, which is why the comparer is built over baseSource
		/// rather than over this source.
		/// </summary>
		private void SortRows()
		{
			CollectSortLevels();
			for (int i = 0; i < rowOrder.Length; ++i)
			{
				rowOrder[i] = i;
			}
			var comparer = new SortedDataSource.SortedRowComparer(baseSource, sortLevels);
			Array.Sort(rowOrder, comparer);
		}

		public override IEnumerator GetEnumerator()
		{
			return baseSource.GetEnumerator();
		}

		/// <summary>
		/// When two sorted columns share both Level and SortLevel, only the first in SortColumns
		/// order is kept.
		/// </summary>
		private void CollectSortLevels()
		{
			foreach (var colOrder in SortColumns)
			{
				if (colOrder != null && colOrder.IsSorted)
				{
					if (sortLevels[colOrder.Level] == null)
					{
						sortLevels[colOrder.Level] = new SortedList();
					}
					if (sortLevels[colOrder.Level].Contains(colOrder.SortLevel) == false)
					{
						sortLevels[colOrder.Level].Add(colOrder.SortLevel,colOrder);
					}
				}
			}
		}

		/// <summary>
		/// Immutable description of one column's sort: its group Level, its priority SortLevel
		/// within that group, the column read and the direction.
		/// </summary>
		internal class SortColumn
		{
			private int sortLevel;
			private int level;
			private int columnIndex;
			private bool sortAscending;
			private bool isSorted;

			public SortColumn(int sortLevel, int level, int columnIndex, bool sortAscending,bool isSorted)
			{
				this.sortLevel = sortLevel;
				this.level = level;
				this.sortAscending = sortAscending;
				this.isSorted = isSorted;
				this.columnIndex = columnIndex;
			}

			public int ColumnIndex
			{
				get { return columnIndex;}
			}

			public int Level
			{
				get { return level;}
			}

			public int SortLevel
			{
				get { return sortLevel;}
			}

			public bool SortAscending
			{
				get { return sortAscending;}
			}

			public bool IsSorted
			{
				get { return isSorted;}
			}

			/// <summary>
			/// Returns a new instance on every read, with IsSorted false so CollectSortLevels
			/// ignores it.
			/// </summary>
			public static SortedDataSource.SortColumn Unsorted
			{
				get { return new SortedDataSource.SortColumn(0,0,0,true,false);}
			}
		}
	}
}
