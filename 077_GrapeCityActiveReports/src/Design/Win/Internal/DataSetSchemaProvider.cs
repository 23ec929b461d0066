/*
 * Retrieves a data set's field schema by building a query from its command text and the wizard's
 * current parameter test values, then asking the report services for the schema, then filtering
 * and renaming the resulting fields. GetFieldsAsync runs these steps in order: GetQuery, then
 * GetSchemaAsync, then GetFields. Each parameter value is turned into a typed value by
 * ConvertViewModelValue and then into a constant expression with a matching result type by
 * CreateTypedConstantExpression.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using WizardManager = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;
	internal sealed class DataSetSchemaProvider : SchemaProviderBase
    {
        private IEnumerable<ParameterViewModel2> _parameters;
        private WizardManager _wizardManager;

        public DataSetSchemaProvider(DataRegionWizardSettings settings, WizardManager manager, IEnumerable<ParameterViewModel2> parameters)
            : base(settings)
        {
            _wizardManager = manager;
            _parameters = parameters;
        }

        private Query GetQuery(DataSetNode dataset)
        {
            var expressionInfo = Settings.ExpressionBuilder.BuildExpressionValue(dataset.CommandText, GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common.EncodingParameters.Quotes);
            var query = new Query
            {
                CommandText = expressionInfo,
                CommandType = dataset.CommandType
            };

            // Query parameters come from the root view model, which must be a
            // ReportWizardViewModel or the cast throws. The parameter list given to the
            // constructor is passed separately to the schema request.
            foreach (var parameter in ((ReportWizardViewModel)_wizardManager.RootViewModel).Parameters.Items)
            {
                var value = ConvertViewModelValue(parameter.TestingValue, parameter.DataType);
                var expression = CreateTypedConstantExpression(value);
                query.QueryParameters.Add(new QueryParameter()
                {
                    Name = parameter.Name,
                    Value = expression
                });
            }

            return query;
        }

        private object ConvertViewModelValue(string stringValue, ReportParameterDataType dataType)
        {
            // Empty or null text becomes null, which later yields an empty Variant constant.
            // Parsing uses the invariant culture, and on FormatException the original string is
            // returned, so "4.5" for an Integer parameter stays the string "4.5". Only
            // FormatException is caught, so other parse errors, such as overflow, propagate.
            if (string.IsNullOrEmpty(stringValue)) return null;
            try
            {
                switch (dataType)
                {
                    case ReportParameterDataType.Integer:
                        return int.Parse(stringValue, CultureInfo.InvariantCulture);
                    case ReportParameterDataType.Boolean:
                        return bool.Parse(stringValue);
                    case ReportParameterDataType.Float:
                        return decimal.Parse(stringValue, NumberStyles.Number, CultureInfo.InvariantCulture);
                    case ReportParameterDataType.DateTime:
                        return DateTime.Parse(stringValue, CultureInfo.InvariantCulture);
                    default:
                        return stringValue;
                }
            }
            catch (FormatException)
            {
            }

            return stringValue;
        }
        
        private ConstantExpressionInfo CreateTypedConstantExpression(object value)
        {
            if (value == null)
            {
                // A null value becomes an empty-string constant of Variant type.
                return new ConstantExpressionInfo(String.Empty, null, ExpressionResultType.Variant, true);
            }

            // The text form uses the invariant culture, so decimal 3.5 becomes "3.5" with result
            // type Float. Types not listed below, such as string, keep the String result type.
            var innerString = Convert.ToString(value, CultureInfo.InvariantCulture);

            var typeCode = Type.GetTypeCode(value.GetType());
            var resultType = ExpressionResultType.String;

            switch (typeCode)
            {
                case TypeCode.Boolean:
                    resultType = ExpressionResultType.Boolean;
                    break;
                case TypeCode.Int32:
                case TypeCode.Int64:
                    resultType = ExpressionResultType.Integer;
                    break;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    resultType = ExpressionResultType.Float;
                    break;
                case TypeCode.DateTime:
                    resultType = ExpressionResultType.DateTime;
                    break;
            }

            return new ConstantExpressionInfo(innerString, value, resultType, true);
        }

        private async Task<ISchemaModel> GetSchemaAsync(Query query, PageReportModel.DataSource dataSource)
        {
            // Uses default credentials and forwards the parameter list given to the constructor.
            return await Settings.ReportServices.GetSchemaAsync(dataSource, query, default(Credentials2), _parameters);
        }
        private GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[] GetFields(ISchemaModel schema)
        {
            var existingNames = new List<string>();
            // Fields typed as IDataSet or IDataReader are excluded. Each remaining field is passed
            // to DataSourceManager.GetFieldWithValidName along with the names accepted so far, and
            // its resulting name is then recorded, so each later field is checked against the
            // earlier ones. ToArray runs the lazy Select once, in order.
            return schema.Fields.Where(c => c.DataType != typeof(IDataSet) && c.DataType != typeof(IDataReader))
                                .Select(c =>
                                {
                                    var validField = DataSourceManager.GetFieldWithValidName(c, existingNames);
                                    existingNames.Add(validField.Name);
                                    return validField;
                                })
                                .ToArray();
        }

        internal override async Task<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[]> GetFieldsAsync(DataSetNode dataset, PageReportModel.DataSource dataSource)
        {
            var query = GetQuery(dataset);
            var schema = await GetSchemaAsync(query, dataSource);

            return GetFields(schema);
        }
    }
}
