/*
 * Splits a connection string on semicolons that are outside double quotes and stores each
 * key=value part, trimmed, in a case-insensitive StringDictionary. A static table maps alias keys
 * such as "server" or "uid" to canonical names. Each instance records which alias it actually
 * used, so typed properties like Source or UserName find the value under either spelling.
 * Equivalent, CompareUsing and HasLoginInformation read those values. ToString, ToStringUsing and
 * FilterUsing rebuild connection strings from them, and Clone copies both per-instance tables.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class ConnectionStringParser : ICloneable
  {
    /// <summary>
    /// Alias to canonical name, filled once by the static constructor and shared by all instances.
    /// </summary>
    private static StringDictionary synonymTable;
    /// <summary>
    /// Key as written in the string (trimmed) to trimmed value; StringDictionary compares keys
    /// case-insensitively.
    /// </summary>
    private StringDictionary propertyTable;
    /// <summary>
    /// Canonical name to the alias this string used, e.g. "Server=x" stores "data source" to
    /// "server".
    /// </summary>
    private StringDictionary translationTable;
    private string connectionString;

    /// <summary>
    /// Used by Clone, which passes in freshly copied tables.
    /// </summary>
    private ConnectionStringParser(StringDictionary propertyTable, StringDictionary translationTable, string connectionString)
    {
      this.propertyTable = propertyTable;
      this.translationTable = translationTable;
      this.connectionString = connectionString;
    }

    public ConnectionStringParser(string connectionString)
    {
      this.propertyTable = new StringDictionary();
      this.translationTable = new StringDictionary();
      this.connectionString = connectionString;
      string[] strArray1 = this.ExtractParts(connectionString);
      for (int index = 0; index < strArray1.Length; ++index)
      {
        // Splits at the first '=', so "a=b=c" gives key "a" and value "b=c"; parts with no '=' are
        // skipped.
        int num = strArray1[index].IndexOf('=');
        if (num != -1)
        {
          string key = strArray1[index].Substring(0, num).Trim();
          string strY = strArray1[index].Substring(num + 1).Trim();
          // Add throws ArgumentException when a key repeats, ignoring case, as in
          // "Server=a;SERVER=b".
          this.propertyTable.Add(key, strY);
          string synonym = ConnectionStringParser.Synonym(key);
          // Canonical names have no synonym, so only aliases are recorded; two aliases of one
          // name, as in "server=a;addr=b", make this Add throw.
          if (synonym != null)
            this.translationTable.Add(synonym, key);
        }
      }
    }

    public string[] SqlDbKeywords
    {
      get
      {
        // A new array is built on each call, so callers may change it freely.
        return new string[20]
        {
          "application name",
          "attachdbfilename",
          "connect timeout",
          "current language",
          "data source",
          "initial catalog",
          "integrated security",
          "network library",
          "password",
          "persist security info",
          "user id",
          "workstation id",
          "connection lifetime",
          "connection reset",
          "enlist",
          "max pool size",
          "min pool size",
          "packet size",
          "pooling",
          "jet oledb:database password"
        };
      }
    }

    public static string Synonym(string keyword)
    {
      // Returns the canonical name for an alias, or null for a canonical name or unknown key.
      return ConnectionStringParser.synonymTable[keyword.Trim()];
    }

    static ConnectionStringParser()
    {
      ConnectionStringParser.synonymTable = new StringDictionary();
      ConnectionStringParser.synonymTable.Add("app", "application name");
      ConnectionStringParser.synonymTable.Add("extended properties", "attachdbfilename");
      ConnectionStringParser.synonymTable.Add("initial file name", "attachdbfilename");
      ConnectionStringParser.synonymTable.Add("connection timeout", "connect timeout");
      ConnectionStringParser.synonymTable.Add("timeout", "connect timeout");
      ConnectionStringParser.synonymTable.Add("language", "current language");
      ConnectionStringParser.synonymTable.Add("addr", "data source");
      ConnectionStringParser.synonymTable.Add("address", "data source");
      ConnectionStringParser.synonymTable.Add("server", "data source");
      ConnectionStringParser.synonymTable.Add("network address", "data source");
      ConnectionStringParser.synonymTable.Add("database", "initial catalog");
      ConnectionStringParser.synonymTable.Add("trusted_connection", "integrated security");
      ConnectionStringParser.synonymTable.Add("net", "network library");
      ConnectionStringParser.synonymTable.Add("network", "network library");
      ConnectionStringParser.synonymTable.Add("pwd", "password");
      ConnectionStringParser.synonymTable.Add("persistsecurityinfo", "persist security info");
      ConnectionStringParser.synonymTable.Add("uid", "user id");
      ConnectionStringParser.synonymTable.Add("username", "user id");
      ConnectionStringParser.synonymTable.Add("wsid", "workstation id");
      // Maps to "password", so Translate("password") finds a value written under this Jet key.
      ConnectionStringParser.synonymTable.Add("jet oledb:database password", "password");
    }

    public bool CompareUsing(ConnectionStringParser that, string[] keywords)
    {
      // With no keywords it uses Equals, which this class does not override, so only the same
      // instance matches.
      if (keywords == null || keywords.Length == 0)
        return this.Equals((object) that);
      foreach (string key in keywords)
      {
        // Keywords are looked up as raw keys without translation, so "server" and "data source"
        // are not treated as the same key here.
        if (!ConnectionStringParser.StringEqual(this[key], that[key]))
          return false;
      }
      return true;
    }

    public static bool Equivalent(string left, string right)
    {
      // Parses both strings and applies the instance comparison below.
      return new ConnectionStringParser(left).Equivalent(new ConnectionStringParser(right));
    }

    /// <summary>
    /// Integrated security values must match exactly; when it is not set the user name must also match,
    /// otherwise only source and catalog count.
    /// </summary>
    public bool Equivalent(ConnectionStringParser connectionString)
    {
      if (ConnectionStringParser.StringEqual(this.IntegratedSecurity, connectionString.IntegratedSecurity))
      {
        // Example: "Server=a;Database=d;uid=u" and "Data Source=a;Initial Catalog=d;User ID=u"
        // match, because the properties translate aliases; values compare case-sensitively.
        if (this.IntegratedSecurity == null)
          return ConnectionStringParser.StringEqual(this.Source, connectionString.Source) && ConnectionStringParser.StringEqual(this.Catalog, connectionString.Catalog) && ConnectionStringParser.StringEqual(this.UserName, connectionString.UserName);
        return ConnectionStringParser.StringEqual(this.Source, connectionString.Source) && ConnectionStringParser.StringEqual(this.Catalog, connectionString.Catalog);
      }
      return false;
    }

    /// <summary>
    /// The quote flag toggles on every '"', so a ';' inside quotes does not split; quotes stay in
    /// the part. "a=1;;b=2" gives "a=1", "", "b=2". A trailing ';' adds no empty part, and an empty
    /// string gives none.
    /// </summary>
    private string[] ExtractParts(string connectionString)
    {
      ArrayList arrayList = new ArrayList();
      int num = 0;
      int length = connectionString.Length;
      bool flag = false;
      for (int index = 0; index < length; ++index)
      {
        char ch = connectionString[index];
        if (ch == '"')
          flag = !flag;
        if (ch == ';' && !flag)
        {
          arrayList.Add((object) connectionString.Substring(num, index - num));
          num = index + 1;
        }
      }
      if (num < length)
        arrayList.Add((object) connectionString.Substring(num, length - num));
      return (string[]) arrayList.ToArray(typeof (string));
    }

    public ConnectionStringParser FilterUsing(string[] keywords)
    {
      // Rebuilds a parser from only the listed keys, under the spellings given in the list.
      return new ConnectionStringParser(this.ToStringUsing(keywords));
    }

    public HasLoginResult HasLoginInformation(string type)
    {
      // The type strings compare case-sensitively; for ODBC only a non-null password counts, so an
      // empty password still gives True.
      if (type == "ODBC")
        return this.Password == null ? HasLoginResult.False : HasLoginResult.True;
      HasLoginResult hasLoginResult = !string.IsNullOrEmpty(this.UserName) && !string.IsNullOrEmpty(this.Password) ? HasLoginResult.True : HasLoginResult.False;
      if (type == "ORACLE" || type == "POSTGRESQL" || type == "MYSQL")
        return hasLoginResult;
      if (type == "SQL")
        return this.IntegratedSecurity != null ? HasLoginResult.NotSupported : hasLoginResult;
      if (type == "OLEDB")
      {
        // An OLE DB provider whose name contains "SQL" and has no integrated security needs both
        // user name and password.
        if (this.Provider != null && this.Provider.IndexOf("SQL", StringComparison.OrdinalIgnoreCase) >= 0 && this.IntegratedSecurity == null)
          return hasLoginResult;
        if (this.PersistSecurityInfo.GetValueOrDefault())
        {
          // Jet and ACE providers need only a non-empty password once persist security info is
          // true.
          if (this.Provider != null && (this.Provider.IndexOf("Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0 || this.Provider.IndexOf("Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0))
            return !string.IsNullOrEmpty(this.Password) ? HasLoginResult.True : HasLoginResult.False;
          return hasLoginResult;
        }
      }
      // Reached for unknown types and for OLE DB strings that fit none of the cases above.
      return HasLoginResult.NotSupported;
    }

    public bool IsEmpty()
    {
      return this.Count == 0;
    }

    public void Remove(string keyword)
    {
      // Takes the raw key with no alias translation.
      this.propertyTable.Remove(keyword);
    }

    object ICloneable.Clone()
    {
      // Copies both tables, so editing the clone leaves this instance unchanged.
      return (object) new ConnectionStringParser(ConnectionStringParser.CopyTable(this.propertyTable), ConnectionStringParser.CopyTable(this.translationTable), this.connectionString);
    }

    private static StringDictionary CopyTable(StringDictionary table)
    {
      StringDictionary copy = new StringDictionary();
      foreach (DictionaryEntry entry in table)
        copy.Add((string) entry.Key, (string) entry.Value);
      return copy;
    }

    /// <summary>
    /// Pairs come out in the dictionary's enumeration order, not the original order.
    /// StringDictionary keeps keys lowercased, so "Server=x" is written back as "server=x". A null
    /// value gives "key=".
    /// </summary>
    public override string ToString()
    {
      string str = "";
      string[] keys = new string[this.Count];
      string[] values = new string[this.Count];
      this.propertyTable.Keys.CopyTo((Array) keys, 0);
      this.propertyTable.Values.CopyTo((Array) values, 0);
      for (int index = 0; index < this.Count; ++index)
      {
        if (str.Length != 0)
          str += ";";
        str = str + keys[index] + "=" + values[index];
      }
      return str;
    }

    /// <summary>
    /// Follows the order of keywords, writes each keyword as given and skips keys that are missing
    /// or null.
    /// </summary>
    public string ToStringUsing(string[] keywords)
    {
      string str1 = "";
      foreach (string key in keywords)
      {
        string str2 = this[key];
        if (str2 != null)
        {
          if (str1.Length != 0)
            str1 += ";";
          str1 = str1 + key + "=" + str2;
        }
      }
      return str1;
    }

    public string Translate(string keyword)
    {
      // Returns the alias this string used for a canonical name, else the trimmed input; with
      // "Server=x", Translate("data source") gives "server".
      string str1 = keyword.Trim();
      string str2 = this.translationTable[str1];
      if (str2 != null)
        return str2;
      return str1;
    }

    /// <summary>
    /// The getter and setter both go through Translate, so a value stored under an alias is read
    /// and updated in place rather than copied under a second key.
    /// </summary>
    public string Catalog
    {
      get
      {
        return this[this.Translate("initial catalog")];
      }
      set
      {
        this[this.Translate("initial catalog")] = value;
      }
    }

    public int Count
    {
      get
      {
        return this.propertyTable.Count;
      }
    }

    public string IntegratedSecurity
    {
      get
      {
        return this[this.Translate("integrated security")];
      }
      set
      {
        this[this.Translate("integrated security")] = value;
      }
    }

    public string this[string key]
    {
      get
      {
        // A null key throws NullReferenceException from Trim.
        return this.propertyTable[key.Trim()];
      }
      set
      {
        // Setting null keeps the key with a null value, so Count still includes it.
        if (value != null)
          this.propertyTable[key.Trim()] = value.Trim();
        else
          this.propertyTable[key.Trim()] = (string) null;
      }
    }

    public string Password
    {
      get
      {
        return this[this.Translate("password")];
      }
      set
      {
        this[this.Translate("password")] = value;
      }
    }

    public string Prompt
    {
      get
      {
        // "prompt", "provider" and "window handle" have no aliases, so Translate returns them
        // unchanged.
        return this[this.Translate("prompt")];
      }
      set
      {
        this[this.Translate("prompt")] = value;
      }
    }

    public string Provider
    {
      get
      {
        return this[this.Translate("provider")];
      }
      set
      {
        this[this.Translate("provider")] = value;
      }
    }

    public string Source
    {
      get
      {
        return this[this.Translate("data source")];
      }
      set
      {
        this[this.Translate("data source")] = value;
      }
    }

    private bool? PersistSecurityInfo
    {
      get
      {
        string str = this[this.Translate("persist security info")];
        // "yes" and "no" are read as true and false; any other value that is not "true" or
        // "false" makes Convert.ToBoolean throw.
        if (string.Equals(str, "yes", StringComparison.OrdinalIgnoreCase))
          return new bool?(true);
        if (string.Equals(str, "no", StringComparison.OrdinalIgnoreCase))
          return new bool?(false);
        if (!string.IsNullOrEmpty(str))
          return new bool?(Convert.ToBoolean(str));
        // Null when the key is missing or its value is empty.
        return new bool?();
      }
    }

    public string UserName
    {
      get
      {
        return this[this.Translate("user id")];
      }
      set
      {
        this[this.Translate("user id")] = value;
      }
    }

    public string WindowHandle
    {
      get
      {
        return this[this.Translate("window handle")];
      }
      set
      {
        this[this.Translate("window handle")] = value;
      }
    }

    /// <summary>
    /// Ordinal and case-sensitive; two nulls are equal and null never equals a string.
    /// </summary>
    public static bool StringEqual(string left, string right)
    {
      if (left != null && right != null)
        return left == right;
      return string.Equals(left, right);
    }
  }
}
