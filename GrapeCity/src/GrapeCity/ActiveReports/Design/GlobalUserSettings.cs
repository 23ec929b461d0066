/*
 * Keeps per-user designer settings as registry values under
 * HKEY_CURRENT_USER\Software\company\product\version, with the three path segments fixed once by
 * the static constructor. Each Set overload opens that key, creating any missing level, and writes
 * one value. Each getter opens it without creating anything and returns the caller's default when
 * any level or the value is missing. Booleans are stored as the integers 1 and 0.
 */
using Microsoft.Win32;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class GlobalUserSettings
	{
		static GlobalUserSettings()
		{
			// The version segment is the letter v followed by the major version number, so each
			// major version gets its own settings key.
			Initialize(ProductVersion.CompanyName, "ActiveReports", "v"+ProductVersion.MajorVersion.ToString());
		}

		static UserSettingsStore _userSettings;

		static void Initialize(string company, string productId, string version)
		{
			// The store is only created while the field is null, so a later call cannot change the
			// registry path.
			if (_userSettings == null)
				_userSettings = new UserSettingsStore(company, productId, version);
		}

		static RegistryKey GetRootKey(bool create)
		{
			RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey("Software");
			if (create)
			{
				// CreateSubKey opens a level that already exists, so calling it for each level in
				// turn is harmless when the path is already there.
				Registry.CurrentUser.CreateSubKey("Software" + '\\' + _userSettings.CompanyName);
				Registry.CurrentUser.CreateSubKey("Software" + '\\' + _userSettings.CompanyName + '\\' + _userSettings.ApplicationName);
				return Registry.CurrentUser.CreateSubKey("Software" + '\\' + _userSettings.CompanyName + '\\' + _userSettings.ApplicationName + '\\' +
														 _userSettings.ApplicationVersion);
			}
			else
			{
				// The read path walks one level at a time and stops at the first missing level, so
				// the getters can fall back to their defaults without creating keys.
				RegistryKey key1 = softwareKey.OpenSubKey(_userSettings.CompanyName);
				if (key1 == null)
					return null;
				RegistryKey key2 = key1.OpenSubKey(_userSettings.ApplicationName);
				if (key2 == null)
					return null;
				return key2.OpenSubKey(_userSettings.ApplicationVersion);
			}
		}

		public static void Set(string propertyName, string value)
		{
			RegistryKey writeKey = GetRootKey(true);
			writeKey.SetValue(propertyName, value);
		}

		internal static void Set(string propertyName, int value)
		{
			RegistryKey writeKey = GetRootKey(true);
			writeKey.SetValue(propertyName, value);
		}

		internal static void Set(string propertyName, bool value)
		{
			RegistryKey writeKey = GetRootKey(true);
			// The flag is written as an integer 1 or 0 so that GetBool can read it back.
			writeKey.SetValue(propertyName, value ? 1 : 0);
		}

		public static string GetString(string propertyName, string defaultValue)
		{
			RegistryKey key = GetRootKey(false);
			object value = key?.GetValue(propertyName);
			if (value != null)
				return (string)value;
			return defaultValue;
		}

		internal static int GetInt32(string propertyName, int defaultValue)
		{
			RegistryKey key = GetRootKey(false);
			object value = key?.GetValue(propertyName);
			if (value != null)
				return (int)value;
			return defaultValue;
		}

		internal static bool GetBool(string propertyName, bool defaultValue)
		{
			RegistryKey key = GetRootKey(false);
			object value = key?.GetValue(propertyName);
			// Only a stored 1 reads as true; any other integer reads as false.
			if (value != null)
				return (int)value == 1;
			return defaultValue;
		}

		private class UserSettingsStore
		{
			public readonly string CompanyName;

			public readonly string ApplicationName;

			public readonly string ApplicationVersion;

			public UserSettingsStore(string a, string b, string c)
			{
				CompanyName=a;
				ApplicationName=b;
				ApplicationVersion=c;
			}
		}
	}
}
