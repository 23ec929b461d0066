/*
 * Exposes a dashboard item's filters to the property grid through FilterItem wrappers.
 * FilterCollectionEditor appends a new Filter to the edited CustomReportItem's CustomData.Filters
 * when the dialog creates one and removes it when one is destroyed. ExpressionInfoCollectionEditor
 * edits a filter's value list, seeding each new entry with an empty expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Wrapper whose property setters write straight through to the wrapped Filter, so grid edits
    /// change the model directly.
    /// </summary>
    internal sealed class FilterItem
    {
        public readonly Filter Filter;

        public FilterItem(Filter filter)
        {
            Filter = filter;
        }

        public FilterOperator Operator
        {
            get => Filter.Operator;
            set => Filter.Operator = value;
        }

        [Editor(typeof(ExpressionInfoCollectionEditor), typeof (UITypeEditor))]
        public ExpressionInfoCollection FilterValues => (ExpressionInfoCollection)Filter.FilterValues;

        /// <summary>
        /// The expression is shown as a string and converted back to ExpressionInfo on assignment,
        /// using explicit casts in both directions.
        /// </summary>
        public string FilterExpression
        {
            get => (string)Filter.FilterExpression;
            set => Filter.FilterExpression = (ExpressionInfo)value;
        }
    }

    internal sealed class FilterItemList : List<FilterItem>
    {
        public FilterItemList(IEnumerable<Filter> filters) : base(filters.Select(p => new FilterItem(p))) { }
    }

    internal sealed class FilterCollectionEditor : CollectionEditor
    {
        public FilterCollectionEditor(Type type) : base(type)
        {
        }

        protected override object CreateInstance(Type itemType)
        {
            // The filter is appended to the model at creation, before the dialog is confirmed.
            var filter = new Filter();
            ((CustomReportItem)Context.Instance).CustomData.Filters.Add(filter);
            return new FilterItem(filter);
        }

        protected override void DestroyInstance(object instance)
        {
            var filterProperties = (FilterItem)instance;
            ((CustomReportItem)Context.Instance).CustomData.Filters.Remove(filterProperties.Filter);
            base.DestroyInstance(instance);
        }
    }

    internal sealed class ExpressionInfoCollectionEditor : CollectionEditor
    {
        public ExpressionInfoCollectionEditor(Type type) : base(type) { }

        protected override object CreateInstance(Type itemType)
        {
            // Every new value entry starts as ExpressionInfo.EmptyString.
            return ExpressionInfo.EmptyString;
        }
    }
}
