namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Specifies commands of the viewer.
	/// </summary>
	public enum ViewerCommand
	{
		/// <summary>Prints the document.</summary>
		Print,
		/// <summary>Goes to the previous page.</summary>
		GoPreviousPage,
		/// <summary>Goes to the next page.</summary>
		GoNextPage,
		/// <summary>Shows or hides the table of contents.</summary>
		ToggleTOC,
		/// <summary>Displays the find dialog.</summary>
		DisplayFindDialog,
		/// <summary>Goes to the first page.</summary>
		GoFirstPage,
		/// <summary>Goes to the last page.</summary>
		GoLastPage,
		/// <summary>Goes forward in the history.</summary>
		GoHistoryNext,
		/// <summary>Goes back in the history.</summary>
		GoHistoryBack,
		/// <summary>Zooms in.</summary>
		ZoomIn,
		/// <summary>Zooms out.</summary>
		ZoomOut,
		/// <summary>Resets the zoom.</summary>
		ZoomReset,
		/// <summary>Sets the continuous view.</summary>
		SetViewTypeContinuous,
		/// <summary>Sets the single page view.</summary>
		SetViewTypeSinglePage,
		/// <summary>Sets the multi page view.</summary>
		SetViewTypeMultiPage,
		/// <summary>Opens a report.</summary>
		OpenReport,
		/// <summary>Refreshes the report.</summary>
		RefreshReport,
		/// <summary>Moves the focus to the page number.</summary>
		FocusOnPageNumber,
		/// <summary>Copies the selection.</summary>
		CopySelection
	}
}
