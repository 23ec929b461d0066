/*
 * Connects a host and a query definition to the visual query designer. It builds one view model on
 * first use from the stored query text, converting that text into the host's SQL dialect when the
 * host supplies a parameters converter. The save, clear, cancel, preview and validate requests all
 * work on that same model. Saving writes the model's SQL and parameters back to the definition and
 * raises a close request. GetSchema flattens the host schema into anonymous objects with
 * camel-cased names for the designer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.DataProviders;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Resources;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
	internal sealed class QueryDesignerController : IQueryService
	{
		/// <summary>
		/// Row cap for previews, used both as the TOP value of the preview query and as the limit
		/// passed to the host.
		/// </summary>
		internal const int PreviewLimit = 10;

		private readonly IQueryDesignerHost host;

		private readonly QueryDefinition queryInfo;

		/// <summary>
		/// Invoked on every use, so CreateViewModel and GetSchema each read the host's schema at
		/// the time of the call.
		/// </summary>
		private readonly Func<DataSchema> schemaProvider;

		private readonly SqlDialect dialect;

		private readonly IParametersConverter parametersConverter;

		/// <summary>
		/// Set on the first GetViewModel call and reused afterwards, so edits, clears and saves all
		/// act on one instance.
		/// </summary>
		private QueryDesignerViewModel viewModel;

		public event Action<DialogResult> CloseDialogRequested;

		public QueryDesignerController(IQueryDesignerHost host, QueryDefinition queryInfo)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}

			if (queryInfo == null)
			{
				throw new ArgumentNullException("queryInfo");
			}

			this.host = host;
			this.queryInfo = queryInfo;
			schemaProvider = () => host.Schema;
			var internalHost = host as IQueryDesignerHostInternal;
			// Hosts without the internal interface get MsSql and no converter, so query text then
			// passes through unconverted in both directions.
			dialect = internalHost != null ? internalHost.Dialect : SqlDialect.MsSql;
			parametersConverter = internalHost != null ? internalHost.ParametersConverter : null;
		}

		public int SaveQuery()
		{
			var model = GetViewModel();
			if (model.IsValid)
			{
				// The duplicate-name check runs only when the model reports itself valid.
				model.CheckDublicateNames();
			}

			queryInfo.Parameters = model.RawParameters;
			// Reverses the ConvertToSqlDialect step done in CreateViewModel, so the stored text
			// keeps the host's parameter form.
			queryInfo.Query = parametersConverter == null ? model.Sql : parametersConverter.ConvertFromSqlDialect(model.Sql, model.RawParameters, dialect);
			RaiseCloseDialogRequested(DialogResult.OK);
			return 0;
		}

		public QueryDesignerViewModel Cancel()
		{
			// Clears the shared model, so a later GetViewModel returns the emptied model instead
			// of re-reading queryInfo.
			var result = Clear();
			RaiseCloseDialogRequested(DialogResult.Cancel);
			return result;
		}

		public QueryDesignerViewModel Clear()
		{
			var model = GetViewModel();
			model.Sql = "";
			return model;
		}

		public DataTable Execute()
		{
			var model = GetViewModel();
			if (model.IsValid)
			{
				model.CheckDublicateNames();
			}

			// TOP is set on the result of Copy rather than on model.Model itself.
			var query = model.Model.Copy();
			query.HasTop = true;
			query.Top = PreviewLimit;
			var sql = query.Format(dialect);
			var result = host.ExecuteQuery(sql, GetDataParameters(model), PreviewLimit);
			return new DataTable(result.Columns,
				from row in result.Rows.Select(row => new { row, vals = row.Values.Select(FormatValue) })
				select new DataRow(row.vals.ToArray()));
		}

		public string Validate()
		{
			var model = GetViewModel();
			var qryText = model.Sql;
			// Sends the designer's SQL as-is, without the converter used by SaveQuery.
			return host.ValidateQuery(qryText, GetDataParameters(model));
		}

		public QueryDesignerViewModel GetViewModel()
		{
			// If CreateViewModel throws, viewModel stays null and the next call tries again.
			return viewModel ?? (viewModel = CreateViewModel());
		}

		private QueryDesignerViewModel CreateViewModel()
		{
			var schema = schemaProvider();
			// A null schema or one with no tables stops model creation with an error.
			if (schema == null || schema.Tables.Count == 0)
			{
				throw new Exception(VQDResources.DataSchemaIsEmptyError);
			}

			return new QueryDesignerViewModel(SelectQuery.Parse(parametersConverter == null ? queryInfo.Query : parametersConverter.ConvertToSqlDialect(queryInfo.Query, dialect), dialect), schema, queryInfo.Parameters, dialect);
		}

		private void RaiseCloseDialogRequested(DialogResult result)
		{
			// Copying to a local keeps a handler removed after the null check from causing a null
			// call.
			var eventHandler = CloseDialogRequested;
			if (eventHandler != null)
			{
				eventHandler(result);
			}
		}

		private static IDataParameter[] GetDataParameters(QueryDesignerViewModel model)
		{
			// Each raw parameter takes its value from the first designer parameter with an
			// ordinally equal name; no match yields a null value.
			return model.RawParameters.Select(x => new DataParameter(x.Name, ConvertParameterValue(model.Parameters.FirstOrDefault(p => string.Equals(p.Name, x.Name, StringComparison.Ordinal))))).Cast<IDataParameter>().ToArray();
		}

		private static object ConvertParameterValue(QueryParameterItem parameterInfo)
		{
			if (parameterInfo == null || parameterInfo.Value == null)
			{
				return null;
			}

			try
			{
				// For example, the value "42" with DataType Int32 becomes 42; if conversion
				// throws, the original value is passed through.
				return Convert.ChangeType(parameterInfo.Value, parameterInfo.DataType, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return parameterInfo.Value;
			}
		}

		private static object FormatValue(object value)
		{
			if (value == null)
			{
				return null;
			}

			// DBNull shows as the null marker and arrays such as byte[] as the binary marker.
			// Other objects show their type name, e.g. a Guid shows "Guid". Primitives and strings
			// are formatted in the current culture.
			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Empty:
					return VQDResources.PreviewEmpty;
				case TypeCode.DBNull:
					return VQDResources.PreviewNull;
				case TypeCode.Object:
					if (value is Array)
					{
						return VQDResources.PreviewBinary;
					}

					return value.GetType().Name;
				default:
					return Convert.ToString(value, CultureInfo.CurrentCulture);
			}
		}

		public object GetSchema()
		{
			var schema = schemaProvider();
			if (schema == null)
			{
				return new { tables = new object[0] };
			}

			// Grouping by source table turns each table's foreign-key lookup into one dictionary
			// probe; tables without keys get an empty sequence.
			var fkBySource = schema.ForeignKeys.GroupBy(fk => fk.Source).ToDictionary(x => x.Key, x => x.AsEnumerable());
			IEnumerable<ForeignKey> lookupFk(Table table)
			{
				fkBySource.TryGetValue(table, out var fks);
				return fks ?? Enumerable.Empty<ForeignKey>();
			}
			// Tables sort by schema, then table type, then name. Columns sort primary keys first,
			// then by name. A column that is both a primary key and a foreign-key source is
			// reported as primaryKey.
			return new
			{
				tables = schema.Tables.OrderBy(t => t.Name.Schema).ThenBy(t => t.TableType).ThenBy(t => t.Name.Name)
					.Select(t => new
					{
						name = new { schema = t.Name.Schema, table = t.Name.Name },
						type = ToCamelCase(t.TableType.ToString()),
						columns = t.Columns.OrderBy(c => c.IsPrimaryKey ? 0 : 1).ThenBy(c => c.Name).Select(c => new
						{
							name = c.Name,
							type = ToCamelCase(GetColumnType(c.DataType).ToString()),
							constraints = ToCamelCase((c.IsPrimaryKey ? ColumnContraint.PrimaryKey : lookupFk(t).Any(fk => fk.SourceColumns.Any(sc => sc.Name == c.Name)) ? ColumnContraint.ForeignKey : ColumnContraint.None).ToString())
						}).ToArray(),
						foreignKeys = lookupFk(t).Select(fk => new
						{
							sourceColumns = fk.SourceColumns.Select(sc => sc.Name).ToArray(),
							targetName = new { schema = fk.Destination.Name.Schema, table = fk.Destination.Name.Name },
							targetColumns = fk.DestinationColumns.Select(dc => dc.Name).ToArray(),
						}).ToArray(),
					}).ToArray()
			};
		}

		private static string ToCamelCase(string value)
		{
			// Only the first character is lowered, e.g. "PrimaryKey" becomes "primaryKey"; empty
			// strings and strings already starting lowercase are returned unchanged.
			if (string.IsNullOrEmpty(value) || !char.IsUpper(value[0]))
			{
				return value;
			}

			var chars = value.ToCharArray();
			var result = new System.Text.StringBuilder(chars.Length);
			result.Append(char.ToLowerInvariant(chars[0]));
			foreach (var ch in chars.Skip(1))
			{
				result.Append(ch);
			}

			return result.ToString();
		}

		private static ColumnType GetColumnType(Type type)
		{
			// For example, decimal maps to Float and DateTime to Date; Guid, byte[] and a null
			// type fall to Blob.
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean:
					return ColumnType.Boolean;
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
					return ColumnType.Integer;
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return ColumnType.Float;
				case TypeCode.Char:
				case TypeCode.String:
					return ColumnType.String;
				case TypeCode.DateTime:
					return ColumnType.Date;
				default:
					return ColumnType.Blob;
			}
		}

		/// <summary>
		/// Member names are emitted camel-cased by GetSchema, so renaming one changes the strings
		/// the designer receives.
		/// </summary>
		private enum ColumnType
		{
			Boolean,
			Integer,
			Float,
			String,
			Date,
			Blob,
		}

		/// <summary>
		/// Names become camel-cased constraint strings in GetSchema output.
		/// </summary>
		private enum ColumnContraint
		{
			None,
			PrimaryKey,
			ForeignKey,
		}
	}
}
