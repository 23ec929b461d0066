namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents the value of an action to apply a filter to the report.
	/// </summary>
	public abstract class ApplyParametersAction : ActionBase
	{
		/// <summary>
		/// Creates an instance of the action.
		/// </summary>
		internal protected ApplyParametersAction()
		{
		}

		/// <summary>
		/// Gets the list of parameters required to apply the filter.
		/// </summary>
		public abstract ApplyParametersActionValue[] Parameters { get; }

		///<summary>
		///The bookmark to navigate to on the same page after applying initiating the action.
		///</summary>
		public abstract string TargetBookmark { get; }

	}
}
