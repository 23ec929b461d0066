/*
 * Converts SQL text between the report placeholder syntax and a dialect's native parameter
 * markers, and lists the parameters a query uses. Derived classes set the protected formats and
 * patterns in their constructors, and every method here depends on them. GetQueryParams scans with
 * CommonParametersRegex and takes types from the initial parameter collection. ConvertToSqlDialect
 * stores those descriptors in _queryParams, and ConvertFromSqlDialect reads them through
 * GetFormat. A ConvertToSqlDialect call must therefore come before ConvertFromSqlDialect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class ParameterConverterBase : IParametersConverter
    {
        private readonly ParameterCollection _initialParams;
        /// <summary>
        /// Descriptors from the last ConvertToSqlDialect call; GetFormat uses them to pick the
        /// placeholder format for each name.
        /// </summary>
        private IList<ParameterDescriptor> _queryParams;

        protected string QueryCreatedParameterFormat;
        /// <summary>
        /// In both format strings, {0} is the parameter name and {1} is the quote symbol placed on
        /// each side.
        /// </summary>
        protected string ParameterFormat;
        protected string[] QueryCreatedParametersRegex;
        protected string[] ParametersRegex;
        protected string CommonParametersRegex;
        /// <summary>
        /// Group numbers within CommonParametersRegex for the optional prefix and for the name. A
        /// negative prefix index means there is no prefix group, and then every match counts as
        /// query-created.
        /// </summary>
        protected int CommonParametersRegexPrefixIndex;
        protected int CommonParametersRegexIndex;

        protected ParameterConverterBase(ParameterCollection initialParams)
        {
            _initialParams = initialParams;
        }

        public QueryParameterInfo[] InitParams(string sql, SqlDialect dialect)
        {
            // Each match becomes one entry. Named dialects collapse repeated names, while unnamed
            // dialects keep every occurrence so the positions line up.
            return GetQueryParams(sql, dialect).Select(qp => new QueryParameterInfo(qp.Name, qp.Type)).ToArray();
        }

        public string ConvertToSqlDialect(string query, SqlDialect dialect)
        {
            // This runs before the empty check, so _queryParams is reset to an empty array even
            // for empty input.
            _queryParams = GetQueryParams(query, dialect).ToArray();
            if (string.IsNullOrEmpty(query))
                return string.Empty;
            if (QueryCreatedParametersRegex == null)
                QueryCreatedParametersRegex = new string[0];
            if (ParametersRegex == null)
                ParametersRegex = new string[0];
            // For named dialects, $1 keeps the captured name: with a marker of @, "'<%Id%>'"
            // becomes "@Id". For unnamed dialects, each placeholder becomes the bare marker.
            var sqlParametrFormat = string.Format(dialect.UnnamedParameters ? @"{0}" : @"{0}$1", dialect.ParameterChar);
            query = ReplaceParametersInQuery(query, ParametersRegex, sqlParametrFormat);
            query = ReplaceParametersInQuery(query, QueryCreatedParametersRegex, sqlParametrFormat);
            return query;
        }

        public string ConvertFromSqlDialect(string sql, IEnumerable<QueryParameterInfo> parameters, SqlDialect dialect)
        {
            if (string.IsNullOrEmpty(sql))
                return string.Empty;
            if (dialect.UnnamedParameters)
            {
                // Markers are replaced one at a time from the left with a case-insensitive search,
                // so parameters must arrive in the order they occur in the SQL. Any extra
                // parameter finds no marker and is ignored.
                foreach (var parameter in parameters)
                {
                    sql = ReplaceFirst(sql, dialect.ParameterChar, string.Format(GetFormat(parameter), parameter.Name, GetQuoteSymbol(parameter.Type, dialect)));
                }
            }
            else
            {
                // A later entry with the same name overwrites an earlier one.
                var paramsDic = new Dictionary<string, QueryParameterInfo>();
                foreach (var p in parameters)
                {
                    paramsDic[p.Name] = p;
                }

                string[] orderedParamNames;
                {
                    // Longest names go first, so replacing @Id cannot damage @IdList. Otherwise
                    // @IdList would turn into <%Id%>List.
                    orderedParamNames = paramsDic.Keys.OrderByDescending(name => name.Length).ToArray();

                    foreach (var pName in orderedParamNames)
                    {
                        // Ordinal replacement of every occurrence of the marker followed by the
                        // name.
                        sql = sql.Replace(
                            string.Format("{0}{1}", dialect.ParameterChar, pName),
                            string.Format(GetFormat(paramsDic[pName]), pName, GetQuoteSymbol(paramsDic[pName].Type, dialect)));
                    }
                }
            }
            return sql;
        }

        /// <summary>
        /// A name found in the last scanned query takes its query-created flag from there.
        /// Otherwise the report's initial parameter decides, and a name found in neither counts as
        /// not query-created. A null QueryCreatedParameterFormat makes both kinds use
        /// ParameterFormat.
        /// </summary>
        private string GetFormat(QueryParameterInfo parameter)
        {
            bool isQueryCreated = false;
            ParameterDescriptor p = _queryParams.FirstOrDefault(qp => qp.Name == parameter.Name);
            if (p != null)
            {
                isQueryCreated = p.QueryCreated;
            }
            else
            {
                Parameter reportParam = _initialParams[parameter.Name];
                if (reportParam != null)
                    isQueryCreated = reportParam.QueryCreated;
            }
            if (!isQueryCreated)
                return ParameterFormat;
            return QueryCreatedParameterFormat ?? ParameterFormat;
        }

        /// <summary>
        /// Matches on the type's simple name and treats a null type as string. Example: a DateTime
        /// gets ' on MsSql and # on other dialects, so it becomes '&lt;%d%&gt;' or #&lt;%d%&gt;#.
        /// </summary>
        private static string GetQuoteSymbol(Type parameterType, SqlDialect dialect)
        {
            switch ((parameterType ?? typeof(string)).Name)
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

        private string ReplaceFirst(string text, string search, string replace)
        {
            var pos = text.IndexOf(search, StringComparison.InvariantCultureIgnoreCase);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        private string ReplaceParametersInQuery(string query, string[] parametersRegex, string sqlParametrFormat)
        {
            foreach (var paramRegex in parametersRegex)
            {
                // Each pattern runs over the result of the previous one.
                query = Regex.Replace(query, paramRegex, sqlParametrFormat);
            }
            return query;
        }

        private IEnumerable<ParameterDescriptor> GetQueryParams(string sql, SqlDialect dialect)
        {
            if (string.IsNullOrEmpty(sql))
                yield break;

            // Only names are tracked, not prefixes, so in named dialects <%Id%> and <%param:Id%>
            // count as one name and the first occurrence decides the flag.
            var alreadyProcessed = new HashSet<string>();
            foreach (Match m in Regex.Matches(sql, CommonParametersRegex))
            {
                // Running the pattern again on the matched text alone and substituting the group
                // reference extracts just that group's text.
                var name = Regex.Replace(m.Value, CommonParametersRegex, "$" + CommonParametersRegexIndex).Trim();

                if (!dialect.UnnamedParameters && alreadyProcessed.Contains(name))
                    continue;
                alreadyProcessed.Add(name);
                var prefix = CommonParametersRegexPrefixIndex >= 0
                    ? Regex.Replace(m.Value, CommonParametersRegex, "$" + CommonParametersRegexPrefixIndex)
                    : null;
                // A missing or empty prefix means query-created; only a prefix starting with
                // param: marks a plain parameter.
                var queryCreated = string.IsNullOrEmpty(prefix) || !prefix.StartsWith("param:");
                Type paramType = null;
                // Types come only from the initial collection: Date maps to DateTime, Boolean to
                // bool and any other type to string. Unknown names get null, which GetQuoteSymbol
                // treats as string.
                if (_initialParams[name] != null)
                {
                    switch (_initialParams[name].Type)
                    {
                        case Parameter.DataType.Date:
                            paramType = typeof(DateTime);
                            break;
                        case Parameter.DataType.Boolean:
                            paramType = typeof(bool);
                            break;
                        default:
                            paramType = typeof(string);
                            break;
                    }
                }
                yield return new ParameterDescriptor(queryCreated, name, paramType);
            }
        }

        /// <summary>
        /// Immutable record of one placeholder: its name, whether it is query-created, and its type
        /// or null.
        /// </summary>
        private class ParameterDescriptor
        {
            public ParameterDescriptor(bool queryCreated, string name, Type type)
            {
                QueryCreated = queryCreated;
                Name = name;
                Type = type;
            }

            public bool QueryCreated { get; private set; }

            public string Name { get; private set; }

            public Type Type { get; private set; }
        }
    }
}
