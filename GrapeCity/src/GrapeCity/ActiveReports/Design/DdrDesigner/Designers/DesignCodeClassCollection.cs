/*
 * Presents a report's CodeClassCollection to data binding as a list of DesignCodeClass wrappers,
 * and keeps the two lists in step position by position. The constructor wraps the existing entries
 * without touching the model. After that, Add and AddNew write the model first and then the list,
 * while Remove and Clear reach the model through the OnRemove and OnClear hooks, each inside a
 * ComponentUpdate built from the report and descriptor that the wrappers also read. Inserts and
 * removals made through List raise ListChanged, and the sorting, searching and indexing members do
 * nothing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// A design collection wraps the Reportmodel.CodeClassCollection
    /// </summary>
    internal sealed class DesignCodeClassCollection : CollectionBase, IBindingList
    {
        //the real one
        private CodeClassCollection _realCollection;

        // the report object
        private readonly Report _report;

        //the descriptor
        private readonly PropertyDescriptor _descriptor;

        /// <summary>
        /// The mapping name
        /// </summary>
        public static string MappingName
        {
            get
            {
                return "DesignCodeClassCollection";
            }
        }

        /// <summary>
        /// The report
        /// </summary>
        public Report Report
        {
            get
            {
                return _report;
            }
        }

        /// <summary>
        /// The descriptor
        /// </summary>
        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                return _descriptor;
            }
        }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="a">The report</param>
        /// <param name="b">The property descriptor</param>
        /// <param name="c">The real collection</param>
        public DesignCodeClassCollection(Report a, PropertyDescriptor b, CodeClassCollection c)
            : base()
        {
            // Only the report and the descriptor are checked; a null model collection just gives
            // an empty list.
            if (a == null)
            {
                throw new ArgumentNullException("report");
            }
            if (b == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            _descriptor = b;
            _report = a;
            _realCollection = c;

            // add the internal container list
            if (c != null)
            {
                // Entries go straight into InnerList, which skips CollectionBase's insert hooks,
                // so no ListChanged is raised and nothing is written back to the model, which
                // already holds these entries.
                foreach (CodeClass cc in c)
                {
                    this.InnerList.Add(CreateDesignWrapper(cc));
                }
            }
        }

        /// <summary>
        /// Each wrapper gets this collection as its owner, and uses it for ComponentUpdate scopes
        /// and, when a new entry is cancelled, to remove itself.
        /// </summary>
        private DesignCodeClass CreateDesignWrapper(CodeClass a)
        {
            return new DesignCodeClass(this, a);
        }

        /// <summary>
        /// Addd
        /// </summary>
        /// <param name="a"> </param>
        public int Add(DesignCodeClass a)
        {
            // The model is appended first so that both lists grow at the same index; List.Add then
            // runs OnInsertComplete, which raises ItemAdded, and returns the new index.
            using (new ComponentUpdate(_report, _descriptor))
            {
                _realCollection.Add((CodeClass)a);
            }
            return this.List.Add(a);
        }

        /// <summary>
        /// Remove
        /// </summary>
        /// <param name="a"> </param>
        public void Remove(DesignCodeClass a)
        {
            // List.Remove runs OnRemove, which deletes the model entry at the same index, and then
            // OnRemoveComplete, which raises ItemDeleted.
            this.List.Remove(a);
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public DesignCodeClass this[int index]
        {
            get
            {
                return this.List[index] as DesignCodeClass;
            }
        }

        /// <summary>
        /// OnClear
        /// </summary>
        protected override void OnClear()
        {
            using (new ComponentUpdate(_report, _descriptor))
            {
                _realCollection.Clear();
            }
            base.OnClear();
        }

        /// <summary>
        /// onremove
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        protected override void OnRemove(int a, object b)
        {
            // The index is the wrapper's position in this list, and it matches the model's
            // position because every add and remove goes to both lists in the same order; for
            // example, removing wrapper 2 removes model entry 2.
            using (new ComponentUpdate(_report, _descriptor))
            {
                _realCollection.RemoveAt(a);
            }
            base.OnRemove(a, b);
        }

        #region IBindingList members

        /// <summary>
        /// Add an index
        /// </summary>
        /// <param name="a"></param>
        public void AddIndex(PropertyDescriptor a)
        {
            // do nothing  
        }

        public bool AllowNew
        {
            get
            {
                return true;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public void ApplySort(PropertyDescriptor a, ListSortDirection b)
        {
            //do nothing
        }

        public PropertyDescriptor SortProperty
        {
            get
            {
                return null;
            }
        }

        public int Find(PropertyDescriptor a, object b)
        {
            // return zero
            return 0;
        }

        public bool SupportsSorting
        {
            get
            {
                return false;
            }
        }

        public bool IsSorted
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Bound controls see row deletion as not allowed, but Remove still works when called from
        /// code.
        /// </summary>
        public bool AllowRemove
        {
            get
            {
                return false;
            }
        }

        public bool SupportsSearching
        {
            get
            {
                return false;
            }
        }

        public ListSortDirection SortDirection
        {
            get
            {
                return ListSortDirection.Ascending;
            }
        }

        /// <summary>
        /// Listchanged
        /// </summary>
        public event ListChangedEventHandler ListChanged;

        public bool SupportsChangeNotification
        {
            get
            {
                return true;
            }
        }

        public void RemoveSort()
        {
            // do nothing
        }

        public object AddNew()
        {
            // The CodeClass passed in is empty, so the wrapper is marked new and keeps its own
            // blank CodeClass. The cast below fetches that instance, so the model holds the object
            // the wrapper edits. If editing ends with both names empty, EndEdit calls CancelEdit,
            // which removes the wrapper and, through OnRemove, the model entry.
            DesignCodeClass a = CreateDesignWrapper(new CodeClass());
            using (new ComponentUpdate(_report, _descriptor))
            {
                _realCollection.Add((CodeClass)a);
            }
            this.List.Add(a);
            return a;
        }

        public bool AllowEdit
        {
            get
            {
                return true;
            }
        }

        public void RemoveIndex(PropertyDescriptor a)
        {
            // do nothing
        }

        #endregion

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            // The handler is copied to a local so that an unsubscription between the check and the
            // call cannot leave it null; both index arguments are the new position.
            var handler = ListChanged;
            if (handler != null) handler(this, new ListChangedEventArgs(ListChangedType.ItemAdded, index, index));
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            var handler = ListChanged;
            if (handler != null) handler(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }
    }
}
