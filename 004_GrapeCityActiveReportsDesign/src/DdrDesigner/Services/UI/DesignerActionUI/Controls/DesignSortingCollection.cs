/*
 * Binding list that wraps each SortBy of a model collection in a DesignSorting, in the same order,
 * and allows add, edit and remove. GetSortings returns the SortBy objects in the list's current
 * order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal sealed class DesignSortingCollection : BindingList<DesignSorting>
    {

        public DesignSortingCollection(GrapeCity.ActiveReports.PageReportModel.SortByCollection sortByCollection)
            : base()
        {
            this.AllowEdit = AllowRemove = true;
            AllowNew = true;

            foreach (var sortBy in sortByCollection)
            {
                Add(new DesignSorting(sortBy));
            }
        }

        public IEnumerable<SortBy> GetSortings()
        {
            // ToList takes a snapshot, so later edits to this list do not change a sequence
            // already returned.
            return this.Select(designSorting => designSorting.SortBy).ToList();
        }

    }
}
