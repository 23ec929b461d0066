namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	/// <summary>
	/// Type of chart artifact collection
	/// </summary>
	enum CollectionType
	{
		/// <summary>ChartAreas</summary>
		ChartAreas,
		/// <summary>Legends</summary>
		Legends
	}
}
