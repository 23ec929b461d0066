/*
 * Binds a data set's query parameters to report parameters. Each newly added query parameter gets
 * the value expression =Parameters!<name>.Value, and a report parameter of that name is created
 * through the supplied delegate when the report lacks one. For unnamed-parameter dialects the
 * query list is rebuilt in detection order, keeping the old value of any entry with the same name,
 * and undetected old entries follow. For other dialects only missing names are added. A prompt
 * generator and a type mapper supply the prompt and data type of new report parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ReportParameterSynchronizer : IQueryParameterBinder
    {
        private readonly Report _report;
        private readonly Action<Report, ReportParameter> _addParameterToReportMethod;

        public ReportParameterSynchronizer(Report report, Action<Report, ReportParameter> addParameterToReportMethod)
        {
            _report = report;
            _addParameterToReportMethod = addParameterToReportMethod;
        }

        public void EnsureParameters(IEnumerable<QueryParameterInfo> parameters, IDataSet dataSet, SqlDialect dialect)
        {
            // Without a report there is nothing to bind to, so the data set is left unchanged.
            if (_report == null)
            {
                return;
            }

            // The snapshot is taken before the Clear below, so old values can still be looked up
            // by name.
            var queryParameters = dataSet.Query.QueryParameters.OfType<QueryParameter>().ToList();
            if (dialect.UnnamedParameters)
            {
                var names = new HashSet<string>(StringComparer.Ordinal);

                dataSet.Query.QueryParameters.Clear();
                foreach (var parameter in parameters)
                {
                    // Every occurrence of a name reuses the first old entry with that name. Old
                    // [p1=X] and detected [p1, p1, p2] give p1=X, p1=X and p2 bound to a report
                    // parameter.
                    var param = queryParameters.FirstOrDefault(qp => string.Equals(qp.Name, parameter.Name, StringComparison.Ordinal));
                    dataSet.Query.QueryParameters.Add(new QueryParameter()
                    {
                        Name = parameter.Name,
                        Value = param != null ? param.Value : BindToReportParameter(parameter.Name, parameter.Type, PromptGenerator.GeneratePrompt(parameter.Name)),
                    });
                    names.Add(parameter.Name);
                }

                // Old entries whose names were not detected are kept and placed after the rebuilt
                // positional entries.
                foreach (var param in queryParameters.Where(qp => !names.Contains(qp.Name)))
                {
                    dataSet.Query.QueryParameters.Add(param);
                }
            }
            else
            {
                // As for other dialects, existing entries keep their values, and a name repeated
                // in parameters is added once thanks to the live check below.
                foreach (var parameter in parameters.Where(p => queryParameters.All(qp => !string.Equals(qp.Name, p.Name, StringComparison.Ordinal))))
                {
                    if (!dataSet.Query.QueryParameters.OfType<QueryParameter>().Any(qp => string.Equals(qp.Name, parameter.Name, StringComparison.Ordinal)))
                    {
                        dataSet.Query.QueryParameters.Add(new QueryParameter()
                        {
                            Name = parameter.Name,
                            Value = BindToReportParameter(parameter.Name, parameter.Type, PromptGenerator.GeneratePrompt(parameter.Name)),
                        });
                    }
                }
            }
        }

        /// <summary>
        /// An existing report parameter with the exact name is reused without changing its type or
        /// prompt. Only a newly created one gets the mapped type and the generated prompt.
        /// </summary>
        private ExpressionInfo BindToReportParameter(string initialName, Type initialType, string prompt)
        {
            var name = initialName;
            var reportParameter = _report.ReportParameters.OfType<ReportParameter>().FirstOrDefault(rp => string.Equals(rp.Name, name, StringComparison.Ordinal));
            if (reportParameter == null)
            {
                reportParameter = new ReportParameter()
                {
                    Name = name,
                    DataType = ReportParameterTypeMapper.GetReportParameterDataType(initialType),
                    Prompt = prompt
                };
                _addParameterToReportMethod(_report, reportParameter);
            }

            // For example, the name CustomerId yields =Parameters!CustomerId.Value, with the name
            // inserted as is.
            return ExpressionInfo.FromString("=Parameters!" + name + ".Value");
        }

    }

    internal static class PromptGenerator
    {
        /// <summary>
        /// Inserts a space before an uppercase letter that follows a lowercase one. CustomerId
        /// gives "Customer Id", orderID gives "order ID", and URLPath stays unchanged. Null or
        /// empty input gives null.
        /// </summary>
        public static string GeneratePrompt(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            var result = new StringBuilder(name.Length * 2);
            result.Append(name[0]);
            for (int i = 1; i < name.Length; i++)
            {
                if (char.IsUpper(name[i]) && char.IsLower(name[i - 1]) && name[i - 1] != ' ')
                {
                    result.Append(' ');
                }

                result.Append(name[i]);
            }

            return result.ToString();
        }
    }

    internal class ReportParameterTypeMapper
    {
        /// <summary>
        /// Types are compared exactly, so int? and long map to String, as does any type not listed.
        /// </summary>
        public static ReportParameterDataType GetReportParameterDataType(Type type)
        {
            if (type == typeof(int))
                return ReportParameterDataType.Integer;

            if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                return ReportParameterDataType.Float;

            if (type == typeof(bool))
                return ReportParameterDataType.Boolean;

            if (type == typeof(DateTime))
                return ReportParameterDataType.DateTime;

            return ReportParameterDataType.String;
        }
    }
}
