using GrapeCity.ActiveReports.Rdl;
using System;
using System.Collections;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.Enterprise.Data.Expressions;


namespace GrapeCity.ActiveReports.PageReportModel
{
    using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
    /// <summary>
    /// Defines a series grouping inside a chart.
    /// </summary>
    [Serializable]
    [System.ComponentModel.ToolboxItem(false)]
    public sealed class SeriesGrouping : ReportComponent, IValidateable
    {
        private DynamicCategoriesSeries _dynamicSeries = 
            new DynamicCategoriesSeries();
        private StaticMemberCollection _staticSeries = 
            new StaticMemberCollection();
        private Style _style = new Style();

        public SeriesGrouping()
        {
        }

        /// <summary>
        /// Returns or sets the dynamics series.
        /// </summary>
        public DynamicCategoriesSeries DynamicSeries
        {
            get { return _dynamicSeries; }
            set { _dynamicSeries = value; }
        }

        /// <summary>
        /// Returns the static series.
        /// </summary>
        public StaticMemberCollection StaticSeries
        {
            get { return _staticSeries; }
        }

        /// <summary>
        /// Returns or sets the style of the grouping.
        /// </summary>
        public Style Style
        {
            get { return _style; }
            set { _style = value; }
        }

        /// <summary>
        /// Validate method; must not allow static and dynamic
        /// series to be mixed together; hence we check and
        /// raise an error.
        /// </summary>
        /// <returns>Validation Entries</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            var entries = new ArrayList();

            // disallow using both static and dynamic series definition
            // at the same time
            if (this.DynamicSeries != null)
            {
                // Mixing is only reported when the dynamic label is non-empty; static series with
                // an unlabeled dynamic series pass this check.
                if (this.StaticSeries.Count > 0 && this.DynamicSeries.Label != null && !this.DynamicSeries.Label.IsEmptyString)
                {
                    string message = AssemblyResources.Resources.MDXChartCannotHaveMultipleDynamicAndStaticSeriesDefinitions;
                    entries.Add(new ValidationEntry(Severity.Error, message,
                        new InvalidOperationException(message), this));
                }

                // The dynamic series is validated only when it is in use, meaning it has a label
                // or group expressions; the default empty one is skipped so it does not raise
                // missing-element errors.
                if ((DynamicSeries.Label != null && !DynamicSeries.Label.IsEmptyString) ||
                    (DynamicSeries.Grouping != null && DynamicSeries.Grouping.GroupExpressions.Count != 0))
                {
                    entries.AddRange(this.DynamicSeries.Validate(context));
                }
            }

            foreach (StaticMember ptClause in this.StaticSeries)
            {
                entries.AddRange(ptClause.Validate(context));
            }

            return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
        }

    }

    /// <summary>
    /// Defines a set of dynamic series grouped expressions
    /// </summary>
    [Serializable]
    public sealed class DynamicCategoriesSeries : IValidateable
    {
        private Grouping _grouping = new Grouping();
        private SortByCollection _sorting = new SortByCollection();
        private ExpressionInfo _label = ExpressionInfo.EmptyString;

        public DynamicCategoriesSeries()
        {
        }

        /// <summary>
        /// Returns or sets the grouping defintion
        /// </summary>
        public Grouping Grouping
        {
            get { return _grouping; }
            set { _grouping = value; }
        }

        /// <summary>
        /// Returns the collection of sorting definitions.
        /// </summary>
        public SortByCollection Sorting
        {
            get { return _sorting; }
        }

        /// <summary>
        /// Returns or sets the expressions used to name
        /// the category group.
        /// </summary>
        public ExpressionInfo Label
        {
            get { return _label; }
            set { _label = value; }
        }

        /// <summary>
        /// Validate method; must have at least the grouping
        /// definition
        /// </summary>
        /// <returns>Validation Entries</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            var entries = new ArrayList();

            // Grouping.Name is read without a null check, so a grouping with a null name would
            // throw here rather than add an entry.
            if (this.Grouping == null || this.Grouping.Name.Length == 0)
            {
                ValidationReportException ex =
                    ValidationReportException.MissingRequiredElement(
                        "DynamicSeries/Category", "Grouping");
                entries.Add(new ValidationEntry(Severity.Error, ex.Message,
                    ex, this));
            }

            // An empty label counts as missing for dynamic series, unlike StaticMember, which
            // allows empty labels.
            if (Label == null || Label.IsEmptyString)
            {
                ValidationReportException ex = ValidationReportException.
                    MissingRequiredElement("DynamicSeries/Category", "Label");
                entries.Add(new ValidationEntry(Severity.Error, ex.Message,
                    ex, this));
            }

            ReportComponentValidation.AddExpressionWarning(Label, entries, context, "InvalidUnnamedElementExpression", 
                new object[] {@"DynamicsSeries/Category", "Label", Label}, this);

            if (this.Grouping != null)
            {
                // Page breaks on a chart's dynamic grouping are reported as information only, not
                // as an error.
                if (this.Grouping.PageBreak.BreakLocation != BreakLocation.None)
                {
                    string message = AssemblyResources.Resources.MDXDynamicSeriesPageBreaksIgnored;
                    entries.Add(new ValidationEntry(Severity.Information, message, this));
                }

                // The grouping's own validation runs only when it has a name or expressions, to
                // avoid duplicate errors for an unset grouping.
                if (this.Grouping.Name.Length > 0 || this.Grouping.GroupExpressions.Count > 0)
                    entries.AddRange(this.Grouping.Validate(context));
            }

            return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
        }

    }

    /// <summary>
    /// Defines a static series
    /// </summary>
    [Serializable]
    public sealed class StaticMember : IValidateable
    {
        private ExpressionInfo _label = ExpressionInfo.EmptyString;

        public StaticMember()
        {
        }

        public ExpressionInfo Label
        {
            get { return _label; }
            set { _label = value; }
        }

        /// <summary>
        /// Validate method; allows empty label - expect defaulting
        /// behavior by report item.
        /// </summary>
        /// <returns>Validation Entries</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            var entries = new ArrayList();

            // label can be empty, but not missing
            if (Label == null)
            {

                ValidationReportException ex =
                    ValidationReportException.MissingRequiredElement
                    ("StaticMember", "Label");
                entries.Add(new ValidationEntry(Severity.Error, ex.Message,
                    ex, this));
            }

            ReportComponentValidation.AddExpressionWarning(Label, entries, context, "InvalidUnnamedElementExpression",
                new object[] {"StaticMember", "Label", Label}, this);

            return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
        }

    }

}
