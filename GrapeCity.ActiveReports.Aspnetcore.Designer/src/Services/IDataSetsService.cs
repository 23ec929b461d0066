namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Provides a service for adding data sets from a items list.
	/// </summary>
	[System.Obsolete]
	public interface IDataSetsService
	{
		/// <summary>
		/// Returns data set from library.
		/// </summary>
		/// <param name="id">The identifier of the dataset.</param>
		/// <returns>Data set.</returns>
		DataSetTemplate GetDataSet(string id);
		/// <summary>
		/// Gets a list of data sets.
		/// </summary>
		/// <returns>List of data sets.</returns>
		DataSetTemplateInfo[] GetDataSetsList();
	}
}
