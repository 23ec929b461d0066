using GrapeCity.SpreadBuilder;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	#region ColumnInfoCollection class

	/// <summary>
	/// In-memory storage for the COLINFO records of a sheet.
	/// </summary>
	internal class ColumnInfoCollection
	{
		/// <summary>
		/// Width conversion: a stored width of 960 becomes Math.Round(960 * 100 / 256) = 375 in
		/// DDColumn.Width.
		/// </summary>
		internal static readonly int EXCELTWIPSPERCHARACTERWIDTH = 100;
		internal static readonly ushort DEFAULT_EXCEL_COLUMN_WIDTH = 960;
		internal static readonly ushort EXCEL_VERTICAL_PLACEMENT_RATIO = 256;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ColumnInfoCollection()
		{
		}

		/// <summary>
		/// Initializes a <see cref="ColumnInfo"/> to the default values for a new column.
		/// </summary>
		/// <param name="colInfo">The info structure to fill; nothing happens if it is <c>null</c></param>
		public void FillDefault(ColumnInfo colInfo)
		{
			if (colInfo == null) return;
			colInfo.width = DEFAULT_EXCEL_COLUMN_WIDTH;
			// 15 is the default XF index, the same value used for rows and new cells.
			colInfo.xfIndex = 15;
		}

		public void SetColumnWidth(short colIndex, ushort val)
		{
			ColumnInfo ci = GetCreateColumn(colIndex);
			ci.width = val;
		}

		public ushort GetColumnWidth(short argColIndex)
		{
			int index = 0;
			bool bExists;
			index = GetColumn(argColIndex, out bExists);
			if (!bExists) return DEFAULT_EXCEL_COLUMN_WIDTH;
			return _columns[index].width;
		}

		public void SetColumnXF(short colIndex, ushort xfIndex)
		{
			ColumnInfo ci = GetCreateColumn(colIndex);
			ci.xfIndex = xfIndex;
		}
		public ushort GetColumnXF(short iCol)
		{
			int i = 0;
			bool bExists;
			i = GetColumn(iCol, out bExists);
			if (!bExists) return 15; //default XF index
			return _columns[i].xfIndex;
		}

		/// <summary>
		/// The list is kept sorted by firstColumn. The method returns either the position of a
		/// match or the position where the column should be inserted, for example Count when every
		/// existing column is smaller.
		/// </summary>
		public int GetColumn(short col, out bool bExists)
		{
			int cIndex = _columns.Count;
			int i = 0;
			ColumnInfo ci = null;
			for (i = 0; i < cIndex; i++)
			{
				ci = _columns[i];
				if (ci.firstColumn >= col)
				{
					break;
				}
			}
			if (ci != null && ci.firstColumn == col)
			{
				bExists = true;
			}
			else
			{
				bExists = false;
			}
			return i;
		}

		public ColumnInfo GetCreateColumn(short col)
		{
			bool bExists;
			int index = GetColumn(col, out bExists);
			if (!bExists)
			{
				ColumnInfo result = new ColumnInfo();
				if (result == null) return null;
				FillDefault(result);
				result.firstColumn = col;
				result.lastColumn = col;
				// Inserting at the position GetColumn returned keeps _columns sorted by
				// firstColumn.
				_columns.Insert(index, result);
				return result;
			}
			return this._columns[index];
		}

		/// <summary>
		/// Stores the column information in a more compact form.
		/// </summary>
		/// <param name="pDest">The output collection of columns to fill with the compacted information.</param>
		public void Compact(ICollection<ColumnInfo> pDest)
		{
			// Go through and collapse adjacent columns with the same base settings.
			int cIndex = 0;

			// Don't do anything if there aren't any columns
			if (_columns.Count == 0)
				return;

			cIndex = _columns.Count;

			ColumnInfo currentColInfo;
			int i;
			ColumnInfo ci = null;
			currentColInfo = new ColumnInfo();
			ci = _columns[0];
			currentColInfo.Bit12Flag = ci.Bit12Flag;
			currentColInfo.Hidden = ci.Hidden;
			currentColInfo.firstColumn = ci.firstColumn;
			currentColInfo.lastColumn = ci.lastColumn;
			currentColInfo.OutlineLevel = ci.OutlineLevel;
			currentColInfo.Reserved1 = ci.Reserved1;
			currentColInfo.Collapsed = ci.Collapsed;
			currentColInfo.ReservedHigh = ci.ReservedHigh;
			currentColInfo.width = ci.width;
			currentColInfo.xfIndex = ci.xfIndex;

			// Runs are grouped in a single pass that depends on the sorted order. An entry whose
			// settings differ closes the current run and starts a new one.
			for (i = 1; i < cIndex; i++)
			{
				ci = _columns[i];
				if (ci.lastColumn == (ci.firstColumn + -1) &&
					ci.Bit12Flag == currentColInfo.Bit12Flag &&
					ci.Hidden == currentColInfo.Hidden &&
					ci.OutlineLevel == currentColInfo.OutlineLevel &&
					ci.width == currentColInfo.width &&
					ci.xfIndex == currentColInfo.xfIndex)
				{

					currentColInfo.lastColumn++;
				}
				else
				{
					/*
					* Add us to the sheet,start our own
					*/
					pDest.Add(currentColInfo);

					currentColInfo = new ColumnInfo();
					currentColInfo.Bit12Flag = ci.Bit12Flag;
					currentColInfo.Hidden = ci.Hidden;
					currentColInfo.firstColumn = ci.firstColumn;
					currentColInfo.lastColumn = ci.lastColumn;
					currentColInfo.OutlineLevel = ci.OutlineLevel;
					currentColInfo.Reserved1 = ci.Reserved1;
					currentColInfo.Collapsed = ci.Collapsed;
					currentColInfo.ReservedHigh = ci.ReservedHigh;
					currentColInfo.width = ci.width;
					currentColInfo.xfIndex = ci.xfIndex;
				}
			}
			pDest.Add(currentColInfo);
		}

		public void CleanupFormats(ICollection<ColumnInfo> pArray)
		{
			// A null argument clears this collection's own columns; otherwise only the given
			// collection is cleared.
			if (pArray == null)
			{
				_columns.Clear();
			}
			else
			{
				pArray.Clear();
			}
		}

		public int GetNumberofColumns()
		{
			return _columns.Count;
		}

		private List<ColumnInfo> _columns = new List<ColumnInfo>();
	}
	#endregion ColumnInfoCollection class
}
