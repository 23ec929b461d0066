using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    /// <summary>
    /// Implement conversion from the SectionReport section to the CodeDom and vice versa.
    /// </summary>
    internal class SectionCodeDomConverter : CodeDomConverter
    {
        public static readonly SectionCodeDomConverter Instance = new SectionCodeDomConverter();

        /// <summary>
        /// Provide name for resources
        /// </summary>
        public override string? EncodeComponentName(object owner)
        {
            // Owners that are not sections get no resource name. Sections are keyed by their own
            // Name.
            var section = owner as Section;
            if (section == null)
                return null;

            return section.Name;
        }
    }
}
