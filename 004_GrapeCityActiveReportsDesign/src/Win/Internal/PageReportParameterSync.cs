/*
 * Keeps a page report data set's query parameters in step with the names a query uses, and creates
 * report parameters for new names to bind to. EnsureParameters snapshots the existing query
 * parameters first. For dialects with unnamed parameters it rebuilds the list in the order of
 * usedParameters, reuses existing values by name and appends unused old entries. For named
 * dialects it only adds names that are missing. BindToReportParameter finds or creates the
 * matching report parameter through the supplied callback and returns an expression that points at
 * its value.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class PageReportParameterSync : DataSetParameterSyncBase
    {
        private readonly Report _report;
        /// <summary>
        /// Callback that attaches a newly created report parameter to the report; how it is
        /// attached is up to the caller.
        /// </summary>
        private readonly Action<Report, ReportParameter> _addParameterToReportMethod;

        public PageReportParameterSync(Report report, Action<Report, ReportParameter> addParameterToReportMethod)
        {
            _report = report;
            _addParameterToReportMethod = addParameterToReportMethod;
        }

        public void EnsureParameters(IEnumerable<QueryParameterInfo> usedParameters, IDataSet dataSet, SqlDialect dialect)
        {
            // Without a report there is nowhere to bind new parameters, so the data set is left
            // unchanged.
            if (_report == null)
                return;

            // Snapshot taken before any clearing, so old values can still be looked up by name and
            // reused.
            var queryParameters = dataSet.Query.QueryParameters.OfType<QueryParameter>().ToList();

            if (dialect.UnnamedParameters)
            {
                var names = new HashSet<string>(StringComparer.Ordinal);
                // Positional parameters depend on order, so the list is rebuilt to follow
                // usedParameters. A name used twice gets one entry per use, and both entries carry
                // the same value or binding.
                dataSet.Query.QueryParameters.Clear();
                foreach (var parameter in usedParameters)
                {
                    var existedParam = queryParameters.FirstOrDefault(x => string.Equals(x.Name, parameter.Name, StringComparison.Ordinal));
                    dataSet.Query.QueryParameters.Add(
                        new QueryParameter
                            {
                                Name = parameter.Name,
                                Value = existedParam != null
                                            ? existedParam.Value
                                            : BindToReportParameter(parameter.Name, parameter.Type, PromptTextHelper.GeneratePrompt(parameter.Name))
                            });
                    names.Add(parameter.Name);
                }

                // Old entries the query no longer uses are kept at the end rather than dropped.
                foreach (var param in queryParameters.Where(x => !names.Contains(x.Name)))
                    dataSet.Query.QueryParameters.Add(param);
            }
            else
            {
                foreach (var parameter in usedParameters
                    .Where(x => queryParameters.All(
                       y => !string.Equals(y.Name, x.Name, StringComparison.Ordinal))))
                {
                    // This also checks the live list, so a name that appears twice in
                    // usedParameters is added only once.
                    if (!dataSet.Query.QueryParameters.OfType<QueryParameter>().Any(x => string.Equals(x.Name, parameter.Name, StringComparison.Ordinal)))
                    {
                        dataSet.Query.QueryParameters.Add(new QueryParameter
                        {
                            Name = parameter.Name,
                            Value = BindToReportParameter(parameter.Name, parameter.Type, PromptTextHelper.GeneratePrompt(parameter.Name))
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Example: for name "CustomerId" of type int with no matching report parameter, it creates
        /// an Integer parameter with prompt "Customer Id" and returns
        /// "=Parameters!CustomerId.Value". An existing parameter of that name is reused unchanged,
        /// keeping its own type.
        /// </summary>
        private ExpressionInfo BindToReportParameter(string name, Type type, string promt)
        {
            var reportParam = _report.ReportParameters.OfType<ReportParameter>().FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.Ordinal));
            if (reportParam == null)
            {
                reportParam = new ReportParameter
                {
                    Name = name,
                    DataType = ReportParameterTypeMapper.GetReportParameterDataType(type),
                    Prompt = promt,
                };
                _addParameterToReportMethod(_report, reportParam);
            }
            return ExpressionInfo.FromString("=Parameters!" + name + ".Value");
        }
    }
}
