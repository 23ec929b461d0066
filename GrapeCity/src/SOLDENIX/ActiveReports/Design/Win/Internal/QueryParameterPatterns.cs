/*
 * Sets the base converter's placeholder patterns, built on the report's parameter collection: bare
 * <%name%> placeholders and prefixed <%param:name%> placeholders, each written or matched in
 * quoted, #-wrapped or bare form.
 */
using SectionReport = GrapeCity.ActiveReports.SectionReport;
using Parameter = GrapeCity.ActiveReports.SectionReportModel.Parameter;
using Params = GrapeCity.ActiveReports.SectionReportModel.ParameterCollection;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class QueryParameterPatterns : SqlParameterConverterBase
    {
        public QueryParameterPatterns(SectionReport sectionReport) :
            base(sectionReport.Parameters)
        {
            // {0} takes the name and {1} a delimiter written on both sides, so name City with {1}
            // = ' gives '<%City%>'.
            QueryCreatedParameterFormat = "{1}<%{0}%>{1}";
            ParameterFormat = "{1}<%param:{0}%>{1}";

            // Each array lists the quoted and #-wrapped patterns, which include their delimiters
            // in the match, before the bare one.
            QueryCreatedParametersRegex = new[]
            {
                @"'<%(\w+)%>'",
                @"#<%(\w+)%>#",
                @"<%(\w+)%>"
            };

            ParametersRegex = new[]
            {
                @"'<%param:(\w+)%>'",
                @"#<%param:(\w+)%>#",
                @"<%param:(\w+)%>"
            };

            // The prefix group is optional, so this one pattern matches both placeholder kinds.
            CommonParametersRegex = @"<%(param:)?(\w+)%>";

            // These indexes follow the group numbering above: <%param:City%> yields param: and
            // City, while <%City%> yields an empty group 1 and City.
            CommonParametersRegexPrefixIndex = 1;
            CommonParametersRegexIndex = 2;
        }
    }
}
