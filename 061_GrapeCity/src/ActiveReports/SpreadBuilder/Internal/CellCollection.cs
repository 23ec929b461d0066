/*
 * Holds one row's cells keyed by column in a sorted list, so enumeration and FirstColumn follow
 * ascending column order. Each Set method reuses the existing cell when its value type already
 * matches. Otherwise it puts a new cell of the right type in the same slot, and that cell inherits
 * the old cell's XF index; a column seen for the first time gets XF 15. A cached highest column
 * index lets LastColumn skip scanning the keys, and adding, removing and clearing keep that cache
 * current.
 */
using GrapeCity.SpreadBuilder;
using GrapeCity.SpreadBuilder.Cells;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	internal class CellCollection
	{
		private readonly SheetRow record;
		private readonly IDictionary<Int32, BiffCellBase> _cells = new SortedList<Int32, BiffCellBase>();
		/// <summary>
		/// Highest column key stored so far, or -1 when the collection is empty. With keys 2 and 7
		/// it holds 7, and after Remove(7) it becomes 2.
		/// </summary>
		private Int32 _lastIndexPile = -1;

		internal CellCollection(SheetRow row)
		{
			record = row;
		}

		internal Int32 Count
		{
			get { return _cells.Count; }
		}

		internal SheetRow Row
		{
			get { return record; }
		}

		/// <summary>
		/// A missing column returns null unless bCreateIfNotExists is set, in which case a blank
		/// cell is created and stored.
		/// </summary>
		internal BiffCellBase this[Int32 col, Boolean bCreateIfNotExists]
		{
			get
			{
				BiffCellBase record;
				if (!_cells.TryGetValue(col, out record))
				{
					if (!bCreateIfNotExists)
						return null;
					else
						return GetOrCreateBlank(col);
				}
				return record;
			}
		}

		private void AddInternal(Int32 col, BiffCellBase record)
		{
			_cells[col] = record;
			_lastIndexPile = Math.Max(_lastIndexPile, col);
		}

		internal BiffBlankCell GetOrCreateBlank(Int32 col)
		{
			BiffBlankCell result;
			BiffCellBase test;
			if (_cells.TryGetValue(col, out test))
			{
				if (CellValueTypes.Blank == test.CellValueType)
				{
					return (BiffBlankCell)test;
				}
				else
				{
					// A non-blank cell is replaced in the same slot by a blank one that keeps its
					// XF index. The key already exists, so the cached last column needs no update.
					result = new BiffBlankCell(this.Row, col, test.XFIndex);
					_cells[col] = result;
					return result;
				}
			}

			//otherwise this is new
			Int32 index = col;
			result = new BiffBlankCell(this.Row, index, 15);
			AddInternal(index, result);
			return result;
		}

		internal BiffNumberCell SetNumberCell(Int32 col, Double value)
		{
			BiffNumberCell result;
			BiffCellBase test;
			if (_cells.TryGetValue(col, out test))
			{
				if (CellValueTypes.Number == test.CellValueType)
				{
					result = (BiffNumberCell)test;
				}
				else
				{
					result = new BiffNumberCell(this.Row, col, test.XFIndex);
					_cells[col] = result;
				}
			}
			else
			{
				//otherwise this is new
				result = new BiffNumberCell(this.Row, col, 15);
				AddInternal(col, result);
			}
			result.ValueNumber = value;
			return result;
		}

		internal BiffLabelCell SetTextCell(Int32 col, String value)
		{
			BiffLabelCell result;
			BiffCellBase test;
			if (_cells.TryGetValue(col, out test))
			{
				if (CellValueTypes.SharedString == test.CellValueType)
				{
					result = (BiffLabelCell)test;
				}
				else
				{
					result = new BiffLabelCell(this.Row, col, test.XFIndex);
					_cells[col] = result;
				}
			}
			else
			{
				//otherwise this is new
				result = new BiffLabelCell(this.Row, col, 15);
				AddInternal(col, result);
			}
			result.ValueText = value;
			return result;
		}

		internal BiffBoolCell SetBoolCell(Int32 col, Boolean value)
		{
			BiffBoolCell result;
			BiffCellBase test;
			if (_cells.TryGetValue(col, out test))
			{
				if (CellValueTypes.Boolean == test.CellValueType)
				{
					result = (BiffBoolCell)test;
				}
				else
				{
					result = new BiffBoolCell(this.Row, col, test.XFIndex);
					_cells[col] = result;
				}
			}
			else
			{
				//otherwise this is new
				result = new BiffBoolCell(this.Row, col, 15);
				AddInternal(col, result);
			}
			result.ValueBool = value;
			return result;
		}

		internal BiffBoolErrCell SetErrorCell(Int32 col, BiffCellBoolErrValues value)
		{
			// True and False are members of the same enumeration as the error codes, so they are
			// refused here; booleans go through SetBoolCell.
			if (value == BiffCellBoolErrValues.False || value == BiffCellBoolErrValues.True)
				throw new ArgumentException("Cannot be a boolean value.");

			BiffBoolErrCell result;
			BiffCellBase test;
			if (_cells.TryGetValue(col, out test))
			{
				if (CellValueTypes.Error == test.CellValueType)
				{
					result = (BiffBoolErrCell)test;
				}
				else
				{
					result = new BiffBoolErrCell(this.Row, col, test.XFIndex);
					_cells[col] = result;
				}
			}
			else
			{
				//otherwise this is new
				result = new BiffBoolErrCell(this.Row, col, 15);
				AddInternal(col, result);
			}
			result.ValueError = value;
			return result;
		}

		internal Int32 FirstColumn()
		{
			if (this.Count == 0) return 0;
			return _cells[_cells.Keys.First()].Column;
		}

		internal Int32 LastColumn()
		{
			if (this.Count == 0) return 0;
			IDictionary<Int32, BiffCellBase> thiz = _cells;
			// A cache of -1 is refilled from the last sorted key. Otherwise the cached value is
			// used, which AddInternal and Remove keep equal to the largest key.
			Int32 index = (_lastIndexPile < 0) ? (_lastIndexPile = _cells.Keys.Last()) : _lastIndexPile;
			return thiz[index].Column;
		}

		public IEnumerator<BiffCellBase> GetEnumerator()
		{
			return _cells.Select(p => p.Value).GetEnumerator();
		}

		public void Clear()
		{
			_cells.Clear();
			_lastIndexPile = -1;
		}

		public void Remove(Int32 column)
		{
			_cells.Remove(column);
			// The cache is recomputed from the remaining keys because the removed column may have
			// been the largest; an emptied collection goes back to -1.
			_lastIndexPile = _cells.Count > 0 ? _cells.Keys.Last() : -1;
		}
	}
}
