using System;

namespace GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes
{
	/// <summary>
	/// Represents a user.
	/// </summary>
	[Serializable]
	public sealed class User
	{
		private string _userID;

		/// <summary>
		/// Constructor for the class. This is required for remoting. Do not use this constructor.
		/// </summary>
		/// <remarks>
		/// This constructor exists for serialization and for backward compatibility.
		/// It is advisable yet not required, that you always use <see cref="User"/> constructor
		/// with user ID and language parameters instead. 
		/// </remarks>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public User()
		{
			// Defaults to the current culture name so a user built for serialization still carries
			// a language.
			Language = System.Globalization.CultureInfo.CurrentCulture.Name;
		}

		internal User(string id, string lang)
		{
			_userID = id;
			Language = lang;
		}

		internal static string GetUserID()
		{
			String domainName = String.Empty;
			String userName = String.Empty;
			try
			{
				domainName = Environment.UserDomainName;
				userName = Environment.UserName;
			}
#pragma warning disable 168
			catch (Exception)
#pragma warning restore 168
			{
			}

			return domainName + "\\" + userName;
		}

		/// <summary>
		/// Gets or sets the user ID.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public string UserID
		{
			get
			{
				// The ID is computed lazily and cached, so a null or empty ID set earlier is
				// replaced by the environment identity on first read.
				if (String.IsNullOrEmpty(_userID))
					_userID = GetUserID();
				return _userID;
			}
			set { _userID = value; }
		}
		/// <summary>
		/// Gets or sets the language
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public string Language { get; set; }

		/// <summary>
		/// Searches <see cref="User"/> object for the user property with given name.
		/// </summary>
		/// <param name="name">Name of the user property to search for.</param>
		/// <returns>Property of the <see cref="User"/> with given name. If no property found with such name, null is returned.</returns>
		public string this[string name]
		{
			get
			{
				// Names match case-insensitively; any other name yields null rather than throwing.
				if (String.Equals(name, "UserID", StringComparison.OrdinalIgnoreCase))
					return UserID;
				if (String.Equals(name, "Language", StringComparison.OrdinalIgnoreCase))
					return Language;

				return null;
			}
		}
	}
}
