/*
 * Edits one data set's query text, inserts report parameter references into it at a caret
 * position, and validates it against the data provider. The linking behavior is chosen once in the
 * constructor from the provider reported by the validation-settings callback. ValidateAsync first
 * runs local validation, then asks the validator to check the query together with its parameters.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using WizardManager = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;
using IValidator = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IValidator;

internal class QueryModel : DataSetItem
{
    private Func<PageReportModel.Query, WizardManager.QueryValidationSettings> _getQueryValidationSettings;
    private string? _query;
    private readonly Action<Action<ParameterInfo2>, string> _selectParameterFn;
    public SchemaTreeViewModel QueryEditor;
    public const string DefaultParameterName = "Query";
    private readonly string _xmlParameterChar = "$";

    public QueryModel(
        IValidator validator,
        SchemaTreeViewModel queryEditor,
        Action<Action<ParameterInfo2>, string> selectParameterFn,
        string? query,
        Func<PageReportModel.Query, WizardManager.QueryValidationSettings> getQueryValidationSettings)
        : base(validator)
    {
        _selectParameterFn = selectParameterFn;
        _getQueryValidationSettings = getQueryValidationSettings;
        // InitCommands calls the validation-settings callback, so that field must be assigned
        // before this call.
        InitCommands();
        QueryEditor = queryEditor;
        QueryParameters = new List<QueryParameter>();
        Query = query;
    }

    private void InitCommands()
    {
        ValidateCommand = new GrapeCity.ActiveReports.Viewer.Common.AsyncCommand(ExecuteValidateAsync, _ => true);
        // A blank Query is passed only to learn which provider is in use; for XML, references are
        // inserted as named query parameters instead of expression text.
        if (_getQueryValidationSettings(new PageReportModel.Query()).DataProvider == DataSourceDescriptor.XML.Provider)
        {
            LinkParameterCommand = new GrapeCity.Viewer.Common.DelegateCommand<int>(position =>
            {
                _selectParameterFn(parameter =>
                {
                    // For a report parameter Region this builds =Parameters!Region.Value, reuses a
                    // query parameter already bound to that expression or adds one named Region,
                    // and then inserts $Region. On /root/item[@id=] at position 15, that gives
                    // /root/item[@id=$Region].
                    var parameterExpr = "=Parameters!" + parameter.Name + ".Value";
                    var queryParameter = QueryParameters.FirstOrDefault(x => x.Value == (ExpressionInfo)parameterExpr);
                    if (queryParameter == null)
                    {
                        queryParameter = new QueryParameter { Name = parameter.Name, Value = (ExpressionInfo)parameterExpr };
                        QueryParameters.Add(queryParameter);
                    }

                    var parameterReference = _xmlParameterChar + queryParameter.Name;
                    // The position must lie within the current text; a null Query becomes just the
                    // reference.
                    Query = Query?.Insert(position, parameterReference) ?? parameterReference;
                }, DefaultParameterName);
            });
            return;
        }

        LinkParameterCommand = new GrapeCity.Viewer.Common.DelegateCommand<int>(position =>
        {
            _selectParameterFn(parameter =>
            {
                // Other providers get the parameter's display value inserted as plain text, with
                // no query parameter added.
                Query = Query?.Insert(position, parameter.DisplayValue) ?? parameter.DisplayValue;
            }, DefaultParameterName);
        });
    }

    public List<QueryParameter> QueryParameters { get; }

    public GrapeCity.ActiveReports.Viewer.Common.IAsyncCommand ValidateCommand { get; private set; }

    public GrapeCity.Viewer.Common.IDelegateCommand LinkParameterCommand { get; private set; }

    public string? Query
    {
        get => _query;
        set
        {
            if (value == _query)
            {
                return;
            }

            _query = value;
            RaisePropertyChanged(nameof(Query));
        }
    }

    public async Task ValidateAsync()
    {
        Validate();
        // If local validation fails, the method stops here and the provider is never queried.
        if (!IsValidated)
        {
            return;
        }

        var query = new PageReportModel.Query
        {
            CommandText = (ExpressionInfo)Query,
            CommandType = QueryCommandType.Text
        };
        // Query parameters added by parameter linking are sent along with the command text.
        query.QueryParameters.AddRange(QueryParameters);
        var settings = _getQueryValidationSettings(query);
        try
        {
            await Validator.ValidateQueryAsync(settings);
        }
        finally
        {
            // Runs even when the validator throws, so IsValidated reflects the validator's final
            // state before the exception propagates.
            IsValidated = Validator.ValidationState == DataBindingWizard.ViewModels.ValidationState.Validated;
        }
    }

    private async Task ExecuteValidateAsync(object parameter)
    {
        await ValidateAsync();
    }
}
