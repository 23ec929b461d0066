/*
 * Presents one filter in the property grid as three Data-category entries: the filter expression,
 * the operator and the list of filter values. The expression and operator are bound directly to
 * the model filter. The values are bound to a FilterValuesDesigner that wraps the filter's value
 * list and is edited with FilterValuesCollectionEditor. Order indices 0, 1 and 2 are attached to
 * these three entries.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Borders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ViewModel.Formatting;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	[TypeConverter(typeof(OrderedExpandableObjectConverter))]
	internal sealed class FilterDesigner : ItemDesignerBase, IItemDesigner<Filter>
	{
		public FilterDesigner(Filter filter) : base()
		{
			Component = filter;
			// The filter is dereferenced here, so a null filter fails with a
			// NullReferenceException after Component has been set.
			FilterValues = new FilterValuesDesigner(filter.FilterValues);
			AddProperty<Filter>(filter, x => x.FilterExpression, Categories.Data,
				new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)),
				new DisplayNameAttribute(Design.Resources.CommonResources.PropertyFilterExpression),
				new OrderIndexAttribute(0));
			AddProperty<Filter>(filter, x => x.Operator, Categories.Data,
				new DisplayNameAttribute(Design.Resources.CommonResources.PropertyFilterOperator),
				new OrderIndexAttribute(1));
			AddProperty<FilterDesigner>(this, x => x.FilterValues, Categories.Data,
				new EditorAttribute(typeof(FilterValuesCollectionEditor), typeof(UITypeEditor)),
				new DisplayNameAttribute(Design.Resources.CommonResources.PropertyFilterValues),
				new OrderIndexAttribute(2));
		}

		public Filter Component { get; private set; }
		public FilterValuesDesigner FilterValues { get; private set; }
	}
}
