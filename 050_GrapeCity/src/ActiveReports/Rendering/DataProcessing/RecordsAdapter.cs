/*
 * Streams the rows of a data set's query as Record objects. Each row is built by a function that
 * MakeReadRecordFn creates once per reader. That function maps each data set field to a reader
 * column, a nested reader, a spatial value or a compiled expression. Before compiling, calculated
 * field expressions are rewritten by ReplaceCalculatedFields, which inlines other calculated
 * fields and rejects cycles. Nested readers are read recursively through FromReader, using the
 * same record-building function.
 */
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace GrapeCity.ActiveReports.Rendering.DataProcessing
{
	public class RecordsAdapter : IEnumerable<Record>
	{
		private readonly IDbCommand _command;
		private readonly IExpressionContext _expressionContext;
		private readonly CancellationToken _cancellationToken;
		private readonly Func<string, string, IDataSet> _getNestedDataSet;
		private readonly IDataSet _dataSet;

		internal static IEnumerable<Record> GetRecords(
			IDbCommand command, IDataSet dataSet, IExpressionContext expressionContext,
			CancellationToken token, Func<string, string, IDataSet> getNestedDataSet = null)
		{
			// OLE DB commands are read completely on a dedicated STA thread through Safe. Other
			// commands are wrapped by Memoize.
			return IsOleDbCommand(command)
				? Safe(new RecordsAdapter(command, dataSet, expressionContext, token, getNestedDataSet))
				: new RecordsAdapter(command, dataSet, expressionContext, token, getNestedDataSet).Memoize();
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static bool IsOleDbCommand(IDbCommand command) =>
			command?.GetType().FullName == "System.Data.OleDb.OleDbCommand";

		private static IReadOnlyList<T> Safe<T>(IEnumerable<T> recordsAdapter)
		{
			IReadOnlyList<T> data = null;
			Exception error = null;
			// Runs the whole enumeration on a new STA thread and blocks until it ends. An
			// exception from the worker is captured and rethrown on the calling thread; otherwise
			// the list is returned.
			var thread = new Thread(_ =>
			{
				try
				{
					data = recordsAdapter.ToList().AsReadOnly();
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null) throw error;
			return data;
		}

		private RecordsAdapter(IDbCommand command, IDataSet dataSet, IExpressionContext expressionContext,
			CancellationToken token, Func<string, string, IDataSet> getNestedDataSet)
		{
			_command = command;
			_dataSet = dataSet;
			_expressionContext = expressionContext;
			_cancellationToken = token;
			// A missing lookup is replaced by one that returns null, so no field is treated as
			// nested data.
			_getNestedDataSet = getNestedDataSet ?? ((_, __) => null);
		}

		public IEnumerator<Record> GetEnumerator()
		{
			IDataReader dbDataReader = null;
			try
			{
				OpenConnection();
				dbDataReader = ExecuteReader();
				var readRecord = MakeReadRecordFn(dbDataReader, _dataSet, _expressionContext, _getNestedDataSet);
				var recordIndex = 0;
				// An empty result yields nothing. The finally block still cancels the command,
				// disposes the reader and closes the connection, because the reader reference is
				// kept.
				if (!ReadNext(dbDataReader))
				{
					dbDataReader.Dispose();
					yield break;
				}
				do
				{
					if (_cancellationToken.IsCancellationRequested)
						throw new OperationCanceledException(_cancellationToken);

					// Reads one row ahead before yielding. After the last row, the reader is
					// disposed and the connection closed before the final record is handed out.
					var record = readRecord(recordIndex++);
					if (!ReadNext(dbDataReader))
					{
						dbDataReader.Dispose();
						_command.Connection?.Close();
						dbDataReader = null;
					}
					yield return record;
				} while (dbDataReader != null);
			}
			finally
			{
				// A live reader here means the enumeration stopped early or failed. The command is
				// cancelled before the reader is disposed mid-result, and then the connection is
				// closed.
				if (dbDataReader != null)
				{
					_command.Cancel();
					dbDataReader.Dispose();
					_command.Connection?.Close();
				}
			}
		}

		private bool ReadNext(IDataReader dbDataReader)
		{
			try
			{
				return dbDataReader.Read();
			}
			catch (Exception e)
			{
				throw DataBindingException.DataReadingFailed(_dataSet.Name, e);
			}
		}

		private IDataReader ExecuteReader()
		{
			try
			{
				return _command.ExecuteReader();
			}
			catch (Exception e)
			{
				// Execution failures are reported as connection-open failures for the data set.
				throw DataBindingException.OpenConnectionFailed(_dataSet.Name, e);
			}
		}

		private void OpenConnection()
		{
			try
			{
				_command.Connection?.Open();
			}
			catch (Exception e)
			{
				throw DataBindingException.OpenConnectionFailed(_dataSet.Name, e);
			}
		}

		private static Func<int, Record> MakeReadRecordFn(
			IDataReader reader, IDataSet dataSet, IExpressionContext expressionContext,
			Func<string, string, IDataSet> getNestedDataSet)
		{
			var fields = dataSet.Fields;
			// Case-insensitive map from field name to position, where values[i], fieldInfos[i] and
			// fields[i] all describe the same field. Two field names that differ only in case make
			// ToDictionary throw.
			var dsNameIndex = Enumerable
				.Range(0, fields.Count)
				.ToDictionary(x => fields[x].Name, i => i, StringComparer.InvariantCultureIgnoreCase);

			var fieldInfos = GetFieldInfos(reader, fields, dsNameIndex, f => getNestedDataSet(dataSet.Name, f));
			var containsCalculatedFields = fieldInfos.Any(x => x.Type == FieldInfoType.Calculated);

			return recordIndex =>
			{
				var fieldCount = fieldInfos.Count;
				var values = new Variant[fieldCount];

				for (int i = 0; i < fieldCount; ++i)
				{
					var fldInfo = fieldInfos[i];
					// The first pass fills the reader-backed values. Invalid and Calculated
					// entries keep the array's default for now.
					values[i] = fldInfo.Type switch
					{
						FieldInfoType.Query => ReadVariantValue(reader, fldInfo, dataSet.Name, fields[i].Name),
						FieldInfoType.NestedData => ReadNestedDataSet(reader, expressionContext, getNestedDataSet, fldInfo, dataSet.Name, fields[i].Name),
						FieldInfoType.Geography => ReadGeography(reader, fldInfo, dataSet.Name, fields[i].Name),
						FieldInfoType.Geometry => ReadGeometry(reader, fldInfo, dataSet.Name, fields[i].Name),
						_ => values[i]
					};
				}

				var record = new Record(recordIndex, dsNameIndex, values);
				// The second pass runs after all query values are in place, so expressions that
				// read other fields can see them. Results are written into the same array that was
				// given to the record.
				if (containsCalculatedFields)
				{
					var context = Eval.CreateContext(record, expressionContext);
					for (int i = 0; i < fieldCount; ++i)
					{
						var fldInfo = fieldInfos[i];
						if (fldInfo.Type == FieldInfoType.Calculated)
							values[i] = fldInfo.Eval(context);
					}
				}

				return record;
			};
		}

		private static Variant ReadGeometry(IDataReader reader, FieldInfo fldInfo, string dataSetName, string fieldName)
		{
			try
			{
				return Variant.FromObject(reader.GetGeometry(fldInfo.Index));
			}
			catch (Exception e)
			{
				throw DataBindingException.FieldReadingFailed(fldInfo.Index, fieldName, dataSetName, e);
			}
		}

		private static Variant ReadGeography(IDataReader reader, FieldInfo fldInfo, string dataSetName, string fieldName)
		{
			try
			{
				return Variant.FromObject(reader.GetGeography(fldInfo.Index));
			}
			catch (Exception e)
			{

				throw DataBindingException.FieldReadingFailed(fldInfo.Index, fieldName, dataSetName, e);
			}
		}

		private static Variant ReadNestedDataSet(IDataReader reader, IExpressionContext expressionContext, Func<string, string, IDataSet> getNestedDataSet,
			FieldInfo fldInfo, string dataSetName, string fieldName)
		{
			try
			{
				// The nested reader is read to the end and materialised into an array of records,
				// using the nested data set's field definitions.
				return Variant.FromObject(FromReader(
					reader.GetData(fldInfo.Index), expressionContext, fldInfo.DataSet, getNestedDataSet).ToArray());
			}
			catch (DataBindingException) { throw; }
			catch (Exception e)
			{
				throw DataBindingException.FieldReadingFailed(fldInfo.Index, fieldName, dataSetName, e);
			}
		}

		private static Variant ReadVariantValue(IDataReader reader, FieldInfo fldInfo, string dataSetName, string fieldName)
		{
			try
			{
				return reader.GetVariantValue(fldInfo.Index);
			}
			catch (Exception e)
			{
				throw DataBindingException.FieldReadingFailed(fldInfo.Index, fieldName, dataSetName, e);
			}
		}


		private static List<FieldInfo> GetFieldInfos(IDataReader reader, Collection<Field> fields, Dictionary<string, int> dsNameIndex, Func<string, IDataSet> getNestedDataSet)
		{
			var compileContext = new Eval.CompileContext { FieldNameIndex = dsNameIndex };
			return fields.Select(x =>
			{
				// Fields with a DataField bind to a reader column; all other fields are
				// calculated.
				if (!string.IsNullOrEmpty(x.DataField))
				{
					if (reader.TryGetOrdinal(x.DataField, out int ordinal))
					{
						IDataSet nestedDataSet;
						// A column becomes nested data only when its declared type accepts an
						// IDataReader and the lookup returns a nested data set for this field
						// name.
						if (IsDataReaderType(reader.GetFieldType(ordinal)) && (nestedDataSet = getNestedDataSet(x.Name)) != null)
						{
							return new FieldInfo() { Index = ordinal, Type = FieldInfoType.NestedData, DataSet = nestedDataSet };
						}

						return new FieldInfo() { Index = ordinal, Type = GetFieldType(reader, ordinal) };
					}

					// When the column name is not found, the field is marked Invalid and its value
					// is never read.
					return new FieldInfo() { Index = ordinal, Type = FieldInfoType.Invalid };

				}

				// References to other calculated fields are inlined first. dsNameIndex then lets
				// the compiled expression resolve the remaining names to positions.
				var updatedExprInfo = ReplaceCalculatedFields(x, fields);
				return new FieldInfo { Index = -1, Type = FieldInfoType.Calculated, Eval = Eval.Compile(updatedExprInfo, compileContext) };
			}).ToList();
		}

		private static FieldInfoType GetFieldType(IDataReader reader, int ordinal)
		{
			// Picks the reader method by substring match on the provider's type name; for example,
			// a name containing "sys.geography" yields Geography. A null name falls back to a
			// plain value.
			var typeName = reader.GetDataTypeName(ordinal);
			if (typeName is null)
				return FieldInfoType.Query;
			// NOTE: Получение разных sys.geometry,
			// (sys.geometry.CAST (TT.[B] as [sys].[geometry])) AS [B]
			if (typeName.Contains("sys.geometry"))
				return FieldInfoType.Geometry;
			if (typeName.Contains("sys.geography"))
				return FieldInfoType.Geography;
			return FieldInfoType.Query;
		}

		private static bool IsDataReaderType(Type type)
		{
			if (type is null)
				return false;

			return type.IsAssignableFrom(typeof(IDataReader));
		}

		/// <summary>
		/// Index is the reader ordinal, or -1 for calculated fields. DataSet is set only for
		/// NestedData, and Eval only for Calculated.
		/// </summary>
		private struct FieldInfo
		{
			public FieldInfoType Type;
			public int Index;
			public IDataSet DataSet { get; set; }
			public Eval.EvalFn Eval;
		}

		private enum FieldInfoType
		{
			Query,
			Invalid,
			Calculated,
			NestedData,
			Geography,
			Geometry
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		internal static ExpressionInfo ReplaceCalculatedFields(Field rdlField, Collection<Field> fields)
		{
			// The set starts with the field itself, so a field that refers to its own name throws.
			var visitedFields = new HashSet<string>(new[] { rdlField.Name }, StringComparer.InvariantCultureIgnoreCase);
			return ExpressionInfoExtensions.ReplaceFields(rdlField.Value, MakeReplaceFn(visitedFields, fields));
		}

		private static Func<ExpressionInfo, ExpressionInfo, ExpressionInfo> MakeReplaceFn(
			HashSet<string> visitedFields, Collection<Field> fields)
		{
			// Receives a field reference and its name expression. References whose name is not a
			// constant are left as they are.
			return (original, fieldName) =>
			{
				if (!fieldName.IsConstant)
					return original;

				var fieldValueStr = fieldName.EvalConstString();
				if (visitedFields.Contains(fieldValueStr))
					throw new InvalidOperationException("A cyclic reference was found in the calculated fields.");

				// Each branch gets its own copy of the ancestors, so using a field twice is not a
				// cycle. For example, with A = B and B = A, rewriting A visits B with {A, B}, and
				// B's reference to A throws.
				var branchFields = new HashSet<string>(visitedFields, StringComparer.InvariantCultureIgnoreCase) { fieldValueStr };

				if (fields.FirstOrDefault(t => string.Equals(t.Name, fieldValueStr, StringComparison.InvariantCultureIgnoreCase)) is Field field)
					return !string.IsNullOrEmpty(field.DataField) ? original : ExpressionInfoExtensions.ReplaceFields(field.Value, MakeReplaceFn(branchFields, fields));

				// A name that matches no field becomes a Nothing expression.
				return "=Nothing";
			};
		}

		/// <summary>
		/// Uses the same read-ahead loop as GetEnumerator, without cancellation or connection
		/// handling. The reader is disposed after the last row, or when enumeration ends early.
		/// </summary>
		internal static IEnumerable<Record> FromReader(IDataReader dbDataReader, IExpressionContext expressionContext, IDataSet dataSet, Func<string, string, IDataSet> getNestedDataSets)
		{
			try
			{
				var readRecord = MakeReadRecordFn(dbDataReader, dataSet, expressionContext, getNestedDataSets);
				var recordIndex = 0;
				if (!dbDataReader.Read())
					yield break;
				do
				{
					var record = readRecord(recordIndex++);
					if (!dbDataReader.Read())
					{
						dbDataReader.Dispose();
						dbDataReader = null;
					}
					yield return record;
				} while (dbDataReader != null);
			}
			finally
			{
				if (dbDataReader != null)
					dbDataReader.Dispose();
			}
		}
	}
}
