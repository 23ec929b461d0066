namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	/// <summary>
	/// Selects which designer collection a change refers to.
	/// </summary>
	internal enum CollectionType
	{
		/// <summary>
		/// ChartArea collection.
		/// </summary>
		ChartAreas,
		/// <summary>
		/// Legend collection.
		/// </summary>
		Legends
	}

}
