using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal class TablixGroup
    {
        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        internal string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the name of the source field.
        /// </summary>
        /// <value>
        /// The name of the source field.
        /// </value>
        internal string SourceFieldName { get; set; }

        /// <summary>
        /// The next nested group in the chain, or null at the innermost level.
        /// </summary>
        internal TablixGroup InternalGroups { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to include the total for the group in grouping.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the total is included; otherwise, <c>false</c>.
        /// </value>
        internal bool IncludeTotal { get; set; }

        internal FormatType FormatType { get; set; }
    }
}
