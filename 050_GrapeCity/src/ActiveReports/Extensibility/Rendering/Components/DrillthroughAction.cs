namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents an action to drill-through another report.
	/// </summary>
	public abstract class DrillthroughAction : ActionBase
	{
		/// <summary>
		/// Creates an instance of the action.
		/// </summary>
		internal protected DrillthroughAction()
		{
		}

		/// <summary>
		/// Gets the list of parameters passed to the drillthrough report.
		/// </summary>
		public abstract DrillthroughParameter[] Parameters { get; }

		/// <summary>
		/// Gets the name of the report to drill-through to.
		/// </summary>
		public abstract string ReportName { get; }
	}
}
