/*
 * Describes one part property: its name, category, description, display name and type, plus an
 * expression that serves as its default value.
 */
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class ReportPartProperty
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public ReportPartPropertyType PropertyType { get; set; }
        public string DisplayName { get; set; }
        public ExpressionInfo DefaultValue { get; set; }
    }
}
