namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Enumeration defines the various grid modes the designer can have.
	/// </summary>
	public enum GridMode
	{
		/// <summary>
		/// Represents the Dots mode for the grid view.
		/// </summary>
		Dots,
		/// <summary>
		/// Represents the Line mode for the grid view.
		/// </summary>
		Lines,
		/// <summary>
		/// No grid is shown (the section designer's grid command cycles None, Lines, Dots).
		/// </summary>
		None
	};
}
