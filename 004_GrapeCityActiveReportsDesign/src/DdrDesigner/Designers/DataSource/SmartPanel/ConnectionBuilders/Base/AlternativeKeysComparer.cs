using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
    /// <summary>
    /// Provides comparing of alternative keys in connection string.
    /// </summary>
    internal class AlternativeKeysComparer : IEqualityComparer<string>
    {
        private readonly string[] _passwordKeys;
        private readonly string[] _usernameKeys;

        /// <summary>
        /// Creates new instance of AlternativeKeysComparer.
        /// </summary>
        /// <param name="passwordKeys">Alternative keys for inner password value.</param>
        /// <param name="usernameKeys">Alternative keys for inner user id value.</param>
        public AlternativeKeysComparer(string[] passwordKeys, string[] usernameKeys)
        {
            // Null arrays are rejected here, so GetKeyType never meets a null list.
            _passwordKeys = passwordKeys ?? throw new System.ArgumentNullException(nameof(passwordKeys));
            _usernameKeys = usernameKeys ?? throw new System.ArgumentNullException(nameof(usernameKeys));
        }

        /// <summary>
        /// Gets alternative keys for inner password value.
        /// </summary>
        internal string[] PasswordKeys => _passwordKeys;

        /// <summary>
        /// Gets alternative keys for inner user id value.
        /// </summary>
        internal string[] UsernameKeys => _usernameKeys;

        /// <summary>
        /// Password keys are checked first, so a key found in both lists is treated as a password.
        /// </summary>
        internal KeyType GetKeyType(string key)
        {
            if (_passwordKeys.Contains(key, this))
                return KeyType.Password;
            if (_usernameKeys.Contains(key, this))
                return KeyType.Username;
            return KeyType.Default;
        }

        #region IEqualityComparer<string> Members

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object.</param>
        /// <param name="y">The second object.</param>
        /// <returns>True if the specified objects are equal, otherwise - false.</returns>
        public bool Equals(string x, string y)
        {
            // The match ignores case under the invariant culture, so "User ID" and "user id"
            // match. GetHashCode must use the same rule, or dictionaries built on this comparer
            // miss keys.
            return String.Compare(x, y, true, CultureInfo.InvariantCulture) == 0;
        }

        /// <summary>
        /// Serves as hash function for a particular type.
        /// </summary>
        /// <param name="obj">A string for which the hash code is to be returned.</param>
        /// <returns>A hash code for the specified string.</returns>
        public int GetHashCode(string obj)
        {
            // StringComparer.GetHashCode throws ArgumentNullException for a null key.
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj);
        }

        #endregion
    }
}
