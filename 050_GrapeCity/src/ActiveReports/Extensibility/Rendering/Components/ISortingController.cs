namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// A report item to be added to the interactivity controller for sorting.
	/// </summary>
	public interface ISortingController
	{
		/// <summary>
		/// Determines whether sorting is allowed.
		/// </summary>
		bool CanSort { get; }

		/// <summary>
		/// Next sorting state. 
		/// </summary>
		SortState SortTargetState { get; }

		/// <summary>
		/// Identifier of the object to sort.
		/// </summary>
		string ActionKey { get; }
	}

	/// <summary>
	/// A sorting controller that can perform the sorting itself.
	/// </summary>
	public interface ISortingControllerInternal : ISortingController
	{
		/// <summary>
		/// Performs the sorting.
		/// </summary>
		void DoSort();
	}
}
