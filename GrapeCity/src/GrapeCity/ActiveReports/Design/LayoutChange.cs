namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Defines the method that handles the 'LayoutChanging' and 'LayoutChanged' event.
	/// </summary>
	public delegate void LayoutChangedEventHandler(object sender, LayoutChangedArgs e);
	/// <summary>
	/// Defines the method that handles the 'LayoutChanging' and 'LayoutChanged' event.
	/// </summary>
	public delegate void LayoutChangingEventHandler(object sender, LayoutChangingArgs e);

	/// <summary>
	/// Values to indicate the type of change taken place.
	/// </summary>
	public enum LayoutChangeType
	{
		/// <summary>
		/// contol has been added to report section.
		/// </summary>
		ControlAdd,
		/// <summary>
		/// contol has been deleted from report section.
		/// </summary>
		ControlDelete,
		/// <summary>
		/// contol has been moved from one place to another place.
		/// </summary>
		ControlMove,
		/// <summary>
		/// contol has been resized.
		/// </summary>
		ControlSize,
		/// <summary>
		/// contol has been reordered.
		/// </summary>
		ControlZOrder,
		/// <summary>
		/// report section has been added.
		/// </summary>
		SectionAdd,
		/// <summary>
		/// report section has been resized.
		/// </summary>
		SectionSize,
		/// <summary>
		/// report section has been deleted.
		/// </summary>
		SectionDelete,
		/// <summary>
		/// report section has been moved from one place to another place.
		/// </summary>
		SectionMove,
		/// <summary>
		/// report has been cleared.
		/// </summary>
		ReportClear,
		/// <summary>
		/// new report has been loaded.
		/// </summary>
		ReportLoad,
		/// <summary>
		/// report has been resized.
		/// </summary>
		ReportSize,
		/// <summary>
		/// another control than the toolbox's tool has been selected to place or apply.
		/// </summary>
		SelectedControl
	}
}
