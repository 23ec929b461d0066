using GrapeCity.ActiveReports.Rdl;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
    /// <summary>
    /// Top-left area of the matrix; validation requires it to hold exactly one report item.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class Corner : ReportComponentContainer, IValidateable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Corner" /> class.
        /// </summary>
        public Corner() : base()
        {
        }

        #region IValidateable Members

        /// <summary>
        /// Validates that the corner contains exactly one report item.
        /// </summary>
        /// <param name="context"> <see cref="ValidationContext"/> for determining errors</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context">Context</paramref> is null.
        /// </exception>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            var vtl = new List<ValidationEntry>();
            // Both an empty corner and a corner with several items are errors.
            if (this.ReportItems.Count != 1)
            {
                string str = AssemblyResources.Resources.bprc;
                vtl.Add(new ValidationEntry(Severity.Error, str, new InvalidOperationException(str), this));
            }

            return vtl.ToArray();
        }
        #endregion
    }
}
