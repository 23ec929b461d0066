/*
 * Validates that every root-to-leaf path through a tablix hierarchy adds up to the same total
 * header size. GetBranchSizes recurses down each branch, summing TablixHeader sizes in twips, and
 * yields one total per leaf member. The check passes when at most one distinct total appears.
 * Members are held in a TablixItems collection created in the constructor and tied to this
 * hierarchy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
    /// <summary>
    /// Contains the row or TablixMember definitions for a Tablix.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class TablixHierarchy : ReportComponent, IReportComponentContainer, IValidateable
    {
        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="TablixHierarchy"/> class
        /// </summary>
        public TablixHierarchy()
        {
            _tablixMembers = new TablixItems<TablixMember>(this);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Collection of TablixMember objects.
        /// </summary>
        public TablixItems<TablixMember> TablixMembers => _tablixMembers;
        #endregion

        #region IReportComponentContainer Members

        /// <summary>
        /// References to the components (typically report items) contained with the current container
        /// </summary>
        public ReportComponentCollection Components
        {
            get
            {
                // Only top-level members are exposed here; nested members are reached through each
                // member's own Components.
                IReportComponent[] rptComponents = this.TablixMembers.ToArray();
                return new ReportComponentCollection(rptComponents);
            }
        }
        #endregion

        #region IValidate Members

        /// <summary>
        /// Performs validation of component and its properties.
        /// </summary>
        /// <param name="context">Validation context</param>
        /// <returns>Array of <see cref='ValidationEntry'/> objects</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            List<ValidationEntry> validationEntryList = new();

            // A single error is added, however many branches differ.
            if (!EnsureHierarchySizeIsSameForAllBranches())
            {
                string message = Resources.HirearchyNotOfSameSizeInBranches;
                validationEntryList.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
            }

            return validationEntryList.ToArray();
        }

        /// <summary>
        /// Distinct().Skip(1).Any() is true only when there are two or more distinct totals. An
        /// empty hierarchy yields no totals and passes.
        /// </summary>
        private bool EnsureHierarchySizeIsSameForAllBranches() => !GetBranchSizes(TablixMembers, 0).Distinct().Skip(1).Any();

        /// <summary>
        /// Each header's size is truncated to whole twips before being added, and a member without
        /// a header adds nothing. For example, a 1in header (1440 twips) over children with 0.5in
        /// headers gives 2160 for each leaf. If one child lacks a header, that leaf gives 1440 and
        /// validation fails.
        /// </summary>
        private static IEnumerable<int> GetBranchSizes(IEnumerable<TablixMember> tablixMembers, int start)
        {
            foreach (var tablixMember in tablixMembers)
            {
                int current = start;
                if (tablixMember.TablixHeader is not null)
                    current += (int)tablixMember.TablixHeader.Size.ToTwips();

                if (!tablixMember.TablixMembers.Any())
                    yield return current;
                else
                    foreach (var m in GetBranchSizes(tablixMember.TablixMembers, current))
                        yield return m;
            }
        }

        #endregion

        #region Private
        private readonly TablixItems<TablixMember> _tablixMembers;
        #endregion
    }
}
