namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// An item (title, legend) placed on one side of a chart area.
	/// </summary>
	public interface IDockable
	{
		/// <summary>Gets the side the item sits on.</summary>
		DockType Docking { get; }

		/// <summary>Gets the chart area the item is docked to; null docks it to the whole chart.</summary>
		ChartArea DockArea { get; }
	}
}
