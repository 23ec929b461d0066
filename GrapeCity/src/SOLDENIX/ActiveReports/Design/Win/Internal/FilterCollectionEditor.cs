/*
 * Lets the designer edit a custom report item's filters in a collection editor. FilterItem wraps
 * each Filter so the grid can show its operator, values and expression, with the expression as
 * text. FilterCollectionEditor adds the underlying Filter to the item's CustomData.Filters when an
 * entry is created and removes it when the entry is destroyed. ExpressionValuesEditor starts each
 * new filter value as an empty-string expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class FilterItem
	{
		public readonly Filter Filter;

		public FilterItem(Filter filter)
		{
			Filter = filter;
		}

		public FilterOperator Operator
		{
			get { return Filter.Operator; }
			set { Filter.Operator = value; }
		}

		[Editor(typeof(ExpressionValuesEditor), typeof(UITypeEditor))]
		public ExpressionInfoCollection FilterValues
		{
			get { return Filter.FilterValues; }
		}

		public string FilterExpression
		{
			// The grid edits the expression as plain text; setting it converts the string back to
			// ExpressionInfo on the wrapped filter.
			get { return (string)Filter.FilterExpression; }
			set { Filter.FilterExpression = (ExpressionInfo)value; }
		}
	}

	internal sealed class FilterItemList : List<FilterItem>
	{
		public FilterItemList(IEnumerable<Filter> filters)
		{
			// Each wrapper shares its Filter object, so edits made through the list change the
			// original filters.
			AddRange(filters.Select(filter => new FilterItem(filter)));
		}
	}

	/// <summary>
	/// A basic collection editor for the filters.
	/// </summary>
	internal sealed class FilterCollectionEditor : CollectionEditor
	{
		public FilterCollectionEditor(Type rootType)
			: base(rootType)
		{
		}


		/// <inheritdoc />
		protected override object CreateInstance(Type itemType)
		{
			var filter = new Filter();
			var context = (CustomReportItem)Context.Instance;
			// The new filter is added to the report item's list when the editor creates it, and
			// the wrapper shares that same instance.
			context.CustomData.Filters.Add(filter);
			return new FilterItem(filter);
		}

		/// <inheritdoc />
		protected override void DestroyInstance(object instance)
		{
			var item = (FilterItem)instance;
			var context = (CustomReportItem)Context.Instance;
			// Removal goes through the wrapped Filter, keeping the report item's list in step with
			// the editor.
			context.CustomData.Filters.Remove(item.Filter);
			base.DestroyInstance(instance);
		}
	}

	/// <summary>
	/// A basic collection editor for the filter values.
	/// </summary>
	internal sealed class ExpressionValuesEditor : CollectionEditor
	{
		public ExpressionValuesEditor(Type type)
			: base(type)
		{
		}

		/// <inheritdoc />
		protected override object CreateInstance(Type itemType)
		{
			return ExpressionInfo.EmptyString;
		}
	}
}
