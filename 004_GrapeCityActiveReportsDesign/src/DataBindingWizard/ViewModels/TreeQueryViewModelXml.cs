/*
 * Edits and validates the query of one JSON or XML data set. At construction the
 * validation-settings callback is asked once, with an empty query, which data provider is in use.
 * For XML, linking a parameter inserts a $Name reference and records a matching query parameter;
 * otherwise it inserts the parameter's display value. Validation runs the local rules first and
 * only then sends the query text and its parameters to the validator.
 */
using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Rdl.Tools;
  using GrapeCity.ActiveReports.Viewer.Common;
  using GrapeCity.Viewer.Common;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;

  internal class TreeQueryViewModelXml : DataSetViewModel
  {
    private Func<Query, QueryValidationSettings> _getQueryValidationSettings;
    private string _query;
    private readonly Action<Action<ParameterInfo>, string> _selectParameterFn;
    public TreeQueryEditorViewModel QueryEditor;
    /// <summary>
    /// Name passed to the parameter selector when a parameter is linked into the query.
    /// </summary>
    public const string DefaultParameterName = "Query";
    private readonly string _xmlParameterChar = "$";

    public TreeQueryViewModelXml(IValidator validator, TreeQueryEditorViewModel queryEditor, Action<Action<ParameterInfo>, string> selectParameterFn, string query, Func<Query, QueryValidationSettings> getQueryValidationSettings)
      : base(validator)
    {
      _selectParameterFn = selectParameterFn;
      _getQueryValidationSettings = getQueryValidationSettings;

      // Must run after _getQueryValidationSettings is assigned, since it calls that callback to
      // choose the command variant.
      InitCommands();
      QueryEditor = queryEditor;
      QueryParameters = new List<QueryParameter>();
      Query = query;
    }

    private void InitCommands()
    {
      ValidateCommand = new AsyncCommand(
       async _ =>
       {
         await ValidateAsync();
       },
       _ => true);

      if (_getQueryValidationSettings.Invoke(new Query()).DataProvider == DataSourceDescriptor.XML.Provider)
      {
        // Example: linking parameter City at position 7 of //a[@b=] gives //a[@b=$City]. If no
        // parameter with that value exists yet, it also adds a query parameter City with value
        // =Parameters!City.Value. An existing parameter with the same value expression is reused,
        // so linking twice adds one entry. The position must lie between 0 and the query length,
        // as string.Insert requires, and a null query becomes just the link text.
        LinkParameterCommand = new DelegateCommand<int>(position =>
        {
          _selectParameterFn(parameter =>
            {
              var parameterExpr = "=Parameters!" + parameter.Name + ".Value";
              var newParameter = QueryParameters.FirstOrDefault(x => x.Value == parameterExpr);
              if (newParameter == null)
              {
                newParameter = new QueryParameter
                {
                  Name = parameter.Name,
                  Value = parameterExpr
                };
                QueryParameters.Add(newParameter);
              }
              var linkText = _xmlParameterChar + newParameter.Name;
              Query = Query?.Insert(position, linkText) ?? linkText;
            }
            , DefaultParameterName);
        });
      }
      else
      {
        // Other providers get the parameter's display value inserted at the caret position, or
        // used as the whole query when it is null.
        LinkParameterCommand = new DelegateCommand<int>(position =>
        {
          _selectParameterFn(parameter =>
            {
              Query = Query?.Insert(position, parameter.DisplayValue) ?? parameter.DisplayValue;
            }
            , DefaultParameterName);
        }
          );
      }
    }

    public List<QueryParameter> QueryParameters { get; }
    public IAsyncCommand ValidateCommand { get; private set; }
    public IDelegateCommand LinkParameterCommand { get; private set; }

    public string Query
    {
      get => _query;
      set
      {
        if (value == _query)
          return;

        _query = value;
        RaisePropertyChanged(nameof(Query));
      }
    }

    /// <summary>
    /// Stops before the validator's query check when local validation fails. The finally block
    /// updates IsValidated from the validator's state even when ValidateQueryAsync throws, and the
    /// exception still reaches the caller.
    /// </summary>
    public async Task ValidateAsync()
    {
      Validate();

      if (!IsValidated)
        return;

      var query = new Query { CommandText = Query, CommandType = QueryCommandType.Text };
      query.QueryParameters.AddRange(QueryParameters);
      var resultParameters = _getQueryValidationSettings.Invoke(query);
      try
      {
        await Validator.ValidateQueryAsync(resultParameters);
      }
      finally
      {
        IsValidated = Validator.ValidationState == ValidationState.Validated;
      }
    }
  }
}
