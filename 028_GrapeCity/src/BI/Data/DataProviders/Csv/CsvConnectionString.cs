/*
 * Holds the settings of a CSV data source and converts them to and from a semicolon-separated
 * key=value string. Parsing splits on unescaped semicolons, matches keys case-insensitively,
 * unescapes values and applies each one through SetValue, where bad values are dropped or reset
 * instead of throwing. ToString writes only settings that differ from their defaults, escaping
 * values with the same maps Parse uses, so its output can be parsed back. The Columns setting is a
 * comma list of column specs, each read and printed by the nested Column class.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.DataProviders.Adapters;

namespace GrapeCity.BI.Data.DataProviders.Csv
{
	///<summary>Represents the connection string for <see cref="CsvDataProvider"/>.</summary>
	public class CsvConnectionString
  {
		///<summary>The encoding of document.</summary>
		public System.Text.Encoding Encoding = System.Text.Encoding.UTF8;

		///<summary>Location of data source.</summary>
		public string Path;

		///<summary>The line with data start.</summary>
		///<remarks>Indexes start from 0.</remarks>
		[CLSCompliant(false)]
		public uint DataStartLine;

		///<summary>List of column separators. Single or multiple symbols if you want to define few characters.</summary>
		public string ColumnsSeparator;

		///<summary>List of row separators.</summary>
		public string RowsSeparator;

		///<summary>Locale</summary>
		public System.Globalization.CultureInfo Locale;

		///<summary>Determines whether several adjacent rows separators should be joined.</summary>
		public bool JoinRowsSeparators;

		///<summary>Determines whether several adjacent columns separators should be joined.</summary>
		public bool JoinColumnsSeparators;

		///<summary>Text qualifiers the data is wrapped in (if any).</summary>
		public string TextQualifier;

		///<summary>Determines whether the first row contains column headers or not.</summary>
		public bool HasHeaders;

		///<summary>List of columns.</summary>
		public IList<Column> Columns = new List<Column>();
		
		///<summary>Instantiates connection string by the connection string.</summary>
		///<param name="connectionString">String that contains csv data parameters</param>
		public CsvConnectionString(string connectionString)
		{
			this.Parse(connectionString);
		}

		///<summary>Instantiates connection string.</summary>
		public CsvConnectionString()
		{ }

		private void Parse(string connectionString)
		{
		  // A null or empty string leaves every field at its default.
		  if (string.IsNullOrEmpty(connectionString))
		  {
		    return;
		  }

			// Each match is a run of ordinary characters, escaped backslashes and escaped
			// semicolons, so "path=a\;b.csv;hasheaders=True" gives the pieces "path=a\;b.csv" and
			// "hasheaders=True".
			var matches = SplitRegex.Matches(connectionString).OfType<Match>()
				.Select(m => m.Captures[0].ToString()).ToArray();

			foreach (var match in matches)
			{
				if (match == string.Empty) continue;

				// Splits at the first '=' only, so values may contain '='. A piece without any '='
				// is ignored.
				var param = match.Split(EqualsMark, 2);
			  if (param.Length != 2)
			  {
			    continue;
			  }
			  // The key is trimmed and lowercased to match the Properties constants, while the
			  // value keeps its spaces. A key that matches no constant has no effect in SetValue.
			  var lowerName = param[0].Trim().ToLowerInvariant();
			  // Only the two separator keys also decode \r and \n, so a row separator can be
			  // written as the text \r\n.
			  var escapeMap = (lowerName == "rowsseparator" || lowerName == "columnsseparator")
					? SeparatorEscapeMap
					: BaseEscapeMap;
				SetValue(lowerName, Unescape(param[1], escapeMap));
			}
		}

    private static readonly Regex SplitRegex =
			new Regex(@"(\\\\|\\;|[^;])+", RegexOptions.Compiled);
	  private static char[] EqualsMark = { '=' };

	  private void SetValue(string name, string value)
		{
			switch (name)
			{
				case Properties.Path:
					Path = value;
					break;

				case Properties.Encoding:
				  // An unknown encoding name leaves the previous encoding, which is UTF-8 by
				  // default.
				  try { Encoding = System.Text.Encoding.GetEncoding(value); }
				  catch { }
				  break;

				case Properties.DataStartLine:
#pragma warning disable 168
					// TryParse writes 0 on failure, so an invalid or negative value resets
					// DataStartLine to 0 rather than keeping it. The bool keys below likewise
					// reset to false.
					uint.TryParse(value, out DataStartLine);
#pragma warning restore 168
					break;

				case Properties.Columns:
					// Any parse error leaves an empty column list.
					try { Columns = ParseColumns(value); }
					catch { Columns = new List<Column>(); }
					break;

				case Properties.ColumnsSeparator:
					ColumnsSeparator = value;
					break;

				case Properties.RowsSeparator:
					RowsSeparator = value;
					break;

				case Properties.Locale:
				  // ParseCulture throws for an empty or unknown name, and the catch keeps the
				  // previous Locale.
				  try { Locale = ParseCulture(value); }
				  catch { }
				  break;

				case Properties.JoinRowsSeparators:
#pragma warning disable 168
					bool.TryParse(value, out JoinRowsSeparators);
#pragma warning restore 168
					break;

				case Properties.JoinColumnsSeparators:
#pragma warning disable 168
					bool.TryParse(value, out JoinColumnsSeparators);
#pragma warning restore 168
					break;

				case Properties.TextQualifier:
					TextQualifier = value;
					break;

				case Properties.HasHeaders:
#pragma warning disable 168
					bool.TryParse(value, out HasHeaders);
#pragma warning restore 168
					break;
			}
		}

		CultureInfo ParseCulture(string value)
		{

			if (string.IsNullOrEmpty(value))
				throw new ArgumentException("value");

			return CultureInfo.GetCultureInfo(value);
		}

		/// <summary>
		/// Splits on commas not preceded by a backslash. A backslash and the character after it are
		/// copied together so Column.FromString can still unescape them, and a trailing lone
		/// backslash is dropped. "A\,B,Price(Decimal)" gives "A\,B" and "Price(Decimal)"; an empty
		/// value gives one empty piece.
		/// </summary>
		List<Column> ParseColumns(string value)
		{
			var pieces = new List<string>();

			var iterator = value.GetEnumerator();
			var currentBuilder = string.Empty;

			while (iterator.MoveNext())
			{
				if (iterator.Current == ',')
				{
					pieces.Add(currentBuilder);
					currentBuilder = string.Empty;
					continue;
				}

				if (iterator.Current == '\\')
				{
					if (!iterator.MoveNext())
					{
						break;
					}

					currentBuilder += "\\";
				}

				currentBuilder += iterator.Current.ToString();
			}

			pieces.Add(currentBuilder);

			return pieces.Select(Column.FromString).ToList();
		}

		///<summary>Returns a string that represents the current object.</summary>
		///<returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			var sb = new StringBuilder();

      // Each field is written only when it differs from the default given last, which is what
      // Parse leaves after an empty string. Booleans print as True or False, which bool.TryParse
      // reads back.
      this.AppendField(sb, Properties.Path, this.Path);
      this.AppendField(sb, Properties.Encoding, this.Encoding == null ? null : this.Encoding.WebName, System.Text.Encoding.UTF8.WebName);
      this.AppendField(sb, Properties.DataStartLine, this.DataStartLine.ToString(CultureInfo.InvariantCulture), "0");
      this.AppendField(sb, Properties.Locale, this.Locale == null ? null : this.Locale.Name);
      this.AppendField(sb, Properties.TextQualifier, this.TextQualifier);
      this.AppendField(sb, Properties.ColumnsSeparator, this.ColumnsSeparator, null, SeparatorEscapeMap);
      this.AppendField(sb, Properties.RowsSeparator, this.RowsSeparator, null, SeparatorEscapeMap);
      this.AppendField(sb, Properties.Columns, this.Columns == null ? null : string.Join(",", this.Columns.Select(x => x.ToString()).ToArray()), string.Empty);
			this.AppendField(sb, Properties.JoinRowsSeparators, this.JoinRowsSeparators.ToString(), false.ToString());
      this.AppendField(sb, Properties.JoinColumnsSeparators, this.JoinColumnsSeparators.ToString(), false.ToString());
      this.AppendField(sb, Properties.HasHeaders, this.HasHeaders.ToString(), false.ToString());

			// Removes the trailing semicolon left by the last field.
			if (sb.Length > 0)
			{
			  sb.Remove(sb.Length - 1, 1);
			}

			return sb.ToString();
		}

    private void AppendField(StringBuilder sb, string key, string val, string def = null, string[][] escapeMap = null)
		{
      // With the default null, a null value is skipped but an empty string is still written, as
      // "key=;".
      if (val == def)
      {
        return;
      }
      sb.Append(key);
      sb.Append("=");
      sb.Append(Escape(val, (escapeMap ?? BaseEscapeMap)));
      sb.Append(";");
		}

  	/// <summary>
  	/// Entry order matters to Unescape, which is why the backslash pair comes first in every map.
  	/// </summary>
  	private static readonly string[][] BaseEscapeMap =
  	{
	    new[] {@"\", @"\\"},
			new[] {@";", @"\;"}
		};

    private static readonly string[][] SeparatorEscapeMap =
		{
			new[] {@"\", @"\\"},
			new[] {@";", @"\;"},
			new[] {"\r", @"\r"},
			new[] {"\n", @"\n"}
		};

		/// <summary>
		/// Replaces each character found in the map's first column with its escaped form; for
		/// example, a\;b becomes a\\\;b.
		/// </summary>
		static string Escape(string val, string[][] escapeMap)
		{
      if (!escapeMap.Any())
      {
        return val;
      }

      var escaped = new StringBuilder();

			foreach (var currentChar in val)
			{
				var str = currentChar.ToString(CultureInfo.InvariantCulture);
			  var escapePairItem = escapeMap.FirstOrDefault(p => p[0] == str);

				escaped.Append(escapePairItem == null ? str : escapePairItem[1]);
			}

			return escaped.ToString();
		}

		/// <summary>
		/// Splits on the first entry's escaped form, unescapes each piece with the remaining
		/// entries, and joins the pieces with the raw form, so earlier entries take precedence.
		/// Tracing a\\\;b: splitting on \\ gives a and \;b, the second piece becomes ;b, and
		/// joining with \ gives a\;b.
		/// </summary>
		static string Unescape(string val, string[][] escapeMap)
		{
      if (!escapeMap.Any())
      {
        return val;
      }

			var splitted = val.Split(new [] { escapeMap.First()[1] }, StringSplitOptions.None);

			for (var i = 0; i < splitted.Length; i++)
			{
				splitted[i] = Unescape(splitted[i], escapeMap.Skip(1).ToArray());
			}

			return string.Join(escapeMap.First()[0], splitted);
		}

		///<summary>Represents column for CSV</summary>
		public class Column
		{
			/// <summary>
			/// Matches a name, then an optional (Type and an optional [Width]. A closing
			/// parenthesis is required only when a type was opened, and in the name a backslash
			/// lets the next character through, even ( or [. "Price(Decimal[10])" gives name Price,
			/// type Decimal and width 10.
			/// </summary>
			private const string ParsingExpressionStr =
				@"^(?<Name>(?(?<=\\).|[^\(\[])+)?(\(\s*(?<Type>[\w]*)\s*)?(\[\s*(?<Width>[\d]+)\s*\])?\s*(?(Type)\))";

			///<summary>Column name.</summary>
			public string Name { get; set; }

      private static readonly Regex ParsingExpression = new Regex(
				ParsingExpressionStr,
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

      /// <summary>
      /// Commas, parentheses and brackets in names are escaped because they separate columns and
      /// mark the type and width parts.
      /// </summary>
      private static readonly string[][] ColumnNameEscapeMap =
		  {
		    new[] {@"\", @"\\"},
		    new[] {@",", @"\,"},
		    new[] {@"(", @"\("},
		    new[] {@"[", @"\["}
		  };

		  ///<summary>Type of the column.</summary>
			public ColumnType Type { get; set; }

			///<summary>Fixed column width(in characters)</summary>
			///<remarks>Can be 0 if the width isn't fixed.</remarks>
			public int Width { get; set; }

			///<summary>Creates intance of <see cref="Column"/> from string representation of it.</summary>
			///<param name="str">String representation of the column.</param>
			///<returns>The new intance of <see cref="Column"/></returns>
			public static Column FromString(string str)
			{
				var result = new Column();
				var match = Column.ParsingExpression.Match(str);

				if (!match.Success)
				{
					return result;
				}

				var name = match.Groups["Name"].Value;

				result.Name = CsvConnectionString.Unescape(name, ColumnNameEscapeMap);

				var type = match.Groups["Type"].Value;

				if (!string.IsNullOrEmpty(type))
				{
					int typeId;

					// Type names match case-insensitively. Numeric text, which Enum.TryParse would
					// accept even when no member has that value, and unknown names both give
					// String.
					if (int.TryParse(type, out typeId) || !Enum.TryParse(type, true, out ColumnType columnTypeValue))
					{
            result.Type = ColumnType.String;
					}
					else
					{
            result.Type = columnTypeValue;
					}
				}

				var width = match.Groups["Width"].Value;
			  var intwidth = 0;
				if (!string.IsNullOrEmpty(width))
				{
					// Digits too large for int make TryParse set 0, the value that means no fixed
					// width.
					int.TryParse(width, out intwidth);
				}

			  result.Width = intwidth;

				return result;
			}

			///<summary>Converts current instance to string representation.</summary>
			///<returns>string representation of the instance.</returns>
			public override string ToString()
			{
				// The width sits inside the parentheses when a type is written and stands alone
				// otherwise, as in "Price(Decimal[10])" or "Code[5]", matching the parse pattern.
				// A String type and a zero width are omitted.
				var widthText = this.Width != 0 ? $"[{this.Width}]" : string.Empty;
				var typeText = this.Type != ColumnType.String ? $"({this.Type}{widthText})" 
				  : widthText;

				return $"{Escape(this.Name ?? string.Empty, ColumnNameEscapeMap)}{typeText}";
			}
		}

		///<summary>Determines type of column for CSV data</summary>
		public enum ColumnType
		{
			///<summary>String.</summary>
			String,
			///<summary>Boolean.</summary>
			Boolean,
			///<summary>DateTime.</summary>
			DateTime,
			///<summary>Integer.</summary>
			Integer,
			///<summary>Float.</summary>
			Float,
			///<summary>Decimal.</summary>
			Decimal,
			///<summary>Double.</summary>
			Double,
			///<summary>Long.</summary>
			Long
		}

		/// <summary>
		/// Lowercase keys that Parse compares against lowercased names and ToString writes as they
		/// are.
		/// </summary>
		static class Properties
		{
			public const string Path = "path";
			public const string Encoding = "encoding";
			public const string DataStartLine = "datastartline";
			public const string Columns = "columns";
			public const string ColumnsSeparator = "columnsseparator";
			public const string RowsSeparator = "rowsseparator";
			public const string Locale = "locale";
			public const string JoinRowsSeparators = "joinrowsseparators";
			public const string JoinColumnsSeparators = "joincolumnsseparators";
			public const string TextQualifier = "textqualifier";
			public const string HasHeaders = "hasheaders";
		}
	}
}
