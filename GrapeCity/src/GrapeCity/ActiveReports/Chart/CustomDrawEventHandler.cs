namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Handles the chart's custom drawing of an item.
	/// </summary>
	public delegate void CustomDrawEventHandler(object sender, CustomDrawEventArgs e);
}
