/*
 * Wraps one SortBy so it can be edited in a property grid. SortExpression reads and writes
 * straight through to the wrapped SortBy, so edits change that object itself. ToString shows a
 * shortened form of the expression text.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using SortBy = GrapeCity.ActiveReports.PageReportModel.SortBy;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal sealed class DesignSorting
    {
        #region Properties

        internal SortBy SortBy { get; private set; }

        #endregion

        /// <summary>
        /// The parameterless constructor gives BindingList.AddNew a way to create an entry; the new
        /// entry wraps a fresh, empty SortBy.
        /// </summary>
        public DesignSorting() : this(new SortBy())
        {
        }

        public DesignSorting(SortBy sortBy)
        {
            SortBy = sortBy;
        }

        [TypeConverter(typeof(FieldsListStringExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ExpressionInfo SortExpression
        {
            get => SortBy.SortExpression;
            set => SortBy.SortExpression = value;
        }

        public override string ToString()
        {
            return DesignerUtilities.ShortenDisplayText((string)SortExpression);
        }
    }
}
