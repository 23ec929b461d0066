using System.Security;

namespace GrapeCity.ActiveReports.Rendering.DataProcessing
{
	/// <summary>
	/// Contains a login and password.
	/// </summary>
	public struct LoginPasswordCredentials
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LoginPasswordCredentials"/> struct.
		/// </summary>
		/// <param name="login">A login.</param>
		/// <param name="password">A password.</param>
		public LoginPasswordCredentials(string login, string password) : this()
		{
			Password = password;
			Login = login;
		}

		/// <summary>
		/// Gets a login.
		/// </summary>
		public string Login { get; }

		/// <summary>
		/// Gets a password.
		/// </summary>
		public string Password { get; }

		/// <summary>
		/// Both members are null, the same as a default instance.
		/// </summary>
		public static readonly LoginPasswordCredentials Empty = new LoginPasswordCredentials(null, null);
	}
}
