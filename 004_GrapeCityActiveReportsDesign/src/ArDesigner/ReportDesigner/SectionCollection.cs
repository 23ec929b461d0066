/*
 * Exposes a report's Sections as an IList so designer code can edit sections while the design-time
 * change service is told about every edit. Each member that changes the collection wraps the real
 * call on _rpt.Sections in OnComponentChanging and OnComponentChanged for the report's Sections
 * property. That way listeners of the change service see the edit as a change to that property.
 * Read members go straight to the underlying collection. The change service and the property
 * descriptor are looked up on first use and then cached.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    internal sealed class SectionCollection : IList
    {
        internal SectionCollection(SectionReport rpt)
        {
            _rpt = rpt;
        }

        /// <summary>
        /// A null service is not cached, so later calls repeat the lookup. While it stays null,
        /// every member that changes the collection edits Sections without any notification.
        /// </summary>
        internal IComponentChangeService ComponentChangeService
        {
            get
            {
                if (_componentChangeService == null)
                {
                    // The descriptor is set before the service lookup, so it is ready for the
                    // Changing and Changed calls that use it.
                    _pdSections = TypeDescriptor.GetProperties(_rpt)["Sections"];
                    IComponent comp = _rpt as IComponent;
                    if (comp != null)
                    {
                        _componentChangeService = comp.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                    }
                }
                return _componentChangeService;
            }
        }
        public void InsertReportHF()
        {
            IComponentChangeService service = ComponentChangeService;
            if (service != null)
            {
                // Changing must come before the edit and Changed after it. The null old and new
                // values give listeners no before-and-after snapshot, only the fact that Sections
                // changed.
                service.OnComponentChanging(_rpt, _pdSections);
            }
            // Calls the report's own InsertReportHF inside a single change notification.
            _rpt.Sections.InsertReportHF();
            if (service != null)
            {
                service.OnComponentChanged(_rpt, _pdSections, null, null);
            }
        }

        public void Remove(int index)
        {
            IComponentChangeService service = ComponentChangeService;
            if (service != null)
            {
                service.OnComponentChanging(_rpt, _pdSections);
            }
            _rpt.Sections.Remove(index);
            if (service != null)
            {
                service.OnComponentChanged(_rpt, _pdSections, null, null);
            }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public int Count
        {
            // Count is read through CollectionBase, so the Sections collection must derive from it
            // or the cast throws.
            get { return ((CollectionBase)_rpt.Sections).Count; }
        }

        public void CopyTo(Array array, int index)
        {
            // A null Sections collection copies nothing instead of throwing.
            ICollection col = _rpt.Sections;
            if (col == null)
                return;
            col.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get { return null; }
        }

        public IEnumerator GetEnumerator()
        {
            return _rpt.Sections.GetEnumerator();
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public object this[int index]
        {
            get
            {
                return _rpt.Sections[index];
            }
            set
            {
            }
        }

        public void RemoveAt(int index)
        {
            IComponentChangeService service = ComponentChangeService;
            if (service != null)
            {
                service.OnComponentChanging(_rpt, _pdSections);
            }
            ((CollectionBase)_rpt.Sections).RemoveAt(index);
            if (service != null)
            {
                service.OnComponentChanged(_rpt, _pdSections, null, null);
            }
        }

        void IList.Insert(int index, object value)
        {
            IComponentChangeService service = ComponentChangeService;
            if (service != null)
            {
                service.OnComponentChanging(_rpt, _pdSections);
            }
            // A value that is not a Section reaches Sections as null through the as cast.
            _rpt.Sections.Insert(index, value as Section);
            if (service != null)
            {
                service.OnComponentChanged(_rpt, _pdSections, null, null);
            }
        }

        void IList.Remove(object value)
        {
            IComponentChangeService service = ComponentChangeService;
            if (service != null)
            {
                service.OnComponentChanging(_rpt, _pdSections);
            }
            _rpt.Sections.Remove(value as Section);
            if (service != null)
            {
                service.OnComponentChanged(_rpt, _pdSections, null, null);
            }
        }

        public bool Contains(object value)
        {
            return _rpt.Sections.Contains(value as Section);
        }

        public void Clear()
        {
            IComponentChangeService service = ComponentChangeService;
            if (service != null)
            {
                service.OnComponentChanging(_rpt, _pdSections);
            }
            _rpt.Sections.Clear();
            if (service != null)
            {
                service.OnComponentChanged(_rpt, _pdSections, null, null);
            }
        }

        public int IndexOf(object value)
        {
            return _rpt.Sections.IndexOf(value as Section);
        }

        int IList.Add(object value)
        {
            IComponentChangeService service = ComponentChangeService;
            if (service != null)
            {
                service.OnComponentChanging(_rpt, _pdSections);
            }
            // The index that Sections.Add reports is returned after the Changed notification.
            int retVal = _rpt.Sections.Add(value as Section);
            if (service != null)
            {
                service.OnComponentChanged(_rpt, _pdSections, null, null);
            }
            return retVal;
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        private readonly SectionReport _rpt;
        /// <summary>
        /// Filled on the first read of ComponentChangeService and null until then.
        /// </summary>
        private PropertyDescriptor _pdSections;
        private IComponentChangeService _componentChangeService;
    }
}
