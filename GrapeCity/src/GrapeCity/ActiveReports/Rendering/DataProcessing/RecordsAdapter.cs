/*
 * Turns the rows returned by an IDbCommand into a sequence of Record objects, one per row, with
 * values laid out in the order of the dataset's Fields. GetRecords chooses how the sequence is
 * consumed: OleDb commands are read fully on a separate STA thread, XmlCommand results are read
 * fully into a list during the call, and other commands are wrapped with Memoize. Each enumeration
 * opens the connection, runs the reader and builds a per-row function once through
 * MakeReadRecordFn. That function reads query columns, reads nested readers recursively through
 * FromReader, and then evaluates calculated fields against the new record. Calculated expressions
 * are expanded first by ReplaceCalculatedFields, so references to other calculated fields are
 * inlined and cycles are rejected.
 */
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.DataProcessing
{
    /// <summary>
    /// Adapt a SQLClient data readers to be an enumerable of records.
    /// </summary>
    public class RecordsAdapter : IEnumerable<Record>
    {
        /// <summary>
        /// The getNestedDataSet callback receives the parent dataset name and a field name. Passing
        /// null disables nested data.
        /// </summary>
        internal static IEnumerable<Record> GetRecords(IDbCommand command, IDataSet dataSet, IExpressionContext expressionContext, CancellationToken token, Func<string, string, IDataSet> getNestedDataSet = null)
        {
            if (IsOleDbCommand(command)) //OleDb is the only driver that is sensitive to current thread apartment state.
            {
                // Safe returns a fully read, read-only list, so all rows are read and the
                // connection is closed before this call returns.
                return Safe(new RecordsAdapter(command, dataSet, expressionContext, token, getNestedDataSet));
            }

            //XmlCommand.ExecuteReader() is ignoring current CultureInfo for expressions by default.
            if (command is BI.Data.DataProviders.Xml.XmlCommand)
                return new RecordsAdapter(command, dataSet, expressionContext, token, getNestedDataSet).ToList().AsReadOnly();

            return new RecordsAdapter(command, dataSet, expressionContext, token, getNestedDataSet).Memoize();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        static bool IsOleDbCommand(IDbCommand command) => command?.GetType().FullName == "System.Data.OleDb.OleDbCommand";

        /// <summary>
        /// Enumerates the sequence into a read-only list on a new STA thread and blocks the caller
        /// until that thread ends. An exception thrown on that thread is captured and rethrown
        /// here, so on success data holds every item.
        /// </summary>
        static IReadOnlyList<T> Safe<T>(IEnumerable<T> iEnumerable)
        {
            var recordsAdapter = iEnumerable;
            IReadOnlyList<T> data = null;
            Exception error = null;
            var thread = new Thread(_ =>
            {
                try
                {
                    data = recordsAdapter.ToList().AsReadOnly(); // <<-- the STA thread
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            // The apartment state has to be set before Start, because setting it on a running
            // thread throws.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();           // <<-- wait for it to finish
            if (error != null) throw error;
            return data;
        }

        readonly IDbCommand _command;
        readonly IDataSet _dataSet;
        readonly IExpressionContext _expressionContext;
        readonly CancellationToken _cancellationToken;
        /// <summary>
        /// Never null after construction, because a missing callback is replaced by one that
        /// returns null for every name, which GetFieldInfos treats as no nested dataset.
        /// </summary>
        readonly Func<string, string, IDataSet> _getNestedDataSet;

        RecordsAdapter(IDbCommand command, IDataSet dataSet, IExpressionContext expressionContext, CancellationToken cancellationToken, Func<string, string, IDataSet> getNestedDataSet)
        {
            _command = command;
            _dataSet = dataSet;
            _expressionContext = expressionContext;
            _cancellationToken = cancellationToken;
            _getNestedDataSet = getNestedDataSet ?? ((_, __) => null);
        }

        /// <summary>
        /// Each call executes the command again, so enumerating twice runs the query twice. The
        /// loop stays one row ahead, which lets it release the reader and connection before
        /// yielding the last record.
        /// </summary>
        public IEnumerator<Record> GetEnumerator()
        {
            _command.Connection?.Open();
            var dbDataReader = _command.ExecuteReader();
            try
            {
                // SQL Server readers are wrapped in SpatialDataReader, and readRecordFn reads
                // values through the wrapper. Read and Dispose still go through dbDataReader.
                var reader = IsSqlDataReader(dbDataReader) ? new SpatialDataReader(dbDataReader) : dbDataReader;
                var readRecordFn = MakeReadRecordFn(reader, _dataSet, _expressionContext, _getNestedDataSet);
                int i = 0;

                // An empty result yields nothing, and the finally block then cancels the command,
                // disposes the reader and closes the connection, because dbDataReader is still
                // set.
                if (dbDataReader.Read())
                {
                    for (;;)
                    {
                        if (_cancellationToken.IsCancellationRequested)
                        {
                            throw new OperationCanceledException(_cancellationToken);
                        }
                        // Record indexes start at 0 and grow by one per row. The record has to be
                        // built before the next Read moves the reader off the current row.
                        var currentRecord = readRecordFn(i++);

                        // When no row follows, the reader and connection are released before the
                        // last record is yielded, and the null marks this for both the loop and
                        // the finally block.
                        if (!dbDataReader.Read())
                        {
                            dbDataReader.Dispose();
                            _command.Connection?.Close();
                            dbDataReader = null;
                        }

                        yield return currentRecord;

                        if (dbDataReader == null)
                            break;
                    }
                }
            }
            finally
            {
                // A live reader remains here only when the result was empty or enumeration stopped
                // early (the consumer disposed the enumerator, an exception was thrown, or
                // cancellation was requested). The command is cancelled before the reader is
                // disposed.
                if (dbDataReader != null)
                {
                    _command.Cancel();
                    dbDataReader.Dispose();
                    _command.Connection?.Close();
                }
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        static bool IsSqlDataReader(IDataReader dataReader)
        {
            var s = dataReader?.GetType().FullName;
            return s == "System.Data.SqlClient.SqlDataReader" || s == "Microsoft.Data.SqlClient.SqlDataReader";
        }

        /// <summary>
        /// Resolves columns, nested datasets and compiled expressions once per reader, not once per
        /// row. The returned function takes the record index and produces a Record whose values
        /// follow the order of dataSet.Fields.
        /// </summary>
        static Func<int, Record> MakeReadRecordFn(IDataReader reader, IDataSet dataSet, IExpressionContext expressionContext, Func<string, string, IDataSet> getNestedDataSet)
        {
            var fields = dataSet.Fields;
            // Maps each field name to its position, ignoring case. Two names that differ only in
            // case make ToDictionary throw.
            var dsNameIndex = Enumerable.Range(0, fields.Count).ToDictionary(i => fields[i].Name, i => i, StringComparer.InvariantCultureIgnoreCase);
            var fieldInfos = GetFieldInfos(reader, fields, dsNameIndex, _ => getNestedDataSet(dataSet.Name, _));
            // Computed once, so that when no field is calculated the per-row evaluation context is
            // skipped.
            var containsCalculatedFields = fieldInfos.Any(_ => _.Type == FieldInfoType.Calculated);

            return j =>
            {
                var c = fieldInfos.Count;
                // Invalid fields are left at the default Variant.
                var values = new Variant[c];
                for (var i = 0; i < c; i++)
                {
                    var fieldInfo = fieldInfos[i];
                    switch (fieldInfo.Type)
                    {
                        case FieldInfoType.Query:
                            values[i] = reader.GetVariantValue(fieldInfo.Index, expressionContext);
                            break;
                        case FieldInfoType.NestedData:
                            // The nested reader is read fully into an array, using the nested
                            // dataset's own fields, while the outer row is still current.
                            var records = FromReader(reader.GetData(fieldInfo.Index), expressionContext, fieldInfo.DataSet, getNestedDataSet).ToArray();
                            values[i] = Variant.FromObject(records);
                            break;
                    }
                }
                // Created from the query and nested values, because the evaluation context for
                // calculated fields is built from this record.
                var record = new Record(j, dsNameIndex, values);
                if (containsCalculatedFields)
                {
                    var ectx = Eval.CreateContext(record, expressionContext);
                    for (var i = 0; i < c; i++)
                    {
                        var fieldInfo = fieldInfos[i];
                        if (fieldInfo.Type == FieldInfoType.Calculated)
                        {
                            values[i] = fieldInfo.Eval(ectx);
                        }
                    }
                }
                return record;
            };
        }

        /// <summary>
        /// Classifies each field in order. A field with DataField is matched to a reader column by
        /// name. A matched column whose type is assignable from IDataReader, and for which the
        /// callback returns a dataset, becomes NestedData; any other matched column becomes Query,
        /// and a missing column becomes Invalid. A field with no DataField becomes Calculated, with
        /// its expanded expression compiled. Example: A (DataField "a", present), B (DataField
        /// "zz", absent), C (no DataField) give Query, Invalid, Calculated.
        /// </summary>
        static List<FieldInfo> GetFieldInfos(IDataReader reader, Collection<Field> fields, Dictionary<string, int> fieldNameIndex, Func<string, IDataSet> getNestedDataSet)
        {
            var compileContext = new Eval.CompileContext { FieldNameIndex = fieldNameIndex };
            return fields.Select(_ =>
            {
                if (!string.IsNullOrEmpty(_.DataField))
                {
                    if (reader.TryGetOrdinal(_.DataField, out var idx))
                    {
                        var type = reader.GetFieldType(idx);
                        IDataSet nestedDataSet;
                        // Object-typed columns also pass this check, because object is assignable
                        // from IDataReader. The callback then decides, and it is only called when
                        // the type check passes.
                        if (type?.IsAssignableFrom(typeof(IDataReader)) == true &&
                            (nestedDataSet = getNestedDataSet(_.Name)) != null)
                        {
                            return new FieldInfo { Index = idx, Type = FieldInfoType.NestedData, DataSet = nestedDataSet };
                        }

                        return new FieldInfo { Index = idx, Type = FieldInfoType.Query };
                    }
                    return new FieldInfo { Index = idx, Type = FieldInfoType.Invalid };
                }
                else
                {
                    var calculatedExpr = ReplaceCalculatedFields(_, fields);
                    var eval = Eval.Compile(calculatedExpr, compileContext);
                    // Calculated fields have no column, so their Index is -1.
                    return new FieldInfo { Index = -1, Type = FieldInfoType.Calculated, Eval = eval };
                }
            }).ToList();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Returns the source field's expression with references to other calculated fields
        /// replaced by those fields' expressions, recursively. The source's own name is marked as
        /// visited first, so a field that refers to itself is rejected.
        /// </summary>
        internal static ExpressionInfo ReplaceCalculatedFields(Field source, Collection<Field> fields)
        {
            var visitedFields = new HashSet<string>(new[] {source.Name}, StringComparer.InvariantCultureIgnoreCase);
            return source.Value.ReplaceFields(MakeReplaceFn(visitedFields, fields));
        }
        
        static Func<ExpressionInfo, ExpressionInfo, ExpressionInfo> MakeReplaceFn(HashSet<string> visitedFields, Collection<Field> fields)
        {
            return (_, fieldName) =>
            {
                // References whose name is not a constant are left unchanged.
                if (!fieldName.IsConstant) return _;
                var fieldValueStr = fieldName.EvalConstString();

                // Example: A = Fields!B and B = Fields!A. Expanding A with {A} visited reaches B,
                // the branch set becomes {A, B}, and expanding B then meets A, which throws.
                if (visitedFields.Contains(fieldValueStr))
                    throw new InvalidOperationException("A cyclic reference was found in the calculated fields.");

                // Each branch copies the visited set, so A = B + B is not taken for a cycle. Only
                // the path back to the source counts.
                var branchFields = new HashSet<string>(visitedFields, StringComparer.InvariantCultureIgnoreCase) { fieldValueStr };

                var field = fields.FirstOrDefault(f => string.Equals(f.Name, fieldValueStr, StringComparison.InvariantCultureIgnoreCase));

                if (field != null)
                {
                    // Only calculated fields (those without DataField) are expanded. References to
                    // query fields stay as they are.
                    if (string.IsNullOrEmpty(field.DataField))
                        return field.Value.ReplaceFields(MakeReplaceFn(branchFields, fields));
                    return _;
                }

                // A name that matches no field is replaced by the expression "=Nothing".
                return "=Nothing";
            };
        }

        /// <summary>
        /// Uses the same one-row-ahead loop as GetEnumerator, but over a reader that is already
        /// open. There is no connection handling and no cancellation check, and the reader is
        /// disposed after the last row or in the finally block.
        /// </summary>
        internal static IEnumerable<Record> FromReader(IDataReader dbDataReader, IExpressionContext expressionContext, IDataSet dataSet, Func<string, string, IDataSet> getNestedDataSets)
        {           
            try
            {
                var readRecordFn = MakeReadRecordFn(dbDataReader, dataSet, expressionContext, getNestedDataSets);
                int i = 0;

                if (dbDataReader.Read())
                {
                    for (;;)
                    {
                        var currentRecord = readRecordFn(i++);

                        if (!dbDataReader.Read())
                        {
                            dbDataReader.Dispose();
                            dbDataReader = null;
                        }

                        yield return currentRecord;

                        if (dbDataReader == null)
                            break;
                    }
                }
            }
            finally
            {
                dbDataReader?.Dispose();
            }
        }

        /// <summary>
        /// Takes a bare field list and returns an IBuffer. OleDb commands are buffered fully on an
        /// STA thread, XmlCommand results are buffered fully before returning, and other commands
        /// are only memoized.
        /// </summary>
        [Obsolete("Use GetRecords.")]
        public static IBuffer<Record> FromDbCommand(IDbCommand command, Collection<Field> fields, IExpressionContext expressionContext, CancellationToken token)
        {
            if (command is System.Data.OleDb.OleDbCommand)
            {
                return SafeWithBuffer(new RecordsAdapter(command, fields, expressionContext, token));
            }

            //XmlCommand.ExecuteReader() is ignoring current CultureInfo for expressions by default.
            if (command is BI.Data.DataProviders.Xml.XmlCommand)
            {
                var result = new RecordsAdapter(command, fields, expressionContext, token).Memoize();
                result.BufferizeAll();
                return result;
            }
            return new RecordsAdapter(command, fields, expressionContext, token).Memoize();
        }

        /// <summary>
        /// Wraps the fields in a new DataSet so the rest of the class works through _dataSet. The
        /// callback always returns null, so nested data is never used.
        /// </summary>
        [Obsolete]
        RecordsAdapter(IDbCommand command, Collection<Field> fields, IExpressionContext expressionContext, CancellationToken cancellationToken)
        {
            _command = command;
            _dataSet = new PageReportModel.DataSet();
            _dataSet.Fields.AddRange(fields);
            _expressionContext = expressionContext;
            _cancellationToken = cancellationToken;
            _getNestedDataSet = (_, _1) => null;
        }

        /// <summary>
        /// Same pattern as Safe, but produces an IBuffer and calls BufferizeAll on the STA thread,
        /// so every row is read there before the thread ends.
        /// </summary>
        static IBuffer<T> SafeWithBuffer<T>(IEnumerable<T> iEnumerable)
        {
            var recordsAdapter = iEnumerable;
            IBuffer<T> data = null;
            Exception error = null;
            var thread = new Thread(_ =>
            {
                try
                {
                    data = recordsAdapter.Memoize();// <<-- the STA thread
                    data.BufferizeAll();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();           // <<-- wait for it to finish
            if (error != null) throw error;
            return data;
        }

        enum FieldInfoType
        {
            Query,
            Invalid,
            Calculated,
            NestedData,
        }

        /// <summary>
        /// Index is the reader ordinal for Query and NestedData, and -1 for Calculated. Eval is set
        /// only for Calculated fields, and DataSet only for NestedData fields.
        /// </summary>
        struct FieldInfo
        {
            public FieldInfoType Type;
            public int Index;
            public Eval.EvalFn Eval;
            public IDataSet DataSet { get; set; }
        }
    }
}
