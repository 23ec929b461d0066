/*
 * Translates report parameters between the page report model and the JSON design model, with one
 * ConvertReportParameter overload per direction. Each overload copies flags and expressions field
 * by field. It hands the data type and the valid values to private helpers, which are picked by
 * argument type. The model's DateTime type plus its DateOnly flag becomes a single JSON type (Date
 * or DateTime), and the reverse direction splits it back. In the model object, DefaultValue,
 * Prompt, SelectAllValue and ValidValues are never null, because missing JSON values are replaced
 * with empty defaults.
 */
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.Enterprise.Data.Expressions;
using ReportParameter = GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameter;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class ReportParameterConverter
    {
        /// <summary>
        /// Builds the JSON form. An empty Prompt is written as null instead of an empty expression.
        /// UsedInQuery becomes true only for the True enum member, so any other member gives false.
        /// ConvertValidValues reads the ParameterValues count of the model's ValidValues, so the
        /// parameter must carry a ValidValues object.
        /// </summary>
        public static ReportParameter ConvertReportParameter(GrapeCity.ActiveReports.PageReportModel.ReportParameter parameter) =>
            new ReportParameter
            {
                Type = "reportparameter",
                AllowBlank = parameter.AllowBlank,
                DataType = GetValueType(parameter.DataType, parameter.DateOnly),
                DisplayFormat = parameter.DisplayFormat,
                DefaultValue = parameter.DefaultValue,
                Hidden = parameter.Hidden,
                Multiline = parameter.Multiline,
                MultiValue = parameter.MultiValue,
                Name = parameter.Name,
                Nullable = parameter.Nullable,
                Prompt = parameter.Prompt.IsNullOrEmpty() ? null : parameter.Prompt,
                SelectAllValue = parameter.SelectAllValue,
                UsedInQuery = parameter.UsedInQuery == GrapeCity.ActiveReports.PageReportModel.ReportParameterUsedInQuery.True,
                ValidValues = ConvertValidValues(parameter.ValidValues)
            };

        /// <summary>
        /// Builds the model form. A null DefaultValue, Prompt, SelectAllValue or ValidValues is
        /// replaced by an empty one before use.
        /// </summary>
        public static GrapeCity.ActiveReports.PageReportModel.ReportParameter ConvertReportParameter(ReportParameter parameter)
        {
            // Computed once because Multiline and AllowBlank are kept only for String parameters.
            var isString = parameter.DataType == GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.String;
            var isMultivalue = parameter.MultiValue;
            // DateOnly is true for every JSON type except DateTime, so JSON Date becomes a model
            // DateTime with DateOnly true, which GetValueType maps back to Date. The last three
            // flags are derived, not copied. For example, a multi-value String parameter with all
            // three set gets Nullable, Multiline and AllowBlank false. A single-value Integer
            // parameter keeps Nullable but loses Multiline and AllowBlank.
            return new GrapeCity.ActiveReports.PageReportModel.ReportParameter
            {
                DataType = GetParameterDataType(parameter.DataType),
                DefaultValue = parameter.DefaultValue ?? new GrapeCity.ActiveReports.PageReportModel.DefaultValue(),
                Hidden = parameter.Hidden,
                MultiValue = parameter.MultiValue,
                Name = parameter.Name,
                Prompt = parameter.Prompt ?? ExpressionInfo.EmptyString,
                SelectAllValue = parameter.SelectAllValue ?? ExpressionInfo.EmptyString,
                UsedInQuery = parameter.UsedInQuery ? GrapeCity.ActiveReports.PageReportModel.ReportParameterUsedInQuery.True : GrapeCity.ActiveReports.PageReportModel.ReportParameterUsedInQuery.False,
                ValidValues = ConvertValidValues(parameter.ValidValues ?? new GrapeCity.ActiveReports.Rdl.Json.Design.ValidValues()),
                DateOnly = parameter.DataType != GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.DateTime,
                DisplayFormat = parameter.DisplayFormat,
                Nullable = !isMultivalue && parameter.Nullable,
                Multiline = !isMultivalue && isString && parameter.Multiline,
                AllowBlank = !isMultivalue && isString && parameter.AllowBlank
            };
        }

        /// <summary>
        /// Builds a new model ValidValues. If ParameterValues or OrderBy is null, that step is
        /// skipped and the new object keeps its starting state. Values are appended one by one to
        /// the new collection. The condition and direction are written into the OrderBy the new
        /// object already holds instead of replacing it.
        /// </summary>
        private static GrapeCity.ActiveReports.PageReportModel.ValidValues ConvertValidValues(GrapeCity.ActiveReports.Rdl.Json.Design.ValidValues values)
        {
            var retValue = new GrapeCity.ActiveReports.PageReportModel.ValidValues()
            {
                DataSetReference = values.DataSetReference
            };

            if (values.ParameterValues != null)
            {
                foreach (var parameterValue in values.ParameterValues)
                {
                    retValue.ParameterValues.Add(parameterValue);
                }
            }

            if(values.OrderBy != null)
            {
                retValue.OrderBy.Condition = values.OrderBy.Condition;
                retValue.OrderBy.Direction = values.OrderBy.Direction;
            }

            return retValue;
        }

        /// <summary>
        /// The JSON array is sized to the model collection's count and filled by index, so an empty
        /// collection gives an empty array rather than null. OrderBy is assigned directly.
        /// </summary>
        private static GrapeCity.ActiveReports.Rdl.Json.Design.ValidValues ConvertValidValues(GrapeCity.ActiveReports.PageReportModel.ValidValues values)
        {
            var retValue = new GrapeCity.ActiveReports.Rdl.Json.Design.ValidValues
            {
                DataSetReference = values.DataSetReference,
                ParameterValues = new GrapeCity.ActiveReports.PageReportModel.ParameterValue[values.ParameterValues.Count],
                OrderBy = values.OrderBy,
            };
            for (int i = 0; i < retValue.ParameterValues.Length; i++)
            {
                retValue.ParameterValues[i] = values.ParameterValues[i];
            }

            return retValue;
        }

        /// <summary>
        /// DateTime becomes Date when dateOnly is true and DateTime when it is false. Boolean,
        /// Float and Integer map by name, and every other model type falls to String.
        /// </summary>
        private static GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType GetValueType(
            GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType type, bool dateOnly)
        {
            switch (type)
            {
                case GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.DateTime:
                    if (dateOnly)
                    {
                        return GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.Date;
                    }
                    else
                    {
                        return GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.DateTime;
                    }

                case GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.Boolean:
                    return GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.Boolean;
                case GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.Float:
                    return GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.Float;
                case GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.Integer:
                    return GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.Integer;
                default:
                    return GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.String;
            }
        }

        /// <summary>
        /// Both Date and DateTime become the model DateTime, because the date-only distinction is
        /// carried by the DateOnly property the caller sets. Boolean, Float and Integer map by
        /// name, and any other JSON type becomes String.
        /// </summary>
        private static GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType GetParameterDataType(GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType type)
        {
            switch (type)
            {
                case GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.Boolean:
                    return GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.Boolean;
                case GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.Float:
                    return GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.Float;
                case GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.Integer:
                    return GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.Integer;
                case GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.Date:
                    return GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.DateTime;
                case GrapeCity.ActiveReports.Rdl.Json.Design.ReportParameterDataType.DateTime:
                    return GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.DateTime;
                default:
                    return GrapeCity.ActiveReports.PageReportModel.ReportParameterDataType.String;
            }
        }

    }
}
