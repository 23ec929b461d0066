using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// Works with a PageReportModel.SortBy 
    /// </summary>
    internal sealed class DesignSorting
    {
        /// <summary>
        /// Create instance
        /// </summary>
        public DesignSorting() : this(new SortBy())
        {
        }

        /// <summary>
        /// Create instance
        /// </summary>
        /// <param name="sortBy"></param>
        public DesignSorting(SortBy sortBy)
        {
            // The wrapped SortBy is held, not copied, so edits made through this object change the
            // model entry directly.
            SortBy = sortBy;
        }

        /// <summary>
        /// Sorting level
        /// </summary>
        internal SortBy SortBy { get; private set; }

        /// <summary>
        /// Given an ExpressionInfo to sort along; null or empty string indicates no sorting at the current level
        /// </summary>
        [TypeConverter(typeof(FieldsListStringExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo SortExpression
        {
            // Get and set go straight through to SortBy, so the property grid edits the model
            // instance itself.
            get { return SortBy.SortExpression; }
            set { SortBy.SortExpression = value; }
        }
        public override string ToString()
        {
            // The cast turns the expression into its text, which is shortened for display in the
            // list.
            return ReportDesignHelpers.ShortenDisplayText((string)SortExpression);
        }

    }

    /// <summary>
    /// Works with a PageReportModel.SortByCollection
    /// </summary>
    internal sealed class DesignSortingCollection : BindingList<DesignSorting>
    {
        /// <summary>
        /// Create instance
        /// </summary>
        /// <param name="sortByCollection"></param>
        public DesignSortingCollection(SortByCollection sortByCollection)
        {
            // BindingList defaults are overridden so a bound grid can add, edit and remove sorting
            // levels.
            AllowEdit = AllowRemove = AllowNew = true;
            foreach (var sortBy in sortByCollection)
            {
                Add(new DesignSorting(sortBy));
            }
        }

        /// <summary>
        /// Convert to PageReportModel.SortByCollection
        /// </summary>
        public System.Collections.Generic.IEnumerable<SortBy> GetSortings()
        {
            // ToList takes a snapshot; levels added or removed after the call do not show up in
            // the returned sequence.
            return this.Select(a => a.SortBy).ToList();
        }
    }
}
