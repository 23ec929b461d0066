using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents one state of the textbox toggle.
    /// </summary>
    public sealed class ToggleImage: IValidateable
    {
        #region Constructors & Destructor
        /// <exclude />
        public ToggleImage()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the property that defines initial state of the toggled item: expanded or collapsed.
        /// </summary>
        public ExpressionInfo InitialState
        {
            get { return _initialState; }
            set { _initialState = value; }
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
            // If ToggleItem is specified, check that InitialState is defined.
            if (InitialState == null || InitialState.IsEmptyString)
            {
                var ex = ValidationReportException.MissingRequiredElement(nameof(ToggleImage), nameof(InitialState));
                entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
            }

            // Runs even after a missing-value error, so the same InitialState can produce two
            // entries.
            ReportComponentValidation.AddExpressionWarning(InitialState, entries, context, "InvalidUnnamedElementExpression", new object[] { "ToggleImage", nameof(InitialState), InitialState }, this);
            return entries.ToArray(); 
        }
        #endregion

        /// <summary>
        /// Defaults to the expression "false", so a new ToggleImage passes the required-value
        /// check.
        /// </summary>
        private ExpressionInfo _initialState = ExpressionInfo.Parse("false");

    }
}
