/*
 * Plain data holder that pairs a name string with an expression value.
 */
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class MappedProperty
    {
        public string Name { get; set; }
        public ExpressionInfo Value { get; set; }
    }
}
