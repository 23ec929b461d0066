/*
 * Adapts report filters for property-grid editing. FilterWrapper forwards operator, values and
 * expression to its PageReportModel.Filter. FilterWrapperList wraps a sequence of filters one to
 * one, and ExpressionInfoCollectionEditor edits the filter values list.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class FilterWrapper
    {
        public readonly PageReportModel.Filter Filter;

        public FilterWrapper(PageReportModel.Filter filter)
        {
            this.Filter = filter;
        }

        public PageReportModel.FilterOperator Operator
        {
            get => Filter.Operator;
            set => Filter.Operator = value;
        }

        [Editor(typeof(ExpressionInfoCollectionEditor), typeof(UITypeEditor))]
        public PageReportModel.ExpressionInfoCollection FilterValues => (PageReportModel.ExpressionInfoCollection)Filter.FilterValues;

        public string FilterExpression
        {
            get => (string)Filter.FilterExpression;
            // Converts between the expression and its string form in both directions, so the grid
            // edits the expression as plain text.
            set => Filter.FilterExpression = (Enterprise.Data.Expressions.ExpressionInfo)value;
        }
    }

    internal sealed class FilterWrapperList : System.Collections.Generic.List<FilterWrapper>
    {
        /// <summary>
        /// Wraps only the filters present at construction. Edits reach the same Filter objects, but
        /// filters added to the source later are not included.
        /// </summary>
        public FilterWrapperList(System.Collections.Generic.IEnumerable<PageReportModel.Filter> filters)
        {
            this.AddRange(filters.Select(item => new FilterWrapper(item)));
        }
    }


    internal sealed class ExpressionInfoCollectionEditor : CollectionEditor
    {
        public ExpressionInfoCollectionEditor(Type type) : base(type)
        {
        }

        /// <summary>
        /// Every added item starts as ExpressionInfo.EmptyString, whatever itemType is requested.
        /// </summary>
        protected override object CreateInstance(Type itemType)
        {
            return Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
        }
    }
}
