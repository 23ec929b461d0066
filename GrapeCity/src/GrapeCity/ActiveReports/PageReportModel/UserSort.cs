using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents user sorting information for a group header.
    /// UserSort element combines three properties: SortExpression, SortExpressionScope, and SortTarget.
    /// </summary>
    /// <remarks>UserSort is excluded from the documentation as nothing in ActiveReports references this element.</remarks>
    public sealed class UserSort: IValidateable
    {
        #region Constructors & Destructor
        /// <exclude />
        public UserSort()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the expression to sort by.
        /// </summary>
        public ExpressionInfo SortExpression
        {
            get { return _sortExpression; }
            set { _sortExpression = value; }
        }

        /// <summary>
        /// Gets or sets the scope of the expressions evaluated in <see cref="SortExpression"/>.
        /// </summary>
        public string SortExpressionScope
        {
            get { return _sortExpressionScope; }
            // Null is stored as empty so that the Length checks in Validate never see null.
            set { _sortExpressionScope = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the scope of the report item to sort. 
        /// The scope is typically the value of the Name attribute of the Rectangle element with <see cref="Rectangle.KeepTogether"/> property set to true.
        /// </summary>
        public string SortTarget
        {
            get { return _sortTarget; }
            set { _sortTarget = value ?? string.Empty; }
        }

        #endregion

        #region IValidateable Members
        /// <inheritdoc/>
        /// <exclude />
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            List<ValidationEntry> entries = new List<ValidationEntry>();
            // When nothing has been set, nothing is checked, so the default UserSort on every
            // textbox validates silently.
            if ((SortExpression == null || SortExpression == ExpressionInfo.EmptyString) &&
                SortExpressionScope.Length == 0 && SortTarget.Length == 0)
            {
                return entries.ToArray();
            }

            ReportComponentValidation.AddExpressionWarning(SortExpression, entries, context, "InvalidUnnamedElementExpression", new object[] { "UserSort", nameof(SortExpression), SortExpression }, this);
            // An aggregate without its own scope needs SortExpressionScope, or there is no scope
            // to aggregate over.
            if (SortExpression.ContainsAggregates() && !SortExpression.ContainsAggregatesWithScope() &&
                SortExpressionScope.Length == 0)
            {
                var ex = new ValidationReportException(ValidationReportException.ErrorCodes.InvalidUserSortSortExpressionNoScope, GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.bptc);
                entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
            }

            return entries.ToArray();
        }
        #endregion

        /// <summary>
        /// Starts as the shared EmptyString, so the reference comparison in Validate matches a new
        /// instance.
        /// </summary>
        private ExpressionInfo _sortExpression = ExpressionInfo.EmptyString;
        private string _sortExpressionScope = string.Empty;
        private string _sortTarget = string.Empty;
    }
}
