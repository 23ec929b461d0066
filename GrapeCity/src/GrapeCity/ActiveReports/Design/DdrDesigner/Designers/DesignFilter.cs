/*
 * Converts between the report model's Filter, which keeps all its operands in one FilterValues
 * list, and a design-time object that spreads those operands over separate properties so each can
 * be edited on its own. The Filter constructor reads the list into the slots that match the
 * operator, ToFilter rebuilds a Filter from those slots, and ToString renders the one-line
 * summary. The operator decides which slots count: Between uses the two bound values, In uses the
 * collection, and every other operator uses the single value. Slots for other operators keep
 * whatever they hold, but ToFilter and ToString ignore them.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Wrapper class for <see cref="Filter"/> for Design-Time, where Filter Expression String is replaced by
    /// <see cref="ExpressionInfo"/>. This lets us control how FilterExpression property are edited in Designer.
    /// </summary>
    public class DesignFilter
    {
        private FilterOperator _filterOperator;
        /// <summary>
        /// Each operand slot starts as an expression built from an empty string rather than null,
        /// so ToFilter and ToString have a value to pass on even when the source filter supplied
        /// none.
        /// </summary>
        private ExpressionInfo _singleValue = ExpressionInfo.FromString(string.Empty);

        private ExpressionInfo _betweenValue1 = ExpressionInfo.FromString(string.Empty);

        private ExpressionInfo _betweenValue2 = ExpressionInfo.FromString(string.Empty);

        /// <summary>
        /// The field is read-only, so outside the constructors the collection object is never
        /// replaced; In operands are edited through the collection that InValues returns.
        /// </summary>
        private readonly ExpressionInfoCollection _inValues = new ExpressionInfoCollection();

        /// <summary>
        /// Creates a new instance of <c>DesignFilter</c>
        /// </summary>
        /// <remarks> Exists for the compatibility with Designer Serializer </remarks>
        public DesignFilter()
        {
            _inValues = new ExpressionInfoCollection();
        }

        /// <summary>
        /// Initializes a new instance of <c>DesignFilter</c> with the specified <see cref="Filter"/>.
        /// </summary>
        public DesignFilter(Filter filter)
        {
            // The expression and the operator are copied as they are; only the operands are split
            // by operator below.
            FilterExpression = filter.FilterExpression;
            _filterOperator = filter.Operator;
            // Values beyond those the operator uses are dropped. For example, a filter whose
            // operator is neither Between nor In and whose values are [A, B] keeps only A.
            if (_filterOperator != FilterOperator.Between && _filterOperator != FilterOperator.In)
            {
                if (filter.FilterValues != null && filter.FilterValues.Count >= 1)
                {
                    _singleValue = filter.FilterValues[0];
                }
            }
            else
            {
                if (_filterOperator == FilterOperator.Between)
                {
                    // Between needs at least two values. With only one, both bounds stay empty and
                    // that value is lost; with three, the third is ignored.
                    if (filter.FilterValues != null && filter.FilterValues.Count >= 2)
                    {
                        _betweenValue1 = filter.FilterValues[0];
                        _betweenValue2 = filter.FilterValues[1];
                    }
                }
                else if (_filterOperator == FilterOperator.In)
                {
                    // Every value is appended in order; a null or empty list leaves the collection
                    // empty.
                    if (filter.FilterValues != null && filter.FilterValues.Count > 0)
                    {
                        foreach (ExpressionInfo expressionInfo in filter.FilterValues)
                        {
                            _inValues.Add(expressionInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter expression
        /// </summary>
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FieldsListStringExpressionInfoConverter))]
        public virtual ExpressionInfo FilterExpression { get; set; }

        /// <summary>
        /// Gets or sets the filter operator
        /// </summary>
        public FilterOperator FilterOperator
        {
            get { return _filterOperator; }
            set { _filterOperator = value; }
        }

        /// <summary>
        /// Gets or sets the single filter value
        /// </summary>
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ParentFieldsListStringExpressionInfoConverter))]
        public ExpressionInfo SingleValue
        {
            get { return _singleValue; }
            set { _singleValue = value; }
        }

        /// <summary>
        /// Gets or sets the Between filter value1
        /// </summary>
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ParentFieldsListStringExpressionInfoConverter))]
        public ExpressionInfo BetweenValue1
        {
            get { return _betweenValue1; }
            set { _betweenValue1 = value; }
        }

        /// <summary>
        /// Gets or sets the Between filter value2
        /// </summary>
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ParentFieldsListStringExpressionInfoConverter))]
        public ExpressionInfo BetweenValue2
        {
            get { return _betweenValue2; }
            set { _betweenValue2 = value; }
        }

        /// <summary>
        /// Gets the list of In filter values
        /// </summary>
        public ExpressionInfoCollection InValues
        {
            get { return _inValues; }
        }

        /// <summary>
        /// Returns the <see cref="Filter"/> corresponding to this instance.
        /// </summary>
        /// <param name="designFilter">Source <see cref="DesignFilter"/>.</param>
        /// <returns>Converted <see cref="Filter"/>.</returns>
        public static Filter ToFilter(DesignFilter designFilter)
        {
            // This is the inverse of the Filter constructor: the operator again chooses which
            // slots are written to FilterValues.
            var filter = new Filter
            {
                FilterExpression = designFilter.FilterExpression,
                Operator = designFilter.FilterOperator
            };
            // Exactly one value is added here, even when SingleValue still holds its initial empty
            // expression, so loading a filter with no values and converting it back gives a filter
            // with one value.
            if (filter.Operator != FilterOperator.In && filter.Operator != FilterOperator.Between)
            {
                filter.FilterValues.Add(designFilter.SingleValue);
            }
            else if (filter.Operator == FilterOperator.Between)
            {
                // Both bounds are always written, in order, so the result passes the constructor's
                // two-value check when it is loaded again.
                filter.FilterValues.Add(designFilter.BetweenValue1);
                filter.FilterValues.Add(designFilter.BetweenValue2);
            }
            else if (filter.Operator == FilterOperator.In)
            {
                // An empty InValues yields a Filter with no values.
                foreach (var expressionInfo in designFilter.InValues)
                {
                    filter.FilterValues.Add(expressionInfo);
                }
            }
            return filter;
        }

        /// <summary>
        /// Builds the summary from the shortened expression, the localized operator name and the
        /// operands. The operator name is found by mapping the operator to a resource key through
        /// OperatorsMap and reading that key from the resource manager.
        /// </summary>
        public override string ToString()
        {
            if (_filterOperator == FilterOperator.Between)
            {
                // Between uses a resource format string whose placeholders take the expression,
                // the operator name and both bounds; the bounds are passed without shortening,
                // unlike the single value below.
                return string.Format(CommonSmartPanel.FilterFromat,
                                     ReportDesignHelpers.ShortenDisplayText((string)FilterExpression),
                                     Resources.Ddr.Resources.ResourceManager.GetString(DataSet.DataSetPagesConstants.OperatorsMap[FilterOperator.Between]),
                                     _betweenValue1,
                                     _betweenValue2);
            }
            else if (_filterOperator == FilterOperator.In)
            {
                string values = String.Empty;
                // The first value is appended without a separator so the list has no leading one;
                // each later value gets the separator in front, and the result is wrapped in
                // parentheses.
                foreach (var expressionInfo in _inValues)
                {
                    if (String.IsNullOrEmpty(values))
                    {
                        values += (string)expressionInfo;
                        continue;
                    }
                    values += " ," + (string)expressionInfo;
                }
                return string.Format("{0} {1} ({2})",
                                     ReportDesignHelpers.ShortenDisplayText((string)FilterExpression),
                                     Resources.Ddr.Resources.ResourceManager.GetString(DataSet.DataSetPagesConstants.OperatorsMap[FilterOperator.In]),
                                     values);
            }
            // Every operator other than Between and In ends up here in the "expression operator
            // value" form, with both sides shortened.
            return string.Format("{0} {1} {2}",
                                 ReportDesignHelpers.ShortenDisplayText((string)FilterExpression),
                                 Resources.Ddr.Resources.ResourceManager.GetString(DataSet.DataSetPagesConstants.OperatorsMap[_filterOperator]),
                                 ReportDesignHelpers.ShortenDisplayText((string)_singleValue));
        }
    }
}
