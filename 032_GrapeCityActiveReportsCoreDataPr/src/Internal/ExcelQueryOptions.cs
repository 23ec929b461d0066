/*
 * Parses query text of the form From <SourceType> "<source>" followed by optional flag words, and
 * writes it back. The constructor builds a tokenizer whose keys are the flag words plus every
 * SourceType name, so a quoted name holding spaces comes back as one token. Parse checks the first
 * three tokens and then turns on one flag per extra token, throwing on anything it does not know.
 * ToString writes the same form with flags in a fixed order, so parsed options print back in a
 * form Parse accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel.Internal
{
	internal class ExcelQueryOptions
	{
		private const string FirstRowIsHeaderKey = "FirstRowIsHeader";
		private const string SkipHiddenColumnsKey = "SkipHiddenColumns";
		private const string SkipHiddenRowsKey = "SkipHiddenRows";
		private const string SkipEmptyRowsKey = "SkipEmptyRows";
		private const string FromKey = "From";

		private readonly QueryTokenizer _parser;

		public SourceType SourceType { get; set; } = SourceType.Sheet;

		public bool FirstRowIsHeader { get; set; }
		public bool SkipEmptyRows { get; set; }
		public bool SkipHiddenRows { get; set; }
		public bool SkipHiddenColumns { get; set; }

		public string Source { get; set; }

		public ExcelQueryOptions()
		{
			// The set ignores case, so the tokenizer splits on keys such as "from" or "SHEET" in
			// any casing.
			var workingKeyWords =
				new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
				{
					FromKey,
					FirstRowIsHeaderKey,
					SkipHiddenColumnsKey,
					SkipHiddenRowsKey,
					SkipEmptyRowsKey
				};

			// Each SourceType name becomes a key, so the word after From is always its own token.
			foreach (var key in Enum.GetValues(typeof(SourceType)))
			{
				workingKeyWords.Add(key.ToString());
			}

			_parser = new QueryTokenizer(workingKeyWords);
		}

		public static ExcelQueryOptions FromString(string query)
		{
			var source = new ExcelQueryOptions();

			source.Parse(query);

			return source;
		}

		public void Parse(string query)
		{
			// Null or blank text returns without changes, leaving the defaults: Sheet, no Source
			// and all flags off.
			if (string.IsNullOrWhiteSpace(query))
				return;

			var splittedQuery = _parser.Parse(query);

			// For From Table "My Data" SkipEmptyRows, the tokens are From, Table, "My Data" and
			// SkipEmptyRows, which passes this check.
			if (splittedQuery.Count < 3
			    || !string.Equals(splittedQuery[0], FromKey, StringComparison.InvariantCultureIgnoreCase)
			   )
			{
				throw ExcelDataProviderException.InvalidExcelQuery(query);
			}

			if (!Enum.TryParse(splittedQuery[1], true, out SourceType sourceType))
			{
				throw ExcelDataProviderException.QueryParameterIsNotSupported(splittedQuery[1]);
			}

			// The source must be quoted, and Trim then strips every leading and trailing quote
			// character.
			if (!splittedQuery[2].StartsWith("\"") || !splittedQuery[2].EndsWith("\""))
			{
				throw ExcelDataProviderException.QueryParameterIsNotSupported(splittedQuery[2]);
			}

			SourceType = sourceType;

			Source = splittedQuery[2].Trim('"');

			// Extra tokens may come in any order, and a repeated flag only sets it again.
			foreach (var param in splittedQuery.Skip(3))
			{
				if (string.Equals(FirstRowIsHeaderKey, param, StringComparison.InvariantCultureIgnoreCase))
					FirstRowIsHeader = true;
				else if (string.Equals(SkipHiddenColumnsKey, param, StringComparison.InvariantCultureIgnoreCase))
					SkipHiddenColumns = true;
				else if (string.Equals(SkipHiddenRowsKey, param, StringComparison.InvariantCultureIgnoreCase))
					SkipHiddenRows = true;
				else if (string.Equals(SkipEmptyRowsKey, param, StringComparison.InvariantCultureIgnoreCase))
					SkipEmptyRows = true;
				else
					throw ExcelDataProviderException.QueryParameterIsNotSupported(param);
			}
		}

		public override string ToString()
		{
			// Options without a Source print as an empty string, the same text Parse accepts as no
			// query.
			if (string.IsNullOrEmpty(Source))
				return string.Empty;

			return string.Join(
				" ",
				new[]
				{
					FromKey,
					SourceType.ToString(),
					$"\"{Source}\"",
					FirstRowIsHeader ? FirstRowIsHeaderKey : null,
					SkipHiddenColumns ? SkipHiddenColumnsKey : null,
					SkipHiddenRows ? SkipHiddenRowsKey : null,
					SkipEmptyRows ? SkipEmptyRowsKey : null
				}.Where(x => x != null)
			);
		}
	}
}
