/*
 * Checks that a connection string names the settings each known provider needs. It parses the text
 * into a case-insensitive key/value map, and a rule for each provider tests only whether keys are
 * present, not what their values are. Blank input is rejected. Any provider other than SQL,
 * ORACLE, MYSQL or POSTGRESQL is accepted as long as the string is not blank.
 */
using System;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ConnectionStringValidator
    {
        public static bool Validate(string connectionString, string provider)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return false;
            }

            // Parse connection string using a simple approach that preserves values with semicolons
            var connectionStringDict = ParseConnectionString(connectionString);

            // Provider names match exactly and with case, so "sql" skips every rule and is
            // accepted.
            switch (provider)
            {
                case "SQL":
                    return ValidateSqlServer(connectionStringDict);
                case "ORACLE":
                    return ValidateOracle(connectionStringDict);
                case "MYSQL":
                    return ValidateMySql(connectionStringDict);
                case "POSTGRESQL":
                    return ValidatePostgreSql(connectionStringDict);
            }

            return true;
        }

        /// <summary>
        /// Reads a key up to the next '='. The value is either text in single or double quotes,
        /// ended by the next matching quote with no escape for doubled quotes, or text up to the
        /// next ';'. An unclosed quote stops parsing but keeps the pairs found so far. Text with no
        /// '=' merges into the following key, so "Trusted;Server=x" stores the key "trusted;server"
        /// and no "server".
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> ParseConnectionString(string connectionString)
        {
            var result = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            
            int index = 0;
            while (index < connectionString.Length)
            {
                // Find the next key=value pair
                int equalsIndex = connectionString.IndexOf('=', index);
                if (equalsIndex == -1)
                    break;

                // After a quoted value the index sits on the ';', so for "Server='a;b';Database=x"
                // the raw key is ";Database". TrimStart removes that ';' and the key becomes
                // "database".
                string key = connectionString.Substring(index, equalsIndex - index).Trim().TrimStart(';').Trim();
                index = equalsIndex + 1;
                while (index < connectionString.Length && char.IsWhiteSpace(connectionString[index])) index++;

                // Handle quoted values
                string value;
                if (index < connectionString.Length && connectionString[index] == '\'')
                {
                    // Find the closing quote
                    int closingQuote = connectionString.IndexOf('\'', index + 1);
                    if (closingQuote == -1)
                        break;

                    value = connectionString.Substring(index + 1, closingQuote - index - 1);
                    index = closingQuote + 1;
                }
                else if (index < connectionString.Length && connectionString[index] == '"')
                {
                    // Find the closing quote
                    int closingQuote = connectionString.IndexOf('"', index + 1);
                    if (closingQuote == -1)
                        break;

                    value = connectionString.Substring(index + 1, closingQuote - index - 1);
                    index = closingQuote + 1;
                }
                else
                {
                    // Find the semicolon or end of string
                    int semicolon = connectionString.IndexOf(';', index);
                    if (semicolon == -1)
                    {
                        value = connectionString.Substring(index).Trim();
                        index = connectionString.Length;
                    }
                    else
                    {
                        value = connectionString.Substring(index, semicolon - index).Trim();
                        index = semicolon + 1;
                    }
                }

                // Later pairs with the same key replace earlier ones.
                result[key.ToLowerInvariant()] = value;
            }

            return result;
        }

        /// <summary>
        /// Accepts only these two spellings for each setting, so "Address=x;Database=y" fails for
        /// lack of a source.
        /// </summary>
        private static bool ValidateSqlServer(System.Collections.Generic.Dictionary<string, string> dict)
        {
            // Check for required parameters
            if (!dict.ContainsKey("data source") && !dict.ContainsKey("server"))
                return false;

            if (!dict.ContainsKey("initial catalog") && !dict.ContainsKey("database"))
                return false;

            return true;
        }

        /// <summary>
        /// Only "data source" satisfies this rule; "server" does not.
        /// </summary>
        private static bool ValidateOracle(System.Collections.Generic.Dictionary<string, string> dict)
        {
            // Check for required parameters
            if (!dict.ContainsKey("data source"))
                return false;

            return true;
        }

        /// <summary>
        /// "data source" and "initial catalog" do not count here, so SQL Server-style keys fail
        /// this rule.
        /// </summary>
        private static bool ValidateMySql(System.Collections.Generic.Dictionary<string, string> dict)
        {
            // Check for required parameters
            if (!dict.ContainsKey("server"))
                return false;

            if (!dict.ContainsKey("database"))
                return false;

            return true;
        }

        /// <summary>
        /// Requires "host", so a string that gives "server" fails this rule even when "database" is
        /// present.
        /// </summary>
        private static bool ValidatePostgreSql(System.Collections.Generic.Dictionary<string, string> dict)
        {
            // Check for required parameters
            if (!dict.ContainsKey("host"))
                return false;

            if (!dict.ContainsKey("database"))
                return false;

            return true;
        }
    }
}
