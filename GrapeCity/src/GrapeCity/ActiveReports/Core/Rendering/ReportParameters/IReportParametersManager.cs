namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	/// <summary>
	/// Report parameters manager interface.
	/// </summary>
	public interface IReportParametersManager
	{
		/// <summary>
		/// Report's parameters specified in the layout
		/// </summary>
		ParameterCollection Parameters { get; }

		/// <summary>
		/// Validates parameters used in all queries of this report. Based on this, sets for a parameter whether to shown or not.
		/// So if any parameter is used by multiple queries only, query and its associated parameter will be not shown to user.
		/// </summary>
		void ValidateQueryParameters();

		/// <summary>
		/// Refresh parameters which are dependent on other parameter values.
		/// Data Source credentials will be optional for parameters which are not related to Data Source connection.
		/// Example use case with optional credentials:
		///	1. Report with Stored connection
		///	2. Memory usage optimization - don't fetch business data between previous pages
		/// Example use case with complete credentials:
		///	1. Report with Prompting enabled connection
		/// </summary>
		void RefreshParameterData();
	}
}
