/*
 * Supplies an owner component, a property descriptor and a filter list through one interface, from
 * three sources. The first takes all of them from fields set by the caller, with a callback for
 * Update. The second reads the "Filters" property of a report item through TypeDescriptor, and the
 * third reads the filters held in a custom report item's CustomData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class FiltersPropertyProvider: IFiltersPropertyProvider
    {
        /// <summary>
        /// This is an optional callback; Update does nothing while it is null.
        /// </summary>
        public Action UpdateAction;

        public IComponent Owner { get; set; }

        public PropertyDescriptor PropertyDescriptor { get; set; }

        public IList<Filter> Filters { get; set; }

        public void Update()
        {
            if (UpdateAction != null)
            {
                UpdateAction();
            }
        }
    }

    internal sealed class DefaultFiltersPropertyProvider : IFiltersPropertyProvider
    {
        private readonly ReportItem _reportItem;
        public DefaultFiltersPropertyProvider(ReportItem reportItem)
        {
            _reportItem = reportItem;
        }

        /// <summary>
        /// There is nothing to refresh here, because Filters reads the item's property on every
        /// access.
        /// </summary>
        public void Update()
        {
        }

        public IComponent Owner
        {
            get
            {
                return _reportItem;
            }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                // The descriptor is looked up by name on every access against the item's runtime
                // type, not ReportItem. If that type has no "Filters" property, the result is
                // null.
                return TypeDescriptor.GetProperties(_reportItem.GetType())["Filters"];
            }
        }

        public IList<Filter> Filters
        {
            get
            {
                // The list is read through that descriptor and cast; it throws if the property
                // value is not an IList<Filter>.
                return (IList<Filter>)PropertyDescriptor.GetValue(_reportItem);
            }
        }
    }

    public sealed class CustomDataFiltersPropertyProvider: IFiltersPropertyProvider
    {
        private const string FiltersName = "Filters";
        private readonly CustomReportItem _reportItem;
        public CustomDataFiltersPropertyProvider(CustomReportItem reportItem)
        {
            _reportItem = reportItem;
        }

        public IComponent Owner
        {
            get
            {
                return _reportItem;
            }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                // This source has no descriptor, so callers must handle null here.
                return null;
            }
        }

        public IList<Filter> Filters
        {
            get
            {
                // The filters are reached through CustomData rather than through a property of the
                // item itself.
                return _reportItem.CustomData.Filters;
            }
        }

        public void Update()
        {
        }
    }
}
