using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Represents a collection of filter objects.
    /// </summary>
    internal sealed class DesignFiltersCollection : BindingList<DesignFilter>
    {
        /// <summary>
        /// Constructs a <see cref="DesignFiltersCollection">collection of filters</see>
        /// with the specified <see cref="Filter">set of filters</see>.
        /// </summary>
        /// <param name="filters">The collection of filters to assign.</param>
        public DesignFiltersCollection(IList<Filter> filters)
        {
            // All three flags are set because BindingList disables adding, editing and removing by
            // default.
            AllowEdit = AllowRemove = AllowNew = true;

            foreach (var filter in filters)
            {
                Add(CreateFilter(filter));
            }
        }

        /// <inheritdoc/>
        protected override object AddNewCore()
        {
            // A new Filter with no values is wrapped as well, so rows left empty by the user still
            // reach the report.
            var filter = CreateFilter(new Filter()); // allow save empty rows to report instance
            Add(filter);
            return filter;
        }

        /// <summary>
        /// Creates a new filter of <see cref="DesignFilter"/>.
        /// </summary>
        public DesignFilter CreateFilter(Filter filter)
        {
            return new DesignFilter(filter);
        }
    }
}
