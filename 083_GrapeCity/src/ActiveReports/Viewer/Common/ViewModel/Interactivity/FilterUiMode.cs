namespace GrapeCity.ActiveReports.Viewer.Common.ViewModel.Interactivity
{
	/// <summary>
	/// How the interactive filter pane edits a filter: by ticking values or by a condition (written from its callers:
	/// InteractiveFilterViewModel.CurrentUiMode and the filter view).
	/// </summary>
	public enum FilterUiMode
	{
		ByValue,
		ByCondition
	}
}
