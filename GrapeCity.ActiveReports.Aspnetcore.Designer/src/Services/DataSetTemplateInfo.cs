namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Represents a data set template.
	/// </summary>
	[System.Obsolete]
	public struct DataSetTemplateInfo
	{
		/// <summary>
		/// Gets or sets the identifier of the dataset.
		/// </summary>
		public string Id { get; set; }
		/// <summary>
		/// Gets or sets the name of the dataset.
		/// </summary>
		public string Name { get; set; }
	}
}
