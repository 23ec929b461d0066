namespace GrapeCity.ActiveReports.PageReportModel
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Linq;
    using GrapeCity.ActiveReports.Core.Rdl.Serializers;
    using GrapeCity.ActiveReports.Rdl;
    using GrapeCity.ActiveReports.Rdl.Validation;
    using GrapeCity.Enterprise.Data.Expressions;

    /// <summary>
    /// Defines a subreport to be drawn as part of the body of a <see cref="ReportItem"/>.
    /// </summary>
    [LocalizedDisplayName("SubreportDisplayName")]
    [ToolboxItem(false)]
    public sealed class Subreport : ReportItem
    {
        private bool _mergeTransactions = false;
        private bool _substituteTheme = false;
        /// <summary>
        /// ReportName is never null; the setter turns null into an empty string, which Validate
        /// reports as missing.
        /// </summary>
        private string _reportName = "";
        /// <summary>
        /// The style sheet is inherited by default, in line with the DefaultValue(true) attribute
        /// below.
        /// </summary>
        private bool _inheritStyleSheet = true;
        private ExpressionInfo _noRows = ExpressionInfo.EmptyString;
        /// <summary>
        /// The collection is created here and has no setter, so callers change it in place.
        /// </summary>
        private ParameterCollection _parameters = new ParameterCollection();

        /// <summary>
        /// Gets or sets an expression for the page name of the subreport.
        /// </summary>
        public ExpressionInfo PageName { get; set; } = ExpressionInfo.EmptyString;

        /// <summary>
        /// Initializes a new instance of the Subreport class.
        /// </summary>
        public Subreport()
        {
        }

        /// <summary>
        /// Gets or sets the <see cref="Name"/> of the subreport that will be displayed for the body of the report item.
        /// </summary>
        public string ReportName
        {
            get { return _reportName; }
            set
            {
                if (value == null)
                {
                    // Stored as an empty string so that ReportName.Length can be read safely in
                    // Validate.
                    value = "";
                }
                _reportName = value;
            }
        }

        /// <summary>
        /// Gets or sets if the transactions between the parent report and the subreport will be merged.
        /// </summary>
        public bool MergeTransactions
        {
            get { return _mergeTransactions; }
            set { _mergeTransactions = value; }
        }

        /// <summary>
        /// Gets or sets if the theme on the parent report will be replace the theme on the subreport.
        /// </summary>
        public bool SubstituteThemeOnSubreport
        {
            get { return _substituteTheme; }
            set { _substituteTheme = value; }
        }

        /// <summary>
        /// Gets or sets whether the subreport should inherit the StyleSheet of the report editing it.
        /// </summary>
        [DefaultValue(true)]
        public bool InheritStyleSheet
        {
            get { return _inheritStyleSheet; }
            set { _inheritStyleSheet = value; }
        }

        /// <summary>
        /// Gets or sets an expression to display when the subreport has no data.
        /// </summary>
        public ExpressionInfo NoRows
        {
            get { return _noRows; }
            set { _noRows = value; }
        }

        /// <summary>
        /// Gets an open ended list of parameters that will be passed to the subreport when it renders.
        /// </summary>
        public ParameterCollection Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Gets or sets the name of the overflow placeholder of the subreport.
        /// </summary>
        public string OverflowName { get; set; }

        /// <summary>
        /// Returns an array of all top level expressions related to this object, including those of child objects.
        /// </summary>
        public override ExpressionInfo[] GetExpressions()
        {
            // Parameter expressions, NoRows and PageName are added after the base expressions.
            var expressions = new System.Collections.Generic.List<ExpressionInfo>();
            foreach (ExpressionInfo expression in base.GetExpressions())
            {
                expressions.Add(expression);
            }
            foreach (Parameter p in Parameters)
            {
                expressions.Add(p.Omit);
                expressions.Add(p.Value);
            }
            expressions.Add(NoRows);
            expressions.Add(PageName);
            // Unset expressions such as a parameter's Omit are left out, so the array holds no
            // nulls.
            return expressions.Where(x => x != null).ToArray();
        }

        /// <summary>
        /// Validates an instance of the item based on given rules.
        /// </summary>
        /// <param name="context">A context that holds validation rules.</param>
        /// <returns>An array of errors. If no errors have been found during validation, the array will be empty.</returns>
        /// <remarks>Internal API only. Do not use in custom code.</remarks>
        public override ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            ArrayList errors = new ArrayList();

            // An empty name is reported as a missing required element rather than thrown.
            if (ReportName.Length < 1)
            {
                var vrEx = ValidationReportException.MissingRequiredElement("Subreport", "ReportName");
                errors.Add(new ValidationEntry(Severity.Error, vrEx.Message, vrEx, this));
            }
            // The arguments fill the NoRows and PageName messages with the subreport's Name and
            // the bad value.
            ExpressionValidator.ValidateExpression(NoRows, errors, context, "InvalidSubreportNoRowsExpression", new object[] { "Subreport,", Name, NoRows }, this);
            ExpressionValidator.ValidateExpression(PageName, errors, context, "InvalidSubreportPageNameExpression", new object[] { "Subreport,", Name, PageName }, this);

            foreach (Parameter p in Parameters)
            {
                // Each parameter's errors are added after this item's own errors.
                errors.AddRange(p.Validate(context));
            }
            // Errors from the base item come last in the array.
            errors.AddRange(base.Validate(context));
            return (ValidationEntry[])errors.ToArray(typeof(ValidationEntry));
        }
    }
}
