/*
 * SortBy holds the expression and direction for one sort key. It validates itself by reporting an
 * error when the expression is missing. A present expression goes through the shared expression
 * check, and an error is added if it uses a running value or row number. The constructor turns a
 * null expression into ExpressionInfo.EmptyString, but the setter does not, so Validate checks for
 * both.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Describes field and direction of sorting.
    /// </summary>
    [Serializable]
    public sealed class SortBy : IValidateable
    {
        private ExpressionInfo _sortExpression;
        private SortByDirection _direction;

        /// <summary>
        /// SortBy class constructor.
        /// </summary>
        public SortBy()
            : this(ExpressionInfo.EmptyString, SortByDirection.Ascending)
        { }

        /// <summary>
        /// Initializes new instance of SortBy.
        /// </summary>
        /// <param name="sortExpression">Expression to sort by.</param>
        /// <param name="direction">Direction for sorting.</param>
        public SortBy(ExpressionInfo sortExpression, SortByDirection direction)
        {
            // Only construction normalizes null; assigning null through SortExpression later
            // stores it as null.
            _sortExpression = sortExpression ?? ExpressionInfo.EmptyString;
            _direction = direction;
        }

        /// <summary>
        /// Gets or sets the Sort expression.
        /// </summary>
        public ExpressionInfo SortExpression
        {
            get { return _sortExpression; }
            set { _sortExpression = value; }
        }

        /// <summary>
        /// Gets or sets the sorting Direction.
        /// </summary>
        public SortByDirection Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            List<ValidationEntry> entries = new List<ValidationEntry>();

            // A null expression and the empty expression are treated the same here: both count as
            // a missing SortExpression and add an error entry.
            if (SortExpression == null || SortExpression == ExpressionInfo.EmptyString)
            {
                var exception = ValidationReportException.MissingRequiredElement("SortBy", "SortExpression");
                entries.Add(new ValidationEntry(Severity.Error, exception.Message, exception, this));
            }

            // The remaining checks are skipped for a missing expression, so a SortBy without an
            // expression produces exactly one entry.
            if (SortExpression != null && SortExpression != ExpressionInfo.EmptyString)
            {
                ReportComponentValidation.AddExpressionWarningFlagged(SortExpression, entries, context, "InvalidUnnamedElementExpression", new object[] { "SortBy", "SortExpressions", SortExpression.Expression }, this, false);

                // Sorting on a running value or row number is reported as an error, with the
                // expression text included in the message.
                if (SortExpression.ContainsRunningValueOrRowNumber())
                {
                    var message = string.Format(Rdl.AssemblyResources.Resources.SortWithRunningValue, SortExpression.Expression);
                    entries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
                }
            }
            return entries.ToArray();
        }
    }
}
