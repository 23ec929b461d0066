namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal interface IDataSourceEvents
	{
		/// <summary>
		/// Events raised to find a data source and its credentials.
		/// </summary>
		event LocateDataSourceEventHandler LocateDataSource;
		event LocateCredentialsEventHandler LocateCredentials;
	}
}
