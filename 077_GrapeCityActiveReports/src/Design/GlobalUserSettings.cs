using Microsoft.Win32;


namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Per-user settings kept under HKCU\Software\&lt;company&gt;\ActiveReports\v&lt;major
	/// version&gt;, so each major version has its own values.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static class GlobalUserSettings
	{
		static GlobalUserSettings()
		{
			// Runs once, before any Get or Set, so _userSettings is always set when GetRootKey
			// reads it.
			Initialize(GrapeCity.ActiveReports.Design.Win.Internal.ProductInfo.CompanyName, "ActiveReports", "v" + GrapeCity.ActiveReports.Design.Win.Internal.ProductInfo.MajorVersion.ToString());
		}

		private static UserSettings _userSettings;

		private static void Initialize(string companyName, string appName, string appVersion)
		{
			// Only the first call has any effect; later calls keep the existing names.
			if (_userSettings == null)
				_userSettings = new UserSettings(companyName, appName, appVersion);
		}

		/// <summary> Gets the root registry key of the product.  It also supports automatically creating the company and application 
		/// and version registry keys as needed.</summary>
		/// <param name="willCreateKey">Specifies whether this method will automatically the company, application and version keys it they don't exist.</param>
		/// <returns>The product's root registry key if createKey is true, otherwise returns null if the key doesn't exist.</returns>
		private static RegistryKey GetRootKey(bool willCreateKey)
		{
			RegistryKey swKey = Registry.CurrentUser.OpenSubKey("Software");

			if (willCreateKey)
			{
				// Creates each level of the key path in turn. CreateSubKey also opens a key that
				// already exists, so repeat calls are harmless.
				Registry.CurrentUser.CreateSubKey(@"Software\" + _userSettings.CompanyName);
				Registry.CurrentUser.CreateSubKey(@"Software\" + _userSettings.CompanyName + @"\" + _userSettings.ApplicationName);
				return Registry.CurrentUser.CreateSubKey(@"Software\" + _userSettings.CompanyName + @"\" + _userSettings.ApplicationName + @"\" + _userSettings.ApplicationVersion);
			}
			else
			{
				// Reading never creates keys. A missing company, application or version key gives
				// null, and the callers fall back to the default value.
				RegistryKey compKey = swKey.OpenSubKey(_userSettings.CompanyName);
				if (compKey == null)
					return null;
				RegistryKey appKey = compKey.OpenSubKey(_userSettings.ApplicationName);
				if (appKey == null)
					return null;
				RegistryKey versionKey = appKey.OpenSubKey(_userSettings.ApplicationVersion);

				return versionKey;
			}
		}

		/// <summary>Assigns a string value to a property.</summary>
		/// <param name="propertyName">The property name to assign the value to.</param>
		/// <param name="value">A string value that is assigned to the property.</param>
		public static void Set(string propertyName, string value)
		{
			RegistryKey rootKey = GetRootKey(true);
			rootKey.SetValue(propertyName, value);
		}

		/// <summary>Assigns an integer value to a property.</summary>
		/// <param name="propertyName">The property name to assign the value to.</param>
		/// <param name="value">An integer value that is assigned to the property.</param>
		internal static void Set(string propertyName, int value)
		{
			RegistryKey rootKey = GetRootKey(true);
			rootKey.SetValue(propertyName, value);
		}

		/// <summary>Assigns a boolean value to a property.</summary>
		/// <param name="propertyName">The property name to assign the value to.</param>
		/// <param name="value">A boolean value that is assigned to the property.</param>
		internal static void Set(string propertyName, bool value)
		{
			RegistryKey rootKey = GetRootKey(true);
			// Booleans are stored as DWORD 1 or 0. GetBool reads only 1 as true.
			rootKey.SetValue(propertyName, value ? 1 : 0);
		}

		/// <summary>Gets the string value of a property. If the value is not found, the default value is returned.</summary>
		/// <param name="propertyName">The property name that relates to the value.</param>
		/// <param name="defaultValue">The default value that is assigned to the property if the value is not found.</param>
		/// <returns>The string value of the property.</returns>
		public static string GetString(string propertyName, string defaultValue)
		{
			RegistryKey rootKey = GetRootKey(false);
			string value = null;
			if (rootKey != null)
			{
				// The cast throws if the stored value is not a string, for example a DWORD.
				value = (string)rootKey.GetValue(propertyName);
			}
			return (value == null ? defaultValue : value);
		}

		/// <summary>Gets the integer value of a property. If the value is not found, the default value is returned.</summary>
		/// <param name="propertyName">The property name that relates to the value.</param>
		/// <param name="defaultValue">The default value that is assigned to the property if the value is not found.</param>
		/// <returns>The integer value of the property.</returns>
		internal static int GetInt32(string propertyName, int defaultValue)
		{
			RegistryKey rootKey = GetRootKey(false);
			object value = null;
			if (rootKey != null) {
				value = rootKey.GetValue(propertyName);
			}
			// The value must be a DWORD. A value of another type makes the cast throw.
			return (value == null ? defaultValue : (int)value);
		}

		/// <summary>Gets the boolean value of a property. If the value is not found, the default value is returned.</summary>
		/// <param name="propertyName">The property name that relates to the value.</param>
		/// <param name="defaultValue">The default value that is assigned to the property if the value is not found.</param>
		/// <returns>The boolean value of the property.</returns>
		internal static bool GetBool(string propertyName, bool defaultValue)
		{
			RegistryKey rootKey = GetRootKey(false);
			object value = null;
			if (rootKey != null)
			{
				value = rootKey.GetValue(propertyName);
			}
			// Any stored integer other than 1, such as 2, reads back as false.
			return (value == null ? defaultValue : ((int)value) == 1);
		}

		private class UserSettings
		{
			public readonly string CompanyName;
			public readonly string ApplicationName;
			public readonly string ApplicationVersion;
			public UserSettings(string companyName, string applicationName, string applicationVersion)
			{
				CompanyName = companyName;
				ApplicationName = applicationName;
				ApplicationVersion = applicationVersion;
			}
		}
	}
}
