namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Handles the page document's LocateCredentials event: the handler sets the user name and password
	/// of the data source that the arguments name (written from its callers: PageDocument, the viewers'
	/// page report wrapper).
	/// </summary>
	public delegate void LocateCredentialsEventHandler(object sender, LocateCredentialsEventArgs args);
}
