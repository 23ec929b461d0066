/*
 * Exposes sparkline filters to a property grid. FilterDesigner passes the operator, values and
 * expression straight to the wrapped Filter, and FilterCollection wraps a sequence of filters one
 * to one. FilterCollectionEditor keeps the report item's own filter list in step with grid edits,
 * adding a filter on create and removing it on destroy, while FilterValueCollectionDesigner edits
 * each filter's value list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Dashboard.Design.Designers.Sparkline
{
	internal sealed class FilterDesigner
	{
		/// <summary>
		/// Public so the collection editor can reach the model object to remove it; every property
		/// below reads and writes through it, so nothing is cached here.
		/// </summary>
		public readonly Filter Filter;

		public FilterDesigner(Filter filter)
		{
			Filter = filter;
		}

		public FilterOperator Operator
		{
			get { return Filter.Operator; }
			set { Filter.Operator = value; }
		}

		[Editor(typeof(FilterValueCollectionDesigner), typeof(System.Drawing.Design.UITypeEditor))]
		public ExpressionInfoCollection FilterValues => Filter.FilterValues;

		public string FilterExpression
		{
			get { return Filter.FilterExpression; }
			set { Filter.FilterExpression = value; }
		}
	}

	internal sealed class FilterCollection : List<FilterDesigner>
	{
		public FilterCollection(IEnumerable<Filter> filters)
		{
			AddRange(filters.Select(item => new FilterDesigner(item)));
		}
	}

	internal sealed class FilterCollectionEditor : CollectionEditor
	{
		public FilterCollectionEditor(Type type) : base(type)
		{
		}

		protected override object CreateInstance(Type itemType)
		{
			// The editor's context instance must be a CustomReportItem, or the cast below throws;
			// the new filter joins the model list before its wrapper is returned.
			var filter = new Filter();

			((CustomReportItem)Context.Instance).CustomData.Filters.Add(filter);

			return new FilterDesigner(filter);
		}

		protected override void DestroyInstance(object instance)
		{
			var filter = (FilterDesigner)instance;

			((CustomReportItem)Context.Instance).CustomData.Filters.Remove(filter.Filter);

			base.DestroyInstance(instance);
		}
	}

	internal sealed class FilterValueCollectionDesigner : CollectionEditor
	{
		public FilterValueCollectionDesigner(Type type) : base(type)
		{
		}

		protected override object CreateInstance(System.Type itemType)
		{
			return ExpressionInfo.EmptyString;
		}
	}
}
