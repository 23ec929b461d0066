/*
 * Checks a connection string for the keys a given data provider needs. Validate rejects blank
 * input, ParseConnectionString turns the text into a case-insensitive key/value map, and one
 * provider-specific check then looks for the required keys by their lowercase names. Only the
 * presence of keys is tested, never their values, and providers other than the four listed pass
 * unchecked.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Validate connection string is the valid.
	/// </summary>
	internal static class ConnectionStringValidator
	{
		/// <summary>
		/// Returns whether the connection string holds the keys required by the data provider.
		/// </summary>
		/// <param name="connectionString">Original Connection string.</param>
		/// <param name="dataProvider">Data provider.</param>
		/// <returns>True if connection string is valid, otherwise returns false.</returns>
		public static bool Validate(string connectionString, string dataProvider)
		{
			if (string.IsNullOrWhiteSpace(connectionString))
			{
				return false;
			}

			Dictionary<string, string> foundKeys = ParseConnectionString(connectionString);

			// Provider names match case-sensitively, so "sql", for example, falls to the default
			// branch and is accepted.
			switch (dataProvider)
			{
				case "SQL":
					return ValidateSqlServer(foundKeys);
				case "ORACLE":
					return ValidateOracle(foundKeys);
				case "MYSQL":
					return ValidateMySql(foundKeys);
				case "POSTGRESQL":
					return ValidatePostgreSql(foundKeys);
				default:
					return true;
			}
		}

		static Dictionary<string, string> ParseConnectionString(string connectionString)
		{
			Dictionary<string, string> foundKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			int i = 0;

			while (i < connectionString.Length)
			{
				int equalIndex = connectionString.IndexOf('=', i);
				if (equalIndex == -1) 
				{
					break;
				}

				// Separators left after a quoted value are stripped here. In "a='x'; b=y" the
				// second key starts as "; b", and trim, TrimStart and trim again give "b".
				string key = connectionString.Substring(i, equalIndex - i).Trim().TrimStart(';').Trim();
				i = equalIndex + 1;

				while (i < connectionString.Length && char.IsWhiteSpace(connectionString[i])) i++;

				string value;

				if (i < connectionString.Length && connectionString[i] == '\'') 
				{
					int closeQuote = connectionString.IndexOf('\'', i + 1);

					if (closeQuote == -1)
					{
						// An unterminated quote ends parsing, so that key and any keys after it
						// are dropped.
						break;
					}

					value = connectionString.Substring(i + 1, closeQuote - i - 1);
					i = closeQuote + 1;
				}
				else if (i < connectionString.Length && connectionString[i] == '"') 
				{
					int closeQuote = connectionString.IndexOf('"', i + 1);

					if (closeQuote == -1)
					{
						break;
					}

					value = connectionString.Substring(i + 1, closeQuote - i - 1);

					i = closeQuote + 1;
				}
				else
				{
					// Unquoted values run to the next semicolon, so an '=' inside them is kept:
					// "pwd=a=b;" gives "a=b".
					int semicolonIndex = connectionString.IndexOf(';', i);

					if (semicolonIndex == -1)
					{
						value = connectionString.Substring(i).Trim();
						i = connectionString.Length;
					}
					else
					{
						value = connectionString.Substring(i, semicolonIndex - i).Trim();
						i = semicolonIndex + 1;
					}
				}

				// A repeated key keeps its last value.
				foundKeys[key.ToLowerInvariant()] = value;
			}

			return foundKeys;
		}

		static bool ValidateSqlServer(Dictionary<string, string> foundKeys)
		{
			// SQL Server needs a server under either name and a database under either name, so
			// "Server=x;Database=y" passes.
			if (!foundKeys.ContainsKey("data source") && 
				!foundKeys.ContainsKey("server"))
			{
				return false;
			}

			if (!foundKeys.ContainsKey("initial catalog") && 
				!foundKeys.ContainsKey("database"))
			{
				return false;
			}

			return true;
		}

		static bool ValidateOracle(Dictionary<string, string> foundKeys)
		{
			if (!foundKeys.ContainsKey("data source"))
			{
				return false;
			}

			return true;
		}

		static bool ValidateMySql(Dictionary<string, string> foundKeys)
		{
			if (!foundKeys.ContainsKey("server"))
			{
				return false;
			}

			if (!foundKeys.ContainsKey("database"))
			{
				return false;
			}

			return true;
		}

		static bool ValidatePostgreSql(Dictionary<string, string> foundKeys)
		{
			if (!foundKeys.ContainsKey("host"))
			{
				return false;
			}

			if (!foundKeys.ContainsKey("database"))
			{
				return false;
			}

			return true;
		}
	}
}
