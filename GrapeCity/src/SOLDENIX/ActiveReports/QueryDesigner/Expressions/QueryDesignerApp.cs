/*
 * Coordinates a query-editing dialog. It lazily builds one editor model from the host's schema and
 * the stored query text. Save, cancel, clear, preview execution and validation then all work on
 * that same cached model. When the host also implements the internal host interface, its dialect
 * and parameter converter are used: stored SQL is converted into the dialect on load and back on
 * save. GetSchema flattens the schema into anonymous objects whose type and constraint names start
 * in lower case.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.DataProviders;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Resources;

#endregion

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	/// <summary>Controller of the Query Designer dialog.</summary>
	internal sealed class QueryDesignerApp : IQueryDialog
	{
		#region Fields

		private readonly IQueryDesignerHost _host;
		private readonly QueryDefinition _queryInfo;
		private readonly Func<DataSchema> _getSchema;
		private readonly SqlDialect _dialect;
		private readonly IParametersConverter _parametersConverter;
		/// <summary>
		/// Null until the first GetViewModel call, then reused for the dialog's lifetime by every
		/// operation.
		/// </summary>
		private QueryEditorModel _viewModel;

		#endregion

		#region Constructors and Destructor

		public QueryDesignerApp(IQueryDesignerHost host, QueryDefinition queryInfo)
		{
			if(host == null)
			{
				throw new ArgumentNullException("host");
			}
			if(queryInfo == null)
			{
				throw new ArgumentNullException("queryInfo");
			}

			_host = host;
			_queryInfo = queryInfo;
			// The schema is read through the host on each call, so it reflects whatever the host
			// holds at that moment.
			_getSchema = () => _host.Schema;

			var dialectHost = _host as IQueryDesignerHostInternal;
			// Without the internal interface the dialect defaults to MsSql and there is no
			// converter, so query text passes through unchanged in both directions.
			_dialect = dialectHost != null ? dialectHost.Dialect : SqlDialect.MsSql;
			_parametersConverter = dialectHost != null ? dialectHost.ParametersConverter : null;
		}

		#endregion

		/// <summary>
		/// Used both as the TOP value in the preview SQL and as the row cap passed to the host.
		/// </summary>
		internal const int PreviewLimit = 10;

		#region Public and Protected Methods and Operators

		public event Action<DialogResult> CloseDialogRequested;

		public int SaveQuery()
		{
			var vm = GetViewModel();
			// Duplicate names are only checked when the model reports itself valid; saving
			// continues either way.
			if(vm.IsValid)
			{
				vm.CheckDublicateNames();
			}

			_queryInfo.Parameters = vm.RawParameters;
			// Reverses the conversion done in CreateViewModel, so the definition stores SQL in the
			// host's own parameter form.
			_queryInfo.Query = _parametersConverter == null
				? vm.Sql
				: _parametersConverter.ConvertFromSqlDialect(vm.Sql, vm.RawParameters, _dialect);
			CloseDialog(DialogResult.OK);

			return 0;
		}

		public QueryEditorModel Cancel()
		{
			// Clearing the cached model means a later GetViewModel returns empty SQL rather than
			// reloading the stored query.
			var vm = Clear();
			CloseDialog(DialogResult.Cancel);
			return vm;
		}

		public QueryEditorModel Clear()
		{
			var vm = GetViewModel();
			vm.Sql = "";
			return vm;
		}

		public DataTable Execute()
		{
			var vm = GetViewModel();
			if(vm.IsValid)
			{
				vm.CheckDublicateNames();
			}

			// Works on a copy so that forcing TOP does not change the query being edited.
			var query = vm.Model.Copy();
			query.HasTop = true;
			query.Top = PreviewLimit;
			var sqlQuery = query.Format(_dialect);
			var result = _host.ExecuteQuery(sqlQuery, GetDataParameters(vm), PreviewLimit);
#pragma warning disable CA1305 // Specify IFormatProvider
			// Each cell is replaced by a display value from ConvertValueForPreview.
			return new DataTable(
				result.Columns,
				(from row in result.Rows
				 let vals = row.Values.Select(x => ConvertValueForPreview(x))
				 select new DataRow(vals.ToArray())
			));
#pragma warning restore CA1305 // Specify IFormatProvider
		}

		public string Validate()
		{
			var vm = GetViewModel();
			// Sends the editor's SQL as is, without the converter used by SaveQuery.
			return _host.ValidateQuery(vm.Sql, GetDataParameters(vm));
		}

		/// <summary>
		/// If CreateViewModel throws, the field stays null and the next call tries again.
		/// </summary>
		public QueryEditorModel GetViewModel() => _viewModel ?? (_viewModel = CreateViewModel());

		public object GetSchema()
		{
			var schema = _getSchema();
			if(schema == null)
			{
				// An empty tables array lets callers read tables without a null check.
				return new { tables = new object[0] };
			}

			// Groups foreign keys by source table once; lookupFk yields an empty sequence for
			// tables with none.
			var fkBySource = schema.ForeignKeys.GroupBy(x => x.Source).ToDictionary(x => x.Key, x => x.AsEnumerable());
			Func<Table, IEnumerable<ForeignKey>> lookupFk = table =>
			{
				IEnumerable<ForeignKey> foreignKeys;
				fkBySource.TryGetValue(table, out foreignKeys);
				return foreignKeys ?? Enumerable.Empty<ForeignKey>();
			};

			// Tables are sorted by schema, table type, then name, with primary-key columns first.
			// A column that is both primary and foreign key reports only primaryKey.
			return new
			{
				tables = schema.Tables
					.OrderBy(t => t.Name.Schema)
					.ThenBy(t => t.TableType)
					.ThenBy(t => t.Name.Name)
					.Select(t => new
					{
						name = new { schema = t.Name.Schema, name = t.Name.Name },
						type = ToCamelCase(t.TableType.ToString()),
						columns = t.Columns
							.OrderBy(c => c.IsPrimaryKey ? 0 : 1)
							.ThenBy(c => c.Name)
							.Select(c => new
							{
								name = c.Name,
								type = ToCamelCase(MapType(c.DataType).ToString()),
								constraint = ToCamelCase((c.IsPrimaryKey
									? ColumnContraint.PrimaryKey
									: lookupFk(t).Any(fk => fk.SourceColumns.Any(x => x.Name == c.Name))
										? ColumnContraint.ForeignKey
										: ColumnContraint.None).ToString())
							}).ToArray(),
						foreignKeys = lookupFk(t).Select(fk => new
						{
							columns = fk.SourceColumns.Select(c => c.Name).ToArray(),
							table = new { schema = fk.Destination.Name.Schema, name = fk.Destination.Name.Name },
							refColumns = fk.DestinationColumns.Select(c => c.Name).ToArray()
						}).ToArray()
					}).ToArray()
			};
		}

		#endregion

		#region Methods

		private QueryEditorModel CreateViewModel()
		{
			var schema = _getSchema();
			// Unlike GetSchema, a missing or table-less schema is an error here.
			if(schema == null || schema.Tables.Count == 0)
			{
				throw new Exception(VQDResources.DataSchemaIsEmptyError);
			}
			var query = _parametersConverter == null
				? _queryInfo.Query
				: _parametersConverter.ConvertToSqlDialect(_queryInfo.Query, _dialect);
			return new QueryEditorModel(SelectQuery.Parse(query, _dialect), schema, _queryInfo.Parameters, _dialect);
		}

		private void CloseDialog(DialogResult result)
		{
			// With no subscriber, nothing closes.
			if(CloseDialogRequested != null)
			{
				CloseDialogRequested(result);
			}
		}

		/// <summary>
		/// Each raw parameter takes the value of the first editor parameter whose name matches
		/// exactly. With no match, its value is null.
		/// </summary>
		private static IDataParameter[] GetDataParameters(QueryEditorModel vm) =>
			vm.RawParameters.Select(x => new DataParameter(x.Name, ConvertParameterValue(vm.Parameters.FirstOrDefault(p => string.Equals(p.Name, x.Name, StringComparison.Ordinal))))).Cast<IDataParameter>().ToArray();

		private static object ConvertParameterValue(QueryParameter2 parameter)
		{
			if(parameter?.Value == null)
			{
				return null;
			}
			try
			{
				// If conversion fails, the raw value is sent instead of aborting the query.
				return Convert.ChangeType(parameter.Value, parameter.DataType, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch(Exception)
			{
				return parameter.Value;
			}
		}

		private static object ConvertValueForPreview(object value)
		{
			if(value == null)
			{
				return null;
			}
			// DBNull shows the null placeholder. Arrays show the binary placeholder. Other objects
			// show their type name, so a Guid shows "Guid". Primitives and strings are formatted
			// with the current culture.
			switch(Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Empty:
					return VQDResources.PreviewEmpty;
				case TypeCode.DBNull:
					return VQDResources.PreviewNull;
				case TypeCode.Object:
					if(value is Array)
					{
						return VQDResources.PreviewBinary;
					}
					return value.GetType().Name;
				default:
					return Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
			}
		}

		private static string ToCamelCase(string text)
		{
			// Only the first character is lowered, so "PrimaryKey" becomes "primaryKey"; text
			// already starting in lower case is returned unchanged.
			if(string.IsNullOrEmpty(text) || !char.IsUpper(text[0]))
			{
				return text;
			}

			var chars = text.ToCharArray();
			var builder = new StringBuilder(chars.Length);
			builder.Append(char.ToLowerInvariant(chars[0]));
			foreach(var ch in chars.Skip(1))
			{
				builder.Append(ch);
			}
			return builder.ToString();
		}

		private static ColumnType MapType(Type type)
		{
			// Char joins String. Any unlisted type, such as Guid or byte[], falls to Blob, as does
			// a null type, whose code is Empty.
			switch(Type.GetTypeCode(type))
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

		#endregion

		#region Nested Types

		/// <summary>
		/// Serialized into GetSchema output through ToString and ToCamelCase, so member names form
		/// the output strings.
		/// </summary>
		private enum ColumnContraint
		{
			None = 0,
			PrimaryKey = 1,
			ForeignKey = 2,
		}

		private enum ColumnType
		{
			Boolean = 0,
			Integer = 1,
			Float = 2,
			String = 3,
			Date = 4,
			Blob = 5,
		}

		#endregion
	}
}
