namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Information for a drillthrough action to a local or remote Report.
	/// </summary>
	public interface IDrillthrough
	{
		/// <summary>
		/// Parameters to pass to the target report. It can be empty.
		/// </summary>
		DrillthroughParameter[] Parameters { get; }

		/// <summary>
		/// Returns the number of parameters in this drillthrough action.
		/// </summary>
		int NumberOfParameters { get; }

		/// <summary>
		/// Name of the report to open the drillthrough action. Does not contain the report file extension.
		/// </summary>
		string ReportName { get; }
	}
}
