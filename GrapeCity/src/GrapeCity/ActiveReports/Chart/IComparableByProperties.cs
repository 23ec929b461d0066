namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// An item that compares its property values with another item's, apart from identity.
	/// </summary>
	public interface IComparableByProperties
	{
		/// <summary>Returns true when <paramref name="obj"/> has the same property values.</summary>
		bool EqualsByProperties(object obj);
	}
}
