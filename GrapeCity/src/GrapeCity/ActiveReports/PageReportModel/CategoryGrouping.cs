using GrapeCity.ActiveReports.Rdl;
using System;
using System.Collections;

using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
    /// <summary>
    /// Defines a category grouping inside a chart.
    /// </summary>
    [Serializable]
    [System.ComponentModel.ToolboxItem(false)]
    public sealed class CategoryGrouping : ReportComponent, IValidateable
    {

        private DynamicCategoriesSeries _dynamicCategories = 
            new DynamicCategoriesSeries();
        private StaticMemberCollection _staticCategories = 
            new StaticMemberCollection();

        public CategoryGrouping()
        {
        }

        /// <summary>
        /// Returns or sets the dynamic categories.
        /// </summary>
        public DynamicCategoriesSeries DynamicCategories
        {
            get { return _dynamicCategories; }
            set { _dynamicCategories = value; }
        }

        /// <summary>
        /// Returns the static categories.
        /// </summary>
        public StaticMemberCollection StaticCategories
        {
            get { return _staticCategories; }
        }

        /// <summary>
        /// Validate method; must not allow static and dynamic
        /// categories to be mixed together; hence we check and
        /// raise an error.
        /// </summary>
        /// <returns>Validation entries.</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            var entries = new ArrayList();

            // disallow using both static and dynamic categories definition
            // at the same time
            if (this.DynamicCategories != null)
            {
                // As with series, mixing is only reported when the dynamic label is non-empty.
                if (this.StaticCategories.Count > 0 && this.DynamicCategories.Label != null && !this.DynamicCategories.Label.IsEmptyString)
                {
                    string message = AssemblyResources.Resources.MDXChartCannotHaveMultipleDynamicAndStaticCategoryDefinitions;
                    entries.Add(new ValidationEntry(Severity.Error, message,
                        new InvalidOperationException(message), this));
                }
            }

            // The dynamic categories are validated only when no static categories are defined,
            // so a grouping that uses only static categories does not get missing Grouping and
            // Label errors from the default empty dynamic categories.
            if (DynamicCategories != null && this.StaticCategories.Count == 0)
                entries.AddRange(DynamicCategories.Validate(context));
            foreach (StaticMember catClause in this.StaticCategories)
            {
                entries.AddRange(catClause.Validate(context));
            }

            return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
        }

    }

}
