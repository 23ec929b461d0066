/*
 * Extends the dataset parameter synchronizer so that query parameters also appear in the section
 * report's own parameter collection. After the base synchronization runs, each query parameter
 * whose name matches no existing Parameter key gets a new Parameter with that key, a mapped type,
 * QueryCreated set to false and a generated prompt.
 */
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using SectionReport = GrapeCity.ActiveReports.SectionReport;
using Params = GrapeCity.ActiveReports.SectionReportModel.ParameterCollection;
using Parameter = GrapeCity.ActiveReports.SectionReportModel.Parameter;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class SectionReportParameterBinder : DataSetParameterSynchronizer
    {
        private readonly GrapeCity.ActiveReports.SectionReport _sectionReport;

        public SectionReportParameterBinder(SectionReport sectionReport)
        {
            _sectionReport = sectionReport;
        }

        public override void EnsureParameters(
            IEnumerable<QueryParameterInfo> esqlParameters, 
            IDataSet module, 
            SqlDialect sqlDialect)
        {
            // Materializing once means a lazy sequence is not enumerated twice, once by the base
            // and once by the loop below.
            QueryParameterInfo[] parameters = esqlParameters as QueryParameterInfo[] ?? esqlParameters.ToArray();
            base.EnsureParameters(parameters, module, sqlDialect);

            foreach (QueryParameterInfo parameter in parameters)
            {
                // The comparison is ordinal and case-sensitive, so query name City beside existing
                // key city still adds a parameter; OfType ignores entries that are not Parameter.
                if (!_sectionReport.Parameters.OfType<Parameter>().Any(para =>
                        string.Equals(para.Key, parameter.Name, StringComparison.Ordinal)))
                {
                    var sqp = new Parameter();
                    SetupParamValues(sqp, parameter);
                    _sectionReport.Parameters.Add(sqp);
                }
            }
        }

        private static void SetupParamValues(Parameter parameter, QueryParameterInfo qpi)
        {
            parameter.Key = qpi.Name;
            parameter.Type = GetSectionParameterDataType(qpi.Type);
            parameter.QueryCreated = false;
            parameter.Prompt = PromptGenerator.GeneratePrompt(qpi.Name);
        }

        /// <summary>
        /// Only bool and DateTime get their own kinds; any other type, such as int or decimal,
        /// becomes String.
        /// </summary>
        private static Parameter.DataType GetSectionParameterDataType(Type a)
        {
            if (a == typeof(bool))
            {
                return Parameter.DataType.Boolean;
            }

            if (a == typeof(DateTime))
            {
                return Parameter.DataType.Date;
            }

            return Parameter.DataType.String;
        }
    }
}
