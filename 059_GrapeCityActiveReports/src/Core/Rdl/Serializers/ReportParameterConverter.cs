/*
 * Converts report parameters both ways between the page report model and the JSON design
 * ReportParameter. Each direction is one ConvertReportParameter overload, and both use the private
 * extension helpers below for valid values and data types. Going to JSON, the model's DateOnly
 * flag is folded into the data type and enum flags become booleans or nullable three-state values.
 * Going back, missing values are replaced with empty defaults, the date distinction returns to
 * DateOnly, and some flags are cleared by data type and multi-value setting.
 */
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class ReportParameterConverter
    {
        public static ReportParameter ConvertReportParameter( PageReportModel.ReportParameter parameter )
        {
            // A blank Prompt expression becomes null here, and the reverse overload turns a null
            // Prompt back into ExpressionInfo.EmptyString. Any EnableEmptyArray value other than
            // True or False, such as Auto, becomes null.
            var result = new ReportParameter
            {
                Type = "reportparameter",
                AllowBlank = parameter.AllowBlank,
                DataType = parameter.DataType.Convert( parameter.DateOnly ),
                DisplayFormat = parameter.DisplayFormat,
                DefaultValue = parameter.DefaultValue,
                Hidden = parameter.Hidden,
                Multiline = parameter.Multiline,
                MultiValue = parameter.MultiValue,
                Name = parameter.Name,
                Nullable = parameter.Nullable,
                Prompt = ExpressionExtensions.IsNullOrEmpty( parameter.Prompt ) ? null : parameter.Prompt,
                SelectAllValue = parameter.SelectAllValue,
                UsedInQuery = parameter.UsedInQuery == PageReportModel.ReportParameterUsedInQuery.True,
                ValidValues = parameter.ValidValues.ValidValues(),
                EnableEmptyArray = parameter.EnableEmptyArray switch
                {
                    PageReportModel.EnableEmptyArray.True => ThreeStateBoolean.True,
                    PageReportModel.EnableEmptyArray.False => ThreeStateBoolean.False,
                    _ => ( ThreeStateBoolean? ) null
                }
            };

            return result;
        }

        public static PageReportModel.ReportParameter ConvertReportParameter( ReportParameter parameter )
        {
            // Multiline and AllowBlank are only kept for String parameters, so an Integer
            // parameter with Multiline set comes out with Multiline false.
            bool isString = parameter.DataType == ReportParameterDataType.String;
            // When this is true, Nullable, Multiline and AllowBlank are all written as false,
            // whatever the input says.
            bool isMultiVaueNotSupported = parameter.MultiValue;

            // DateOnly is true for every type except DateTime. So Date becomes DateTime with
            // DateOnly true, and converting back gives Date again. A null EnableEmptyArray becomes
            // Auto.
            var result = new PageReportModel.ReportParameter
            {
                DataType = parameter.DataType.Convert(),
                DefaultValue = parameter.DefaultValue ?? new PageReportModel.DefaultValue(),
                Hidden = parameter.Hidden,
                MultiValue = parameter.MultiValue,
                Name = parameter.Name,
                Prompt = parameter.Prompt ?? ExpressionInfo.EmptyString,
                SelectAllValue = parameter.SelectAllValue ?? ExpressionInfo.EmptyString,
                UsedInQuery = parameter.UsedInQuery
                    ? PageReportModel.ReportParameterUsedInQuery.True
                    : PageReportModel.ReportParameterUsedInQuery.False,
                ValidValues =
                    ( parameter.ValidValues ?? new ValidValues() ).PageReportValidValues(),
                DateOnly = parameter.DataType != ReportParameterDataType.DateTime,
                DisplayFormat = parameter.DisplayFormat,
                Nullable = !isMultiVaueNotSupported && parameter.Nullable,
                Multiline = !isMultiVaueNotSupported && isString && parameter.Multiline,
                AllowBlank = !isMultiVaueNotSupported && isString && parameter.AllowBlank,
                EnableEmptyArray = parameter.EnableEmptyArray switch
                {
                    ThreeStateBoolean.True => PageReportModel.EnableEmptyArray.True,
                    ThreeStateBoolean.False => PageReportModel.EnableEmptyArray.False,
                    _ => PageReportModel.EnableEmptyArray.Auto
                }
            };

            return result;
        }

        /// <summary>
        /// Copies each ParameterValue into the new model object's collection. A null
        /// ParameterValues list leaves that collection as the constructor made it.
        /// </summary>
        private static PageReportModel.ValidValues PageReportValidValues( this ValidValues validValues )
        {
            var result = new PageReportModel.ValidValues { DataSetReference = validValues.DataSetReference };
            if( validValues.ParameterValues != null )
            {
                foreach( PageReportModel.ParameterValue parameterValue in validValues.ParameterValues )
                    result.ParameterValues.Add( parameterValue );
            }

            // OrderBy condition and direction are set on the result's own OrderBy object, and only
            // when the source has one.
            if( validValues.OrderBy != null )
            {
                result.OrderBy.Condition = validValues.OrderBy.Condition; 
                result.OrderBy.Direction = validValues.OrderBy.Direction;
            }

            return result;
        }

        /// <summary>
        /// Parameter values are copied one by one into a new array the size of the source
        /// collection, so an empty collection gives an empty array.
        /// </summary>
        private static ValidValues ValidValues( this PageReportModel.ValidValues validValues )
        {
            var result = new ValidValues
            {
                DataSetReference = validValues.DataSetReference,
                ParameterValues = new PageReportModel.ParameterValue[validValues.ParameterValues.Count],
                OrderBy = validValues.OrderBy
            };
            for( int i = 0; i < result.ParameterValues.Length; i++ )
                result.ParameterValues[i] = validValues.ParameterValues[i];

            return result;
        }

        /// <summary>
        /// dateOnly only affects DateTime, picking Date when it is true. Any value not listed falls
        /// back to String.
        /// </summary>
        private static ReportParameterDataType Convert( this PageReportModel.ReportParameterDataType dataType, bool dateOnly )
        {
            return dataType switch
            {
                PageReportModel.ReportParameterDataType.Boolean => ReportParameterDataType.Boolean,
                PageReportModel.ReportParameterDataType.DateTime => dateOnly
                    ? ReportParameterDataType.Date
                    : ReportParameterDataType.DateTime,
                PageReportModel.ReportParameterDataType.Float => ReportParameterDataType.Float,
                PageReportModel.ReportParameterDataType.Integer => ReportParameterDataType.Integer,
                _ => ReportParameterDataType.String
            };
        }

        /// <summary>
        /// Date and DateTime both map to DateTime here. The date-only distinction survives only
        /// through the DateOnly flag set in ConvertReportParameter.
        /// </summary>
        private static PageReportModel.ReportParameterDataType Convert( this ReportParameterDataType dataType )
        {
            return dataType switch
            {
                ReportParameterDataType.Boolean => PageReportModel.ReportParameterDataType.Boolean,
                ReportParameterDataType.Date => PageReportModel.ReportParameterDataType.DateTime,
                ReportParameterDataType.DateTime => PageReportModel.ReportParameterDataType.DateTime,
                ReportParameterDataType.Float => PageReportModel.ReportParameterDataType.Float,
                ReportParameterDataType.Integer => PageReportModel.ReportParameterDataType.Integer,
                _ => PageReportModel.ReportParameterDataType.String
            };
        }
    }
}
