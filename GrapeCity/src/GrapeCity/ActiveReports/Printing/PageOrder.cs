namespace GrapeCity.ActiveReports.Printing
{
	/// <summary>
	/// The order in which several pages are laid out on one sheet. Written from its callers
	/// (PrintOptions, PrintSettingsMapper, MultiPageLayout), in the order of the page setup
	/// dialog's PagesOrder.
	/// </summary>
	public enum PageOrder
	{
		Horizontal,
		HorizontalReversed,
		Vertical,
		VerticalReversed
	}
}
