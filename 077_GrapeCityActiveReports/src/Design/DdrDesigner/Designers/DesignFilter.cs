/*
 * DesignFilter holds one report Filter in a form the property grid can edit. Its values are split
 * by operator into a single value, two Between bounds or a list of In values. The Filter
 * constructor spreads FilterValues into those slots, and ToFilter rebuilds a Filter from only the
 * slot the current operator uses. ToString builds display text from localized operator names. The
 * three provider classes implement IFiltersPropertyProvider. They get their filter list from
 * settable properties with an optional callback, from a report item's "Filters" property, or from
 * a custom report item's CustomData.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.Resources.Ddr;
	using GrapeCity.ActiveReports.Design.Win;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.Enterprise.Data.Expressions;
	using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr;

	/// <summary>
	/// Class for filter item with design time property
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DesignFilter
	{
		/// <summary>
		/// The operator decides which value slot ToFilter and ToString read. The setter clears
		/// nothing, so the other slots keep their values when the operator changes.
		/// </summary>
		private FilterOperator _filterOperator;
		/// <summary>
		/// The value fields start as empty expressions, so they are non-null even when the source
		/// filter has no values.
		/// </summary>
		private ExpressionInfo _singleValue = ExpressionInfo.FromString(string.Empty);
		private ExpressionInfo _betweenValue1 = ExpressionInfo.FromString(string.Empty);
		private ExpressionInfo _betweenValue2 = ExpressionInfo.FromString(string.Empty);
		/// <summary>
		/// This same collection instance is returned by InValues, so callers edit the In list in
		/// place.
		/// </summary>
		private readonly ExpressionInfoCollection _inValues = new ExpressionInfoCollection();

		/// <summary>
		/// .ctor
		/// </summary>
		public DesignFilter()
		{
			_inValues = new ExpressionInfoCollection();
		}

		/// <summary>
		/// .ctor
		/// </summary>
		/// <param name="filter"></param>
		public DesignFilter(Filter filter)
		{
			this.FilterExpression = filter.FilterExpression;
			this._filterOperator = filter.Operator;
			switch (_filterOperator)
			{
				case FilterOperator.Between:
					if (filter.FilterValues != null)
					{
						// A Between filter with fewer than two values keeps both bounds empty, and
						// values after the second are dropped; for example [1, 5, 9] gives bounds
						// 1 and 5.
						if (filter.FilterValues.Count >= 2)
						{
							_betweenValue1 = filter.FilterValues[0];
							_betweenValue2 = filter.FilterValues[1];
						}
					}

					break;
				case FilterOperator.In:
					if (filter.FilterValues != null)
					{
						if (filter.FilterValues.Count > 0)
						{
							// All In values are copied in their original order.
							foreach (var expressionInfo in filter.FilterValues)
							{
								_inValues.Add(expressionInfo);
							}
						}
					}

					break;
				// Every other operator uses only the first value; a null or empty list keeps the
				// empty default.
				default:
					if (filter.FilterValues != null)
					{
						if (filter.FilterValues.Count >= 1)
						{
							_singleValue = filter.FilterValues[0];
						}
					}

					break;
			}
		}

		/// <summary>
		/// gets or sets filer expresion
		/// </summary>
		[TypeConverter(typeof(FieldsListStringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public virtual ExpressionInfo FilterExpression
		{
			get;
			set;
		}

		/// <summary>
		/// gets or sets filter operator
		/// </summary>
		public FilterOperator FilterOperator
		{
			get => _filterOperator;
			set => _filterOperator = value;
		}

		/// <summary>
		/// gets or sets single filter value, (if operator not Between or In)
		/// </summary>
		[TypeConverter(typeof(ParentFieldsListStringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo SingleValue
		{
			get => _singleValue;
			set => _singleValue = value;
		}

		/// <summary>
		/// gets or sets first filter value (if operator Between)
		/// </summary>
		[TypeConverter(typeof(ParentFieldsListStringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo BetweenValue1
		{
			get => _betweenValue1;
			set => _betweenValue1 = value;
		}

		/// <summary>
		/// gets or sets second filter value (if operator Between)
		/// </summary>
		[TypeConverter(typeof(ParentFieldsListStringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo BetweenValue2
		{
			get => _betweenValue2;
			set => _betweenValue2 = value;
		}

		/// <summary>
		/// gets collections filter values (if operator In)
		/// </summary>
		public ExpressionInfoCollection InValues => _inValues;

		/// <summary>
		///  returns filter created from DesignFilter object
		/// </summary>
		/// <param name="designFilter"></param>
		/// <returns></returns>
		public static Filter ToFilter(DesignFilter designFilter)
		{
			// Only the current operator's slot is written. For example, Between with bounds "1"
			// and "10" gives FilterValues [1, 10], and SingleValue and InValues are left out.
			var filter = new Filter
			{
				FilterExpression = designFilter.FilterExpression,
				Operator = designFilter.FilterOperator
			};
			// Any operator other than In and Between produces exactly one value.
			if (filter.Operator != FilterOperator.In && filter.Operator != FilterOperator.Between)
			{
				filter.FilterValues.Add(designFilter.SingleValue);
			}
			else if (filter.Operator == FilterOperator.Between)
			{
				filter.FilterValues.Add(designFilter.BetweenValue1);
				filter.FilterValues.Add(designFilter.BetweenValue2);
			}
			else if (filter.Operator == FilterOperator.In)
			{
				// In values are added in list order, and an empty list produces a filter with no
				// values.
				foreach (var expressionInfo in designFilter.InValues)
				{
					filter.FilterValues.Add(expressionInfo);
				}
			}

			return filter;
		}

		/// <summary>
		/// returns string representation of this instance
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// The operator's display name comes from an OperatorsMap resource key resolved through
			// the Ddr resource manager. Between uses the FilterFromat resource with the
			// expression, the name and both bounds, and the bounds are not shortened.
			if (_filterOperator == FilterOperator.Between)
			{
				return string.Format(GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.FilterFromat,
					((string)FilterExpression).ShortenDisplayText(),
					Ddr.Resources.ResourceManager.GetString(Designers.DataSet.DataSetPagesConstants.OperatorsMap[FilterOperator.Between]), _betweenValue1, _betweenValue2);
			}

			if (_filterOperator == FilterOperator.In)
			{
				// The In values are joined with " ," and the first value has no separator, so
				// values A, B and C give "A ,B ,C".
				var stringValues = string.Empty;
				// Each ExpressionInfo is converted to string by the cast in the foreach.
				foreach (string expressionInfo in _inValues)
				{
					if (string.IsNullOrEmpty(stringValues))
					{
						stringValues += expressionInfo;
					}
					else
					{
						stringValues += " ," + expressionInfo;
					}
				}

				// This gives "<shortened expression> <operator name> (A ,B)".
				return string.Format("{0} {1} ({2})", ((string)FilterExpression).ShortenDisplayText(),
					Ddr.Resources.ResourceManager.GetString(Designers.DataSet.DataSetPagesConstants.OperatorsMap[FilterOperator.In]), stringValues);
			}

			// Both the expression and the single value are shortened for display.
			return string.Format("{0} {1} {2}", ((string)FilterExpression).ShortenDisplayText(), Ddr.Resources.ResourceManager.GetString(Designers.DataSet.DataSetPagesConstants.OperatorsMap[_filterOperator]), ((string)_singleValue).ShortenDisplayText());
		}
	}

	/// <summary>
	/// All the properties are plain settable values, so Filters must be assigned before
	/// SynchronizeFilters, which clears and refills it.
	/// </summary>
	internal sealed class FiltersPropertyProvider : IFiltersPropertyProvider
	{
		/// <summary>
		/// Update invokes this delegate; while it is null, Update does nothing.
		/// </summary>
		public Action UpdateAction;

		/// <summary>
		/// This callback is null when the parameterless constructor is used, and then synchronizing
		/// only refills Filters.
		/// </summary>
		private readonly Action<System.Collections.Generic.IList<Filter>> _synchronizeFilters;

		public FiltersPropertyProvider()
		{ }

		public FiltersPropertyProvider(Action<System.Collections.Generic.IList<Filter>> synchronizeFilters)
		{
			_synchronizeFilters = synchronizeFilters;
		}

		#region IFiltersPropertyProvider
		public IComponent Owner { get; set; }
		public PropertyDescriptor PropertyDescriptor { get; set; }
		public System.Collections.Generic.IList<Filter> Filters { get; set; }
		public void SynchronizeFilters(System.Collections.Generic.IEnumerable<Filter> filters)
		{
			// The list is cleared and refilled in enumeration order, and then the refilled list is
			// passed to the callback.
			Filters.Clear();
			foreach (var filter in filters)
			{
				Filters.Add(filter);
			}
			if (_synchronizeFilters != null)
			{
				_synchronizeFilters(this.Filters);
			}
		}
		#endregion

		public void Update()
		{
			if (UpdateAction != null)
			{
				UpdateAction();
			}
		}

	}

	/// <summary>
	/// Reads filters from the report item through its property named "Filters"; Update is empty.
	/// </summary>
	internal sealed class DefaultFiltersPropertyProvider : IFiltersPropertyProvider
	{
		private readonly ReportItem _reportItem;

		public DefaultFiltersPropertyProvider(ReportItem reportItem)
		{
			_reportItem = reportItem;
		}

		public void Update()
		{
		}

		#region IFiltersPropertyProvider
		public IComponent Owner => _reportItem;

		/// <summary>
		/// The descriptor is looked up by name on the item's runtime type at every access.
		/// </summary>
		public PropertyDescriptor PropertyDescriptor => TypeDescriptor.GetProperties(_reportItem.GetType())["Filters"];

		/// <summary>
		/// The list is read through the descriptor and cast to IList&lt;Filter&gt; each time it is
		/// accessed.
		/// </summary>
		public System.Collections.Generic.IList<Filter> Filters => (System.Collections.Generic.IList<Filter>)this.PropertyDescriptor.GetValue(_reportItem);

		#endregion
	}

	/// <summary>
	/// CustomDataFilters
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CustomDataFiltersPropertyProvider : IFiltersPropertyProvider
	{
		private const string FiltersName = "Filters";

		private readonly CustomReportItem _reportItem;

		/// <summary>
		/// CustomDataFilters
		/// </summary>
		/// <param name="reportItem"></param>
		public CustomDataFiltersPropertyProvider(CustomReportItem reportItem)
		{
			_reportItem = reportItem;
		}

		/// <summary>
		/// CustomDataFilters
		/// </summary>
		public IComponent Owner => _reportItem;

		/// <summary>
		/// CustomDataFilters
		/// </summary>
		public PropertyDescriptor PropertyDescriptor => null;

		/// <summary>
		/// CustomDataFilters
		/// </summary>
		public System.Collections.Generic.IList<Filter> Filters => _reportItem.CustomData.Filters;

		/// <summary>
		/// CustomDataFilters
		/// </summary>
		public void Update()
		{
		}
	}
}
