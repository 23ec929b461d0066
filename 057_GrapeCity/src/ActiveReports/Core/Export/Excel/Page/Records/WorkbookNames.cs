/*
 * Wraps defined names for the export layer. WorkbookName forwards each member to one DefinedName2
 * model. WorkbookNames chooses its backing collection once, in the constructor: workbook-wide
 * names when no worksheet is given, otherwise a SheetNames view built from the worksheet and its
 * workbook's names. Indexers, Add and enumeration each return a new WorkbookName around the model
 * entry, so the models rather than the wrappers carry identity; Remove and IndexOf go back to the
 * model by name or by reference.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class WorkbookName
    {
       /// <summary>
       /// Internal so that WorkbookNames.IndexOf can reach the model behind a wrapper.
       /// </summary>
       internal DefinedName2 nameModel;

       internal WorkbookName(DefinedName2 name)
        {
            nameModel = name;
        }

        public int Index
        {
            get
            {
                return nameModel.Index;
            }
        }

        public string TheName
        {
            get
            {
                return nameModel.TheName;
            }
            set
            {
                nameModel.TheName = value;
            }
        }


        public string RefersTo
        {
            get
            {
                return nameModel.RefersTo;
            }
            set
            {
                nameModel.RefersTo = value;
            }
        }

        public CellRange3 RefersToRange
        {
            get
            {
                return new CellRange3(nameModel.RefersToRange);
            }
            set
            {
                // Stores the CellRange3's underlying range in the model; the getter wraps whatever
                // the model returns in a fresh CellRange3.
                nameModel.RefersToRange = value.range;
            }
        }

        public bool Visible
        {
            get
            {
                return nameModel.Visible;
            }
            set
            {
                nameModel.Visible = value;
            }
        }

        public void Delete()
        {
            nameModel.Delete();
        }

        public string NameLocal
        {
            get { return nameModel.NameLocal; }
        }
    }


    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class WorkbookNames : System.Collections.IEnumerable
    {
        private DefinedNameCollection _name;

        internal WorkbookNames(Workbook3 wb, Worksheet4 ws)
        {
            // A null worksheet selects workbook-level names. Otherwise the sheet view is given
            // both the worksheet and a workbook-level collection for the worksheet's own workbook;
            // wb is not used in that branch.
            if (ws == null)
            {
                _name = new WorkbookNames2(wb);
            }
            else
            {
                _name = new SheetNames(ws, new WorkbookNames2(ws.Workbook));
            }
        }


        public int Count
        {
            get
            {
                return _name.Count;
            }
        }

        public WorkbookName this[int index]
        {
            get
            {
                // One-based: this[1] wraps entry 0.
                return new WorkbookName(_name[index - 1]);

            }
        }

        public WorkbookName this[string name]
        {
            get
            {
                // Looks the name up in the chosen collection and wraps the result as returned.
                return new WorkbookName(_name[name]);

            }
        }

        public WorkbookName Add(string name, string formula)
        {
            return new WorkbookName(_name.Add(name, formula));
        }








        public WorkbookName Add(string name, CellRange3 range)
        {

            // Hands the range's underlying Range to the collection, so the name refers to that
            // range instead of a formula string.
            return new WorkbookName (_name.Add(name, range.range));
        }

        /// <summary>
        /// We need a special enumerator as we are returning wrapper objects on top of the real objects
        /// </summary>
        internal class WorkbookNameEnumerator : System.Collections.IEnumerator
        {
            private System.Collections.IEnumerator m_ImplEnumerator;

            public WorkbookNameEnumerator(System.Collections.IEnumerator implEnumerator)
            {
                m_ImplEnumerator = implEnumerator;
            }

           
            public object Current
            {
                get { return new WorkbookName((DefinedName2)m_ImplEnumerator.Current); }
            }

            public bool MoveNext()
            {
                return m_ImplEnumerator.MoveNext();
            }
            public void Reset()
            {
                m_ImplEnumerator.Reset();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Enumerates through GetLinearEnumerator and wraps each DefinedName2 as it is read.
            return new WorkbookNameEnumerator(_name.GetLinearEnumerator());
        }

        public void Remove(WorkbookName name)
        {
            // Removes by the name text, so the entry removed is whichever one the collection finds
            // under that name.
            _name.Remove(name.TheName);
        }

        public int IndexOf(WorkbookName name)
        {
            // Passes the wrapped model rather than the wrapper, because every access creates a new
            // WorkbookName and the class does not override equality, so only the model can be
            // matched. The result is the collection's index as given.
            return _name.IndexOf(name.nameModel);
        }
    }
}
