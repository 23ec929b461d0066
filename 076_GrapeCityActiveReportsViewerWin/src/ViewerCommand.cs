namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Defines common commands of the viewer.
	/// </summary>
	public enum ViewerCommand
	{
		/// <summary>
		/// Represents a command to print the current document.
		/// </summary>
		Print = 0,
		/// <summary>
		/// Represents a command to go to the previous page.
		/// </summary>
		GoPreviousPage,
		/// <summary>
		/// Represents a command to go to the next page.
		/// </summary>
		GoNextPage,
		/// <summary>
		/// Represents a command to show outline.
		/// </summary>
		ToggleTOC,
		/// <summary>
		/// Represents a command to display the Find dialog window.
		/// </summary>
		DisplayFindDialog,
		/// <summary>
		/// Represents a command to go to the first page.
		/// </summary>
		GoFirstPage,
		/// <summary>
		/// Represents a command to go to the last page.
		/// </summary>
		GoLastPage,
		/// <summary>
		/// Represents a command to go to the next page in the page navigation history.
		/// </summary>
		GoHistoryNext,
		/// <summary>
		/// Represents a command to go to the previous page in the page navigation history.
		/// </summary>
		GoHistoryBack,
		/// <summary>
		/// Represents a command to zoom in the document.
		/// </summary>
		ZoomIn,
		/// <summary>
		/// Represents a command to zoom out the document.
		/// </summary>
		ZoomOut,
		/// <summary>
		/// Represents a command to reset the zoom level.
		/// </summary>
		ZoomReset,
		/// <summary>
		/// Represents a command to set view type as continuous.
		/// </summary>
		SetViewTypeContinuous,
		/// <summary>
		/// Represents a command to set view type as single page.
		/// </summary>
		SetViewTypeSinglePage,
		/// <summary>
		/// Represents a command to set view type as multipage.
		/// </summary>
		SetViewTypeMultiPage,
		/// <summary>
		/// Represents a command to open .rpx or .rdlx document.
		/// </summary>
		OpenReport,
		/// <summary>
		/// Represents a command to refresh the document
		/// </summary>
		RefreshReport,
		/// <summary>
		/// Represents a command that focuses on the page number index text box for jumping to the specific index.
		/// </summary>
		FocusOnPageNumber,
		/// <summary>
		/// Copies selected (highlighted) textual parts of the document to the Clipboard.
		/// </summary>
		CopySelection
	}
}
