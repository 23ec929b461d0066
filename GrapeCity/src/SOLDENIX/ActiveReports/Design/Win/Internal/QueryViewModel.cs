using System;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Represents view model for query editor.
	/// </summary>
	internal class QueryViewModel : DataSetViewModel
	{
		private readonly Action<Action<ParameterInfo2>, string> _selectParameterFn;
		private string _query;
		private Func<GrapeCity.ActiveReports.PageReportModel.Query, DataSourceWizard.QueryValidationSettings> _getQueryValidationSettings;
		/// <summary>
		/// Represents the default parameter name.
		/// </summary>
		public const string DefaultParameterName = "Query";

		/// <summary>
		/// Gets or sets the tree query editor view model which this view model belongs to.
		/// </summary>
		public TreeQueryEditorViewModel QueryEditor;

		/// <summary>
		/// Gets the command that links a parameter.
		/// </summary>
		public IDelegateCommand LinkParameterCommand { get; private set; }

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="QueryViewModel"/> class.
		/// </summary>
		public QueryViewModel(
			ParentViewModel parentViewModel,
			TreeQueryEditorViewModel queryEditor,
			Action<Action<ParameterInfo2>, string> selectParameterFn,
			string query,
			Func<GrapeCity.ActiveReports.PageReportModel.Query, DataSourceWizard.QueryValidationSettings> getQueryValidationSettings)
			: base(parentViewModel)
		{
			// The callback is stored before commands are created so the LinkParameterCommand
			// closure always has a function to call.
			_selectParameterFn = selectParameterFn;
			InitCommands();
			QueryEditor = queryEditor;
			// Assigning through the property raises a change notification under the name "Query",
			// which matches the property name, so bindings refresh.
			Query = query;
			_getQueryValidationSettings = getQueryValidationSettings;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The property Query is used to access the value of the query which is known in the designer view UI.
		/// </summary>
		public string Query
		{
			get { return _query; }
			set
			{
				if (value == _query) return;
				_query = value;
				RaisePropertyChanged(DefaultParameterName);
			}
		}
		#endregion

		#region Methods
		private void InitCommands()
		{
			LinkParameterCommand = new DelegateCommand<int>(
				position =>
				{
					// The parameter's display value is inserted at the caret position; when the
					// query is still null, the display value becomes the whole query. Example:
					// "SELECT  FROM t" with position 7 and "@p" gives "SELECT @p FROM t".
					_selectParameterFn(parameter => Query = Query?.Insert(position, parameter.DisplayValue) ?? parameter.DisplayValue, DefaultParameterName);
				});
		}

		/// <summary>
		/// Validates the query.
		/// </summary>
		public async Task ValidateAsync()
		{
			DataSourceWizard.QueryValidationSettings validationInfo = null;
			// Local validation runs first; the server round trip is skipped when it fails.
			Validate();
			if (!IsValidated)
				return;

			var query = new GrapeCity.ActiveReports.PageReportModel.Query
			{
				CommandText = Query,
				CommandType = GrapeCity.ActiveReports.PageReportModel.QueryCommandType.Text
			};
			validationInfo = _getQueryValidationSettings(query);

			try
			{
				await Validator.ValidateQueryAsync(validationInfo);
			}
			finally
			{
				// The flag is recomputed in finally so it reflects the validator's state even when
				// the asynchronous validation throws.
				IsValidated = Validator.ValidationState == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationState.Validated;
			}
		}
		#endregion
	}
}
