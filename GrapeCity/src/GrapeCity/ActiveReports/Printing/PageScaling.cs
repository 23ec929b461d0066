namespace GrapeCity.ActiveReports.Printing
{
	/// <summary>
	/// How pages are scaled onto the paper when a report is printed. Written from its callers
	/// (PrintOptions, PrintSettingsMapper, MultiPageLayout, 083's PrintHelper), in the order of the
	/// page setup dialog's PageScalingMode; AutoCenter (083's PrintHelper) comes last.
	/// </summary>
	public enum PageScaling
	{
		None,
		FitToPrintableArea,
		ShrinkToPrintableArea,
		MultiplePages,
		Booklet,
		AutoCenter
	}
}
