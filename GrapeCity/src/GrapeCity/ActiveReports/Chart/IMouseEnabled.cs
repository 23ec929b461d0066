namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// An item that may take mouse events; the chart hit-tests only the items that need it.
	/// </summary>
	public interface IMouseEnabled
	{
		/// <summary>Returns true when the item has handlers or a context menu, or the chart's UI options ask for hit testing.</summary>
		bool NeedMouseHandling();
	}
}
