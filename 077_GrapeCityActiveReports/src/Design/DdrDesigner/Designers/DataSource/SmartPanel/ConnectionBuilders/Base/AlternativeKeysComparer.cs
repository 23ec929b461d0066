/*
 * Compares connection-string keys case-insensitively under the invariant culture, and sorts a key
 * into the password list, the username list or neither.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
	internal class AlternativeKeysComparer : IEqualityComparer<string>
	{
		private readonly string[] _passwordKeys;
		private readonly string[] _usernameKeys;

		public AlternativeKeysComparer(string[] passwordKeys, string[] usernameKeys)
		{
			// Both lists are required; an empty array is allowed and makes no key match.
			this._passwordKeys = passwordKeys ?? throw new ArgumentNullException(nameof(passwordKeys));
			this._usernameKeys = usernameKeys ?? throw new ArgumentNullException(nameof(usernameKeys));
		}

		internal string[] PasswordKeys => _passwordKeys;
		internal string[] UsernameKeys => _usernameKeys;

		internal KeyType GetKeyType(string key)
		{
			// The password list is checked first, so a key present in both lists is reported as
			// Password. Contains uses this comparer, so "PWD" matches "pwd".
			if (_passwordKeys.Contains(key, this))
				return KeyType.Password;

			if (_usernameKeys.Contains(key, this))
				return KeyType.Username;

			return KeyType.Default;
		}

		public bool Equals(string x, string y)
		{
			return string.Compare(x, y, true, CultureInfo.InvariantCulture) == 0;
		}

		/// <summary>
		/// Uses the same invariant, case-insensitive rule as Equals, so keys that compare equal
		/// also hash equally.
		/// </summary>
		public int GetHashCode(string x)
		{
			return StringComparer.InvariantCultureIgnoreCase.GetHashCode(x);
		}
	}
}
