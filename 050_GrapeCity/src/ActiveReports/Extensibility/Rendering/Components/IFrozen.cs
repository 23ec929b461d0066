namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Properties related to frozen rows and frozen columns.
	/// </summary>
	public interface IFrozen
	{
		/// <summary>
		/// Returns the values of the TablixRowHierarchyMember object corresponding to the FixedRowHeaders property.
		/// </summary>
		/// <returns>
		/// An int.
		/// </returns>
		int FrozenRows { get; }

		/// <summary>
		/// Returns the values of the TablixColumnHierarchyMember object corresponding to the FixedColumnHeaders property.
		/// </summary>
		/// <returns>
		/// An int.
		/// </returns>
		int FrozenColumns { get; }
	}
}
