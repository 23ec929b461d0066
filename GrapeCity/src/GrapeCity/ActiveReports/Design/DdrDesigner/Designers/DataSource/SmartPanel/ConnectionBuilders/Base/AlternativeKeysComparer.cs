/*
 * Compares connection-string keys without regard to case, using the invariant culture. It sorts a
 * key into password, username or ordinary by looking it up, with that comparison, in two lists of
 * alternative key names.
 */
#nullable disable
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
      _passwordKeys = passwordKeys ?? throw new ArgumentNullException(nameof(passwordKeys));
      _usernameKeys = usernameKeys ?? throw new ArgumentNullException(nameof(usernameKeys));
    }

    internal string[] PasswordKeys
    {
      get { return _passwordKeys; }
    }

    internal string[] UsernameKeys
    {
      get { return _usernameKeys; }
    }

    /// <summary>
    /// The password list is checked first, so a name found in both lists counts as Password. For
    /// example, with passwordKeys {"Pwd"}, the key "PWD" gives Password.
    /// </summary>
    internal KeyType GetKeyType(string key)
    {
      if (_passwordKeys.Contains(key, this)) return KeyType.Password;
      return _usernameKeys.Contains(key, this) ? KeyType.Username : KeyType.Default;
    }

    public bool Equals(string x, string y)
    {
      // With ignoreCase true a result of 0 means equal apart from case; two nulls also compare
      // equal.
      return string.Compare(x, y, true, CultureInfo.InvariantCulture) == 0;
    }

    public int GetHashCode(string obj)
    {
      return obj.GetHashCode();
    }
  }
}
