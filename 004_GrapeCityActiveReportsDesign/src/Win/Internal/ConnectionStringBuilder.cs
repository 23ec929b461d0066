/*
 * Parses a semicolon-separated connection string into key/value pairs and gives named access to
 * common settings such as data source, catalog, user id and password. Keys are matched without
 * regard to case through StringDictionary. A static synonym table maps alternative spellings to
 * canonical names, and a per-instance translation table records which spelling the parsed string
 * actually used, so getters such as Source read the user's own key. Comparison helpers test
 * whether two strings point at the same database, and HasLoginInformation decides, per provider,
 * whether credentials are present.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ConnectionStringBuilder : System.ICloneable
	{
		/// <summary>
		/// Parsed key to trimmed value; StringDictionary lower-cases keys, so lookups ignore case
		/// and ToString emits lower-case keys.
		/// </summary>
		private StringDictionary propertyTable;
		/// <summary>
		/// Canonical name to the key as spelled in the parsed string; for example, "Server=x"
		/// stores data source mapped to server.
		/// </summary>
		private StringDictionary translationTable;
		private string connectionString;
		private static StringDictionary synonymTable;
		/// <summary>
		/// Takes the given dictionaries as they are; Clone passes fresh copies so the two builders
		/// share no tables.
		/// </summary>
		private ConnectionStringBuilder(StringDictionary propertyTable, StringDictionary translationTable, string connectionString)
		{
			this.propertyTable = propertyTable;
			this.translationTable = translationTable;
			this.connectionString = connectionString;
		}
		public ConnectionStringBuilder(string connectionString)
		{
			propertyTable = new StringDictionary();
			translationTable = new StringDictionary();
			this.connectionString = connectionString;
			// Parts without '=' are skipped. A repeated key, or two synonyms of the same canonical
			// name such as "Server=a;Address=b", makes StringDictionary.Add throw
			// ArgumentException.
			foreach(string part in ExtractParts(connectionString))
			{
				// Only the first '=' splits, so "Password=a=b" yields the value "a=b".
				int index = part.IndexOf('=');
				if(index != -1)
				{
					string key = part.Substring(0, index).Trim();
					string value = part.Substring(index + 1).Trim();
					propertyTable.Add(key, value);
					// Canonical names such as "data source" are not keys of synonymTable, so they
					// get no translation entry and Translate returns them unchanged.
					string canonicalName = Synonym(key);
					if(canonicalName != null)
					{
						translationTable.Add(canonicalName, key);
					}
				}
			}
		}
		/// <summary>
		/// Canonical keyword list; each call builds a new array.
		/// </summary>
		public string[] SqlDbKeywords
		{
			get
			{
				return new string[]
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
		/// <summary>
		/// Returns the canonical name for an alternative spelling, or null when the key is already
		/// canonical or unknown; the lookup ignores case. A null key throws on Trim.
		/// </summary>
		public static string Synonym(string key)
		{
			return synonymTable[key.Trim()];
		}
		static ConnectionStringBuilder()
		{
			synonymTable = new StringDictionary();
			synonymTable.Add("app", "application name");
			synonymTable.Add("extended properties", "attachdbfilename");
			synonymTable.Add("initial file name", "attachdbfilename");
			synonymTable.Add("connection timeout", "connect timeout");
			synonymTable.Add("timeout", "connect timeout");
			synonymTable.Add("language", "current language");
			synonymTable.Add("addr", "data source");
			synonymTable.Add("address", "data source");
			synonymTable.Add("server", "data source");
			synonymTable.Add("network address", "data source");
			synonymTable.Add("database", "initial catalog");
			synonymTable.Add("trusted_connection", "integrated security");
			synonymTable.Add("net", "network library");
			synonymTable.Add("network", "network library");
			synonymTable.Add("pwd", "password");
			synonymTable.Add("persistsecurityinfo", "persist security info");
			synonymTable.Add("uid", "user id");
			synonymTable.Add("username", "user id");
			synonymTable.Add("wsid", "workstation id");
			// Maps the database password key onto password, so the Password getter reads it when
			// the string used that spelling.
			synonymTable.Add("jet oledb:database password", "password");
		}
		/// <summary>
		/// Keywords are looked up exactly as given, without Translate, so "data source" finds
		/// nothing in a string that used "Server". With no keywords the call falls back to Equals,
		/// which this class does not override, so only the same instance matches.
		/// </summary>
		public bool CompareUsing(ConnectionStringBuilder connection, string[] keywords)
		{
			if(keywords == null || keywords.Length == 0)
			{
				return this.Equals(connection);
			}
			foreach(string key in keywords)
			{
				if(!StringEqual(this[key], connection[key]))
				{
					return false;
				}
			}
			return true;
		}
		public static bool Equivalent(string connectionString1, string connectionString2)
		{
			ConnectionStringBuilder builder = new ConnectionStringBuilder(connectionString1);
			ConnectionStringBuilder connection = new ConnectionStringBuilder(connectionString2);
			return builder.Equivalent(connection);
		}
		/// <summary>
		/// Both sides must agree on integrated security. When it is not set, the user name is compared
		/// as well as source and catalog.
		/// </summary>
		public bool Equivalent(ConnectionStringBuilder connection)
		{
			// StringEqual is case-sensitive, so "True" and "SSPI" count as different, while both
			// sides missing counts as equal.
			if(!StringEqual(IntegratedSecurity, connection.IntegratedSecurity))
			{
				return false;
			}
			if(IntegratedSecurity == null)
			{
				return StringEqual(Source, connection.Source) && StringEqual(Catalog, connection.Catalog) && StringEqual(UserName, connection.UserName);
			}
			return StringEqual(Source, connection.Source) && StringEqual(Catalog, connection.Catalog);
		}
		/// <summary>
		/// Splits on ';' outside double quotes, and each '"' toggles the quoted state. Quotes stay
		/// in the part, so 'a="x;y";b=1' gives 'a="x;y"' and 'b=1'. A trailing ';' adds no part,
		/// while ';;' adds an empty part that the constructor skips. Single quotes get no special
		/// treatment.
		/// </summary>
		private string[] ExtractParts(string connectionString)
		{
			ArrayList arrayList = new ArrayList();
			int partStart = 0;
			int index = 0;
			int stringLength = connectionString.Length;
			bool inQuotes = false;
			for(index = 0; index < stringLength; index++)
			{
				char c = connectionString[index];
				if(c == '"')
				{
					inQuotes = !inQuotes;
				}
				if(c == ';' && !inQuotes)
				{
					arrayList.Add(connectionString.Substring(partStart, index - partStart));
					partStart = index + 1;
				}
			}
			if(partStart < stringLength)
			{
				arrayList.Add(connectionString.Substring(partStart, stringLength - partStart));
			}
			return (string[])arrayList.ToArray(typeof(string));
		}
		/// <summary>
		/// Keeps only the listed keywords that have values, then reparses them so the result has
		/// its own tables.
		/// </summary>
		public ConnectionStringBuilder FilterUsing(string[] keywords)
		{
			return new ConnectionStringBuilder(ToStringUsing(keywords));
		}
		/// <summary>
		/// For ODBC only the presence of a password key counts, so an empty password still gives
		/// True. The other providers use the user name and password check below.
		/// </summary>
		public HasLoginResult HasLoginInformation(string provider)
		{
			if(provider == "ODBC")
			{
				if(Password != null)
				{
					return HasLoginResult.True;
				}
				return HasLoginResult.False;
			}
			// True only when both the user name and the password are present and non-empty.
			HasLoginResult hasLoginResult = ((UserName == null || UserName.Length <= 0 || Password == null || Password.Length <= 0) ? HasLoginResult.False : HasLoginResult.True);
			if(provider == "ORACLE" || provider == "POSTGRESQL" || provider == "MYSQL")
			{
				return hasLoginResult;
			}
			// Any integrated security value, including "false", gives NotSupported for SQL.
			if(provider == "SQL")
			{
				if(IntegratedSecurity != null)
				{
					return HasLoginResult.NotSupported;
				}
				return hasLoginResult;
			}
			if(provider == "OLEDB")
			{
				if(Provider != null && Provider.IndexOf("SQL", StringComparison.OrdinalIgnoreCase) >= 0 && IntegratedSecurity == null)
				{
					return hasLoginResult;
				}
				// Throws FormatException when the value is not "true", "false", "yes" or "no".
				if(PersistSecurityInfo == true)
				{
					// For Jet and ACE providers, a non-empty password alone gives True whatever
					// the user name.
					if(Provider != null && (Provider.IndexOf("Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0 || Provider.IndexOf("Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0))
					{
						if(string.IsNullOrEmpty(Password))
						{
							return HasLoginResult.False;
						}
						return HasLoginResult.True;
					}
					return hasLoginResult;
				}
			}
			// Reached by unlisted providers, and by OLEDB when neither the SQL branch nor a true
			// persist security info applied.
			return HasLoginResult.NotSupported;
		}
		public bool IsEmpty()
		{
			return Count == 0;
		}
		/// <summary>
		/// The key is not trimmed here, unlike in the indexer, and translationTable keeps its
		/// entry.
		/// </summary>
		public void Remove(string key)
		{
			propertyTable.Remove(key);
		}
		/// <summary>
		/// Copies both tables entry by entry; connectionString keeps the original text, since
		/// setters never update it.
		/// </summary>
		object ICloneable.Clone()
		{
			return new ConnectionStringBuilder(CopyDictionary(propertyTable), CopyDictionary(translationTable), connectionString);
		}
		private static StringDictionary CopyDictionary(StringDictionary source)
		{
			StringDictionary copy = new StringDictionary();
			foreach(DictionaryEntry entry in source)
			{
				copy.Add((string)entry.Key, (string)entry.Value);
			}
			return copy;
		}
		/// <summary>
		/// Hashtable-backed Keys and Values copy in matching order, so keys[i] pairs with
		/// values[i]. Output order follows the dictionary, not the source text, and keys are
		/// lower-case, so "Server = A ; Database=B" may come back as "database=B;server=A". A key
		/// set to null is written as "key=".
		/// </summary>
		public override string ToString()
		{
			string result = "";
			string[] keys = new string[Count];
			string[] values = new string[Count];
			propertyTable.Keys.CopyTo(keys, 0);
			propertyTable.Values.CopyTo(values, 0);
			for(int i = 0; i < Count; i++)
			{
				if(result.Length != 0)
				{
					result += ";";
				}
				result = result + keys[i] + "=" + values[i];
			}
			return result;
		}
		/// <summary>
		/// Keys are written as spelled in keywords, and keywords with no value are left out.
		/// </summary>
		public string ToStringUsing(string[] keywords)
		{
			string result = "";
			foreach(string key in keywords)
			{
				string value = this[key];
				if(value != null)
				{
					if(result.Length != 0)
					{
						result += ";";
					}
					result = result + key + "=" + value;
				}
			}
			return result;
		}
		/// <summary>
		/// After parsing "Server=x", Translate("data source") returns "server". Without a recorded
		/// synonym it returns the trimmed key itself, which then reads the canonical entry
		/// directly.
		/// </summary>
		public string Translate(string key)
		{
			string trimmedKey = key.Trim();
			string userKey = translationTable[trimmedKey];
			if(userKey == null)
			{
				return trimmedKey;
			}
			return userKey;
		}
		public string Catalog
		{
			get
			{
				return this[Translate("initial catalog")];
			}
			set
			{
				this[Translate("initial catalog")] = value;
			}
		}
		public int Count => propertyTable.Count;
		public string IntegratedSecurity
		{
			get
			{
				return this[Translate("integrated security")];
			}
			set
			{
				this[Translate("integrated security")] = value;
			}
		}
		/// <summary>
		/// The getter returns null for a missing key. The setter adds or overwrites; a null value
		/// keeps the key, so it still counts toward Count. A null key throws on Trim.
		/// </summary>
		public string this[string key]
		{
			get
			{
				return propertyTable[key.Trim()];
			}
			set
			{
				if(value != null)
				{
					propertyTable[key.Trim()] = value.Trim();
				}
				else
				{
					propertyTable[key.Trim()] = null;
				}
			}
		}
		public string Password
		{
			get
			{
				return this[Translate("password")];
			}
			set
			{
				this[Translate("password")] = value;
			}
		}
		public string Prompt
		{
			get
			{
				return this[Translate("prompt")];
			}
			set
			{
				this[Translate("prompt")] = value;
			}
		}
		public string Provider
		{
			get
			{
				return this[Translate("provider")];
			}
			set
			{
				this[Translate("provider")] = value;
			}
		}
		public string Source
		{
			get
			{
				return this[Translate("data source")];
			}
			set
			{
				this[Translate("data source")] = value;
			}
		}
		/// <summary>
		/// "yes" and "no" match without regard to case. Other non-empty text goes to
		/// Convert.ToBoolean, and a missing or empty value gives null.
		/// </summary>
		private bool? PersistSecurityInfo
		{
			get
			{
				string setting = this[Translate("persist security info")];
				if(string.Equals(setting, "yes", StringComparison.OrdinalIgnoreCase))
					return true;
				if(string.Equals(setting, "no", StringComparison.OrdinalIgnoreCase))
					return false;
				if(!string.IsNullOrEmpty(setting))
				{
					return Convert.ToBoolean(setting);
				}
				return null;
			}
		}
		public string UserName
		{
			get
			{
				return this[Translate("user id")];
			}
			set
			{
				this[Translate("user id")] = value;
			}
		}
		public string WindowHandle
		{
			get
			{
				return this[Translate("window handle")];
			}
			set
			{
				this[Translate("window handle")] = value;
			}
		}
		/// <summary>
		/// True when both strings are null, or both are non-null and ordinally equal; a single null
		/// gives false.
		/// </summary>
		public static bool StringEqual(string str1, string str2)
		{
			if((str1 != null && str2 != null) || string.Equals(str1, str2))
			{
				return str1 == str2;
			}
			return false;
		}
	}
}
