namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Describes the credentials for a database server.
	/// </summary>
	internal struct DataSourceCredentials
	{
		/// <summary>
		/// The user name.
		/// </summary>
		public string UserName { get; private set; }
		/// <summary>
		/// The password.
		/// </summary>
		public string Password { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DataSourceCredentials"/> class with the given credentials.
		/// </summary>
		/// <param name="name">The user name to use.</param>
		/// <param name="password">The password to use.</param>
		public DataSourceCredentials(string name, string password)
		{
			// Every field is assigned before the auto-properties are set, as a struct constructor
			// requires.
			this = default;
			UserName = name;
			Password = password;
		}

		/// <summary>
		/// Checks whether both <see cref="UserName"/> and <see cref="Password"/> are empty.
		/// </summary>
		public bool AreEmpty => string.IsNullOrEmpty(UserName) && string.IsNullOrEmpty(Password);
	}
}
