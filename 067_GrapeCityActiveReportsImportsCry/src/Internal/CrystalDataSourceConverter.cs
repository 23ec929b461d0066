namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
	using CrystalDecisions.CrystalReports.Engine;
	using CrystalDecisions.Shared;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;

	/// <summary>
	/// Converts the crystal report tables into a data source query and a field name map.
	/// </summary>
	internal static class CrystalDataSourceConverter
	{
		/// <summary>
		/// Creates an <see cref="DataSourceInfo"/> object that contains the query and the field name map.
		/// </summary>
		public static DataSourceInfo Convert(string xmlFilePath, ConnectionInfo connectionInfo, IList<Table> crystalTables, TableLinks crystalTableLinks)
		{
			var crystalPageReport = new DataSourceInfo();
			// A missing file yields an empty map and a null query; the server-name query below is
			// never built in that case.
			if (!System.IO.File.Exists(xmlFilePath))
				return crystalPageReport;

			// Prohibiting DTDs makes a file with a DOCTYPE throw on load instead of being
			// processed.
			var xmlReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
			using (XmlReader xmlReader = XmlReader.Create(xmlFilePath, xmlReaderSettings))
			{
				var xmldoc = new XmlDocument();
				xmldoc.Load(xmlReader);
				var hSet = new HashSet<string>();
				foreach (var crystalTable in crystalTables)
				{
					// Each table name maps to itself; a repeated table name throws on this Add.
					crystalPageReport.FieldMap.Add(crystalTable.Name, crystalTable.Name);
					foreach (DatabaseFieldDefinition crystalField in crystalTable.Fields)
					{
						var tableFieldName = $"{crystalField.TableName}_{crystalField.Name}";
						var resultFieldName = crystalField.Name;
						// A field found as an attribute of the table's element gets the "@"
						// prefix, so a field Name stored as an attribute maps from "Orders_Name"
						// to "@Name".
						if (xmldoc.IfFieldNameExists(crystalField.TableName, crystalField.Name))
						{
							resultFieldName = "@" + resultFieldName;
						}
						// The set holds the mapped names, so when two tables share a field only
						// the first table's key is added and the second table's field has no map
						// entry.
						if (!hSet.Contains(resultFieldName)) //maybe two tables have the same field
						{
							hSet.Add(resultFieldName);
							crystalPageReport.FieldMap.Add(tableFieldName, resultFieldName);
						}
					}
				}
			}
			crystalPageReport.Query = connectionInfo.ServerName;
			if (crystalTables != null && crystalTables.Count == 1)
			{
				crystalPageReport.Query += "/" + crystalTables[0].Name;
			}
			else
			{
				// With several tables the query path lists the source tables of the links in link
				// order, followed by the destination table of the last link.
				var lastLink = crystalTableLinks.Cast<TableLink>().LastOrDefault();
				crystalPageReport.Query += "/" + string.Join("/", crystalTableLinks.Cast<TableLink>().Select(x => x.SourceTable.Name)
					.Concat(lastLink != null ? new[] { lastLink.DestinationTable.Name } : new string[0]));
			}

			return crystalPageReport;
		}

		/// <summary>
		/// check the document have the filed name
		/// </summary>
		/// <param name="xmldoc">the xml document</param>
		/// <param name="tableName">the table name</param>
		/// <param name="fieldName">the field name</param>
		/// <returns>Returns bool as result</returns>
		private static bool IfFieldNameExists(this XmlDocument xmldoc, string tableName, string fieldName)
		{
			var result = false;
			try
			{
				// Table or field names that are not valid in an XPath make SelectNodes throw; the
				// catch below then reports false.
				var nodes = xmldoc?.SelectNodes($"//{tableName}[@{fieldName}]");
				result = nodes != null && nodes.Count > 0;
			}catch{
				System.Diagnostics.Trace.TraceError("Xml data source file loaded failed.");
			}
			return result;
		}
	}
}
