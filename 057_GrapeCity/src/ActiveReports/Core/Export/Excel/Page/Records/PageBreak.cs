/*
 * Adjusts cell ranges when a block of rows or columns shifts, and provides thin wrapper views over
 * workbook records: vertical page breaks, defined names and workbook windows. RangeShifter splits
 * a range around a changed block into up to four rectangles, clamps each with Trunc and keeps only
 * those that pass IsValid. The Up and Left variants move the cells past the block back by its
 * size, and Down and Right push them away by its size. The wrapper classes keep references to the
 * workbook's own lists and records, and every indexer or enumerator step builds a new wrapper
 * around the stored record. Sheet-scoped names are a filtered view over the workbook's name list,
 * and adding one stores it there with the sheet name and "!" prefixed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Every method treats a CellRange4 as Cell1 at the top-left and Cell2 at the bottom-right,
	/// both inclusive, so a block from row 3 to row 4 has height 2.
	/// </summary>
	internal class RangeShifter
	{
        /// <summary>
        /// Clamps each side of subContainer into parent on its own and never swaps corners. A range
        /// lying wholly outside parent therefore ends up inverted: parent rows 0..9 with sub rows
        /// 12..15 becomes rows 12..9, which IsValid then rejects.
        /// </summary>
        public static void Trunc(CellRange4 parent, ref CellRange4 subContainer)
        {
            if (subContainer.Cell1.Row.Index < parent.Cell1.Row.Index)
                subContainer.Cell1.Row.Index = parent.Cell1.Row.Index;
            if (subContainer.Cell2.Row.Index > parent.Cell2.Row.Index)
                subContainer.Cell2.Row.Index = parent.Cell2.Row.Index;
            if (subContainer.Cell1.Col.Index < parent.Cell1.Col.Index)
                subContainer.Cell1.Col.Index = parent.Cell1.Col.Index;
            if (subContainer.Cell2.Col.Index > parent.Cell2.Col.Index)
                subContainer.Cell2.Col.Index = parent.Cell2.Col.Index;
        }
        /// <summary>
        /// A range whose corners are equal on an axis (a single row or column) counts as valid;
        /// only inverted ranges are rejected.
        /// </summary>
        public static bool IsValid(CellRange4 cr)
        {
            if (cr.Cell1.Row.Index > cr.Cell2.Row.Index) 
                return false;
            if (cr.Cell1.Col.Index > cr.Cell2.Col.Index) 
                return false;
            return true;
        }
        /// <summary>
        /// Splits location around the block in changes and moves the part under the block up by the
        /// block's height. Example: location rows 0..9, cols 0..4, and changes rows 3..4, cols 0..4
        /// give shift 2, the band above as rows 0..2 and the cells below as rows 5..9 moved to
        /// 3..7. Left and right parts are inverted and dropped, and the rows of the block itself
        /// end up in no part.
        /// </summary>
        public static ArrayList UpdateLocationUp(CellRange4 changes, CellRange4 location)
        {
            var Res = new ArrayList();

            // The block is entirely left of, right of or below location, so location is returned
            // unchanged as the only element. A block above location is not excluded here.
            if ((changes.Cell2.Col.Index < location.Cell1.Col.Index) || (changes.Cell1.Col.Index > location.Cell2.Col.Index) || (changes.Cell1.Row.Index > location.Cell2.Row.Index))
            {
                Res.Add(location);
                return Res;
            }


            CellRange4 Part1;
            // Full-width band of location above the block's first row.
            CellRange4 Part2 = new CellRange4(new CellRange4.Cell(location.Cell1.Col.Index, location.Cell1.Row.Index), new CellRange4.Cell(location.Cell2.Col.Index, changes.Cell1.Row.Index - 1));
            // Columns of location to the left of the block, from the block's first row down to
            // location's bottom.
            Part1 = new CellRange4(new CellRange4.Cell(location.Cell1.Col.Index, changes.Cell1.Row.Index), new CellRange4.Cell(changes.Cell1.Col.Index - 1, location.Cell2.Row.Index));
            // Columns of location to the right of the block, from the block's first row down.
            CellRange4 Part3 = new CellRange4(new CellRange4.Cell(changes.Cell2.Col.Index + 1, changes.Cell1.Row.Index), new CellRange4.Cell(location.Cell2.Col.Index, location.Cell2.Row.Index));
            // Height of the block, e.g. rows 3..4 give 2.
            int shift = (changes.Cell2.Row.Index + 1) - changes.Cell1.Row.Index;
            // Cells under the block within its columns; these are the only cells that move.
            CellRange4 Part4 = new CellRange4(new CellRange4.Cell(changes.Cell1.Col.Index, changes.Cell2.Row.Index + 1), new CellRange4.Cell(changes.Cell2.Col.Index, location.Cell2.Row.Index));

            // Clamping happens before the shift, so each part is cut to location first and a part
            // that falls outside becomes inverted.
            Trunc(location, ref Part2);
            Trunc(location, ref Part1);
            Trunc(location, ref Part3);
            Trunc(location, ref Part4);

            // Moves the piece under the block up so its top lands on the block's first row.
            Part4.Cell1.Row.Index -= shift;
            Part4.Cell2.Row.Index -= shift;


            // Only valid parts are added, in the order above, shifted, left, right. The list is
            // empty when the block covers all of location.
            if (IsValid(Part2)) 
                Res.Add(Part2);            
            if (IsValid(Part4)) 
                Res.Add(Part4);
            if (IsValid(Part1))
                Res.Add(Part1);
            if (IsValid(Part3))
                Res.Add(Part3);
            return Res;
        }
        /// <summary>
        /// Same split as UpdateLocationUp, except that the moving part starts at the block's own
        /// first row and moves down. Example: location rows 0..9, cols 0..4, and changes rows 3..4,
        /// cols 0..4 give rows 0..2 unchanged and rows 3..9 moved to 5..11. The result can reach
        /// below location because the shift follows the clamp.
        /// </summary>
        public static ArrayList UpdateLocationDown(CellRange4 changes, CellRange4 location)
        {
            var Res = new ArrayList();

            // Same test as UpdateLocationUp: a block wholly left, right or below leaves location
            // unchanged.
            if ((changes.Cell2.Col.Index < location.Cell1.Col.Index) || (changes.Cell1.Col.Index > location.Cell2.Col.Index) || (changes.Cell1.Row.Index > location.Cell2.Row.Index))
            {
                Res.Add(location);
                return Res;
            }

            CellRange4 Part1;
            CellRange4 Part2 = new CellRange4(new CellRange4.Cell(location.Cell1.Col.Index, location.Cell1.Row.Index), new CellRange4.Cell(location.Cell2.Col.Index, changes.Cell1.Row.Index - 1));
            Part1 = new CellRange4(new CellRange4.Cell(location.Cell1.Col.Index, changes.Cell1.Row.Index), new CellRange4.Cell(changes.Cell1.Col.Index - 1, location.Cell2.Row.Index));
            CellRange4 Part3 = new CellRange4(new CellRange4.Cell(changes.Cell2.Col.Index + 1, changes.Cell1.Row.Index), new CellRange4.Cell(location.Cell2.Col.Index, location.Cell2.Row.Index));
            int shift = (changes.Cell2.Row.Index + 1) - changes.Cell1.Row.Index;
            // Starts at the block's first row rather than below it, so the block's rows and
            // everything under them move.
            CellRange4 Part4 = new CellRange4(new CellRange4.Cell(changes.Cell1.Col.Index, changes.Cell1.Row.Index), new CellRange4.Cell(changes.Cell2.Col.Index, location.Cell2.Row.Index));

            Trunc(location, ref Part2);
            Trunc(location, ref Part1);
            Trunc(location, ref Part3);
            Trunc(location, ref Part4);

            // Applied after Trunc, so the moved part is not clamped again.
            Part4.Cell1.Row.Index += shift;
            Part4.Cell2.Row.Index += shift;

            if (IsValid(Part2))
                Res.Add(Part2);
            if (IsValid(Part4))
                Res.Add(Part4);
            if (IsValid(Part1))
                Res.Add(Part1);
            if (IsValid(Part3))
                Res.Add(Part3);
            return Res;

        }
        /// <summary>
        /// Column form of the split: a full-height strip left of the block, bands above and below
        /// the block from its first column to location's right edge, and the cells right of the
        /// block in its rows moved left by its width. Example: location cols 0..9, rows 0..4, and
        /// changes cols 2..3, rows 0..4 give cols 0..1 unchanged and cols 4..9 moved to 2..7.
        /// </summary>
        public static ArrayList UpdateLocationLeft(CellRange4 changes, CellRange4 location)
         {
             var Res = new ArrayList();
             
             // Rows and columns swap roles from the vertical test: the block is entirely above,
             // below or right of location.
             if ((changes.Cell2.Row.Index < location.Cell1.Row.Index) || (changes.Cell1.Row.Index > location.Cell2.Row.Index) || (changes.Cell1.Col.Index > location.Cell2.Col.Index))
             {
                 Res.Add(location);
                 return Res;
             }
 
            CellRange4 Part1 = new CellRange4(new CellRange4.Cell(location.Cell1.Col.Index, location.Cell1.Row.Index), new CellRange4.Cell(changes.Cell1.Col.Index - 1, location.Cell2.Row.Index));
            CellRange4 Part2 = new CellRange4(new CellRange4.Cell(changes.Cell1.Col.Index, location.Cell1.Row.Index), new CellRange4.Cell(location.Cell2.Col.Index, changes.Cell1.Row.Index - 1));
            CellRange4 Part3 = new CellRange4(new CellRange4.Cell(changes.Cell1.Col.Index, changes.Cell2.Row.Index + 1), new CellRange4.Cell(location.Cell2.Col.Index, location.Cell2.Row.Index));
            CellRange4 Part4;
            // Width of the block, e.g. columns 2..3 give 2.
            int shift = (changes.Cell2.Col.Index + 1) - changes.Cell1.Col.Index;
            Part4 = new CellRange4(new CellRange4.Cell(changes.Cell2.Col.Index + 1, changes.Cell1.Row.Index), new CellRange4.Cell(location.Cell2.Col.Index, changes.Cell2.Row.Index));

             RangeShifter.Trunc(location, ref Part2);
             RangeShifter.Trunc(location, ref Part1);
             RangeShifter.Trunc(location, ref Part4);
             RangeShifter.Trunc(location, ref Part3);
             // Moves the piece right of the block left so it starts at the block's first column.
             Part4.Cell1.Col.Index -= shift;
             Part4.Cell2.Col.Index -= shift;

             // Valid parts are added in the order above, below, left, shifted.
             if (RangeShifter.IsValid(Part2))
                Res.Add(Part2);
             if (RangeShifter.IsValid(Part3))
                Res.Add(Part3);
             if (RangeShifter.IsValid(Part1))
                Res.Add(Part1);
             if (RangeShifter.IsValid(Part4))
                 Res.Add(Part4);
             return Res;
        }
        /// <summary>
        /// Like UpdateLocationLeft, except that the moving part starts at the block's first column
        /// and moves right. With the same example, cols 2..9 become 4..11, which can reach past
        /// location's right edge.
        /// </summary>
        public static ArrayList UpdateLocationRight(CellRange4 changes, CellRange4 location)
        {
            var Res = new ArrayList();

            if ((changes.Cell2.Row.Index < location.Cell1.Row.Index) || (changes.Cell1.Row.Index > location.Cell2.Row.Index) || (changes.Cell1.Col.Index > location.Cell2.Col.Index))
            {
                Res.Add(location);
                return Res;
            }

            CellRange4 Part1 = new CellRange4(new CellRange4.Cell(location.Cell1.Col.Index, location.Cell1.Row.Index), new CellRange4.Cell(changes.Cell1.Col.Index - 1, location.Cell2.Row.Index));
            CellRange4 Part2 = new CellRange4(new CellRange4.Cell(changes.Cell1.Col.Index, location.Cell1.Row.Index), new CellRange4.Cell(location.Cell2.Col.Index, changes.Cell1.Row.Index - 1));
            CellRange4 Part3 = new CellRange4(new CellRange4.Cell(changes.Cell1.Col.Index, changes.Cell2.Row.Index + 1), new CellRange4.Cell(location.Cell2.Col.Index, location.Cell2.Row.Index));
            CellRange4 Part4;
            int shift = (changes.Cell2.Col.Index + 1) - changes.Cell1.Col.Index;
            // Starts at the block's own first column, so the block's columns move together with
            // everything to their right.
            Part4 = new CellRange4(new CellRange4.Cell(changes.Cell1.Col.Index, changes.Cell1.Row.Index), new CellRange4.Cell(location.Cell2.Col.Index, changes.Cell2.Row.Index));

            RangeShifter.Trunc(location, ref Part2);
            RangeShifter.Trunc(location, ref Part1);
            RangeShifter.Trunc(location, ref Part4);
            RangeShifter.Trunc(location, ref Part3);

            Part4.Cell1.Col.Index += shift;
            Part4.Cell2.Col.Index += shift;

            if (IsValid(Part2))
                Res.Add(Part2);
            if (IsValid(Part3))
                Res.Add(Part3);
            if (IsValid(Part1))
                Res.Add(Part1);
            if (IsValid(Part4))
                Res.Add(Part4);
            return Res;
        }
	}
	
	/// <summary>
	/// Wraps one ColumnSpan record. It holds the owning collection so Delete can reach it, and the
	/// sheet that Location is built against.
	/// </summary>
	internal class VerticalPageBreak
	{
		private Worksheet4 _Worksheet;
		public ColumnSpan impl;
		private VerticalPageBreakCollection _VPageBreaks;
		
		public VerticalPageBreak(ColumnSpan impl, VerticalPageBreakCollection owner, Worksheet4 ws)
		{
			this.impl = impl;
			_VPageBreaks = owner;
			_Worksheet = ws;
		}

		
		/// <summary>
		/// Every break reports the full extent.
		/// </summary>
		public PageBreakExtent Extent
		{
			get
			{
				return PageBreakExtent.Full;
			}
		}
		
		/// <summary>
		/// Spans the record's rows in its single column. The setter copies only the column and
		/// keeps the rows.
		/// </summary>
		public Range Location
		{
			get
			{
				return Range.GetRange(_Worksheet, impl.FirstRow, impl.Column, impl.LastRow, impl.Column);
			}
			set
			{
				impl.Column = value.Column;
			}
		}
		
		/// <summary>
		/// Reads always report a manual break. Assigning default(PageBreak) deletes the break, and
		/// any other value is ignored.
		/// </summary>
		public PageBreak Type
		{
			get
			{
				return PageBreak.Manual;
			}
			set
			{
				if (value == default(PageBreak))
					Delete();
			}
		}
		
		/// <summary>
		/// The owner removes the record only from the sheet this wrapper is bound to.
		/// </summary>
		public void Delete()
		{
			_VPageBreaks.Remove(this);
		}
	}
	
    /// <summary>
    /// Treats the page-break lists of every Worksheet4 in the sheet list as one flat sequence in
    /// sheet order. Entries of other Worksheet3 types are skipped throughout.
    /// </summary>
    internal class VerticalPageBreakCollection : IEnumerable
	{
		private IList<Worksheet3> _Sheets;
		public VerticalPageBreakCollection(IList<Worksheet3> sheets)
		{
			_Sheets = sheets;
		}

		/// <summary>
		/// Only the sheet matching the wrapper's Location.Worksheet loses the record, even though
		/// Add puts the same span into every sheet.
		/// </summary>
		public void Remove(VerticalPageBreak vPageBreak)
		{
			foreach (Worksheet3 wb in _Sheets) {
				if (wb is Worksheet4) {
					Worksheet4 ws = (Worksheet4)wb;
					if (ws.VPageBreaks.Contains(vPageBreak.impl) && vPageBreak.Location.Worksheet == ws) {
						ws.VPageBreaks.Remove(vPageBreak.impl);
					}
				}
			}
		}

		/// <summary>
		/// Sums the break counts of all Worksheet4 sheets.
		/// </summary>
		public int Count
		{
			get
			{
				int r = 0;
				foreach (Worksheet3 wb in _Sheets) {
					if (wb is Worksheet4) {
						Worksheet4 ws = (Worksheet4)wb;
						r += ws.VPageBreaks.Count;
					}
				}
				return r;
			}
		}

		/// <summary>
		/// Walks the sheets and subtracts each sheet's count until the index falls inside one.
		/// Example: sheet A has 2 breaks and sheet B has 3; index 3 skips A, becomes 1 and returns
		/// B's second break. An index at or above Count throws ArgumentOutOfRangeException.
		/// </summary>
		public VerticalPageBreak this[int index] 
		{
			get
			{
				foreach (Worksheet3 wb in _Sheets) {
					if (wb is Worksheet4) {
						Worksheet4 ws = (Worksheet4)wb;
						if (ws.VPageBreaks.Count > index)
							return new VerticalPageBreak((ColumnSpan)ws.VPageBreaks[index], this, ws);
						index -= ws.VPageBreaks.Count;
					}
				}
				throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("NotFound"), "HPageBreak", index));
			}

		}
		
		/// <summary>
		/// Adds one ColumnSpan instance to every Worksheet4 and returns a wrapper bound to the
		/// first one. It throws when the list has no Worksheet4.
		/// </summary>
		public VerticalPageBreak Add(Range location)
		{
			Worksheet4 firstSheet = null;
			// The span is built from location.Column.
			ColumnSpan item = new ColumnSpan(location.Column);
			foreach (Worksheet3 wb in _Sheets) {
				if (wb is Worksheet4) {
					Worksheet4 ws = (Worksheet4)wb;
					if (firstSheet == null) firstSheet = ws;
					ws.VPageBreaks.Add(item);
				}
			}
			if (firstSheet != null)
			{
				return new VerticalPageBreak(item, this, firstSheet);
			}
			throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("NotFound"), "Sheet", location.Worksheet.Name));
        }
		
		public IEnumerator GetEnumerator()
		{
			return new Enumerator(this);
		}
		
		/// <summary>
		/// Two-level walk over the sheets and then each sheet's breaks. _calledOnce marks that no
		/// inner enumerator belongs to the current position yet.
		/// </summary>
		private sealed class Enumerator : IEnumerator
		{
			IEnumerator _pSheetsEnumerator;
			IEnumerator _pVPageBreakEnumerator;
			VerticalPageBreakCollection _vpbs;
			bool _calledOnce = true;
			
			public Enumerator(VerticalPageBreakCollection breaks)
			{
				_vpbs = breaks;
                this.Reset();
			}
			
			/// <summary>
			/// Continues in the current sheet's breaks first. When these run out, it moves to the
			/// next Worksheet4 that has at least one break, so sheets without breaks are never
			/// reported.
			/// </summary>
			public bool MoveNext()
			{
				if (!_calledOnce && _pVPageBreakEnumerator != null && _pVPageBreakEnumerator.MoveNext())
					return true;
				_calledOnce = false;
				while (_pSheetsEnumerator.MoveNext()) {
					
					if (_pSheetsEnumerator.Current is Worksheet4)
					{
						Worksheet4 ws = (Worksheet4)_pSheetsEnumerator.Current;
						_pVPageBreakEnumerator = ws.VPageBreaks.GetEnumerator();
						if (_pVPageBreakEnumerator.MoveNext())
							return true;
					}
				}
				return false;
			}
			
			/// <summary>
			/// Restarts from the first sheet. Setting _calledOnce makes the next MoveNext ignore
			/// any inner enumerator left from an earlier pass.
			/// </summary>
			public void Reset()
			{
				_pSheetsEnumerator = _vpbs._Sheets.GetEnumerator();
				_calledOnce = true;
			}
			
			/// <summary>
			/// Builds a new wrapper on every read, bound to the sheet the walk is on; it is
			/// meaningful only after MoveNext returned true.
			/// </summary>
			public object Current
			{
				get
				{
					return new VerticalPageBreak(((ColumnSpan)_pVPageBreakEnumerator.Current), _vpbs, (Worksheet4)_pSheetsEnumerator.Current);
				}
			}
		}
	}

	/// <summary>
	/// Defined names backed by the workbook's SortedList keyed by TheName. Positions follow the
	/// sorted key order, and every read wraps the stored DefinedName3 in a new DefinedName2.
	/// </summary>
	internal class WorkbookNames2 : DefinedNameCollection
	{
        public WorkbookNames2(Workbook3 wb) : base(wb) { names = wb.Names; }

        private SortedList names ;

        public override int Count
		{
			get
			{
				return names.Count;
			}
		}

        /// <summary>
        /// The index is a position in sorted key order, not in insertion order.
        /// </summary>
        public override DefinedName2 this[int index]
        {
            get { return new DefinedName2((DefinedName3)names.GetByIndex(index),names,Workbook); }
        }

        /// <summary>
        /// Uses the same lookup as Contains and throws ArgumentOutOfRangeException when no name
        /// matches.
        /// </summary>
        public override DefinedName2 this[string name]
        {
            get 
            { 
                DefinedName2 Name = getName(name);
                if (Name == null) throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("NotFound"), "Name", name));
                return Name;
            }
        }

        /// <summary>
        /// Linear scan in key order that compares lower-cased strings using the workbook's culture.
        /// It matches either TheName or NameLocal, returns the first hit and returns null when
        /// nothing matches.
        /// </summary>
        private DefinedName2 getName(string name)
        {
            DefinedName2 Name = null;
            foreach (DictionaryEntry de in names)
            {
                Name = new DefinedName2(de.Value as DefinedName3, names,Workbook);
                if ((Name.TheName.ToLower(this.Workbook.CultureInfo)) == (name.ToLower(this.Workbook.CultureInfo)))
                {
                    return Name;
                }
                else {
                    if ((Name.NameLocal.ToLower(this.Workbook.CultureInfo)) == (name.ToLower(this.Workbook.CultureInfo)))
                    {
                        return Name;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The formula is parsed in A1 style with no sheet and position 0,0. The name becomes the
        /// SortedList key, and SortedList.Add throws ArgumentException when that key already
        /// exists.
        /// </summary>
        public override DefinedName2 Add(string name, string formula)
		{
			DefinedName3 nameToAdd = new DefinedName3(this.Workbook.Names);
			nameToAdd.TheName = name;
			nameToAdd.Formula = Formula2.Parse(formula, this.Workbook, null, ReferenceStyle.A1, 0, 0);
			DefinedName2 newName = new DefinedName2(nameToAdd, names, Workbook);
			names.Add(newName.TheName, nameToAdd);
			return newName ;
		}
		public override DefinedName2 Add(string name, Range range)
		{
			DefinedName3 nameToAdd = new DefinedName3(this.Workbook.Names);
			nameToAdd.TheName = name;
			// Absolute, external A1 address with "=" in front, so it parses the same way as a
			// typed formula.
			string rangeAddress = "=" + range.Address(true, true, ReferenceStyle.A1, true, null);
			nameToAdd.Formula = Formula2.Parse(rangeAddress, this.Workbook, null, ReferenceStyle.A1, 0, 0);
            DefinedName2 newName = new DefinedName2(nameToAdd, names, Workbook);
            names.Add(newName.TheName, nameToAdd);
            return newName;
		}

		/// <summary>
		/// Takes a formula that is already parsed, so nothing is parsed here.
		/// </summary>
		internal override DefinedName2 Add(string name, Formula2 formula)
		{
			DefinedName3 nameToAdd = new DefinedName3(this.Workbook.Names);
			nameToAdd.TheName = name;
			nameToAdd.Formula = formula;

            DefinedName2 newName = new DefinedName2(nameToAdd, names, Workbook);
            names.Add(newName.TheName, nameToAdd);
            return newName;
		}

        /// <summary>
        /// Unlike getName, this compares TheName exactly and is case-sensitive. It returns the
        /// sorted position, or -1 when the name is absent.
        /// </summary>
        public override int IndexOf(DefinedName2 name)
        {
            int index = 0;
            foreach (DictionaryEntry de in names)
            {
                // This compares the stored name against the given name.
                if (new DefinedName2((DefinedName3)de.Value, names, Workbook).TheName == name.TheName)
                {
                    return index;
                }
                else index++;
            }
            return -1;
        }

        public override IEnumerator GetEnumerator() { return new DictionaryNameEnumerator(this); }

        /// <summary>
        /// Key is the raw list key and Value is a new DefinedName2. Current returns a
        /// DictionaryEntry of the two, so foreach over this collection, and over SheetNames, yields
        /// DictionaryEntry items.
        /// </summary>
        private class DictionaryNameEnumerator : IDictionaryEnumerator
        {
            WorkbookNames2 _WbNames;
            IDictionaryEnumerator _DicEnumerator;

            public DictionaryNameEnumerator(WorkbookNames2 wbn)
            {
                _WbNames = wbn;
                _DicEnumerator = wbn.names.GetEnumerator();
            }

            #region IEnumerator Members

            public void Reset()
            {
                _DicEnumerator.Reset();
            }

            public object Current
            {
                get { return this.Entry ; }
            }

            public bool MoveNext()
            {
                return _DicEnumerator.MoveNext();
            }

            #endregion

            #region IDictionaryEnumerator Members

            public object Key
            {
                get { return _DicEnumerator.Key; }
            }

            public object Value
            {
                get { return new DefinedName2((DefinedName3)_DicEnumerator.Value, _WbNames.names, _WbNames.Workbook); }
            }

            public DictionaryEntry Entry
            {
                get { return new DictionaryEntry(this.Key, this.Value); }
            }

            #endregion
        }

        /// <summary>
        /// Yields DefinedName2 values only, without keys, in sorted key order.
        /// </summary>
        public override IEnumerator GetLinearEnumerator()
        {
            return new LinearNameEnumerator(this);
        }

        private class LinearNameEnumerator : IEnumerator
        {
            private WorkbookNames2 _names;
            private IDictionaryEnumerator _enumerator;

            public LinearNameEnumerator(WorkbookNames2 wbNames)
            {
                this._enumerator = wbNames.names.GetEnumerator();
                this._names = wbNames;
            }

            #region IEnumerator Members

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }

            public void Reset()
            {
                this._enumerator.Reset();
            }

            public object Current
            {
                get { return new DefinedName2((DefinedName3) this._enumerator.Value, this._names.names, _names.Workbook ); }
            }

            #endregion
        }

        /// <summary>
        /// Removes by exact list key without the case-insensitive matching of getName.
        /// SortedList.Remove does nothing when the key is absent.
        /// </summary>
        public override void Remove(string name)
        {
            names.Remove(name);
        }

        /// <summary>
        /// Uses the same case-insensitive lookup on TheName or NameLocal as the string indexer.
        /// </summary>
        public override bool Contains(string name)
        { 
            return getName(name) != null;
        }
    }

	
    /// <summary>
    /// View over the workbook's Windows list. Every indexer read and enumeration step builds a new
    /// WorkbookWindow around the stored WindowSettings.
    /// </summary>
    internal class WorkbookWindows: System.Collections.IEnumerable
    {
        private readonly Workbook3 _workbook;
        public WorkbookWindows(Workbook3 workbook)
        {
            this._workbook = workbook;
        }

        public int Count
        {
            get { return _workbook.Windows.Count; }
        }

        public WorkbookWindow this[int index]
        {
            get { return new WorkbookWindow((WindowSettings)_workbook.Windows[index], this); }
        }

        public Workbook3 Workbook
        {
            get { return _workbook; }
        }


        public System.Collections.IEnumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        private class Enumerator : System.Collections.IEnumerator
        {
            private readonly WorkbookWindows _ws;
            private System.Collections.IEnumerator _wsEnumerator;
            public Enumerator(WorkbookWindows windows)
            {
                this._ws = windows;
                this._wsEnumerator = windows.Workbook.Windows.GetEnumerator();
            }

            #region IEnumerator Members

            public void Reset()
            {
                _wsEnumerator.Reset();
            }

            public object Current
            {
                get { return new WorkbookWindow((WindowSettings)this._wsEnumerator.Current, this._ws); }
            }

            public bool MoveNext()
            {
                return _wsEnumerator.MoveNext();
            }

            #endregion
        }
    }

    /// <summary>
    /// Each position and size value is stored as twenty times the public value in a ushort.
    /// </summary>
    internal class WorkbookWindow
    {
        private readonly WorkbookWindows windows;
        private readonly WindowSettings impl;
        public WorkbookWindow(WindowSettings impl, WorkbookWindows windows)
        {
            this.impl = impl;
            this.windows = windows;
        }

        /// <summary>
        /// The index is read before RemoveAt so the same position can be removed from every sheet's
        /// Shapes2, which keeps those lists aligned with Windows by index. The IndexOf result is
        /// used directly, so the window must still be in the list.
        /// </summary>
        public void Close()
        {
            int index = windows.Workbook.Windows.IndexOf(impl);
            windows.Workbook.Windows.RemoveAt(index);
            foreach (Worksheet3 wsb in windows.Workbook.Sheets)
            {
                wsb.Shapes2.RemoveAt(index);
            }
        }

        public double Height
        {
            // Fractions below one twentieth are lost: setting 10.03 stores 200 and reads back 10.
            // Only values from 0 to 3276.75 fit the ushort field.
            get { return (double)impl.Height / 20; }
            set { impl.Height = (ushort)(value * 20); }
        }

        public double Width
        {
            get { return (double)impl.Width / 20; }
            set { impl.Width = (ushort)(value * 20); }
        }

        public double Left
        {
            get { return (double)impl.X / 20; }
            set { impl.X = (ushort)(value * 20); }
        }

        public double Top
        {
            get { return (double)impl.Y / 20; }
            set { impl.Y = (ushort)(value * 20); }
        }

        /// <summary>
        /// Stored as a ushort, so only 0 to 65535 can be kept.
        /// </summary>
        public int SelectedSheetIndex
        {
            get { return impl.SelectedTabIndex; }
            set { impl.SelectedTabIndex = (ushort)value; }
        }

        public bool DisplayVerticalScrollBar
        {
            // Each scroll-bar property is a single bit in Options; the setter sets or clears only
            // that bit.
            get { return (impl.Options & Window1Options.DspVScroll) !=0; }
            set
            {
                if (value) impl.Options |= Window1Options.DspVScroll;
                else impl.Options &= ~Window1Options.DspVScroll;
            }
        }

        public bool DisplayHorizontalScrollBar
        {
            get { return (impl.Options & Window1Options.DspHScroll) != 0; }
            set
            {
                if (value) impl.Options |= Window1Options.DspHScroll;
                else impl.Options &= ~Window1Options.DspHScroll;
            }
        }


        public Workbook3 Workbook
        {
            get { return windows.Workbook; }
        }
    }

    /// <summary>
    /// Names whose SheetName equals this sheet's name, seen through the workbook collection. Count,
    /// indexers and IndexOf all walk that filtered sequence linearly.
    /// </summary>
    internal class SheetNames: DefinedNameCollection
	{
        WorkbookNames2 _wbNames;
        Worksheet4 _theSheet;

        public SheetNames(Worksheet4 ws, WorkbookNames2 names)
            : base(ws.Workbook)
        {
            _theSheet = ws;
            _wbNames = names;
        }

        /// <summary>
        /// Counts by running the filtered enumeration to its end, so the cost grows with the
        /// workbook's total number of names.
        /// </summary>
        public override int Count
        {
            get
            {
                int count = 0;
                IEnumerator enumerator = this.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    count++;
                }
                return count;
            }
        }

        /// <summary>
        /// The index counts only this sheet's names, in sorted key order.
        /// </summary>
        public override DefinedName2 this[int index]
        {
            get
            {
                foreach (DictionaryEntry de in this)
                {
                    if (index-- == 0)
                    { return de.Value as DefinedName2 ;}
                }
                throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("NotFound"), "Name", index));
            }
        }

        public override DefinedName2 this[string name]
        {
            get 
            { 
                DefinedName2 Name = getName(name);
                if (Name == null) throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("NotFound"), "Name", name));
                return Name;
            }
        }

        /// <summary>
        /// The enumeration already yields only this sheet's names. A TheName match also checks
        /// SheetName, and a NameLocal match does not.
        /// </summary>
        private DefinedName2 getName(string name)
        {
            DefinedName2 Name = null;
            foreach (DictionaryEntry de in this)
            {
                Name =  de.Value as DefinedName2;
                if (((Name.TheName.ToLower(this.Workbook.CultureInfo)) == (name.ToLower(this.Workbook.CultureInfo))) && (Name.SheetName == _theSheet.Name))
                {
                    return Name;
                }
                else {
                    if ((Name.NameLocal.ToLower(this.Workbook.CultureInfo)) == (name.ToLower(this.Workbook.CultureInfo)))
                    {
                        return Name;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Stores the name in the workbook collection with the sheet name and "!" in front, e.g.
        /// sheet "Data" and name "Total" give "Data!Total".
        /// </summary>
        public override DefinedName2 Add(string name, string formula)
        {
            return _wbNames.Add(_theSheet.Name + "!" + name, formula);
		}
        public override DefinedName2 Add(string name, Range range)
        {
            return _wbNames.Add(_theSheet.Name + "!" + name, range); 
        }

        internal override DefinedName2 Add(string name, Formula2 formula)
		{
            return _wbNames.Add(_theSheet.Name + "!" + name, formula);
		}


        public override int IndexOf(DefinedName2 name)
        {
            int index = 0;
            foreach (DictionaryEntry de in this)
            {
                if (((DefinedName2)de.Value).TheName == name.TheName)
                {
                    return index;
                }
                else index++;
            }
            return -1;
        }

        public override IEnumerator GetEnumerator()
        {
            return new SheetNameEnumerator(this._wbNames, this._theSheet.Name);
        }

        #region IEnumerator
        /// <summary>
        /// Wraps the workbook's dictionary enumerator, whose Value is already a DefinedName2, so
        /// Value here needs no further wrapping.
        /// </summary>
        internal class SheetNameEnumerator: System.Collections.IEnumerator, System.Collections.IDictionaryEnumerator
        {
            private WorkbookNames2 _names;
            private string _sheetName;
            private System.Collections.IDictionaryEnumerator _enumerator;

            public SheetNameEnumerator(WorkbookNames2 names, string sheetName)
            {
                this._names = names;
                this._enumerator = (System.Collections.IDictionaryEnumerator)names.GetEnumerator();
                this._sheetName = sheetName;
            }

            #region IDictionaryEnumerator Members

            public object Key
            {
                get { return this._enumerator.Key; }
            }

            public object Value
            {
                get { return this._enumerator.Value; }
            }

            public DictionaryEntry Entry
            {
                get { return new DictionaryEntry(this.Key,this.Value); }
            }

            #endregion

            #region IEnumerator Members

            public void Reset()
            {
                this._enumerator.Reset();
            }

            public object Current
            {
                get { return this._enumerator.Current; }
            }

            /// <summary>
            /// Always advances at least once, then skips entries of other sheets. It returns false
            /// as soon as the workbook's list ends.
            /// </summary>
            public bool MoveNext()
            {
                if (this._enumerator.MoveNext())
                {
                    while (((DefinedName2)this._enumerator.Entry.Value).SheetName != this._sheetName)
                    {
                        if (!this._enumerator.MoveNext()) return false;
                    }
                    return true;
                }
                else return false;
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Yields only the Value of each entry from the dictionary enumerator it wraps.
        /// </summary>
        internal class ValueEnumerator : System.Collections.IEnumerator
        {
            private System.Collections.IDictionaryEnumerator enumerator;
            public ValueEnumerator(System.Collections.IDictionaryEnumerator enumerator)
            {
                this.enumerator = enumerator;
            }

            public void Reset()
            {
                this.enumerator.Reset();
            }

            public object Current
            {
                get { return this.enumerator.Value; }
            }

            public bool MoveNext()
            {
                return enumerator.MoveNext();
            }
        }

        public override IEnumerator GetLinearEnumerator()
        {
            // Wraps the sheet-filtered enumerator, so the values are DefinedName2 objects of this
            // sheet only.
            return new ValueEnumerator(this.GetEnumerator() as System.Collections.IDictionaryEnumerator);
        }

        /// <summary>
        /// Passes the name unchanged, so the caller must give the full workbook key, including any
        /// sheet prefix.
        /// </summary>
        public override void Remove(string name)
        {
            _wbNames.Remove(name);
        }

        public override bool Contains(string name)
        {
            return getName(name) != null;
        }
	}
}
