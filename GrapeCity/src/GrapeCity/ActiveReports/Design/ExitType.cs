namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// This enumerator specifies the exit type when you exit from 
	/// design mode.
	/// </summary>
	public enum ExitType
	{
		/// <summary>
		/// Save all changes in the designer.
		/// </summary>
		Save, 
		/// <summary>
		/// Discard all changes in the designer.
		/// </summary>
		Cancel
	}
}
