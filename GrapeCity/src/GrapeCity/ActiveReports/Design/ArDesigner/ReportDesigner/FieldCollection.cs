/*
 * Presents a report's calculated fields as a non-generic IList for designer use, reading straight
 * from the report's CalculatedFields collection. Each mutating member wraps its change in the
 * component change service's changing and changed notifications for the CalculatedFields property,
 * so the design host can record the edit. Read-only members send no notifications. The service and
 * the property descriptor are looked up from the report's site on first use and then cached.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    internal class FieldCollection : IList
    {
        private readonly SectionReport rpt;
        private PropertyDescriptor pdCalculatedFields;
        private IComponentChangeService _componentChangeService;

        public FieldCollection(SectionReport rpt)
        {
            this.rpt = rpt;
        }

        /// <summary>
        /// Looks up the service and the CalculatedFields descriptor together. While the site
        /// returns no service, the lookup repeats on every access and mutations go ahead without
        /// notifications.
        /// </summary>
        internal IComponentChangeService ComponentChangeService
        {
            get
            {
                if (_componentChangeService == null)
                {
                    pdCalculatedFields = TypeDescriptor.GetProperties(rpt)["CalculatedFields"];
                    IComponent iRpt = rpt;
                    _componentChangeService = iRpt.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                }
                return _componentChangeService;
            }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public int Count
        {
            get { return rpt.CalculatedFields.Count; }
        }

        public void CopyTo(Array array, int index)
        {
            ICollection coll = rpt.CalculatedFields;
            if (coll == null) return;
            coll.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get { return null; }
        }

        public IEnumerator GetEnumerator()
        {
            return rpt.CalculatedFields.GetEnumerator();
        }

        #region IList Members

        public bool IsReadOnly
        {
            get { return false; }
        }

        public object this[int index]
        {
            get { return rpt.CalculatedFields[index]; }
            set { }
        }

        public void RemoveAt(int index)
        {
            IComponentChangeService cs = ComponentChangeService;
            if (cs != null)
            {
                // Reading ComponentChangeService first also fills pdCalculatedFields, so the
                // descriptor is set before it is passed here.
                cs.OnComponentChanging(rpt, pdCalculatedFields);
            }
            rpt.CalculatedFields.RemoveAt(index);
            if (cs != null)
            {
                // Old and new values are passed as null, so listeners learn only that the
                // CalculatedFields property changed.
                cs.OnComponentChanged(rpt, pdCalculatedFields, null, null);
            }
        }

        public void Insert(int index, object value)
        {
            IComponentChangeService cs = ComponentChangeService;
            if (cs != null)
            {
                cs.OnComponentChanging(rpt, pdCalculatedFields);
            }
            // Values that are not Field instances reach the collection as null through the as
            // cast.
            rpt.CalculatedFields.Insert(index, value as Field);
            if (cs != null)
            {
                cs.OnComponentChanged(rpt, pdCalculatedFields, null, null);
            }
        }

        public void Remove(object value)
        {
            IComponentChangeService cs = ComponentChangeService;
            if (cs != null)
            {
                cs.OnComponentChanging(rpt, pdCalculatedFields);
            }
            rpt.CalculatedFields.Remove(value as Field);
            if (cs != null)
            {
                cs.OnComponentChanged(rpt, pdCalculatedFields, null, null);
            }
        }

        public bool Contains(object value)
        {
            // Same cast rule: a non-Field argument is tested as null.
            return rpt.CalculatedFields.Contains(value as Field);
        }

        public void Clear()
        {
            IComponentChangeService cs = ComponentChangeService;
            if (cs != null)
            {
                cs.OnComponentChanging(rpt, pdCalculatedFields);
            }
            rpt.CalculatedFields.Clear();
            if (cs != null)
            {
                cs.OnComponentChanged(rpt, pdCalculatedFields, null, null);
            }
        }

        public int IndexOf(object value)
        {
            // Unlike Contains, this passes the raw object through the collection's IList interface
            // with no cast to Field.
            return ((IList)rpt.CalculatedFields).IndexOf(value);
        }

        public int Add(object value)
        {
            IComponentChangeService cs = ComponentChangeService;
            if (cs != null)
            {
                cs.OnComponentChanging(rpt, pdCalculatedFields);
            }
            // Returns the index that the underlying collection reports for the new field.
            int retVal = rpt.CalculatedFields.Add(value as Field);
            if (cs != null)
            {
                cs.OnComponentChanged(rpt, pdCalculatedFields, null, null);
            }
            return retVal;
        }

        public bool IsFixedSize
        {
            get { return false; }
        }
        #endregion
    }
}
