/*
 * Builds per-report functions that turn report data set definitions into record sets.
 * Database-backed sets go through a command factory and a shared cache keyed by connection string
 * and command text. Nested sets are read by walking field paths through an ancestor's records.
 * CreateRecordSetProvider joins these pieces: it memoizes the record set function, can start
 * background reads of constant-query sets, and eagerly builds one record set for report-level
 * aggregates. CreateCommandBuilder resolves shared data sets and data sources into provider
 * commands. Commands that are also aggregate providers get an opened connection and a layer
 * mapping report field names to data fields.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.Enterprise.Data.DataEngine.Collections;
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Action = System.Action;
    internal static class RecordSetFactory
    {
        // For this commands we can cache data
        private static readonly string[] CacheableCommandTypes = new[] { "SqlCommand", "OdbcCommand", "OleDbCommand" };

        internal static Func<Definitions.Report, IExpressionContext, RecordSetProvider> CreateRecordSetProvider(
            Func<Definitions.Report, IDataSet[]> getDataSet,
            IList<Action> finalizers,
            Func<string, IExpressionContext, DataSetCommandFactory> makeCommandBuilder,
            CancellationToken token,
            bool prefetching)
        {
            // Created once per call to CreateRecordSetProvider and captured by the returned
            // lambda, so every report and expression context passed to that lambda shares it, and
            // cacheable query results are reused across those invocations.
            var recordSetsCache = new ConcurrentDictionary<string, IEnumerable<Record>>();

            return (report, exprContext) =>
            {
                // The command factory is built for this report's name and expression context, so
                // parameter and data source evaluation use this context.
                var makeCommand = makeCommandBuilder(report.Name, exprContext);

                // Names are matched ignoring case here; two data sets whose names differ only by
                // case make ToDictionary throw an ArgumentException.
                var dataSets = getDataSet(report).ToDictionary(k => k.Name, v => v, StringComparer.OrdinalIgnoreCase);

                // Calls are keyed by ArgsEqualityComparer, which looks only at name and parameter
                // sequence; the last lambda tests whether the call has no parent data set name.
                var recordSetFn = CreateRecordSetFn(dataSets, finalizers, makeCommand, exprContext, token, recordSetsCache)
                    .Memoize(true, ArgsEqualityComparer.Instance, args => args.ParentDataSetName == null);

                if (prefetching)
                {
                    // Prefetch requests go through the same memoized function, so a later request
                    // with the same name and evaluated parameters matches these arguments.
                    PrefetchRecordSets(dataSets, recordSetFn, token, exprContext);
                }

                Func<string, IAggregateDataProvider> aggregateDataProviderFn
                    = CreateAggregateDataProviderFn(dataSets, makeCommand).Memoize(true, null, null);

                // Looks for any aggregate in the report's field expressions that has an explicit
                // scope or references fields; beyond deciding whether an aggregates record set is
                // built, it is used only in the error message.
                var aggregate = report.Content.Fields
                    .SelectMany(f => AggregateHelper.GetAggregates(f, true))
                    .FirstOrDefault(a => a.IsScopeSpecified || a.Arguments.Any(arg => arg.HasFieldRefs()));

                RecordSet aggregatesRecordSet = null;

                if (aggregate != null)
                {
                    // Takes the first non-nested data set in dictionary enumeration order; nested
                    // sets are skipped because they have no query of their own to run.
                    var dataSet = dataSets.Values.FirstOrDefault(ds => !ds.IsNested());

                    if (dataSet != null)
                    {
                        DataParameter[] parameters = Array.Empty<DataParameter>();
                        // Parameters are evaluated only for prefetchable sets, which is exactly
                        // what PrefetchRecordSets passes, so both requests build equal arguments;
                        // other sets use an empty array.
                        if (dataSet.IsPrefetchable())
                        {
                            parameters = dataSet.Parameters(exprContext);
                        }

                        var aggRecordSetParams = new GetRecordSetArgs(dataSet.Name, parameters, null, null);
                        aggregatesRecordSet = recordSetFn(aggRecordSetParams);
                    }
                    else
                    {
                        // The Data entries give callers a stable error code and the aggregate text
                        // without parsing the message.
                        throw new Exception($"The aggregate '{aggregate}' must specify a data set.") { 
                            Data = { 
                                ["ErrorCode"] = "AggregateMustSpecifyDataSet", 
                                ["Aggregate"] = aggregate.ToString() 
                            }
                        };
                    }
                }

                // Aggregate providers are looked up by data set name through their own memoized
                // function, so each name builds its command once.
                return RecordSetProvider.Create(recordSetFn, aggregatesRecordSet, getAggregateDataProviderArgs =>
                    aggregateDataProviderFn(getAggregateDataProviderArgs.Name));
            };
        }

        /// <summary>
        /// For each prefetchable data set, fetches its record set and, unless it reports an
        /// aggregate data provider, counts its records on a thread-pool task so they are read in
        /// the background; the count is discarded and the token stops both the task and the
        /// enumeration.
        /// </summary>
        private static void PrefetchRecordSets(
            Dictionary<string, IDataSet> dataSets,
            Func<GetRecordSetArgs, RecordSet> recordSetFn,
            CancellationToken token,
            IExpressionContext exprContext)
        {
            foreach (var dataSet in dataSets.Values.Where(v => v.IsPrefetchable()))
            {
                var recordSet = recordSetFn(new GetRecordSetArgs(dataSet.Name, dataSet.Parameters(exprContext), null, null));
                if (recordSet.AggregateDataProvider == null)
                {
                    Task.Run(() => recordSet.Records.WithCancellation(token).Count(), token);
                }
            }
        }

        /// <summary>
        /// True only when the query text is constant, no query parameter has DataTime refs, and the
        /// set is not nested, so the result cannot depend on other data.
        /// </summary>
        private static bool IsPrefetchable(this IDataSet dataSet)
        {
            return dataSet.Query.CommandText.IsConstant
                && dataSet.Query.QueryParameters.All(p => !p.Value.HasDataTimeRefs())
                && !dataSet.IsNested();
        }

        /// <summary>
        /// Evaluates every query parameter in the given context, keeping declaration order;
        /// ArgsEqualityComparer compares these arrays in sequence, so order matters for matching.
        /// </summary>
        private static DataParameter[] Parameters(this IDataSet dataSet, IExpressionContext exprContext)
        {
            return dataSet.Query.QueryParameters
                .Select(p => new DataParameter(p.Name, p.Value.Evaluate(exprContext)))
                .ToArray();
        }

        // Data sets can depend on each other, so we have to use rather complex function that allows
        // to take data from both databases and already calculated data sets (which are represented with in-memory record sets)
        private static Func<GetRecordSetArgs, RecordSet> CreateRecordSetFn(
            IDictionary<string, IDataSet> dataSets,
            IList<Action> finalizers,
            DataSetCommandFactory makeCommand,
            IExpressionContext exprContext, CancellationToken token,
            IDictionary<string,IEnumerable<Record>> recordSetsCache)
        {
            // Maps a nested data set and one of its ancestors to the field-name path that leads
            // from the ancestor's records down to the nested records.
            var pathFn = BuildPathToRootDataSets(dataSets);

            var dbRecordSetFn = CreateDbRecordSetFn(dataSets, finalizers, makeCommand, exprContext, token, recordSetsCache);

            // Ancestor names exist only for nested sets, which is why the lookup below happens
            // only after the IsNested check.
            var ancestorsMap = CreateAncestorsMap(dataSets);

            return args =>
            {
                // Unknown names yield null rather than an exception; callers must handle a missing
                // record set.
                if (!dataSets.TryGetValue(args.Name, out var reportDataSet))
                {
                    return null;
                }

                if (reportDataSet.IsNested())
                {
                    var reportDataSetAncestors = ancestorsMap[reportDataSet.Name];

                    // A null or unrelated parent name is not in the ancestor list, so the records
                    // are rebuilt from the root ancestor instead of from the supplied parent
                    // record set.
                    if (Array.IndexOf(reportDataSetAncestors, args.ParentDataSetName) < 0)
                    {
                        // The last name reached by following parent links is the root, the only
                        // ancestor with its own query.
                        var rootReportDataSetName = reportDataSetAncestors.Last();
                        // The root is fetched directly with empty parameters, bypassing the
                        // memoized function that wraps this lambda.
                        var pRs = dbRecordSetFn(new GetRecordSetArgs(dataSets[rootReportDataSetName].Name, Array.Empty<DataParameter>(), null, null));

                        return CreateNestedRecordSet(pRs, pathFn(reportDataSet.Name, dataSets[rootReportDataSetName].Name));
                    }
                    else
                    {
                        // The parent is a known ancestor, so its already fetched records are
                        // walked down the path for that ancestor.
                        return CreateNestedRecordSet(args.ParentRecordSet, pathFn(reportDataSet.Name, args.ParentDataSetName));
                    }
                }

                return dbRecordSetFn(args);
            };
        }

        #region report helper functions

        private static Dictionary<string, string[]> CreateAncestorsMap(IDictionary<string, IDataSet> reportDataSets)
        {
            var ancestors = new Dictionary<string, string[]>();

            foreach (var ds in reportDataSets.Values.Where(v => v.IsNested()))
            {
                // Follows parent links from the set's parent upward and records each ancestor's
                // name.
                var reportDataSetAncestorNames = ds.GetParentDataSet(reportDataSets).Flatten(_ => _.GetParentDataSet(reportDataSets)).Select(_ => _.Name).ToArray();

                ancestors.Add(ds.Name, reportDataSetAncestorNames);
            }

            return ancestors;
        }
        #endregion

        private static Func<GetRecordSetArgs, RecordSet> CreateDbRecordSetFn(
            IDictionary<string, IDataSet> reportDataSets,
            IList<Action> finalizers,
            DataSetCommandFactory buildCommandFn,
            IExpressionContext expressionContext,
            CancellationToken token,
            IDictionary<string, IEnumerable<Record>> recordSetsCache)
        {
            // Given a data set name and a field name, finds the first data set declared as a child
            // through that field; RecordsAdapter receives it to resolve related sets.
            Func<string, string, IDataSet> relatedDataSetGetter = (dataSetName, fieldName) =>
                reportDataSets.Values.FirstOrDefault(ds => ds.IsChildOf(dataSetName, fieldName));

            return args =>
            {
                if (!reportDataSets.TryGetValue(args.Name, out var reportDataSet))
                {
                    return null;
                }

                return ExecuteRecordSet(finalizers, buildCommandFn, args.Parameters, reportDataSet, expressionContext, token, recordSetsCache, relatedDataSetGetter);
            };
        }

        private static Func<string, string, string[]> BuildPathToRootDataSets(IDictionary<string, IDataSet> reportDataSets)
        {
            int rootIndex = 0;
            // Indexes follow dictionary enumeration order and address both dimensions of pathMap.
            var dsIndexes = reportDataSets.ToDictionary(_ => _.Key, _ => rootIndex++);
            // For each nested set, lists (parent name, parent field) pairs along its parent chain,
            // dropping links without a field.
            var relationMap = reportDataSets
                .Where(_ => _.Value.IsNested())
                .ToDictionary(_ => _.Key, _ => _.Value
                    .Flatten(ds => ds.GetParentDataSet(reportDataSets))
                    .Select(ds => Tuple.Create(ds?.GetParentDataSetName(), ds?.GetParentFieldName()))
                    .Where(t => t.Item2 != null));

            // Rows are filled only for nested sets; other rows stay null, and the returned
            // function is called only for nested sets.
            string[][][] pathMap = new string[reportDataSets.Count][][];

            foreach (var kv in relationMap)
            {
                var dsIndex = dsIndexes[kv.Key];
                pathMap[dsIndex] = new string[reportDataSets.Count][];

                var path = new Stack<string>(kv.Value.Count());
                // A stack is used because ToArray returns the most recent push first. If C's pairs
                // come out as (B, cs) then (A, bs), pathMap[C][B] becomes [cs] and pathMap[C][A]
                // becomes [bs, cs], the order GetNestedRecordSet walks from A's records.
                foreach (var rel in kv.Value)
                {
                    path.Push(rel.Item2);
                    pathMap[dsIndex][dsIndexes[rel.Item1]] = path.ToArray();
                }

                // Every other unfilled cell except the set itself gets the full path, the same one
                // used from the root.
                for (int i = 0; i < reportDataSets.Count; i++)
                {
                    if (pathMap[dsIndex][i] == null || pathMap[dsIndex][i].Length == 0)
                    {
                        if (i != dsIndex)
                        {
                            pathMap[dsIndex][i] = path.ToArray();
                        }
                    }
                }
            }

            return (reportDataSetName, parentDataSetName) =>
            {
                // Callers resolve a parent name first; a null parent here is rejected instead of
                // indexing with it.
                if (parentDataSetName == null)
                {
                    throw new ArgumentNullException(nameof(parentDataSetName));
                }

                if (!dsIndexes.TryGetValue(reportDataSetName, out var dsIndex))
                {
                    throw new InvalidOperationException($"Cannot find path to the '{reportDataSetName}' data set.");
                }

                if (!dsIndexes.TryGetValue(parentDataSetName, out var parentDsIndex))
                {
                    throw new InvalidOperationException($"Cannot find path to the parent data set: '{parentDataSetName}'.");
                }

                // May return null, for example for a set's own index.
                return pathMap[dsIndex][parentDsIndex];
            };
        }

        /// <summary>
        /// Caching is allowed only for commands without parameters and data sets without field
        /// Value expressions, so the key built from connection string, command text and field names
        /// captures everything that can change the result.
        /// </summary>
        private static bool CanBeCached(IDbCommand cmd, IDataSet dsRef)
        {
            var dbCommand = cmd as GrapeCity.BI.Data.DataProviders.IExDbCommand;

            // Commands not implementing IExDbCommand qualify only by their runtime type name,
            // matched exactly against CacheableCommandTypes.
            if (dbCommand == null && !CacheableCommandTypes.Contains(cmd.GetType().Name))
            {
                return false;
            }

            if (dbCommand != null && !dbCommand.CanBeCached)
            {
                return false;
            }

            IDataParameterCollection cmdParams = null;
            // Text provider commands skip the parameter check; for others, a NotSupportedException
            // from Parameters is treated as having no parameters.
            if (!(cmd is GrapeCity.BI.Data.DataProviders.TextProvidersBase.TextDbCommand))
            {
                try
                {
                    cmdParams = cmd.Parameters;
                }
                catch (NotSupportedException)
                {
                    // It is ok, we'll simply try to get data from the database 
                }
            }

            if (cmdParams != null && cmdParams.Count > 0)
            {
                return false;
            }

            // Any field whose Value differs from ExpressionInfo.EmptyString disables caching.
            if (dsRef.Fields.Where(v => v.Value != ExpressionInfo.EmptyString).FirstOrDefault() != null)
            {
                return false;
            }

            return true;
        }

        private static string GetCachingKey(IDbCommand command, IDataSet dataSet)
        {
            unchecked
            {
                // XOR makes the hash ignore field order: fields {a, b} and {b, a} give the same
                // value, and two equal names cancel each other.
                var hash = 0;

                foreach (var field in dataSet.Fields)
                    hash ^= field.Name.GetHashCode();

                // Also needs command.Connection to be non-null.
                return $"{dataSet.Name}:{command.Connection.ConnectionString}/{command.CommandText}/{hash}";
            }
        }

        private static IEnumerable<Record> GetRecords(IDbCommand command, IDataSet dataSet, IExpressionContext expressionContext, CancellationToken token, IDictionary<string, IEnumerable<Record>> recordSetsCache, Func<string, string, IDataSet> relatedDataSetGetter)
        {
            if (!CanBeCached(command, dataSet))
            {
                // Non-cacheable commands read from the database every time and leave the cache
                // untouched.
                return RecordsAdapter.GetRecords(command, dataSet, expressionContext, token, relatedDataSetGetter);
            }

            var key = GetCachingKey(command, dataSet);

            if (recordSetsCache.TryGetValue(key, out var records))
            {
                return records;
            }

            records = RecordsAdapter.GetRecords(command, dataSet, expressionContext, token, relatedDataSetGetter);

            // The enumerable itself is stored, so later hits return the same object the first
            // caller received.
            recordSetsCache[key] = records;

            return records;
        }

        internal static RecordSet ExecuteRecordSet(IList<Action> finalizers, DataSetCommandFactory buildCommandFn, DataParameter[] parameters, IDataSet dataSet, IExpressionContext expressionContext, CancellationToken token, IDictionary<string, IEnumerable<Record>> recordSetsCache, Func<string, string, IDataSet> relatedDataSetGetter)
        {
            // The command is built with a null data source; the factory from CreateCommandBuilder
            // resolves one from the data set.
            var cmd = buildCommandFn(dataSet, null, parameters);
            var records = GetRecords(cmd, dataSet, expressionContext, token, recordSetsCache, relatedDataSetGetter);

            if (finalizers != null)
            {
                // Only buffered results get a finalizer; the finalizer holds the buffer weakly.
                var buff = records as IBuffer<Record>;
                if (buff != null)
                {
                    AddToBufferFinalizers(finalizers, buff);
                }
            }

            // prefetching dependent aggregates
            if (cmd is IAggregateDataProvider)
            {
                // FirstOrDefault starts enumeration and reads a single record.
                records.FirstOrDefault();
            }

            // Each call of this lambda calls Open on the command's connection, returning the
            // command as an aggregate provider, or null if it is not one.
            return new RecordSet(records, () => CreateDbCommand(cmd));
        }

        internal static RecordSet CreateNestedRecordSet(RecordSet parentRecordSet, string[] path)
        {
            if (parentRecordSet == null)
            {
                // Nested sets have no records of their own, so a missing parent record set leaves
                // nothing to walk.
                throw new ArgumentNullException("Cannot evaluate nested data set due to the parent recordset is null");
            }

            // Nested record sets offer no aggregate provider, so their lambda always returns null.
            return new RecordSet(GetNestedRecordSet(parentRecordSet.Records, 0, path), () => null);
        }

        /// <summary>
        /// At each level, reads field path[i] of every record, treats its value as records
        /// (anything else gives none) and flattens. With path [bs, cs], each A record's bs yields B
        /// records, each of those yields its cs records, all joined lazily.
        /// </summary>
        private static IEnumerable<Record> GetNestedRecordSet(IEnumerable<Record> reportSetRecordSet, int currentIndexInPath, string[] path)
        {
            if (currentIndexInPath < path.Length)
            {
                return reportSetRecordSet
                    .Select(_ => _[path[currentIndexInPath]].ToObject() as IEnumerable<Record> ?? Array.Empty<Record>())
                    .SelectMany(_ => GetNestedRecordSet(_, currentIndexInPath + 1, path));
            }

            return reportSetRecordSet;
        }

        private static void AddToBufferFinalizers(IList<Action> finalizers, IBuffer<Record> buff)
        {
            // The weak reference keeps the finalizer list from holding the buffer alive; if it has
            // been collected, the finalizer does nothing.
            var weakRef = new WeakReference<IBuffer<Record>>(buff);
            finalizers.Add(() =>
            {
                if (weakRef.TryGetTarget(out IBuffer<Record> buffTarget))
                {
                    buffTarget.BufferizeAll();
                }
            });
        }

        private static Func<string, IAggregateDataProvider> CreateAggregateDataProviderFn(IDictionary<string, IDataSet> dataSets, DataSetCommandFactory makeCommand)
        {
            return name =>
            {
                // Unlike the record set functions, an unknown name throws KeyNotFoundException
                // here.
                var reportDataSet = dataSets[name];

                if (reportDataSet.IsNested())
                {
                    return null;
                }

                // A fresh command without parameters is built for each name; the memoizing wrapper
                // in CreateRecordSetProvider keeps one per name.
                var cmd = CreateDbCommand(makeCommand(reportDataSet, null, null));

                return cmd != null ? new FieldAliasAggregateProvider(cmd, reportDataSet) : null;
            };
        }

        private static IAggregateDataProvider CreateDbCommand(IDbCommand cmd)
        {
            // Opening the connection is a side effect of a successful match; commands that are not
            // aggregate providers are left unopened.
            if (cmd is IAggregateDataProvider provider)
            {
                cmd.Connection.Open();
                return provider;
            }
            return null;
        }

        internal static DataSetCommandFactory CreateCommandBuilder(
            DataSource[] dataSources,
            Func<ExpressionInfo, object> evalFunc,
            GrapeCity.BI.Data.DataProviders.IDataProvidersFactory dbFactories,
            ResourceLocator resourceLocator,
            Func<IDataSet, IReadOnlyList<DataParameter>, object> locateDataSource,
            Func<DataSource, GrapeCity.BI.Data.DataProviders.LoginPasswordCredentials> resolveCredentials)
        {
            return new DataSetCommandFactory((dataSet, dataSource, parameters) =>
            {
                // Only a shared data set supplies this name. Every branch below replaces the
                // incoming dataSource argument.
                string dataSourceName = null;

                // Resolve shared data set and update dataset
                if (dataSet.SharedDataSet != null)
                {
                    // The resolved definition replaces dataSet for the rest of the lambda,
                    // including the closure passed as locateDataSource.
                    dataSet = DataSetTools.ResolveSharedDataSet(dataSet, resourceLocator);
                    dataSourceName = dataSet.Query.DataSourceName;
                }

                if (!string.IsNullOrEmpty(dataSourceName))
                {
                    dataSource = new DataSource() { Name = dataSourceName, DataSourceReference = dataSourceName };
                }
                else
                {
                    // Matching ignores case; SingleOrDefault throws InvalidOperationException if
                    // two data sources match, and no match throws DataSourceNotFound.
                    dataSource = dataSources.SingleOrDefault(d =>
                        string.Equals(dataSet.Query.DataSourceName, d.Name, StringComparison.OrdinalIgnoreCase))
                        ?? throw DataProcessingException.DataSourceNotFound(dataSet.Query.DataSourceName);
                }

                if (!string.IsNullOrEmpty(dataSource.DataSourceReference))
                {
                    var dataSourceReference = dataSource.DataSourceReference;
                    dataSource = DataSourceTools.LoadSharedDataSource(resourceLocator, dataSource.DataSourceReference);
                    // A reference that cannot be loaded fails here with the original reference
                    // name, since dataSource is now null.
                    if (dataSource == null)
                    {
                        throw DataProcessingException.SharedDataSourceNotLoaded(dataSourceReference);
                    }
                }

                var connProps = dataSource.ConnectionProperties;
                if (string.IsNullOrEmpty(connProps.DataProvider))
                {
                    throw DataProcessingException.DataProviderNotSpecified(dataSet.Name);
                }

                var query = dataSet.Query;

                Tuple<string, string> credentials = null;
                // Credentials are requested only when a resolver is supplied and the connection
                // properties carry a prompt.
                if (resolveCredentials != null && !string.IsNullOrEmpty(connProps.Prompt))
                {
                    var loginPassword = resolveCredentials(dataSource);
                    credentials = Tuple.Create(loginPassword.Login, loginPassword.Password);
                }

                var result = DataProvidersFactoryExtensions.CreateCommand(
                    dbFactories,
                    connProps,
                    query,
                    evalFunc,
                    parameters,
                    resourceLocator,
                    credentials,
                    locateDataSource != null ? (Func<DataParameter[], object>)(locateDataSourceParams => locateDataSource?.Invoke(dataSet, locateDataSourceParams)) : null);
                return result;
            });
        }

        /// <summary>
        /// Equality ignores the parent data set and parent record set, so requests for the same
        /// name and parameters match whatever their parent.
        /// </summary>
        private class ArgsEqualityComparer : IEqualityComparer<GetRecordSetArgs>
        {
            public static readonly ArgsEqualityComparer Instance = new ArgsEqualityComparer();

            public bool Equals(GetRecordSetArgs x, GetRecordSetArgs y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (x == null)
                {
                    return false;
                }

                if (y == null)
                {
                    return false;
                }

                // Names are compared case-sensitively, though data set lookup ignores case, so
                // "Orders" and "orders" are keyed separately.
                if (x.Name == y.Name)
                {
                    // Null parameters count as empty; arrays must match element by element in
                    // order, using DataParameter's own Equals.
                    return (x.Parameters ?? Array.Empty<DataParameter>()).SequenceEqual(y.Parameters ?? Array.Empty<DataParameter>());
                }

                return false;
            }

            public int GetHashCode(GetRecordSetArgs obj)
            {
                // XOR of parameter hashes ignores order, which still agrees with Equals because
                // equal sequences always hash equally.
                var hashCode = obj.Name != null
                    ? obj.Name.GetHashCode()
                    : 0;

                if (obj.Parameters != null)
                {
                    foreach (var p in obj.Parameters)
                    {
                        hashCode ^= p.GetHashCode();
                    }
                }

                return hashCode;
            }
        }

        /// <summary>
        /// Lets aggregates be requested by report field name while the wrapped provider is queried
        /// by the data field behind it.
        /// </summary>
        private class FieldAliasAggregateProvider : IAggregateDataProvider
        {
            private readonly IAggregateDataProvider _dataProvider;
            private readonly IDictionary<string, string> _fieldToDataFieldMap;

            public FieldAliasAggregateProvider(IAggregateDataProvider dataProvider, IDataSet dataSetRef)
            {
                _dataProvider = dataProvider;
                // Fields without a DataField are left out; duplicate field names make ToDictionary
                // throw, and lookups are case-sensitive.
                _fieldToDataFieldMap = dataSetRef.Fields.Where(r => !string.IsNullOrEmpty(r.DataField)).ToDictionary(f => f.Name, f => f.DataField);
            }

            public AggregateFunction GetAggregateFunction(string name)
            {
                if (!_fieldToDataFieldMap.TryGetValue(name, out var dataFieldName))
                {
                    // Unmapped names return NoAggregate instead of reaching the wrapped provider.
                    return AggregateDataProviderExtension.NoAggregate;
                }

                return _dataProvider.GetAggregateFunction(dataFieldName);
            }
        }
    }
}
