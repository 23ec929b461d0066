/*
 * Configures the shared converter for chart queries, where a parameter is written as <%name%> with
 * optional quote symbols. Query-created and plain parameters end up using the same format.
 */
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ChartParameterConverter : ParameterConverterBase
    {
        public ChartParameterConverter(ChartControl chart) : base(chart.Parameters)
        {
            // For chart control don't support query created parameter
            QueryCreatedParameterFormat = null;
            ParameterFormat = @"{1}<%{0}%>{1}";
            QueryCreatedParametersRegex = new string[0];
            // Quoted forms are listed first so that the surrounding quotes are removed together
            // with the placeholder. The bare pattern alone would leave the quotes in the SQL.
            ParametersRegex = new[] { @"'<%(\w+)%>'", @"#<%(\w+)%>#", @"<%(\w+)%>" };
            CommonParametersRegex = @"<%(\w+)%>";
            CommonParametersRegexPrefixIndex = -1;
            CommonParametersRegexIndex = 1;
        }
    }
}
