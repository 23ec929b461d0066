using System;

namespace GrapeCity.BI.Data.DataProviders
{
	/// <summary>
	///Represents a pair of login and password used to gain access to a resource.
	/// </summary>
	[Obsolete("Write your own class and use it.")]
	public struct LoginPasswordCredentials
	{
		public LoginPasswordCredentials(string login, string password)
			: this()
		{
			Password = password;
			Login = login;
		}

		/// <summary>
		/// Gets value of Item login.
		/// </summary>
		public readonly string Login { get; }

		/// <summary>
		/// Gets value of Item password.
		/// </summary>
		public readonly string Password { get; }
	}
}
