namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// How a data source obtains the user name and password for its connection.
	/// </summary>
	public enum CredentialsMode
	{
		/// <summary>The report asks for credentials when it runs.</summary>
		Auto,
		/// <summary>The connection uses no credentials.</summary>
		NoCredentials,
		/// <summary>The credentials stand in the connection string, and are asked for only when it has none.</summary>
		ReadFromFile,
	}
}
