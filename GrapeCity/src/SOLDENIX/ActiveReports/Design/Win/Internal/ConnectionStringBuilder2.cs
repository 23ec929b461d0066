/*
 * Splits a connection string into keyword/value pairs, keeping semicolons inside double quotes,
 * and stores them in a StringDictionary, whose keys are case-insensitive. The constructor also
 * records which spelling the string used for each keyword that is a known synonym. The named
 * properties then map a canonical keyword such as "data source" to the spelling present (for
 * example "server") before reading the value. Comparison methods and HasLoginInformation work
 * through these properties, while ToString and ToStringUsing rebuild strings from the stored
 * pairs. A parsed instance can be edited through the indexer and properties, filtered into a new
 * instance, or cloned with independent tables.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Parses a connection string into keyword/value pairs and resolves keyword synonyms.
    /// </summary>
    internal class ConnectionStringBuilder2 : ICloneable
    {
        /// <summary>
        /// Shared map from a synonym to its canonical keyword, filled once by the static
        /// constructor.
        /// </summary>
        private static readonly StringDictionary synonymTable;
        /// <summary>
        /// Maps each keyword, trimmed, to its trimmed value.
        /// </summary>
        StringDictionary propertyTable;
        /// <summary>
        /// Maps a canonical keyword to the synonym spelling found in this string; a keyword absent
        /// here is looked up as itself.
        /// </summary>
        StringDictionary translationTable;
        /// <summary>
        /// The string passed in. Edits through the indexer do not update it.
        /// </summary>
        string connectionString;

        // Create a new instance from an existing one
        private ConnectionStringBuilder2(StringDictionary propertyTable, StringDictionary translationTable, string connectionString)
        {
            // Takes the given tables as they are; Clone passes in copies.
            this.propertyTable = propertyTable;
            this.translationTable = translationTable;
            this.connectionString = connectionString;
        }

        public ConnectionStringBuilder2(string connectionString)
        {
            propertyTable = new StringDictionary();
            translationTable = new StringDictionary();

            this.connectionString = connectionString;

            string[] parts = ExtractParts(connectionString);
            foreach (string part in parts)
            {
                // A part without '=' is skipped, such as the empty part between ";;". Only the
                // first '=' splits, so "Password=a=b" stores "a=b". A keyword repeated in any
                // letter case makes Add throw ArgumentException. So do two synonyms of the same
                // canonical keyword, such as "Server=a;Address=b".
                int index = part.IndexOf('=');
                if (index == -1)
                {
                    continue;
                }

                string key = part.Substring(0, index).Trim();
                string value = part.Substring(index + 1).Trim();
                propertyTable.Add(key, value);
                string synonym = Synonym(key);
                if (synonym != null)
                {
                    translationTable.Add(synonym, key);
                }
            }
        }

        /// <summary>
        /// Builds a new array on each read, so callers may change it freely.
        /// </summary>
        public string[] SqlDbKeywords
        {
            get
            {
                string[] sqlDbKeywords = new string[]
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
                    // Pooling properties
                    "connection lifetime",
                    "connection reset",
                    "enlist",
                    "max pool size",
                    "min pool size",
                    "packet size",
                    "pooling",
                    "jet oledb:database password"
                };

                return sqlDbKeywords;
            }
        }

        /// <summary>
        /// Returns null for a keyword that is not a synonym. The canonical keywords themselves are
        /// not in the table, so Synonym("data source") is null. Lookup is case-insensitive after
        /// trimming.
        /// </summary>
        public static string Synonym(string value)
        {
            return synonymTable[value.Trim()];
        }

        /// <summary>
        /// "jet oledb:database password" maps to "password", so when that keyword is present,
        /// Password reads its value.
        /// </summary>
        static ConnectionStringBuilder2()
        {
            synonymTable = new StringDictionary();
            // Setting up synonym mappings on OLE DB connection strings property keywords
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
            synonymTable.Add("jet oledb:database password", "password");
        }

        // Returns true if this connection is equal to the specified connection, using the specified
        // array of keywords.
        public bool CompareUsing(ConnectionStringBuilder2 conn, string[] keywordsToCompare)
        {
            // With no keywords, comparison falls back to Equals, which this class does not
            // override. Each listed keyword is looked up with no synonym translation, and a
            // keyword missing on both sides counts as equal.
            if ((keywordsToCompare == null) || (keywordsToCompare.Length == 0))
            {
                return this.Equals(conn);
            }
            else
            {
                foreach (string keyword in keywordsToCompare)
                {
                    if (!StringEqual(this[keyword], conn[keyword]))
                        return false;
                }
            }

            return true;
        }

        // Compares the two connection strings using the Integrated Security, Data Source, and InitialCatalog
        // and User ID properties.
        public static bool Equivalent(string connectionString1, string connectionString2)
        {
            // Both strings are parsed, so a string the constructor rejects throws here.
            ConnectionStringBuilder2 leftConn = new ConnectionStringBuilder2(connectionString1);
            ConnectionStringBuilder2 rightConn = new ConnectionStringBuilder2(connectionString2);
            return leftConn.Equivalent(rightConn);
        }

        // Compares this connection to another, using the Integrated Security, Data Source, and InitialCatalog
        // and User ID properties.
        public bool Equivalent(ConnectionStringBuilder2 conn)
        {
            // Values are compared with ordinal, case-sensitive equality, so "True" and "true"
            // differ. "Server=a;Database=b;Uid=u" and "Data Source=a;Initial Catalog=b;User ID=u"
            // are equivalent, because each property resolves through its synonym.
            if (StringEqual(IntegratedSecurity, conn.IntegratedSecurity))
            {
                // Once Integrated Security is equal on both sides, a null value (a SQL login) makes
                // the user id count as well.
                if ((IntegratedSecurity == null))
                {
                    return
                        (StringEqual(Source, conn.Source) &&
                        StringEqual(Catalog, conn.Catalog) &&
                        StringEqual(UserName, conn.UserName));
                }
                else
                {
                    return
                        (StringEqual(Source, conn.Source) &&
                        StringEqual(Catalog, conn.Catalog));
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A double quote toggles quoted mode and stays in the part; semicolons split only outside
        /// quotes. "A=\"x;y\";B=1" gives A with the quoted value "x;y" and B=1. A trailing
        /// semicolon adds no empty part, but ";;" in the middle adds one.
        /// </summary>
        private string[] ExtractParts(string connectionString)
        {
            // can't use Split, since that would tear apart values that had some sort of delimiter
            // in it...

            var parts = new ArrayList();
            int copyPos;

            int copyIndex = 0;
            int length = connectionString.Length;
            bool inString = false;
            for (copyPos = 0; copyPos < length; ++copyPos)
            {
                if (connectionString[copyPos] == '"')
                {
                    inString = !inString;
                    continue;
                }

                if (connectionString[copyPos] == ';' && !inString)
                {
                    parts.Add(connectionString.Substring(copyIndex, copyPos - copyIndex));
                    copyIndex = copyPos + 1;
                }
            }

            if (copyIndex < length)
            {
                parts.Add(connectionString.Substring(copyIndex, length - copyIndex));
            }

            return (string[]) parts.ToArray(typeof(string));
        }

        /// <summary>
        /// Keywords are matched with no synonym translation, so filtering "Server=x" on "data
        /// source" yields an empty builder.
        /// </summary>
        public ConnectionStringBuilder2 FilterUsing(string[] filter)
        {
            string FilteredConnectionString = ToStringUsing(filter);
            return new ConnectionStringBuilder2(FilteredConnectionString);
        }

        /// <summary>
        /// Extension names are matched case-sensitively. "ODBC" looks only at the password.
        /// "ORACLE", "POSTGRESQL" and "MYSQL" need both a user id and a password, and "SQL" does
        /// the same unless integrated security is set, which gives NotSupported. For "OLEDB", a
        /// provider containing "SQL" with no integrated security follows the user/password rule.
        /// Otherwise, when persist security info is true, Jet and ACE providers need only a
        /// password and other providers need the pair. Every other case gives NotSupported.
        /// </summary>
        public GrapeCity.ActiveReports.Design.HasLoginResult HasLoginInformation(string extension)
        {
            if (extension == "ODBC")
            {
                return string.IsNullOrEmpty(Password)
                           ? GrapeCity.ActiveReports.Design.HasLoginResult.False
                           : GrapeCity.ActiveReports.Design.HasLoginResult.True;
            }

            var result = (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password))
                ? GrapeCity.ActiveReports.Design.HasLoginResult.True
                : GrapeCity.ActiveReports.Design.HasLoginResult.False;
            if (extension == "ORACLE" || extension == "POSTGRESQL" || extension == "MYSQL")
            {
                return result;
            }
            if (extension == "SQL")
            {
                return IntegratedSecurity == null ? result : GrapeCity.ActiveReports.Design.HasLoginResult.NotSupported;
            }
            if (extension == "OLEDB")
            {
                if (Provider != null && Provider.IndexOf("SQL", StringComparison.OrdinalIgnoreCase) >= 0 && IntegratedSecurity == null)
                {
                    return result;
                }
                // Reading PersistSecurityInfo throws FormatException when the stored value is not
                // "true", "false", "yes" or "no".
                if (PersistSecurityInfo == true)
                {
                    if (Provider != null && (Provider.IndexOf("Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0 || Provider.IndexOf("Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0))
                    {
                        return string.IsNullOrEmpty(Password)
                                   ? GrapeCity.ActiveReports.Design.HasLoginResult.False
                                   : GrapeCity.ActiveReports.Design.HasLoginResult.True;
                    }
                    return result;
                }
            }
            return GrapeCity.ActiveReports.Design.HasLoginResult.NotSupported;
        }

        /// <summary>
        /// True when no keyword is stored; a key set to null still counts.
        /// </summary>
        public bool IsEmpty()
        {
            return Count == 0;
        }

        /// <summary>
        /// Removes only the exact keyword. A synonym's translation entry stays, so a property that
        /// mapped to it then reads null.
        /// </summary>
        public void Remove(string keyword)
        {
            propertyTable.Remove(keyword);
        }

        /// <summary>
        /// Both tables are copied, so edits to the clone leave this instance unchanged.
        /// </summary>
        object ICloneable.Clone()
        {
            return new ConnectionStringBuilder2(CopyTable(propertyTable), CopyTable(translationTable), connectionString);
        }

        private static StringDictionary CopyTable(StringDictionary table)
        {
            StringDictionary copy = new StringDictionary();
            foreach (DictionaryEntry entry in table)
                copy.Add((string) entry.Key, (string) entry.Value);
            return copy;
        }

        /// <summary>
        /// Keys come out lowercased, as StringDictionary stores them, and in the dictionary's
        /// enumeration order rather than the original order. A null value is written as "keyword=".
        /// </summary>
        public override string ToString()
        {
            string result = "";

            string[] keywordArray = new string[Count];
            string[] valueArray = new string[Count];

            propertyTable.Keys.CopyTo(keywordArray, 0);
            propertyTable.Values.CopyTo(valueArray, 0);

            for (int i = 0; i < Count; i++)
            {
                if (result.Length != 0)
                {
                    result += ";";
                }

                result += keywordArray[i] + "=" + valueArray[i];
            }

            return result;
        }

        /// <summary>
        /// Pairs follow the filter's order and spelling, and keywords with no value are left out.
        /// </summary>
        public string ToStringUsing(string[] filter)
        {
            string result = "";

            foreach (string keyword in filter)
            {
                string propertyValue = this[keyword];
                if (propertyValue == null)
                {
                    continue;
                }

                if (result.Length != 0)
                {
                    result += ";";
                }

                result += keyword + "=" + propertyValue;
            }

            return result;
        }

        /// <summary>
        /// Returns "server" for "data source" when the string used Server; a keyword with no
        /// recorded synonym comes back trimmed but otherwise unchanged.
        /// </summary>
        public string Translate(string keyword)
        {
            string trimmedKeyword = keyword.Trim();
            string office = translationTable[trimmedKeyword];
            return (office == null) ? trimmedKeyword : office;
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

        public int Count
        {
            get
            {
                return propertyTable.Count;
            }
        }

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
        /// Missing keys read as null. Setting null stores a null value rather than removing the
        /// key; other values are trimmed.
        /// </summary>
        public string this[string key]
        {
            get
            {
                return propertyTable[key.Trim()];
            }
            set
            {
                if (value != null)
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
            get { return this[Translate("provider")]; }
            set { this[Translate("provider")] = value; }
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
        /// "yes" and "no" are accepted in any letter case, and null or empty gives null; any other
        /// text is passed to Convert.ToBoolean.
        /// </summary>
        private bool? PersistSecurityInfo
        {
            get
            {
                var val = this[Translate("persist security info")];
                if (string.Equals(val, "yes", StringComparison.OrdinalIgnoreCase))
                    return true;
                if (string.Equals(val, "no", StringComparison.OrdinalIgnoreCase))
                    return false;
                return string.IsNullOrEmpty(val) ? (bool?)null : Convert.ToBoolean(val);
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
        /// Two nulls are equal, and a null never equals a non-null; otherwise the comparison is
        /// ordinal and case-sensitive.
        /// </summary>
        public static bool StringEqual(string left, string right)
        {
            return (((left != null) && (right != null)))
                           ? ((left == right))
                           : ((string.Equals(left, right)));
        }
    }
}
