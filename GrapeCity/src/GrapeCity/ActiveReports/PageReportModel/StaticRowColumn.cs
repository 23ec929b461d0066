using GrapeCity.ActiveReports.Rdl;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
    /// <summary>
    /// Static header row or column; it must hold exactly one report item.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class StaticRowColumn : ReportComponentContainer, IRdlContainer, IValidateable
    {
        public StaticRowColumn() : base()
        {
        }

        #region IValidateable Members

        /// <summary>
        /// Validates that the static row or column contains exactly one report item.
        /// </summary>
        /// <param name="context"> <see cref="ValidationContext"/> for determining errors</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context">Context</paramref> is null.
        /// </exception>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            List<ValidationEntry> vtl = new List<ValidationEntry>();
            // Zero items, or two or more, are both reported with the same error.
            if (this.ReportItems.Count != 1)
            {
                string str = AssemblyResources.Resources.bprn;
                vtl.Add(new ValidationEntry(Severity.Error, str, new InvalidOperationException(str), this));
            }

            return vtl.ToArray();
        }
        #endregion
    }
}
