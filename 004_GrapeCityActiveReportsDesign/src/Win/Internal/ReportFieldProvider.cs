/*
 * Lists the field names exposed by a section report's data source. Database-style sources,
 * recognised by type name, are opened as a reader with optional credentials. Their query text may
 * be rewritten first, with <% %> placeholders replaced by parameter values. List sources are read
 * through their ListDataReader. Other components are handled by runtime type: a reader, a
 * DataTable, the DataSet table named by DataMember, or a DataView's table. No source, or an
 * unknown component, yields an empty list, and every path drops duplicate names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.SectionReportModel;
using System.IO;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	
	using DataSet = System.Data.DataSet;
	using Parameter = GrapeCity.ActiveReports.SectionReportModel.Parameter;

	internal static class ReportFieldProvider
	{
		private const string LicenseKey = "<license-key>";

		public static IList<string> GetFields(SectionReportProxy report, Credentials2? credentials)
		{
			var dataSource = report.DataSource;
			if (dataSource == null)
				return new List<string>();

			if (dataSource.GetTypeName() == nameof(DbDataSource) ||
				dataSource.GetTypeName() == nameof(OdbcDataSource) ||
				dataSource.GetTypeName() == nameof(OleDBDataSource) ||
				dataSource.GetTypeName() == nameof(SqlDBDataSource))
			{
				// OpenReader may return null, and GetReaderFields then returns an empty list.
				// Disposing the reader also closes its connection.
				using (var dataReader = OpenReader(report, credentials?.UserName, credentials?.Password))
					return GetReaderFields(dataReader);
			}
			else if (dataSource.GetTypeName() == nameof(ListDataSource))
			{
				return GetReaderFields(dataSource.ListDataReader);
			}
			else
			{
				switch (dataSource.Component)
				{
					case IDataReader dataReader:
						return GetReaderFields(dataReader);
					case DataTable dataTable:
						return GetTableColumns(dataTable);
					case DataSet dataSet:
						// When DataMember names no table in the set, the result is empty.
						return dataSet.Tables[report.DataMember] is DataTable table ? GetTableColumns(table) : new List<string>();
					case DataView dataView:
						return GetTableColumns(dataView.Table);
					default:
						return new List<string>();
				}
			}
		}

		private static IList<string> GetTableColumns(DataTable dataTable)
		{
			return dataTable.Columns.OfType<DataColumn>().Select(column => column.ColumnName).Distinct().ToList();
		}

		private static IDataReader OpenReader(SectionReportProxy report, string userid, string password)
		{            
			var ds = report.DataSource;
			// Returns null only when both the connection string and the SQL are empty.
			if (string.IsNullOrEmpty(ds.DbConnectionString) && string.IsNullOrEmpty(ds.DbSql))
				return null;
			IDbConnection con = ds.CreateConnection();
            if (con != null)
            {
                // The connection string comes from SetCredentials, which is given the resolved
                // user name and password, either of which may be null.
                con.ConnectionString = ds.SetCredentials(userid, password);
                // EXCEL connections get the class's key appended as a key setting unless the
                // string already contains key.
                if (ds.DbProviderName == "EXCEL")
                    if (!con.ConnectionString.Contains("key"))
                        con.ConnectionString += $";key={LicenseKey}";
                // If the connection type exposes a ResourceLocator property, it receives a
                // function that resolves names as data files through the report's resource
                // locator.
                var m_rlp = con.GetType().GetProperty("ResourceLocator");
                if (m_rlp != null)
                {
                    Func<string, Stream> rlm = (x => report.ResourceLocator.GetResource(new ResourceInfo(x, ResourceType.DataFile)).Value);
                    m_rlp.SetValue(con, rlm);
                }
                con.Open();
            }

            var cmd = ds.CommandText;

		    // When any parameter was created from the query, the command text is rebuilt from
		    // DbSql with placeholders substituted. Otherwise CommandText is used as is.
		    if (report.Parameters.Any(p => p.QueryCreated))
		        cmd = ProcessQueryString(ds.DbSql, report.Parameters, report.Culture);

			if (con == null)
				return null;
			var command = con.CreateCommand();
			{
				command.CommandText = cmd;
			}

			// CloseConnection ties the connection's lifetime to the reader.
			return command.ExecuteReader(CommandBehavior.CloseConnection);
		}

		/// <summary>
		/// Replaces each &lt;%key|rest%&gt; with the parameter value for key. The text after '|' is
		/// ignored. E.g. "WHERE Id = &lt;%Id|Enter id%&gt;" with Id valued "5" gives "WHERE Id =
		/// 5". A placeholder whose key has no parameter becomes empty text. An unclosed "&lt;%" or
		/// a '|' right after "&lt;%" throws.
		/// </summary>
		internal static string ProcessQueryString(string sql, IList<ParameterAdapter> parameters, System.Globalization.CultureInfo culture)
		{
			// Duplicate parameter keys make ToDictionary throw.
			Dictionary<string, ParameterAdapter> values = parameters.ToDictionary(p => p.Key, p => p);

			int pos = 0;
			int strLength = sql.Length;

			System.Text.StringBuilder result = new System.Text.StringBuilder();
			string query = sql;

			while (pos != -1)
			{
				pos = query.IndexOf("<%");
				if (pos == -1)
					break;

				// Copies the text before the placeholder and continues with the text after "<%".
				result.Append(query.Substring(0, pos));
				query = query.Substring(pos + 2);

				int epos = query.IndexOf("%>");
				if (epos == -1)
					throw new Exception("Invalid query parameters");

				string param_key = query.Substring(0, epos);
				query = query.Substring(epos + 2);

				string key = null;
				int kpos = param_key.IndexOf('|');
				if (kpos == 0)
					throw new Exception("Invalid query parameters");
				else if (kpos == -1)
					kpos = param_key.Length;

				key = param_key.Substring(0, kpos);

				values.TryGetValue(key, out ParameterAdapter param_info);
				if (param_info != null)
				{
				    // Uses the current value, then the default, then an empty string.
				    string value = param_info.Value ?? param_info.DefaultValue ?? string.Empty;
                    if (param_info.Type == Parameter.DataType.Boolean && string.IsNullOrEmpty(value))
				        value = "false";
				    if (param_info.Type == Parameter.DataType.Date && !string.IsNullOrEmpty(value))
				    {
				        try
				        {
				            // Dates are parsed with the given culture, or the current one, and
				            // rewritten as yyyy-MM-dd HH:mm:ss. Text that does not parse stays
				            // unchanged.
				            value = DateTime.Parse(value, culture ?? System.Globalization.CultureInfo.CurrentCulture).ToString("yyyy-MM-dd HH:mm:ss");
				        }
				        catch
				        {
				            //leave the current value	
				        }
				    }
				    result.Append(value);
				}
			}

			// Appends whatever follows the last placeholder.
			result.Append(query);
			return result.ToString();
		}

		/// <summary>
		/// Uses the schema table's ColumnName column only when it has at least one row per field.
		/// Otherwise names are Field0, Field1 and so on, e.g. three fields give Field0, Field1,
		/// Field2. Repeated names keep the first occurrence.
		/// </summary>
		private static List<string> GetReaderFields(IDataReader dataReader)
		{
			List<string> fields = new List<string>();
			if (dataReader == null)
				return fields;
			var fieldCount = dataReader.FieldCount;
			int i;
			DataTable schemaInfo = dataReader.GetSchemaTable();
			var colIndex = -1;
			if (schemaInfo != null && schemaInfo.Rows.Count >= fieldCount)
			{
				colIndex = schemaInfo.Columns.IndexOf("ColumnName");
			}

			for (i = 0; i < fieldCount; ++i)
			{
				if (schemaInfo != null && colIndex != -1)
				{
					var fieldName = schemaInfo.Rows[i][colIndex].ToString();
					if (fields.IndexOf(fieldName) == -1)
						fields.Add(fieldName);
				}
				else
				{
					var columnName = "Field" + i.ToString();
					if (fields.IndexOf(columnName) == -1)
						fields.Add(columnName);
				}
			}

			return fields;
		}
	}
}
