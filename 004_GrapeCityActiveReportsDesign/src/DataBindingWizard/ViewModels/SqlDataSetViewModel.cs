/*
 * Edits the query of a SQL data set in the wizard: its text, whether it runs as text or as a
 * stored procedure, and the query parameters bound to report parameters. LinkParameterCommand
 * inserts a placeholder for a chosen report parameter into the text, using the placeholder syntax
 * of the dialect derived from the provider name. Changing the query or its type clears
 * IsValidated. ValidateAsync runs the base validation and then checks the query through the
 * validator, with settings supplied by the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq;
using System;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class SqlDataSetViewModel : DataSetViewModel
    {
        private readonly Action<Action<ParameterInfo>, string> _selectParameterFn;
        private readonly Func<Query, WizardManager.QueryValidationSettings> _getQueryValidationSettings;
        private string _query;
        private bool _isTextType;
        private readonly SqlDialect _sqlDialect;
        private string _providerName;
        /// <summary>
        /// Name passed to the parameter picker when a parameter is linked.
        /// </summary>
        public const string DefaultParameterName = "Parameter";

        public SqlDataSetViewModel(IValidator validator,
            Action<Action<ParameterInfo>, string> selectParameterFn,
            string providerName,
            Func<Query, WizardManager.QueryValidationSettings> getQueryValidationSettings)
            : base(validator)
        {
            _providerName = providerName;
            _selectParameterFn = selectParameterFn;
            _getQueryValidationSettings = getQueryValidationSettings;
            // IsTextType is set before _sqlDialect is assigned; its setter reads only the provider
            // name, which is already stored.
            InitCommands();
            IsTextType = true;
            _sqlDialect = QueryDesignerHostBuilder.DetermineSqlDialect(providerName);
            QueryParameters = new List<QueryParameter>();
            _query = string.Empty;
        }

        private void InitCommands()
        {
            SetTextTypeCommand = new DelegateCommand(() =>
            {
                IsTextType = true;
            });

            SetStoredProcTypeCommand = new DelegateCommand(() =>
            {
                IsTextType = false;
            });

            ValidateCommand = new AsyncCommand(async (object _) =>
            {
                await ValidateAsync();
            }, _ => true);

            // The integer is the character index in Query where the placeholder goes; Query.Insert
            // throws if it is greater than the query length.
            LinkParameterCommand = new DelegateCommand<int>(position =>
            {
                _selectParameterFn(parameter =>
                {
                    string parameterExpr = "=Parameters!" + parameter.Name + ".Value";
                    // A report parameter that is already linked is reused, so linking it again
                    // inserts its placeholder again without adding a second entry.
                    var param = QueryParameters.FirstOrDefault(x => x.Value == parameterExpr);
                    if (param == null)
                    {
                        if (!_sqlDialect.UnnamedParameters)
                        {
                            // For named dialects, entries whose placeholder no longer appears in
                            // the text are removed before the new one is added. Iterating
                            // backwards stops RemoveAt from shifting items not yet visited.
                            // Example with a ParameterChar of "@": parameters A and B with query
                            // "select * from t where x = @A" removes B.
                            for (var i = QueryParameters.Count - 1; i >= 0; i--)
                            {
                                var name = _sqlDialect.ParameterChar + QueryParameters[i].Name;
                                var r = new Regex(@"(\W)" + name + @"(\b|$)");
                                if (!r.IsMatch(Query))
                                    QueryParameters.RemoveAt(i);
                            }
                        }
                        param = new QueryParameter { Name = parameter.Name, Value = parameterExpr };
                        QueryParameters.Add(param);
                    }
                    // Unnamed dialects insert only the parameter character; named dialects append
                    // the parameter name to it.
                    var paramString = _sqlDialect.UnnamedParameters ? _sqlDialect.ParameterChar : _sqlDialect.ParameterChar + param.Name;
                    Query = Query.Insert(position, paramString);
                }, DefaultParameterName);
            });
        }
        #region public properties
        public List<QueryParameter> QueryParameters { get; }
        public IAsyncCommand ValidateCommand { get; private set; }
        public IDelegateCommand SetTextTypeCommand { get; private set; }
        public IDelegateCommand SetStoredProcTypeCommand { get; private set; }
        public IDelegateCommand LinkParameterCommand { get; private set; }
        public string Query
        {
            get => _query;
            set => SetProperty(ref _query, value, _ => IsValidated = false);
        }

        /// <summary>
        /// Exact, case-sensitive match on the provider name.
        /// </summary>
        internal bool IsSQLiteProvider => _providerName == "SQLITE";

        /// <summary>
        /// SQLite forces text mode: the getter reports true and the setter turns any value into
        /// true.
        /// </summary>
        public bool IsTextType
        {
            get => IsSQLiteProvider || _isTextType;
            set
            {
                if (IsSQLiteProvider)
                {
                    value = true;
                }

                SetProperty(ref _isTextType, value, _ => IsValidated = false);
            }
        }
        #endregion
        #region methods

        /// <summary>
        /// Returns early if the base Validate leaves IsValidated false. Otherwise it builds a Query
        /// from the current text, command type and parameters and asks the validator to check it.
        /// The finally block sets IsValidated from the validator state even when the check throws,
        /// and the exception still propagates.
        /// </summary>
        public async Task ValidateAsync()
        {
            Validate();
            if (IsValidated == false)
                return;

            Query query = new Query()
            {
                CommandText = Query,
                CommandType = IsTextType || IsSQLiteProvider ? QueryCommandType.Text : QueryCommandType.StoredProcedure
            };
            query.QueryParameters.AddRange(QueryParameters);
            var settings = _getQueryValidationSettings(query);
            try
            {
                await Validator.ValidateQueryAsync(settings);
            }
            finally
            {
                IsValidated = Validator.ValidationState == ValidationState.Validated;
            }
        }
        #endregion
    }
}
