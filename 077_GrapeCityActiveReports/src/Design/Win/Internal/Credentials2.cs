/*
 * Immutable user name and password pair. AreEmpty is true only when both are null or empty, which
 * includes the default value.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal struct Credentials2
	{
		public string UserName { get; private set; }

		public string Password { get; private set; }

		public Credentials2(string userName, string password)
			: this()
		{
			UserName = userName;
			Password = password;
		}

		public bool AreEmpty
		{
			get
			{
				if (string.IsNullOrEmpty(UserName))
				{
					return string.IsNullOrEmpty(Password);
				}
				return false;
			}
		}
	}
}
