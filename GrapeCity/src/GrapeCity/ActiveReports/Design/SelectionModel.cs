namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Delegate to define the event handler for 'SelectionChanging' event.
	/// </summary>
	public delegate void SelectionChangedEventHandler();

	/// <summary>
	/// values to indicate the type of selection.
	/// </summary>
	public enum SelectionType
	{
		/// <summary>
		/// Represents report.
		/// </summary>
		Report,
		/// <summary>
		/// Represents section of report.
		/// </summary>
		ReportSection,
		/// <summary>
		/// Represents page header or footer.
		/// </summary>
		PageSection,
		/// <summary>
		/// Represents group header or footer.
		/// </summary>
		GroupSection,
		/// <summary>
		/// Represents section of report.
		/// </summary>
		Section,
		/// <summary>
		/// Represents a control in the report design.
		/// </summary>
		Control
	}
}
