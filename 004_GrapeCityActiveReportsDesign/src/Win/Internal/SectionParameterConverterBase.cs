/*
 * Configures the shared converter for section reports, where <%name%> marks a query-created
 * parameter and <%param:name%> a plain one. Group 1 of the common pattern is the optional prefix
 * and group 2 is the name.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class SectionParameterConverterBase : ParameterConverterBase
    {
        public SectionParameterConverterBase(SectionReport sectionReport) : base(sectionReport.Parameters)
        {
            QueryCreatedParameterFormat = @"{1}<%{0}%>{1}";
            ParameterFormat = @"{1}<%param:{0}%>{1}";
            QueryCreatedParametersRegex = new[] { @"'<%(\w+)%>'", @"#<%(\w+)%>#", @"<%(\w+)%>" };
            ParametersRegex = new[] { @"'<%param:(\w+)%>'", @"#<%param:(\w+)%>#", @"<%param:(\w+)%>" };
            CommonParametersRegex = @"<%(param:)?(\w+)%>";
            CommonParametersRegexPrefixIndex = 1;
            CommonParametersRegexIndex = 2;
        }
    }
}
