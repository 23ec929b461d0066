/*
 * One node of a chart hierarchy: its grouping, sort expressions, label and output settings. It
 * holds child members of the same type, so nodes nest to any depth.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;
    using System.Collections.ObjectModel;

    internal class ChartMember
    {
        public string DataElementName;
        public DataElementOutput DataElementOutput;
        public Grouping Grouping = new Grouping();
        public Collection<ChartSortExpression> SortExpressions = new Collection<ChartSortExpression>();
        /// <summary>
        /// Child members form the next level down, so code walking a hierarchy has to recurse
        /// through this list.
        /// </summary>
        public Collection<ChartMember> ChartMembers = new Collection<ChartMember>();
        public ExpressionInfo Label = ExpressionInfo.EmptyString;
    }
}
