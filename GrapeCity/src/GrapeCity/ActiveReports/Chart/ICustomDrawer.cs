namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// An item whose drawing can be customized: handlers run before and after the item is drawn.
	/// Written from the items that implement it (DrawCustomizableItem).
	/// </summary>
	public interface ICustomDrawer
	{
		/// <summary>Occurs before the item is drawn.</summary>
		event CustomDrawEventHandler PreDraw;

		/// <summary>Occurs after the item is drawn.</summary>
		event CustomDrawEventHandler PostDraw;
	}
}
