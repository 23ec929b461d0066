/*
 * Wraps a row source with a permutation of row indexes that Sort reorders by chosen columns and
 * Lookup binary-searches for a key. Names, types, related columns and index are copied from the
 * base at construction, values and row count read through to it, and the indexer maps a sorted
 * position through rowOrder to a base row. Lookup is meaningful only once Sort has ordered
 * rowOrder by the columns saved in sortedBy.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class SortableDataSource : RowBasedSource
	{
		/// <summary>Row comparer for lookup when given a SortOrder</summary>
		class KeyLookupComparer : IComparer
		{
			private readonly SortableDataSource source;
			private readonly int[] sortBy;

			public KeyLookupComparer(int[] sortBy, SortableDataSource source)
			{
				this.source = source;
				this.sortBy = sortBy;
			}

			/// <summary>
			/// x is a base row index taken from rowOrder and y is the key array; only as many sort
			/// columns as there are key values are compared, so a key may cover a leading subset of
			/// the sort columns.
			/// </summary>
			public int Compare(object x, object y)
			{
				int rowIndex = (int)x;
				object[] columnValues = (object[])y;
				object row = source.baseSource[rowIndex];
				for (int i = 0; i < columnValues.Length; i++)
				{
					bool sortAsc = true;
					int columnIndex = sortBy[i];
					// A negative index flags a descending column; its complement is the column read
					// by GetValue.
					if (columnIndex < 0)
					{
						sortAsc = false;
						columnIndex = ~columnIndex;
					}
					object a = source.GetValue(row, columnIndex);
					object b = columnValues[i];
					int result = Comparer.Default.Compare(a, b) * (sortAsc ? 1 : -1);
					if (result != 0)
					{
						return result;
					}
				}

				return 0;
			}
		}

		class RowSortComparer : IComparer
		{
			private readonly SortableDataSource source;
			private int[] sortBy;

			public RowSortComparer(int[] sortBy, SortableDataSource source)
			{
				this.source = source;
				this.sortBy = sortBy;
			}

			/// <summary>
			/// Compares two base row indexes column by column in sortBy order; the first non-zero
			/// result decides, and Comparer.Default orders null before any non-null value.
			/// </summary>
			public int Compare(object x, object y)
			{
				int rowIndex1 = (int)x;
				int rowIndex2 = (int)y;
				object row1 = source.baseSource[rowIndex1];
				object row2 = source.baseSource[rowIndex2];
				for (int i = 0; i < sortBy.Length; i++)
				{
					bool sortAsc = true;
					int columnIndex = sortBy[i];
					// Example: an entry of -3 is ~2, meaning column 2 sorted descending.
					if (columnIndex < 0)
					{
						sortAsc = false;
						columnIndex = ~columnIndex;
					}

					object value = source.GetValue(row1, columnIndex);
					object value2 = source.GetValue(row2, columnIndex);
					int result = Comparer.Default.Compare(value, value2) * (sortAsc ? 1 : -1);
					if (result != 0)
					{
						return result;
					}
				}

				return 0;
			}
		}

		private readonly RowBasedSource baseSource;
		private int[] rowOrder;
		/// <summary>
		/// Column indexes last used by Sort, negative entries being complements of descending
		/// columns; SortedBy exposes this live list.
		/// </summary>
		private ArrayList sortedBy = new ArrayList();
		public ArrayList SortedBy
		{
			get { return sortedBy;}
		}

		/// <summary>
		/// rowOrder starts as the identity permutation, so before any Sort the indexer returns rows
		/// in base order.
		/// </summary>
		public SortableDataSource(RowBasedSource baseSource): base(baseSource.Name)
		{
			this.baseSource = baseSource;
			rowOrder = new int[baseSource.RowCount];
			columnTypeArray = baseSource.ColumnTypes;
			columnNameList = baseSource.ColumnNames;
			RelatedColumns = baseSource.RelatedColumns;
			Index = baseSource.Index;
			for (int i = 0; i < rowOrder.Length; ++i)
			{
				rowOrder[i] = i;
			}
		}

		public override object GetValue(object row, int columnIndex)
		{
			return baseSource.GetValue(row, columnIndex);
		}

		public override object this[int rowIndex]
		{
			get { return baseSource[rowOrder[rowIndex]]; }
		}

		public override int RowCount
		{
			get { return baseSource.RowCount; }
		}

		/// <summary>
		/// The list is cloned so later changes to the caller's list don't alter the order used by
		/// Lookup; its items must be boxed ints or ToArray(typeof(int)) throws. Array.Sort is not
		/// stable, so rows that compare equal may change relative order.
		/// </summary>
		public void Sort(ArrayList columnIndices)
		{
			sortedBy = (ArrayList)columnIndices.Clone();
			IComparer comparer = new SortableDataSource.RowSortComparer((int[])sortedBy.ToArray(typeof(int)), this);
			Array.Sort(rowOrder, 0, rowOrder.Length, comparer);	
		}

		/// <summary>
		/// Enumerates in the base source's own order; only the indexer reflects the sort.
		/// </summary>
		public override IEnumerator GetEnumerator()
		{
			return baseSource.GetEnumerator();
		}

		/// <summary>
		/// Returns the sorted position of the first row equal to the key, or the insertion point
		/// when none matches. Example: if positions 2, 3 and 4 match and the search lands on 3, the
		/// loop steps to 1, stops there, and 2 is returned.
		/// </summary>
		public int Lookup(object[] columnValues)
		{
			IComparer comparer = new SortableDataSource.KeyLookupComparer((int[])sortedBy.ToArray(typeof(int)), this);
			int num = Array.BinarySearch(rowOrder, columnValues, comparer);
			if (num >= 0)
			{
				while (num >= 0 && comparer.Compare(rowOrder[num], columnValues) == 0
					) num--;
				num++;
			}
			else
			{
				num = ~num;
			}

			return num;
		}

	}
}
