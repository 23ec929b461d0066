namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Specifies the target view.
	/// </summary>
	public enum TargetView
	{
		/// <summary>
		/// Primary is value 0, the default of an unset field.
		/// </summary>
		Primary,
		Secondary
	}

	/// <summary>
	/// This enumeration defines the viewer commands.
	/// </summary>
	public enum ViewerCommand
	{
		/// <summary>
		/// Values follow declaration order, so appending keeps existing numbers while inserting
		/// shifts every later command.
		/// </summary>
		Print,
		GoPreviousPage,
		GoNextPage,
		ToggleTOC,
		DisplayFindDialog,
		GoFirstPage,
		GoLastPage,
		GoHistoryNext,
		GoHistoryBack,
		ZoomIn,
		ZoomOut,
		ZoomReset,
		SetViewTypeContinuous,
		SetViewTypeSinglePage,
		SetViewTypeMultiPage,
		OpenReport,
		RefreshReport,
		FocusOnPageNumber,
		CopySelection
	}
}
