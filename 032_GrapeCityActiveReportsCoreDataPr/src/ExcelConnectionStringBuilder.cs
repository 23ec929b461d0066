using System;
using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel
{
	/// <summary>
	/// 	Provides a connection string builder for <see cref="ExcelConnection"/> connection string.
	/// </summary>
	public class ExcelConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Maps each allowed keyword to a getter that converts its stored value and a setter that
		/// stores it through the typed property.
		/// </summary>
		private Dictionary<string, (Func<object, object> get, Action<object> set)> _converters;

		/// <summary>
		/// Gets or sets the key property.
		/// </summary>
		public string LicenseKey
		{
			get { return (string)this["Key"]; }
			set { this["Key"] = value; }
		}
		/// <summary>
		/// 	Gets or sets the data source.
		/// </summary>
		/// <value>
		///		The file path to read the data from.
		/// </value>
		public string DataSource
		{
			get { return (string)this["DataSource"]; }
			set { this["DataSource"] = value; }
		}

		/// <inheritdoc />
		public override object this[string keyword]
		{
			get
			{
				object v;
				// A keyword that was stored but has no converter throws KeyNotFoundException.
				// Parse only stores keys that have one.
				return TryGetValue(keyword, out v) ? _converters[keyword].get(v) : null;
			}
			set { base[keyword] = value; }
		}

		public ExcelConnectionStringBuilder()
		{
			// Keyword lookup ignores case, so "datasource" and "DataSource" name the same entry.
			_converters = new Dictionary<string, (Func<object, object>, Action<object>)>(StringComparer.InvariantCultureIgnoreCase)
			{
				{ "Key", (v => v as string, v => LicenseKey = v as string) },
				{ "DataSource", (v => v as string, v => DataSource = v.ToString().Trim('"')) },
			};
		}

		/// <summary>
		/// 	Creates a new instance of <see cref="ExcelConnectionStringBuilder"/> and parses the specified connection string.
		/// </summary>
		/// <param name="connectionString">The connection string to parse.</param>
		/// <returns>An instance of <see cref="ExcelConnectionStringBuilder"/>.</returns>
		public static ExcelConnectionStringBuilder FromString(string connectionString)
		{
			var result = new ExcelConnectionStringBuilder();
			result.Parse(connectionString);
			return result;
		}

		/// <summary>
		/// 	Parses the specified connection string.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		public void Parse(string connectionString)
		{
			// Clearing first means a new string fully replaces earlier values and does not merge
			// with them.
			Clear();
			if (string.IsNullOrWhiteSpace(connectionString))
			{
				return;
			}
			var entries = connectionString.Split(';');
			foreach (var entry in entries)
			{
				// Splitting on the first '=' only keeps the rest of the entry as the value, so for
				// "Key=a=b" the value is "a=b".
				var items = entry.Split(new[] { '=' }, 2);
				var key = items[0].Trim().ToLower();
				if (!string.IsNullOrWhiteSpace(key))
				{
					// A key with no '=' is stored with a null value. The DataSource setter then
					// throws on v.ToString().
					var value = items.Length > 1 ? items[1].Trim() : null;
					if (!_converters.TryGetValue(key, out var item))
					{
						// Unknown keys raise an error, so a misspelled keyword cannot be silently
						// ignored.
						throw ExcelDataProviderException.InvalidKeyInConnectionString(key);
					}
					item.set(value);
				}
			}
		}
	}
}
