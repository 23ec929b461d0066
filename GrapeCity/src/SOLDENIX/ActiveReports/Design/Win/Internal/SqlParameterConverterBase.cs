/*
 * Converts SQL between the placeholder syntax a section report control stores and a SQL dialect's
 * parameter markers, and lists which parameters the text contains. Subclasses set up the
 * conversion through the protected fields: formats that rebuild a placeholder from a name and a
 * quote symbol, regexes that turn placeholders into markers, and one detection regex with its
 * group numbers. ConvertFromSqlDialect reads _queryParams, which only ConvertToSqlDialect assigns,
 * so on each instance the latter must run first. Parameter types come from the control's initial
 * parameter collection.
 */
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Parameter = GrapeCity.ActiveReports.SectionReportModel.Parameter;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class SqlParameterConverterBase : IParametersConverter
    {
        /// <summary>
        /// One placeholder found in the SQL. Type stays null when the control has no parameter of
        /// that name.
        /// </summary>
        private class DetectedParameter
        {
            public bool QueryCreated { get; private set; }
            public string Name { get; private set; }
            public Type Type { get; private set; }
            public DetectedParameter(bool queryCreated, string name, Type type)
            {
                QueryCreated = queryCreated;
                Name = name;
                Type = type;
            }
        }

        /// <summary>
        /// Indexed by parameter name, and a null result is treated as no such parameter.
        /// </summary>
        private readonly ParameterCollection _initialParams;
        private IList<DetectedParameter> _queryParams;

        /// <summary>
        /// Composite formats where {0} is the parameter name and {1} its quote symbol. With
        /// "{1}&lt;%{0}%&gt;{1}", a DateTime parameter d on a dialect other than MsSql becomes
        /// #&lt;%d%&gt;#. A null QueryCreatedParameterFormat falls back to ParameterFormat.
        /// </summary>
        protected string QueryCreatedParameterFormat;
        protected string ParameterFormat;

        /// <summary>
        /// Patterns whose group 1 captures the name, which the $1 in the replacement reuses.
        /// </summary>
        protected string[] QueryCreatedParametersRegex;
        protected string[] ParametersRegex;

        /// <summary>
        /// The detection pattern, plus the group numbers for the name and for an optional prefix. A
        /// negative prefix index means there is no prefix.
        /// </summary>
        protected string CommonParametersRegex;
        protected int CommonParametersRegexPrefixIndex;
        protected int CommonParametersRegexIndex;

        protected SqlParameterConverterBase(ParameterCollection initialParams)
        {
            _initialParams = initialParams;
        }

        public QueryParameterInfo[] InitParams(string sql, SqlDialect dialect)
        {
            return GetQueryParams(sql, dialect).Select(p => new QueryParameterInfo(p.Name, p.Type)).ToArray();
        }

        public string ConvertToSqlDialect(string sql, SqlDialect dialect)
        {
            // Assigned before the empty check, so empty SQL also resets the detected list to an
            // empty array.
            _queryParams = GetQueryParams(sql, dialect).ToArray();
            if (string.IsNullOrEmpty(sql))
            {
                return string.Empty;
            }

            if (QueryCreatedParametersRegex == null)
            {
                QueryCreatedParametersRegex = new string[0];
            }

            if (ParametersRegex == null)
            {
                ParametersRegex = new string[0];
            }

            // With ParameterChar @ on a named dialect, <%id%> becomes @id. With ? on an unnamed
            // dialect, it becomes just ?.
            string replacement = string.Format(dialect.UnnamedParameters ? "{0}" : "{0}$1", dialect.ParameterChar);

            // Each list is applied in array order, so patterns that include surrounding quotes or
            // # must come before the bare one, or those characters would stay around the marker.
            sql = ReplaceParametersInQuery(sql, ParametersRegex, replacement);
            return ReplaceParametersInQuery(sql, QueryCreatedParametersRegex, replacement);
        }

        public string ConvertFromSqlDialect(string sql, IEnumerable<QueryParameterInfo> parameters, SqlDialect dialect)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return string.Empty;
            }

            if (dialect.UnnamedParameters)
            {
                // Each parameter in turn replaces the first remaining marker, found
                // case-insensitively, so the sequence must follow marker order. With the chart
                // format, "a=? and b=?" with int a and string b gives a=<%a%> and b='<%b%>'.
                foreach (var parameter in parameters)
                {
                    sql = ReplaceFirst(sql, dialect.ParameterChar, string.Format(GetFormat(parameter), parameter.Name, GetQuoteSymbol(parameter.Type, dialect)));
                }
            }
            else
            {
                var modelParams = new Dictionary<string, QueryParameterInfo>();
                foreach (var param in parameters)
                {
                    // A repeated name keeps its last entry.
                    modelParams[param.Name] = param;
                }

                var deepnessByName = new Dictionary<string, int>();
                // ensure that case variables (now, now2, now3, etc) are replaced from bottom to top
                foreach (var name in modelParams.Keys)
                {
                    var deepness = 0;
                    foreach (var otherName in modelParams.Keys)
                    {
                        if (name != otherName && otherName.StartsWith(name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            deepness++;
                        }
                    }

                    deepnessByName[name] = deepness;
                }

                // Deepness counts the other names that start with this one, ignoring case. For now
                // and now2, now gets 1 and now2 gets 0, so ascending order replaces @now2 first,
                // and @now can then no longer match inside it. Ties keep the dictionary's order.
                var replaceOrder = deepnessByName.OrderBy(pair => pair.Value).Select(pair => pair.Key).ToArray();

                foreach (var queryParameter in replaceOrder)
                {
                    // string.Replace is ordinal here and replaces every occurrence of the marker
                    // followed by the name.
                    sql = sql.Replace(string.Format("{0}{1}", dialect.ParameterChar, queryParameter),
                        string.Format(GetFormat(modelParams[queryParameter]), queryParameter, GetQuoteSymbol(modelParams[queryParameter].Type, dialect)));
                }
            }

            return sql;
        }

        /// <summary>
        /// The parameter's detection from the last ConvertToSqlDialect decides first. Failing that,
        /// the control's parameter of the same name decides, and otherwise the parameter counts as
        /// not query-created.
        /// </summary>
        private string GetFormat(QueryParameterInfo parameter)
        {
            var queryCreated = false;
            var parameterInfo = _queryParams.FirstOrDefault(p => p.Name == parameter.Name);

            if (parameterInfo != null)
            {
                queryCreated = parameterInfo.QueryCreated;
            }
            else
            {
                var reportParameter = _initialParams[parameter.Name];
                if (reportParameter != null)
                {
                    queryCreated = reportParameter.QueryCreated;
                }
            }

            return queryCreated ? (QueryCreatedParameterFormat ?? ParameterFormat) : ParameterFormat;
        }

        private static string GetQuoteSymbol(Type type, SqlDialect dialect)
        {
            // A null type is treated as string. Strings are quoted with ', dates with ' on MsSql
            // and # elsewhere, and booleans with ' on MsSql only. Other types get no quotes.
            switch ((type ?? typeof(string)).Name)
            {
                case "String":
                    return "'";
                case "Boolean":
                    return dialect.Equals(SqlDialect.MsSql) ? "'" : string.Empty;
                case "DateTime":
                    return dialect.Equals(SqlDialect.MsSql) ? "'" : "#";
                default:
                    return string.Empty;
            }
        }

        private string ReplaceFirst(string str, string toReplace, string replacement)
        {
            // The search ignores case, and the text is returned unchanged when the marker is
            // absent.
            var index = str.IndexOf(toReplace, StringComparison.InvariantCultureIgnoreCase);
            return index < 0 ? str : str.Substring(0, index) + replacement + str.Substring(index + toReplace.Length);
        }

        private string ReplaceParametersInQuery(string sql, string[] regex, string replacement)
        {
            foreach (var item in regex)
            {
                // Each pattern runs on the previous pattern's output.
                sql = Regex.Replace(sql, item, replacement);
            }

            return sql;
        }

        /// <summary>
        /// Yields lazily. Named dialects report each name once, compared case-sensitively, while
        /// unnamed ones report every occurrence because each one marks a position.
        /// </summary>
        private IEnumerable<DetectedParameter> GetQueryParams(string sql, SqlDialect dialect)
        {
            if (string.IsNullOrEmpty(sql))
            {
                yield break;
            }

            var parameters = new HashSet<string>();
            foreach (Match match in Regex.Matches(sql, CommonParametersRegex))
            {
                // Replacing the match with a reference to the name group leaves that group's text,
                // so <%city%> gives city.
                var name = Regex.Replace(match.Value, CommonParametersRegex, "$" + CommonParametersRegexIndex).Trim();
                if (!dialect.UnnamedParameters && parameters.Contains(name))
                {
                    continue;
                }

                parameters.Add(name);
                var prefix = CommonParametersRegexPrefixIndex >= 0 ? Regex.Replace(match.Value, CommonParametersRegex, "$" + CommonParametersRegexPrefixIndex) : null;
                // A parameter counts as query-created when there is no prefix, or when its prefix
                // does not start with "param:".
                var queryCreated = string.IsNullOrEmpty(prefix) || !prefix.StartsWith("param:");
                Type type = null;
                if (_initialParams[name] != null)
                {
                    // Date maps to DateTime and Boolean to bool, and every other data type is
                    // treated as string.
                    switch (_initialParams[name].Type)
                    {
                        case Parameter.DataType.Date:
                            type = typeof(DateTime);
                            break;
                        case Parameter.DataType.Boolean:
                            type = typeof(bool);
                            break;
                        default:
                            type = typeof(string);
                            break;
                    }
                }

                yield return new DetectedParameter(queryCreated, name, type);
            }
        }
    }

    internal class ChartParameterConverter : SqlParameterConverterBase
    {
        /// <summary>
        /// Chart placeholders are &lt;%name%&gt;, optionally wrapped in quotes or # for strings and
        /// dates.
        /// </summary>
        public ChartParameterConverter(ChartControl target) : base(target.Parameters)
        {
            QueryCreatedParameterFormat = null;
            ParameterFormat = "{1}<%{0}%>{1}";
            QueryCreatedParametersRegex = new string[0];
            ParametersRegex = new[]
            {
                @"'<%(\w+)%>'",
                @"#<%(\w+)%>#",
                @"<%(\w+)%>",
            };

            CommonParametersRegex = @"<%(\w+)%>";
            // With no prefix group, every detected parameter counts as query-created. Because
            // QueryCreatedParameterFormat is null, GetFormat still uses ParameterFormat.
            CommonParametersRegexPrefixIndex = -1;
            CommonParametersRegexIndex = 1;
        }
    }
}
