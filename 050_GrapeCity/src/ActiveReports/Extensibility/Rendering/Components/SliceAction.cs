namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents an action that has type SliceAction.
	/// </summary>
	public abstract class SliceAction : ActionBase
	{
		/// <summary>
		/// Creates an instance of the action.
		/// </summary>
		internal protected SliceAction()
		{
		}

		/// <summary>
		/// Gets the collection of SlicerActionValue associated with current action.
		/// </summary>
		public abstract SlicerActionValue[] Slicers { get; }
	}
}
