/*
 * Converts between query text and the settings for reading a spreadsheet source. Parse expects the
 * keyword From, a SourceType name, a double-quoted source and then optional flag keywords, and
 * ToString writes the same shape back. The constructor builds the keyword set for the shared
 * parser, so Parse relies on an instance made through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.DataProviders.Excel.I;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel
{
	[Obsolete("Will be made internal. Must not be used.")]
	public class ExcelQueryString
	{
		/// <summary>
		/// Built once per instance from the option keywords plus every SourceType name, compared
		/// ignoring case.
		/// </summary>
		private readonly StringKeyParser _parser;
		private const string FirstRowIsHeaderKey = "FirstRowIsHeader";
		private const string SkipHiddenColumnsKey = "SkipHiddenColumns";
		private const string SkipHiddenRowsKey = "SkipHiddenRows";
		private const string SkipEmptyRowsKey = "SkipEmptyRows";
		private const string FromKey = "From";

		public SourceType SourceType { get; set; }

		public bool FirstRowIsHeader { get; set; }

		public bool SkipEmptyRows { get; set; }

		public bool SkipHiddenRows { get; set; }

		public bool SkipHiddenColumns { get; set; }

		public string Source { get; set; }

		public ExcelQueryString()
		{
			var keys = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
			{
				FirstRowIsHeaderKey, SkipHiddenColumnsKey, SkipHiddenRowsKey, SkipEmptyRowsKey, FromKey
			};
			foreach (var sourceType in Enum.GetValues(typeof(SourceType)))
				keys.Add(sourceType.ToString());

			_parser = new StringKeyParser(keys);
		}

		public static ExcelQueryString FromString(string query)
		{
			var instance = new ExcelQueryString();
			instance.Parse(query);

			return instance;
		}

		public void Parse(string query)
		{
			// Null or blank input leaves every property as it was instead of throwing.
			if (string.IsNullOrWhiteSpace(query))
				return;

			var splitedInput = _parser.Parse(query);
			// A query needs at least From, a type and a source. Fewer tokens, or another first
			// word, is a format error.
			if (splitedInput.Count < 3 || string.Equals(splitedInput[0], FromKey, StringComparison.InvariantCultureIgnoreCase) == false)
				throw ExcelDataProviderException.WrongDataProviderQueryFormat(query);

			if (Enum.TryParse<SourceType>(splitedInput[1], true, out var sourceType) == false)
				throw ExcelDataProviderException.WrongQueryParameter(splitedInput[1]);

			// The source must be quoted at both ends. A lone quote token passes this check and
			// yields an empty Source.
			if (splitedInput[2].StartsWith("\"") == false || splitedInput[2].EndsWith("\"") == false)
				throw ExcelDataProviderException.WrongQueryParameter(splitedInput[2]);

			SourceType = sourceType;
			// Trim strips every leading and trailing quote, so ""a"" becomes a.
			Source = splitedInput[2].Trim('"');
			// Flags are only ever set to true, so repeated keywords are harmless and a later Parse
			// cannot clear earlier flags. An unknown trailing token throws.
			foreach (var input in splitedInput.Skip(3))
			{
				bool parsed = string.Equals(FirstRowIsHeaderKey, input, StringComparison.InvariantCultureIgnoreCase);
				if (parsed)
				{
					FirstRowIsHeader = true;
					continue;
				}

				parsed = string.Equals(SkipHiddenColumnsKey, input, StringComparison.InvariantCultureIgnoreCase);
				if (parsed)
				{
					SkipHiddenColumns = true;
					continue;
				}

				parsed = string.Equals(SkipHiddenRowsKey, input, StringComparison.InvariantCultureIgnoreCase);
				if (parsed)
				{
					SkipHiddenRows = true;
					continue;
				}

				parsed = string.Equals(SkipEmptyRowsKey, input, StringComparison.InvariantCultureIgnoreCase);
				if (parsed)
				{
					SkipEmptyRows = true;
					continue;
				}

				throw ExcelDataProviderException.WrongQueryParameter(input);
			}
		}

		public override string ToString()
		{
			// A null or empty Source gives an empty string, whatever the other settings are.
			if (string.IsNullOrEmpty(Source))
				return string.Empty;

			// Unset flags become null and are dropped. For a source Book1.xlsx with only
			// FirstRowIsHeader set, the result is From, the type name, "Book1.xlsx" and
			// FirstRowIsHeader, joined by spaces.
			return string.Join(" ", new[]
			{
				FromKey,
				SourceType.ToString(),
				$@"""{Source}""",
				FirstRowIsHeader ? FirstRowIsHeaderKey : null,
				SkipHiddenColumns ? SkipHiddenColumnsKey : null,
				SkipHiddenRows ? SkipHiddenRowsKey : null,
				SkipEmptyRows ? SkipEmptyRowsKey : null,
			}.Where(x => x != null));
		}
	}
}
