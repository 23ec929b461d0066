/*
 * Rewrites parameter placeholders in an imported SQL query into provider-specific markers and
 * registers a matching query parameter on the dataset for each one. It recognises two placeholder
 * forms: inline declarations "<%name|prompt|default|type|promptUser%>", and references
 * "<%param:name%>" to report parameters. Both forms are collected and handled in query order.
 * Declarations go through a section-report Parameter and a ReportParameter before they become a
 * query parameter. References map straight to "=Parameters!name.Value". ConvertToReportParameter
 * is also exposed for callers outside this file.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Imports.Rpx.Internal
{
    using Parameter = GrapeCity.ActiveReports.SectionReportModel.Parameter;
    internal static class QueryParameterBuilder
    {
        private const string BooleanParameter = "B";
        private const string DateParameter = "D";

        internal static void ReplaceParameterPlaceholders(ref string query, DataSource dataSource, DataSet dataSet)
        {
            Dictionary<string, string> placeholders = new Dictionary<string, string>();
            // Matches "<%...%>" blocks that do not start with "param", together with an optional
            // single quote, comma, double quote or "#" on either side. The wrapping quote is then
            // replaced along with the block, so '<%Id%>' becomes a bare marker.
            Regex declarationPattern = new Regex(@"([',""#]?<%)(?!param)(.+?)(%>[',""#]?)");
            // The same idea for "<%param:name%>" references; here "#" is not taken as a wrapping
            // character.
            Regex referencePattern = new Regex(@"([',""]?<%param:)(.+?)(%>[',""]?)");
            // Placeholders are handled in the order they appear in the query.
            List<Match> matches = new List<Match>();
            foreach(Match declarationMatch in declarationPattern.Matches(query))
            {
                matches.Add(declarationMatch);
            }
            foreach(Match referenceMatch in referencePattern.Matches(query))
            {
                matches.Add(referenceMatch);
            }
            matches.Sort((a, b) => a.Index.CompareTo(b.Index));
            // Positional "?" markers need a query parameter at each place a placeholder appears.
            string provider = dataSource.ConnectionProperties.DataProvider;
            // For OLEDB and ODBC, a repeated placeholder is translated each time it occurs, so the
            // query gets one query parameter per "?" marker.
            bool positional = provider == "OLEDB" || provider == "ODBC";
            foreach(Match match in matches)
            {
                // A placeholder repeated verbatim in the query is translated once for named markers.
                if(!positional && placeholders.ContainsKey(match.ToString()))
                {
                    continue;
                }
                // Only the reference pattern can produce a group 1 ending in "<%param:", because
                // the declaration pattern excludes "param" after "<%".
                if(match.Groups[1].Value.EndsWith("<%param:"))
                {
                    string parameterName = match.Result("$2");
                    translate_nparam(dataSet, parameterName);
                    // The dictionary key is the whole matched text, wrapping quotes included, so
                    // replacement later removes those quotes too.
                    string name = normalize_nparam(parameterName);
                    placeholders[match.ToString()] = name;
                }
                else
                {
                    string declaration = match.Result("$2");
                    translate_param(dataSet, declaration);
                    string name = normalize_iparam(declaration);
                    placeholders[match.ToString()] = name;
                }
            }
            // A query without placeholders is left exactly as it was.
            if(placeholders.Count == 0)
            {
                return;
            }
            // OLE DB and ODBC use positional "?" markers, so each placeholder has a query parameter
            // at each place it appears, in matching order; SQL and SQLITE use named "@name" markers.
            switch(dataSource.ConnectionProperties.DataProvider)
            {
                case "OLEDB":
                case "ODBC":
                    foreach(var item in placeholders)
                    {
                        // String.Replace changes every occurrence of a key. For example, "WHERE Id
                        // = '<%Id%>'" becomes "WHERE Id = ?".
                        query = query.Replace(item.Key, "?");
                    }
                    break;
                case "SQLITE":
                case "SQL":
                    foreach(var item in placeholders)
                    {
                        // For example, "WHERE Id = '<%Id|Enter Id|5%>'" becomes "WHERE Id = @Id",
                        // using the first segment of the declaration as the name.
                        query = query.Replace(item.Key, "@" + item.Value);
                    }
                    break;
                default:
                    Trace.TraceWarning(Strings.DataSourceNotSupported, dataSource);
                    break;
            }
        }

        /// <summary>
        /// The name is the part of the declaration before the first '|'; a declaration without '|'
        /// is used whole.
        /// </summary>
        private static string normalize_iparam(string declaration)
        {
            var vals = declaration.Split('|');
            return vals.Length < 1 ? null : vals[0];
        }

        private static string normalize_nparam(string parameterName)
        {
            return parameterName;
        }

        /// <summary>
        /// Splits the declaration into up to five slots; slots that are missing stay null and keep
        /// the Parameter's own defaults. For example, "Id|Enter Id|5|D|False" gives Key Id, Prompt
        /// "Enter Id", default "5", type Date and PromptUser false.
        /// </summary>
        private static void translate_param(DataSet dataSet, string declaration)
        {
            string[] strs = new string[5];
            declaration.Split('|').CopyTo(strs, 0);
            string @var = strs[0];
            string prmpt = strs[1];
            string defv = strs[2];
            string type = strs[3];
            string pmpt = strs[4];
            if(@var == null)
            {
                Trace.TraceWarning(Strings.UnknownSqlParameterDeclaration, declaration);
                return;
            }
            Parameter prm = new Parameter();
            prm.Key = @var;
            if(prmpt != null)
            {
                prm.Prompt = prmpt;
            }
            if(defv != null)
            {
                prm.DefaultValue = defv;
            }
            if(type != null)
            {
                // "B" maps to Boolean and "D" maps to Date; any other type code, including an
                // empty one, maps to String.
                switch(type)
                {
                    case BooleanParameter:
                        prm.Type = Parameter.DataType.Boolean;
                        break;
                    case DateParameter:
                        prm.Type = Parameter.DataType.Date;
                        break;
                    default:
                        prm.Type = Parameter.DataType.String;
                        break;
                }
            }

            bool flg;
            // A promptUser value that bool.TryParse cannot read, such as "yes", leaves PromptUser
            // unchanged.
            if(pmpt != null && bool.TryParse(pmpt, out flg))
            {//all went well, prompt user set to flg
                prm.PromptUser = flg;
            }
            // The declaration only contributes a query parameter named after the converted report
            // parameter; no report parameter is added to the report here.
            ReportParameter r = ConvertToReportParameter(prm);
            dataSet.Query.QueryParameters.Add(convert_parameter(r));
        }

        /// <summary>
        /// A reference "&lt;%param:Year%&gt;" becomes a query parameter named Year whose value is
        /// the expression "=Parameters!Year.Value".
        /// </summary>
        private static void translate_nparam(DataSet dataSet, string parameterName)
        {
            QueryParameter qp = new QueryParameter();
            qp.Name = parameterName;
            qp.Value = ExpressionInfo.FromString(@"=Parameters!" + parameterName + ".Value");
            dataSet.Query.QueryParameters.Add(qp);
        }

        private static QueryParameter convert_parameter(ReportParameter parameter)
        {
            return new QueryParameter() { Name = parameter.Name, Value = ExpressionInfo.FromString(@"=Parameters!" + parameter.Name + ".Value") };
        }

        /// <summary>
        /// The name comes from the key after StripParamPrefix. Hidden is the inverse of PromptUser,
        /// and an empty prompt falls back to the name.
        /// </summary>
        internal static ReportParameter ConvertToReportParameter(Parameter parameter)
        {
            ReportParameter r = new ReportParameter();
            r.Name = StyleExpressionHelper.StripParamPrefix(parameter.Key);
            r.DefaultValue.Values.Add(ExpressionInfo.FromString(parameter.DefaultValue));
            r.Hidden = !parameter.PromptUser;
            r.Prompt = string.IsNullOrEmpty(parameter.Prompt) ? r.Name : parameter.Prompt;
            r.DataType = convert_parameter_type(parameter.Type);
            return r;
        }

        /// <summary>
        /// A type outside Boolean, Date and String is logged and treated as String.
        /// </summary>
        private static ReportParameterDataType convert_parameter_type(Parameter.DataType type)
        {
            switch(type)
            {
                case Parameter.DataType.Boolean:
                    return ReportParameterDataType.Boolean;
                case Parameter.DataType.Date:
                    return ReportParameterDataType.DateTime;
                case Parameter.DataType.String:
                    return ReportParameterDataType.String;
                default:
                    Trace.TraceWarning(Strings.UnknownParameterType, type, "String");
                    return ReportParameterDataType.String;
            }
        }
    }
}
