/*
 * Abstract base for a workbook's defined names. Subclasses supply storage, lookup by index or
 * name, removal, and creation from formula text, a Range or a parsed Formula2. The base only keeps
 * the owning workbook.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal abstract class DefinedNameCollection:System.Collections.IEnumerable
    {
        private Workbook3 workbook;
        public abstract int Count { get;}

        public abstract DefinedName2 this[int index] { get;}

        public abstract DefinedName2 this[string name] { get;}
        public abstract DefinedName2 Add(string name, string formula);
        public abstract DefinedName2 Add(string name, Range range);

        internal abstract DefinedName2 Add(string name, Formula2 formula);
        public abstract int IndexOf(DefinedName2 name);
        public abstract IEnumerator GetEnumerator();
        public abstract IEnumerator GetLinearEnumerator();
        public abstract void Remove(string name);
        public abstract bool Contains(string name);

        /// <summary>
        /// The workbook is stored once here and exposed read-only through Workbook.
        /// </summary>
        public DefinedNameCollection(Workbook3 workbook)
        {
            this.workbook = workbook;
        }

        public Workbook3 Workbook { get { return workbook; } }
    }
}
