using System;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// The CheckBox report item displays a check box that is either checked or unchecked.
    /// </summary>
    [LocalizedDisplayName("CheckBoxDisplayName")]
    [System.ComponentModel.ToolboxItem(false)]
    public sealed class CheckBox : TextItem
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public CheckBox()
        {
            // The check state starts as the literal string "False", so a new check box is
            // unchecked.
            Checked = ExpressionInfo.FromString(bool.FalseString);
            CheckAlignment = CheckAlignment.MiddleLeft;
        }

        /// <summary>
        /// Specifies the alignment of the check box relative to the report item.
        /// </summary>
        public CheckAlignment CheckAlignment { get; set; }

        /// <summary>
        /// Specifies whether the check box is checked and specified by an expression.
        /// </summary> 
        public ExpressionInfo Checked { get; set; }

        /// <summary>
        /// Gets or sets an expression whose value supplies text for this report item.
        /// </summary>
        public new ExpressionInfo Text
        {
            // Text and the hidden Value share base.Value, so they are one stored expression under
            // two names.
            get { return base.Value; }
            set { base.Value = value; }
        }
        /// <summary>
        /// Redeclared private so that the inherited Value is hidden from callers, leaving Text as
        /// the public name.
        /// </summary>
        private new ExpressionInfo Value
        {
            get { return base.Value; }
            set { base.Value = value; }
        }

        /// <summary>
        /// Retrieves a list of all <see cref="ExpressionInfo"/> instances used by this object model.
        /// </summary>
        /// <returns>An array of <see cref="ExpressionInfo"/> instances.</returns>
        public override ExpressionInfo[] GetExpressions()
        {
            var ei = base.GetExpressions();
            // Two slots are added after the base expressions: Checked second to last and Text
            // last.
            var expCount = ei.Length + 2;
            var ar = new ExpressionInfo[expCount];
            ei.CopyTo(ar, 0);
            // Nulls become empty-string expressions, so the array never holds null entries.
            ar[expCount - 2] = Checked ?? ExpressionInfo.EmptyString;
            ar[expCount - 1] = Text ?? ExpressionInfo.EmptyString;
            return ar;
        }

        /// <summary>
        /// Performs validation of this object model.
        /// </summary>
        /// <param name="context">The context information to be used during validation.</param>
        /// <returns>The <see cref="ValidationEntry">ValidationEntries</see> added for this object.</returns>
        public override ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            var list = new System.Collections.Generic.List<ValidationEntry>();

            ReportComponentValidation.AddExpressionWarning(Checked, list, context, "InvalidCheckBoxExpression", new object[] { "CheckBox", "Checked", Checked }, this);
            ReportComponentValidation.AddExpressionWarning(Text, list, context, "InvalidCheckBoxExpression", new object[] { "CheckBox", "Text", Text }, this);

            // The check box warnings come before the base entries in the result.
            list.AddRange(base.Validate(context));
            return list.ToArray();
        }
    }
}
