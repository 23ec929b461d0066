/*
 * Edits a data set query: its text, whether it runs as text or as a stored procedure, and the
 * query parameters linked to report parameters. LinkParameterCommand asks the host to pick a
 * report parameter, records a matching query parameter, and inserts its marker into the query text
 * at a given position. The form of that marker depends on the SQL dialect derived from the
 * database name. Changing the text or command type clears IsValidated, so ValidateAsync must run
 * again before the query counts as checked.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common;
using System.Collections.Generic;
using System;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Tools;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class QueryModel : DataSetViewModel
	{
		public const string DefaultParameterName = "Parameter";
		private readonly Action<Action<ParameterInfo2>, string> _selectParameterFn;
		private readonly Func<Query, DataSourceWizard.QueryValidationSettings> _getQueryValidationSettings;
		private string _query;
		private bool _isTextType;
		private readonly SqlDialect _sqlDialect;

		public QueryModel(ParentViewModel validator, Action<Action<ParameterInfo2>, string> selectParameterFn, string dataBase, Func<Query, DataSourceWizard.QueryValidationSettings> getQueryValidationSettings) : base(validator)
		{
			_selectParameterFn = selectParameterFn;
			_getQueryValidationSettings = getQueryValidationSettings;
			// Commands are created before IsTextType is set, and setting IsTextType clears
			// IsValidated.
			InitCommands();
			IsTextType = true;
			_sqlDialect = QueryDesignerHostBuilder.DetermineSqlDialect(dataBase);
			QueryParameters = new List<QueryParameter>();
			// Assigned to the field directly, with no change notification. It starts empty rather
			// than null so that a first link can insert into it at position 0.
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

			ValidateCommand = new AsyncCommand(_ => ValidateAsync(), _ => true);

			LinkParameterCommand = new DelegateCommand<int>(position =>
			{
				_selectParameterFn(parameter =>
				{
					// For example, a report parameter "Year" gives the value
					// "=Parameters!Year.Value".
					var parameterExpr = "=Parameters!" + parameter.Name + ".Value";
					// Linking the same report parameter twice reuses its existing query parameter
					// rather than adding a duplicate, except in dialects with unnamed parameters,
					// where each marker needs its own query parameter.
					var queryParameter = _sqlDialect.UnnamedParameters
						? null
						: QueryParameters.FirstOrDefault(par => par.Value == parameterExpr);
					if (queryParameter == null)
					{
						queryParameter = new QueryParameter
						{
							Name = parameter.Name,
							Value = parameterExpr
						};
						QueryParameters.Add(queryParameter);
					}

					// Named dialects insert the parameter character followed by the name; if
					// ParameterChar were "@", linking "Year" would insert "@Year". Unnamed
					// dialects insert the character alone.
					var parameterName = _sqlDialect.UnnamedParameters
						? _sqlDialect.ParameterChar
						: _sqlDialect.ParameterChar + queryParameter.Name;

					// The position is a character index into the current text. The insertion goes
					// through the Query setter, so it raises a change and clears IsValidated.
					Query = Query.Insert(position, parameterName);
				}, DefaultParameterName);
			});
		}

		public List<QueryParameter> QueryParameters { get; }

		public IAsyncCommand ValidateCommand { get; private set; }

		public IDelegateCommand SetTextTypeCommand { get; private set; }
		public IDelegateCommand SetStoredProcTypeCommand { get; private set; }
		public IDelegateCommand LinkParameterCommand { get; private set; }

		public string Query
		{
			get => _query;
			set => SetProperty(ref _query, value, a =>
			{
				IsValidated = false;
			});
		}

		public bool IsTextType
		{
			get => _isTextType;
			set => SetProperty(ref _isTextType, value, a =>
			{
				IsValidated = false;
			});
		}

		public async Task ValidateAsync()
		{
			// The base check runs first; if it leaves IsValidated false, the query is not built or
			// validated further.
			Validate();
			if (!IsValidated)
				return;
			var query = new Query()
			{
				CommandText = Query,
				CommandType = IsTextType
					? QueryCommandType.Text
					: QueryCommandType.StoredProcedure
			};
			// The query receives the same QueryParameter instances held in this model.
			query.QueryParameters.AddRange(QueryParameters);
			DataSourceWizard.QueryValidationSettings settings = _getQueryValidationSettings(query);
			try
			{
				await Validator.ValidateQueryAsync(settings);
			}
			finally
			{
				// Runs in finally so that IsValidated reflects the validator's state even when
				// ValidateQueryAsync throws; the exception still propagates.
				IsValidated = Validator.ValidationState == ValidationState.Validated;
			}
		}

	}
}
