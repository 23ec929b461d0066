/*
 * Edits and validates the query of a data set. The user types the text or inserts parameter
 * references through LinkParameterCommand, which asks the caller-supplied picker for a parameter
 * and splices it in at a cursor position. ValidateCommand first runs the base validation, then
 * builds a text Query with the collected parameters and passes it to the validator through the
 * settings callback. The form of each insertion is fixed at construction from the data provider
 * the callback reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.Viewer.Common;
using Query = GrapeCity.ActiveReports.PageReportModel.Query;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using WizardModel2 = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;
    internal class QueryViewModel : DataSetItemBase
    {
        private string _query;
        /// <summary>
        /// Prefix placed before a parameter name when it is inserted into an XML query.
        /// </summary>
        private readonly string _xmlParameterChar = "$";
        private Func<Query, WizardModel2.QueryValidationSettings> _getQueryValidationSettings;
        private readonly Action<Action<ParameterInfo>, string> _selectParameterFn;
        public TreeQueryEditorViewModel QueryEditor;
        public const string DefaultParameterName = "Query";

        public QueryViewModel(IDataSetValidator validator, TreeQueryEditorViewModel queryEditor, Action<Action<ParameterInfo>, string> actionSelectParameter, string queryValue, Func<Query, WizardModel2.QueryValidationSettings> getQueryValidationSettings) : base(validator)
        {
            _selectParameterFn = actionSelectParameter;
            // Must be assigned before InitCommands, which calls it to find the data provider.
            _getQueryValidationSettings = getQueryValidationSettings;
            InitCommands();
            QueryEditor = queryEditor;
            QueryParameters = new List<QueryParameter>();
            // Goes through the setter, which raises a change notification unless the value is
            // null.
            Query = queryValue;
        }

        public List<QueryParameter> QueryParameters { get; }

        public async Task ValidateAsync()
        {
            // Stops before the validator call when the base checks fail.
            Validate();
            if (!IsValidated)
            {
                return;
            }

            var model = new Query
            {
                CommandText = Query,
                CommandType = QueryCommandType.Text,
            };
            model.QueryParameters.AddRange(QueryParameters);
            var settings = _getQueryValidationSettings(model);
            try
            {
                await Validator.ValidateQueryAsync(settings);
            }
            finally
            {
                // Runs even if the query check throws, so IsValidated always reflects the
                // validator's final state.
                IsValidated = Validator.ValidationState == ValidationState.Validated;
            }
        }

        private void InitCommands()
        {
            ValidateCommand =
                new AsyncCommand(async arg => await ValidateAsync(), arg => true);
            // The settings are built from an empty Query only to read the provider.
            if (_getQueryValidationSettings(new Query()).DataProvider == DataSourceDescriptor.XML.Provider)
            {
                LinkParameterCommand = new DelegateCommand<int>(position => _selectParameterFn(par =>
                    {
                        // For a parameter named Region this gives "=Parameters!Region.Value". An
                        // existing query parameter with that value is reused, so linking the same
                        // parameter again adds no duplicate.
                        string parameterExpr = "=Parameters!" + par.Name + ".Value";
                        var parameter = QueryParameters.FirstOrDefault(w => w.Value == parameterExpr);
                        if (parameter == null)
                        {
                            parameter = new QueryParameter { Name = par.Name, Value = parameterExpr };
                            QueryParameters.Add(parameter);
                        }

                        // The query text refers to the parameter by its query-parameter name, for
                        // example "$Region".
                        var text = _xmlParameterChar + parameter.Name;
                        // A null query becomes just the parameter text; Insert throws if position
                        // is past the end.
                        Query = Query?.Insert(position, text) ?? text;
                    }, DefaultParameterName));
            }
            else 
            {
                LinkParameterCommand = new DelegateCommand<int>(position => _selectParameterFn(par =>
                {
                    // Other providers get the parameter's display value inserted directly, and no
                    // query parameter is added.
                    Query = Query?.Insert(position, par.DisplayValue) ?? par.DisplayValue;
                }, DefaultParameterName));
            }
        }

        public IAsyncCommand ValidateCommand { get; private set; }
        public IDelegateCommand LinkParameterCommand { get; private set; }
        public string Query
        {
            get => _query;
            set
            {
                if (value == _query)
                {
                    return;
                }
                _query = value;
                // DefaultParameterName is "Query", so this notifies the Query property.
                RaisePropertyChanged(DefaultParameterName);
            }
        }
    }
}
