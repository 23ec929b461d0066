/*
 * Keeps a workbook's sheets in two structures that must stay in step: a list that fixes order and
 * position, and a name dictionary that ignores case. AddNew, Add, RemoveAt and Clear update both.
 * UpdateKey rekeys the dictionary on a rename, while Move changes only the list. Selection is
 * stored on each sheet and managed through Select and GetAndInitSelectedIndexes.
 */
namespace GrapeCity.SpreadBuilder
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class DDSheets : IEnumerable
    {
        private Workbook m_ownerBook;
        internal Workbook OwnerBook
        {
            get
            {
                return this.m_ownerBook;
            }
        }

        /// <summary>
        /// Defines sheet order; the integer indexer, Move, Select and enumeration all use positions
        /// in this list.
        /// </summary>
        private readonly List<DDSheet> m_sheetsArray = new List<DDSheet>(4);
        /// <summary>
        /// Case-insensitive, so "Sheet1" and "SHEET1" count as the same name.
        /// </summary>
        private readonly IDictionary<string, DDSheet> _sheets = new Dictionary<string, DDSheet>(4, StringComparer.OrdinalIgnoreCase);

        internal DDSheets(Workbook ownerBook)
        {
            m_ownerBook = ownerBook;
        }

        public IEnumerator GetEnumerator()
        {
            return new DDSheetsEnumerator(this);
        }

        public int Count
        {
            get
            {
                return this.m_sheetsArray.Count;
            }
        }

        public DDSheet this[int iIndex]
        {
            get
            {
                if ((iIndex < 0) || (iIndex >= Count))
                {
                    throw new ArgumentOutOfRangeException("iIndex", iIndex, Resources.IndexError);
                }
                return this.m_sheetsArray[iIndex];
            }
        }

        public DDSheet this[string sheetName]
        {
            get
            {
                // Returns null for an unknown name instead of throwing; a null name makes the
                // dictionary throw ArgumentNullException.
                return _sheets.TryGetValue(sheetName, out var sheet) ? sheet : null;
            }
        }

        public DDSheet AddNew()
        {
            string sheetname = this.GetUniqueSheetName();
            DDSheet dDSheet = new DDSheet(this, sheetname);
            this.m_sheetsArray.Add(dDSheet);
            _sheets[sheetname] = dDSheet;            
            return dDSheet;
        }

        /// <summary>
        /// Uses the workbook's SheetName as the prefix, or "Sheet" when it is null or empty, and
        /// returns the first prefix plus counter not yet taken, counting from 1. With Sheet1 and
        /// Sheet2 present it returns Sheet3; with only Sheet2 present it returns Sheet1. The check
        /// ignores case.
        /// </summary>
        private string GetUniqueSheetName()
        {
            string sSheetNameWithoutCounter = string.IsNullOrEmpty(m_ownerBook.SheetName) ? "Sheet" : m_ownerBook.SheetName;
            int counter = 1;
            bool alreadyExists = true;
            while (alreadyExists)
            {
                alreadyExists = _sheets.ContainsKey(sSheetNameWithoutCounter + counter.ToString());
                if (alreadyExists)
                {
                    counter++;
                }
            }
            return sSheetNameWithoutCounter + counter.ToString();
        }

        internal void Add(DDSheet sheet)
        {
            m_sheetsArray.Add(sheet);
            _sheets[sheet.Name] = sheet;
        }

        /// <summary>
        /// The new name is checked first, so renaming to a name already present throws
        /// DDSheetNameAlreadyExistsException and leaves the dictionary unchanged; this includes the
        /// same name in different casing. An unknown oldKey changes nothing.
        /// </summary>
        internal void UpdateKey(string oldKey, string newKey)
        {
            if (_sheets.ContainsKey(newKey))
            {
                throw new DDSheetNameAlreadyExistsException();
            }

            if (_sheets.ContainsKey(oldKey))
            {
                _sheets.Add(newKey, _sheets[oldKey]);
                _sheets.Remove(oldKey);
            }
        }

        /// <summary>
        /// The name is read before removal so its dictionary entry can be dropped too; an
        /// out-of-range index throws from the list before anything changes.
        /// </summary>
        public void RemoveAt(int iIndex)
        {
            string sheetName = this.m_sheetsArray[iIndex].Name;
            m_sheetsArray.RemoveAt(iIndex);
            _sheets.Remove(sheetName);
        }

        /// <summary>
        /// Moves the first sheet whose name matches, ignoring case; no match throws
        /// ArgumentException.
        /// </summary>
        public void Move(string sName, short newPosition)
        {
            for (short index = 0; index < this.Count; index = ((short)(index + 1)))
            {
                if (string.Equals(this[index].Name, sName, StringComparison.OrdinalIgnoreCase))
                {
                    Move(index, newPosition);
                    return;
                }
            }
            throw new ArgumentException(Resources.SheetNotFound, "sName");
        }

        /// <summary>
        /// newPosition is clamped to 0 through Count-1 instead of being rejected. After the removal
        /// the list holds Count-1 items, so Count-1 is a valid insert index meaning the end. With
        /// three sheets, moving 0 to 10 clamps to 2 and the sheet ends up last.
        /// </summary>
        public void Move(short oldPosition, short newPosition)
        {
            if ((oldPosition < 0) || (oldPosition >= Count))
            {
                throw new ArgumentOutOfRangeException("oldPosition", oldPosition, Resources.ArgumentOutsideOfBounds);
            }
            if (newPosition < 0)
            {
                newPosition = 0;
            }
            if (newPosition >= Count)
            {
                newPosition = (short)((Count - 1));
            }
            DDSheet dDSheet = this[(int)oldPosition];
            this.m_sheetsArray.RemoveAt(oldPosition);
            this.m_sheetsArray.Insert(newPosition, dDSheet);
        }

        public void Clear()
        {
            this.m_sheetsArray.Clear();
            _sheets.Clear();
        }

        public void Select(string sheetName)
        {
            for (short i = 0; i < this.Count; i = ((short)(i + 1)))
            {
                if (string.Equals(this[i].Name, sheetName, StringComparison.OrdinalIgnoreCase))
                {
                    this.Select(i);
                    return;
                }
            }
            throw new ArgumentException(Resources.SheetNameNotFound, "sheetName");
        }

        /// <summary>
        /// Sets Selected on exactly one sheet and clears it on all others.
        /// </summary>
        public void Select(int sheetIndex)
        {
            if ((sheetIndex < 0) || (sheetIndex > (Count - 1)))
            {
                throw new ArgumentOutOfRangeException("sheetIndex", sheetIndex, Resources.IndexOutsideOfBounds);
            }
            for (int i = 0; i < Count; i++)
            {
                this[i].Selected = (i == sheetIndex);
            }
        }

        /// <summary>
        /// Returns the positions of the selected sheets in list order. When sheets exist but none
        /// is selected, it marks the first as selected and returns just 0; an empty collection
        /// gives an empty list.
        /// </summary>
        internal IList<int> GetAndInitSelectedIndexes()
        {
            IList<int> list = new List<int>();
            int count = this.m_sheetsArray.Count;
            if (count > 0)
            {
                for (int index = 0; index < count; index++)
                {
                    if (this.m_sheetsArray[index].Selected)
                    {
                        list.Add(index);
                    }
                }
                if (list.Count == 0)
                {
                    this.m_sheetsArray[0].Selected = true;
                    list.Add(0);
                }
            }
            return list;
        }

        /// <summary>
        /// Reads the live collection rather than a snapshot, so changes during enumeration go
        /// undetected. Current before the first MoveNext or after the end throws
        /// ArgumentOutOfRangeException through the indexer.
        /// </summary>
        public class DDSheetsEnumerator : IEnumerator
        {
            private DDSheets m_sheets;
            private int m_index = -1;

            public DDSheetsEnumerator(DDSheets theCollection)
            {
                this.m_index = -1;
                this.m_sheets = theCollection;
            }

            public bool MoveNext()
            {
                this.m_index++;
                return (this.m_index < this.m_sheets.Count);
            }

            public void Reset()
            {
                this.m_index = -1;
            }

            public object Current
            {
                get
                {
                    return this.m_sheets[this.m_index];
                }
            }
        }
    }
}
