using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Edit value holder for filter.
	/// </summary>
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DesignFilter
	{
		private FilterOperator _filterOperator;
		private ExpressionInfo _singleValue = ExpressionInfo.FromString(string.Empty);
		private ExpressionInfo _betweenValue1 = ExpressionInfo.FromString(string.Empty);
		private ExpressionInfo _betweenValue2 = ExpressionInfo.FromString(string.Empty);
		/// <summary>
		/// Shared by reference: InValues exposes this same collection, and the Filter constructor
		/// appends the source filter's values into it.
		/// </summary>
		private readonly ExpressionInfoCollection _inValues = new ExpressionInfoCollection();

		/// <summary>
		/// Creates new instance of the <see cref="DesignFilter"/>.
		/// </summary>
		public DesignFilter()
		{
			_inValues = new ExpressionInfoCollection();
		}

		/// <summary>
		/// Creates new instance of the <see cref="DesignFilter"/>.
		/// </summary>
		public DesignFilter(Filter filter)
		{
			// Only the values slots that suit the operator are read. The others keep their
			// empty-expression defaults.
			FilterExpression = filter.FilterExpression;
			_filterOperator = filter.Operator;
			if (_filterOperator != FilterOperator.Between && _filterOperator != FilterOperator.In)
			{
				// With no values present, SingleValue stays an empty expression rather than
				// failing on index 0.
				if (filter.FilterValues == null || filter.FilterValues.Count < 1)
				{
					return;
				}
				_singleValue = filter.FilterValues[0];
			}
			else
			if (_filterOperator == FilterOperator.Between)
			{
				// Fewer than two values leaves both range ends empty. Values beyond the second are
				// ignored.
				if (filter.FilterValues != null && filter.FilterValues.Count >= 2)
				{
					_betweenValue1 = filter.FilterValues[0];
					_betweenValue2 = filter.FilterValues[1];
				}
			}
			else if (_filterOperator == FilterOperator.In && filter.FilterValues != null && filter.FilterValues.Count > 0)
			{
				// Entries are added as the same ExpressionInfo instances, in source order.
				foreach (var expressionInfo in filter.FilterValues)
				{
					_inValues.Add(expressionInfo);
				}
			}
		}

		/// <summary>
		/// Gets and sets a filter expression.
		/// </summary>
		[TypeConverter(typeof(FieldsListStringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public virtual ExpressionInfo FilterExpression { get; set; }

		/// <summary>
		/// Gets and sets an operator for comparison.
		/// </summary>
		public FilterOperator FilterOperator { get => _filterOperator; set => _filterOperator = value; }

		/// <summary>
		/// Single value for comparison used for operators such as Equal, NotEqual, LessThan, GreaterThan, GreaterThanOrEqual, LessThanOrEqual, Like, NotLike.
		/// </summary>
		[TypeConverter(typeof(ParentFieldsListStringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo SingleValue { get => _singleValue; set => _singleValue = value; }

		/// <summary>
		/// First range value for comparison used for <see cref="FilterOperator.Between"/> operator.
		/// </summary>
		[TypeConverter(typeof(ParentFieldsListStringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo BetweenValue1 { get => _betweenValue1; set => _betweenValue1 = value; }

		/// <summary>
		/// Second range value for comparison used for <see cref="FilterOperator.Between"/> operator.
		/// </summary>
		[TypeConverter(typeof(ParentFieldsListStringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo BetweenValue2 { get => _betweenValue2; set => _betweenValue2 = value; }

		/// <summary>
		/// Array of valid values for <see cref="FilterOperator.In"/> operator.
		/// </summary>
		public ExpressionInfoCollection InValues => _inValues;

		/// <summary>
		/// Converts <see cref="DesignFilter"/> to standard <see cref="Filter"/>.
		/// </summary>
		public static Filter ToFilter(DesignFilter designFilter)
		{
			Filter filter = new Filter
			{
				FilterExpression = designFilter.FilterExpression,
				Operator = designFilter.FilterOperator
			};
			// Every operator other than In and Between gets exactly one value, even when
			// SingleValue is an empty expression.
			if (filter.Operator != FilterOperator.In && filter.Operator != FilterOperator.Between)
			{
				filter.FilterValues.Add(designFilter.SingleValue);
			}
			else
			if (filter.Operator == FilterOperator.Between)
			{
				// Lower bound first, then upper bound. Filter evaluation reads them by position.
				filter.FilterValues.Add(designFilter.BetweenValue1);
				filter.FilterValues.Add(designFilter.BetweenValue2);
			}
			else if (filter.Operator == FilterOperator.In)
			{
				// An empty InValues yields an In filter with no values.
				foreach (var expressionInfo in designFilter.InValues)
				{
					filter.FilterValues.Add(expressionInfo);
				}
			}
			return filter;
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			// Between is shown through the localized format string with both ends. Unlike the
			// other values, these ends are not shortened.
			if (_filterOperator == FilterOperator.Between)
			{
				return string.Format(Common.FilterFromat,
					DesignerUtilities.ShortenDisplayText((string)FilterExpression),
					DataSetPagesConstants.OperatorsMap[FilterOperator.Between],
					_betweenValue1,
					_betweenValue2);
			}
			if (_filterOperator == FilterOperator.In)
			{
				var filterStr = string.Empty;
				foreach (var expressionInfo in _inValues)
				{
					// Checking the text rather than the position means that while the joined text
					// is still empty, an entry is appended without the separator. Two values "1"
					// and "2" give "1 ,2".
					if (string.IsNullOrEmpty(filterStr))
					{
						filterStr += (string)expressionInfo;
					}
					else
					{
						filterStr = filterStr + " ," + (string)expressionInfo;
					}
				}
				return $"{DesignerUtilities.ShortenDisplayText((string)FilterExpression)} {DataSetPagesConstants.OperatorsMap[FilterOperator.In]} ({filterStr})";
			}
			// Covers every single-value operator. The operator must have an entry in OperatorsMap,
			// or the lookup throws.
			return $"{DesignerUtilities.ShortenDisplayText((string)FilterExpression)} {DataSetPagesConstants.OperatorsMap[_filterOperator]} {DesignerUtilities.ShortenDisplayText((string)_singleValue)}";
		}
	}
}
