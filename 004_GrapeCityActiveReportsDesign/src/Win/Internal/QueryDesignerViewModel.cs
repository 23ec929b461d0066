/*
 * Edits the text of a dataset query, its command type and its parameter list, and checks the
 * result against the data source. LinkParameterCommand asks the host to pick a report parameter,
 * then inserts a reference to it into Query at a caret position and adds a matching QueryParameter
 * if none exists. Any change to Query or IsTextType clears IsValidated. ValidateAsync first runs
 * the base validation, then sends the query through the validator, and sets IsValidated again from
 * the validator's state.
 */
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.Viewer.Common;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using DataSet = GrapeCity.ActiveReports.Data.DataSet;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Viewer.Common;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class QueryDesignerViewModel : DataSetItem
	{
		private readonly Action<Action<ParameterInfo2>, string> _selectParameterFn;
		private readonly Func<Query, WizardManager.QueryValidationSettings> _getQueryValidationSettings;
		private string _query;
		private bool _isTextType;
		private readonly SqlDialect _sqlDialect;
		private string _providerName;
		public const string DefaultParameterName = "Parameter";
		/// <summary>
		/// The comparison is exact and case-sensitive against the provider name passed to the
		/// constructor.
		/// </summary>
		internal bool IsSQLiteProvider => _providerName == "SQLITE";
		public QueryDesignerViewModel(IValidator validator, Action<Action<ParameterInfo2>, string> selectParameterFn, string providerName, Func<Query, WizardManager.QueryValidationSettings> getQueryValidationSettings)
			: base(validator)
		{
			_providerName = providerName;
			_selectParameterFn = selectParameterFn;
			_getQueryValidationSettings = getQueryValidationSettings;
			// The command lambdas only read _sqlDialect when they run, so building them before the
			// dialect is assigned is harmless.
			InitCommands();
			IsTextType = true;
			_sqlDialect = QueryDesignerHostBuilder.DetermineSqlDialect(providerName);
			QueryParameters = new List<QueryParameter>();
			_query = string.Empty;
		}

		public List<QueryParameter> QueryParameters { get; }

		public IAsyncCommand ValidateCommand { get; private set; }

		public IDelegateCommand SetTextTypeCommand { get; private set; }

		public IDelegateCommand SetStoredProcTypeCommand { get; private set; }
		public IDelegateCommand LinkParameterCommand { get; private set; }

		private void InitCommands()
		{
			SetTextTypeCommand = new DelegateCommand(() => IsTextType = true);
			SetStoredProcTypeCommand = new DelegateCommand(() => IsTextType = false);
			ValidateCommand = new AsyncCommand(async _ => await ValidateAsync(), _ => true);
			LinkParameterCommand = new DelegateCommand<int>(position =>
			{
				_selectParameterFn.Invoke((parameter) =>
				{
					string parameterExpr = "=Parameters!" + parameter.Name + ".Value";
					// A report parameter is matched by its expression rather than its name, so
					// linking the same parameter twice reuses the existing entry and its name.
					var existingParameter = QueryParameters.FirstOrDefault(x => x.Value == parameterExpr);
					if (existingParameter == null)
					{
						// Remove unused parameters
						if (!_sqlDialect.UnnamedParameters)
						{
							// The loop runs backwards so that RemoveAt does not shift indices that
							// have not been visited yet.
							for (int i = QueryParameters.Count - 1; i >= 0; i--)
							{
								string parameterName = _sqlDialect.ParameterChar + QueryParameters[i].Name;
								// For example, with ParameterChar "@" and name "Parameter", the
								// text "WHERE id = @Parameter" matches because a space precedes
								// the name. The text "@Parameter1" does not match because no word
								// boundary follows the name.
								var regEx = new Regex($@"(\W){parameterName}(\b|$)");
								var isUsed = regEx.IsMatch(Query);
								if (!isUsed)
								{
									QueryParameters.RemoveAt(i);
								}
							}
						}
						QueryParameters.Add(existingParameter = new QueryParameter { Name = parameter.Name, Value = parameterExpr });
					}
					// Add parameter expression to the query
					string parameterExpression =
						_sqlDialect.UnnamedParameters
						? _sqlDialect.ParameterChar
						: _sqlDialect.ParameterChar + existingParameter.Name;
					// The position is a character index into the current text, and the setter
					// clears IsValidated.
					Query = Query.Insert(position, parameterExpression);
				}, DefaultParameterName);
			});
		}
		public string Query
		{
			get { return _query; }
			set { SetProperty(ref _query, value, _ => IsValidated = false); }
		}

		public bool IsTextType
		{
			get { return IsSQLiteProvider || _isTextType; }
			set
			{
				if (IsSQLiteProvider)
					value = true;
				SetProperty(ref _isTextType, value, _ => IsValidated = false);
			}
		}

		public async Task ValidateAsync()
		{
			// Base validation failing stops here, so the data source is not queried.
			Validate();
			if (!IsValidated)
				return;
			var query = new Query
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
				// This runs even when ValidateQueryAsync throws, so the flag reflects the
				// validator's final state and the exception still propagates.
				IsValidated = Validator.ValidationState == ValidationState.Validated;
			}
		}
	}
}
