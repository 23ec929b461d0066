/*
 * Wraps one defined-name record so it can be renamed, repointed, shifted and deleted through a
 * name dictionary it shares with its owner. Renaming and deletion edit that dictionary directly.
 * The target is parsed against the workbook in A1 style, and a resolved Range is cached until
 * RefersTo, Shift or the RefersToRange setter clears or replaces it.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class DefinedName2
    {
        private DefinedName3 definedName;
        private Workbook3 workbook;
        /// <summary>
        /// Held by reference and shared with the owner; keys are full names and values are the
        /// DefinedName3 records, so every change here is seen by the owner.
        /// </summary>
        private System.Collections.IDictionary names;
        /// <summary>
        /// Filled lazily by RefersToRange; null means the range must be resolved again.
        /// </summary>
        private Range cachedRange;
        private bool visible = true;
        internal DefinedName2(DefinedName3 name, System.Collections.IDictionary dicNames, Workbook3 workbook)
        {
            this.definedName = name;
            this.names = dicNames;
            this.workbook = workbook;
        }
        public int Index
        {
            get
            {
                // Returns the position, in the dictionary's key order, of the first key equal to
                // the full name or its part after '!'. For "Sheet1!Total" a key "Total" also
                // matches. Returns -1 when neither key is present.
                int index = 0;
                foreach (string key in names.Keys)
                {
                    if (key == this.TheName || key == this.NameLocal)
                        return index;
                    index++;
                }
                return -1;
            }
        }

        public string TheName
        {
            get { return definedName.TheName; }
            // The entry is removed under the old key and re-added under the new one. If the new
            // name already exists, the old key is put back and the name is left unchanged.
            set
            {
                string oldName = definedName.TheName;
                names.Remove(oldName);
                try
                {
                    names.Add(value, definedName);
                }
                catch (ArgumentException)
                {
                    names.Add(oldName, definedName);
                    throw;
                }
                definedName.TheName = value;
            }
        }

        public string RefersTo
        {
            get
            {
                return definedName.Formula.ToString();
            }
            set
            {
                definedName.Formula = Formula2.Parse(value, workbook, null, GrapeCity.SharpCells.ReferenceStyle.A1, 0, 0);
                cachedRange = null;
            }
        }

        public Range RefersToRange
        {
            get
            {
                try
                {
                    if (cachedRange == null)
                    {
                        // Drops the first character of the formula text, which is the "=" the
                        // setter adds, and resolves the rest as an address from the first sheet.
                        cachedRange = Range.GetRangeFromFirstSheet(workbook, definedName.Formula.ToString().Substring(1), CellRange4.Cell.TopLeft);
                    }
                    return cachedRange;
                }
                catch (ArgumentException)
                {
                    // An address that cannot be resolved yields null instead of an exception, and
                    // nothing is cached, so the next read tries again.
                    return null;
                }
            }
            set
            {
                definedName.Formula = Formula2.Parse("=" + value.Address(true, true, GrapeCity.SharpCells.ReferenceStyle.A1, true, null), workbook, null, GrapeCity.SharpCells.ReferenceStyle.A1, 0, 0);
                cachedRange = value;
            }
        }

        internal void Shift(GrapeCity.SharpCells.ShiftDirection direction, CellRange4 area)
        {
            #region switch
            // Down and Right insert cells into the formula's references, and Up and Left delete
            // them. Any other direction leaves the formula unchanged, but the cache is still
            // cleared.
            switch (direction)
            {
                case GrapeCity.SharpCells.ShiftDirection.Down:
                case GrapeCity.SharpCells.ShiftDirection.Right:
                    definedName.Formula.Insert(area, direction);
                    break;
                case GrapeCity.SharpCells.ShiftDirection.Up:
                case GrapeCity.SharpCells.ShiftDirection.Left:
                    definedName.Formula.Delete(area, direction);
                    break;
            }
            #endregion
            cachedRange = null;
        }

        public bool Visible
        {
            get { return visible; }
            // Stored only on this wrapper; nothing shown writes it to the record.
            set { visible = value; }
        }

        public void Delete()
        {
            // Removes the entry by full name; this wrapper and its record stay usable but are no
            // longer listed.
            names.Remove(this.TheName);
        }

        public string NameLocal
        {
            // IndexOf gives -1 when there is no '!', so the whole name comes back; "Sheet1!Total"
            // gives "Total".
            get { return TheName.Substring(TheName.IndexOf('!') + 1); }
        }

        internal string SheetName
        {
            // The '!' must be past position 0. So "Sheet1!Total" gives "Sheet1", while a name with
            // no prefix, or one starting with '!', gives an empty string.
            get { return TheName.IndexOf('!') > 0? TheName.Substring(0, TheName.IndexOf('!')) : string.Empty; }
        }

        internal Formula2 Formula
        {
            get { return this.definedName.Formula; }
        }
    }
}
