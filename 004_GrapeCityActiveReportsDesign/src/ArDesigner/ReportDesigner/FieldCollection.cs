/*
 * Exposes a report's CalculatedFields as a non-generic IList and wraps each change in component
 * change notifications for the report's CalculatedFields property. These notifications let the
 * designer host see field edits as property changes. The change service and property descriptor
 * are looked up on the first change, through the report's Site. Reads go straight to the
 * underlying collection.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    internal class FieldCollection : IList
    {
        readonly SectionReport rpt;
        /// <summary>
        /// Null until the ComponentChangeService getter first runs. It is then passed as the
        /// changed member in every notification.
        /// </summary>
        private PropertyDescriptor pdCalculatedFields;
        private IComponentChangeService _componentChangeService;

        public FieldCollection(SectionReport rpt)
        {
            this.rpt = rpt;
        }

        /// <summary>
        /// The lookup needs the report to be sited at that moment. If the service is not found, the
        /// field stays null and the next access looks it up again.
        /// </summary>
        internal IComponentChangeService ComponentChangeService
        {
            get
            {
                if (_componentChangeService == null)
                {
                    pdCalculatedFields = TypeDescriptor.GetProperties(rpt)["CalculatedFields"];
                    _componentChangeService = ((IComponent)rpt).Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                }
                return _componentChangeService;
            }
        }
        #region  ICollection
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return rpt.CalculatedFields.Count;
            }
        }

        public void CopyTo(System.Array array, int index)
        {
            System.Collections.ICollection col = rpt.CalculatedFields;
            // A missing collection leaves the target array untouched instead of throwing.
            if (col is null)
            {
                return;
            }

            col.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region IEnumerable
        public System.Collections.IEnumerator GetEnumerator()
        {
            return rpt.CalculatedFields.GetEnumerator();
        }
        #endregion

        #region IList
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The setter discards its value, so assigning an item changes nothing. Use RemoveAt and
        /// Insert to replace an item.
        /// </summary>
        public object this[int index]
        {
            get
            {
                return rpt.CalculatedFields[index];
            }
            set
            {
            }
        }

        /// <summary>
        /// Each change follows the same order: OnComponentChanging, then the change, then
        /// OnComponentChanged with null old and new values. Without a service the change is made
        /// without notifications.
        /// </summary>
        public void RemoveAt(int index)
        {
            IComponentChangeService svc = ComponentChangeService;
            if (svc != null)
                svc.OnComponentChanging(rpt, pdCalculatedFields);
            rpt.CalculatedFields.RemoveAt(index);
            if (svc != null)
                svc.OnComponentChanged(rpt, pdCalculatedFields, null, null);
        }

        public void Insert(int index, object value)
        {
            IComponentChangeService svc = ComponentChangeService;
            if (svc != null)
                svc.OnComponentChanging(rpt, pdCalculatedFields);
            // A value that isn't a Field is passed on as null.
            rpt.CalculatedFields.Insert(index, value as GrapeCity.ActiveReports.Data.Field);
            if (svc != null)
                svc.OnComponentChanged(rpt, pdCalculatedFields, null, null);
        }

        public void Remove(object value)
        {
            IComponentChangeService svc = ComponentChangeService;
            if (svc != null)
                svc.OnComponentChanging(rpt, pdCalculatedFields);
            rpt.CalculatedFields.Remove(value as GrapeCity.ActiveReports.Data.Field);
            if (svc != null)
                svc.OnComponentChanged(rpt, pdCalculatedFields, null, null);
        }

        public bool Contains(object value)
        {
            return rpt.CalculatedFields.Contains(value as GrapeCity.ActiveReports.Data.Field);
        }

        public void Clear()
        {
            IComponentChangeService svc = ComponentChangeService;
            if (svc != null)
                svc.OnComponentChanging(rpt, pdCalculatedFields);
            rpt.CalculatedFields.Clear();
            if (svc != null)
                svc.OnComponentChanged(rpt, pdCalculatedFields, null, null);
        }

        public int IndexOf(object value)
        {
            // Passes the value on unconverted, while Contains first converts it with an as-cast.
            return ((IList)rpt.CalculatedFields).IndexOf(value);
        }

        public int Add(object value)
        {
            IComponentChangeService svc = ComponentChangeService;
            if (svc != null)
                svc.OnComponentChanging(rpt, pdCalculatedFields);
            // The returned index is the one the underlying collection reports.
            int index = rpt.CalculatedFields.Add(value as GrapeCity.ActiveReports.Data.Field);
            if (svc != null)
                svc.OnComponentChanged(rpt, pdCalculatedFields, null, null);
            return index;
        }

        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
}
