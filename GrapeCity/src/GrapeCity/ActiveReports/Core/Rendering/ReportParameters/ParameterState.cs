namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	/// <summary>
	/// Defines parameter state.
	/// </summary>
	public enum ParameterState
	{
		/// <summary>
		/// Parameter has valid value.
		/// </summary>
		HasValidValue,
		/// <summary>
		/// Missing valid value for the parameter.
		/// </summary>
		MissingValidValue,
		/// <summary>
		/// Parameter has outstanding dependencies.
		/// </summary>
		HasOutstandingDependencies,
		/// <summary>
		/// Server is not able to retrieve data for dynamic values list.
		/// </summary>
		DynamicValuesUnavailable
	}
}
