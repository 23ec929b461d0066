/*
 * Keeps a section report's parameter list in step with a query. After the base synchronizer
 * updates the data set, each used name that has no report parameter with that key gets a new one.
 * The new parameter is typed from the CLR type, marked as not query-created and given a generated
 * prompt. Existing parameters are left as they are.
 */
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Collections.Generic;
using System.Linq;
using IDataSet = GrapeCity.ActiveReports.PageReportModel.IDataSet;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class SectionParameterConverter : QueryParameterSynchronizer
    {
        private readonly SectionReport _sectionReport;

        public SectionParameterConverter(SectionReport sectionReport)
        {
            _sectionReport = sectionReport;
        }

        public override void EnsureParameters(IEnumerable<QueryParameterInfo> usedParameters, IDataSet dataSet, SqlDialect dialect)
        {
            // Materialized once, because the sequence is read both by the base call and by the
            // loop below.
            var parameters = (usedParameters as QueryParameterInfo[]) ?? usedParameters.ToArray();

            base.EnsureParameters(parameters, dataSet, dialect);

            foreach (var parameter in parameters)
            {
                // Keys are matched ordinally. A name repeated in the input adds only one
                // parameter, because the check sees the one just added.
                if (!_sectionReport.Parameters.OfType<Parameter>().Any(
                    x => string.Equals(x.Key, parameter.Name, StringComparison.Ordinal)))
                {
                    var p = new Parameter();
                    SetupParamValues(p, parameter);
                    _sectionReport.Parameters.Add(p);
                }
            }
        }

        private static void SetupParamValues(Parameter p, QueryParameterInfo parameter)
        {
            p.Key = parameter.Name;
            p.Type = GetSectionParameterDataType(parameter.Type);
            p.QueryCreated = false;
            p.Prompt = PromptTextHelper.GeneratePrompt(parameter.Name);
        }

        /// <summary>
        /// Only bool and DateTime get a specific type; numbers and a null type become String.
        /// </summary>
        private static Parameter.DataType GetSectionParameterDataType(Type type)
        {
            if (type == typeof(bool))
                return Parameter.DataType.Boolean;
            return type
                   == typeof(DateTime) ? Parameter.DataType.Date : Parameter.DataType.String;
        }
    }
}
