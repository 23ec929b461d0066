/*
 * Turns the command-line arguments into a ConversionParameters object for the import tool.
 * GetKeyValue first splits the arguments into a key-to-value dictionary. ParseCommandLine then
 * requires the input, output and format keys, fills in defaults and overrides them with any
 * optional keys present. No arguments, a leading -h, a missing required key or any error while
 * parsing all give an object with only Help set, which the caller treats as a request to print
 * usage.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Imports
{
	/// <summary>
	/// Settings bag filled by ParseCommandLine; when Help is true every other field keeps its
	/// default value.
	/// </summary>
	internal class ConversionParameters
	{
		/// <summary>
		/// Cleared by -page:true, so this flag is the inverse of its key; Program uses it to choose
		/// the RDL conversion calls over the page ones.
		/// </summary>
		public bool AllowCpl;
		public bool Help;
		public bool FormulaAsText;
		public bool MergeSheets;
		/// <summary>
		/// Cleared by -useclassicchart:true, so it is also the inverse of its key.
		/// </summary>
		public bool UseNewChart;
		public bool UseBandedListMode;
		public bool UseTablixSmartConversion;
		public string InPath;
		public string OutPath;
		public string LogFile;
		public string OutFormat;
		public string ConnectionString;
		public string DataSource;
		/// <summary>
		/// Raw text of -TbConversionMode; later compared case-insensitively with "all" and "none",
		/// with anything else or null meaning smart conversion.
		/// </summary>
		public string TextBoxConversionMode;
	}

	internal class CommandLineParser
	{
		private const string HelpKey = "-h";
		private const string InKey = "-in";
		private const string OutKey = "-out";
		private const string LogKey = "-log";
		private const string FormatKey = "-format";
		private const string ConnectionKey = "-connection";
		private const string DataSourceKey = "-datasource";
		/// <summary>
		/// Keys are matched case-sensitively, because GetKeyValue's dictionary uses the default
		/// string comparer, so -TbConversionMode must be typed with that exact casing.
		/// </summary>
		private const string AllowFplKey = "-page";
		private const string FormulaAsTextKey = "-formulaastext";
		private const string MergeSheetsKey = "-mergesheets";
		private const string UseClassicChartKey = "-useclassicchart";
		private const string UseBandedListModeKey = "-usebandedlistmode";
		private const string TextBoxConversionMode = "-TbConversionMode";
		private const string UseTablixSmartConversion = "-useTablixSmartConversion";
		private const string KeySeparator = ":";

		public static ConversionParameters ParseCommandLine(string[] args)
		{
			// -h is recognised only as the first argument; anywhere else it becomes a key that
			// nothing reads.
			if (args.Length == 0 || args[0] == HelpKey)
				return new ConversionParameters { Help = true };

			try
			{
				var keyValue = GetKeyValue(args);

				if (keyValue.ContainsKey(InKey)
					&& keyValue.ContainsKey(OutKey)
					&& keyValue.ContainsKey(FormatKey))
				{
					// Defaults for absent optional keys: AllowCpl and UseNewChart start true, the
					// other switches false.
					ConversionParameters conversionParameters = new ConversionParameters
					{
						InPath = keyValue[InKey],
						OutPath = keyValue[OutKey],
						OutFormat = keyValue[FormatKey],
						AllowCpl = true,
						Help = false,
						FormulaAsText = false,
						MergeSheets = false,
						UseNewChart = true,
						UseBandedListMode = false,
					};

					string textBoxConversionMode;
					if (keyValue.TryGetValue(TextBoxConversionMode, out textBoxConversionMode))
					{
						conversionParameters.TextBoxConversionMode = textBoxConversionMode;
					}

					if (keyValue.ContainsKey(LogKey))
					{
						conversionParameters.LogFile = keyValue[LogKey];
					}

					if (keyValue.ContainsKey(ConnectionKey))
					{
						conversionParameters.ConnectionString = keyValue[ConnectionKey];
					}

					if (keyValue.ContainsKey(DataSourceKey))
					{
						conversionParameters.DataSource = keyValue[DataSourceKey];
					}

					if (keyValue.ContainsKey(AllowFplKey))
					{
						// bool.Parse accepts only true or false in any casing, so -page:yes throws
						// FormatException, which the catch below turns into help. A bare -page is
						// stored as "true" and so clears AllowCpl.
						conversionParameters.AllowCpl = !bool.Parse(keyValue[AllowFplKey]);
					}

					if (keyValue.ContainsKey(FormulaAsTextKey))
					{
						conversionParameters.FormulaAsText = bool.Parse(keyValue[FormulaAsTextKey]);
					}

					if (keyValue.ContainsKey(MergeSheetsKey))
					{
						conversionParameters.MergeSheets = bool.Parse(keyValue[MergeSheetsKey]);
					}

					if (keyValue.ContainsKey(UseClassicChartKey))
					{
						conversionParameters.UseNewChart = !bool.Parse(keyValue[UseClassicChartKey]);
					}

					if (keyValue.ContainsKey(UseBandedListModeKey))
					{
						conversionParameters.UseBandedListMode = bool.Parse(keyValue[UseBandedListModeKey]);
					}

					if (keyValue.ContainsKey(UseTablixSmartConversion))
					{
						conversionParameters.UseTablixSmartConversion = bool.Parse(keyValue[UseTablixSmartConversion]);
					}
					return conversionParameters;
				}
			}
			catch (Exception)
			{
				// Duplicate keys, which make Dictionary.Add throw, and bad booleans end up here.
				return new ConversionParameters { Help = true };
			}

			// Reached when -in, -out or -format is missing.
			return new ConversionParameters { Help = true };
		}

		/// <summary>
		/// Splits each argument at its first colon, so -in:C:\r\a.rpt gives key -in and value
		/// C:\r\a.rpt. An argument ending in a colon takes the next argument as its value, so
		/// "-out:" followed by "C:\out" gives -out mapped to C:\out. An argument with no colon is a
		/// switch stored as "true".
		/// </summary>
		private static IDictionary<string, string> GetKeyValue(string[] args)
		{
			var queue = new Queue<string>(args);
			var dict = new Dictionary<string, string>();

			while (queue.Count > 0)
			{
				var arg = queue.Dequeue().Trim();

				int indexOfSeparate = arg.IndexOf(KeySeparator);
				string value;

				if (indexOfSeparate == arg.Length - 1)
				{
					// A trailing "key:" with nothing after it is dropped, and parsing stops
					// without an error.
					if (queue.Count == 0)
						break;

					// The borrowed value is not trimmed, unlike the argument that holds the key.
					value = queue.Dequeue();
				}
				else
				{
					if (indexOfSeparate < 0 && !String.IsNullOrEmpty(arg))
					{
						dict.Add(arg, "true");
						continue;
					}

					value = arg.Remove(0, indexOfSeparate + 1);
				}

				dict.Add(arg.Substring(0, indexOfSeparate), value);
			}

			return dict;
		}
	}
}
