/*
 * Turns report data set definitions into record sets for a page report renderer.
 * CreateRecordSetProvider returns a factory that is called once per report. Each call builds a
 * case-insensitive data set lookup, a memoized function that fetches top-level data sets through
 * database commands and derives nested ones from parent records via a precomputed field path, an
 * aggregate provider lookup, and, when an aggregate spans data sets, a top-level record set.
 * Records of commands that qualify for caching go into one dictionary that all providers from the
 * same factory share. CreateCommandBuilder supplies the commands: it resolves shared data sets and
 * data sources, credentials and the provider, then wraps the created command.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using Action = System.Action;
using DataLocateDataSourceArgs = GrapeCity.ActiveReports.Core.Rendering.Data.LocateDataSourceArgs;
using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using Field = GrapeCity.ActiveReports.PageReportModel.Field;
using LocateDataSourceArgs = GrapeCity.ActiveReports.Rendering.LocateDataSourceArgs;
using LoginPasswordCredentials = GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials;
using Report = GrapeCity.Enterprise.Data.DataEngine.Definitions.Report;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class RecordSetFactory
    {
        internal static Func<Report, IExpressionContext, RecordSetProvider> CreateRecordSetProvider(
            Func<Report, IDataSet[]> getDataSets,
            IList<Action> finalizers,
            Func<string, IExpressionContext, DataSetCommandFactory> makeCommandBuilder,
            CancellationToken token,
            bool prefetchData)
        {
            // Created once per factory rather than per report, so every provider produced by the
            // returned lambda reads and writes the same entries, keyed by GetCommandHash strings.
            var recordSetsCache = new ConcurrentDictionary<string, IEnumerable<Record>>();
            return (report, context) =>
            {
                var commandBuilder = makeCommandBuilder(report.Name, context);
                // Keys compare case-insensitively, so two data sets whose names differ only in
                // case make ToDictionary throw.
                var reportDataSets = getDataSets(report).ToDictionary(x => x.Name, x => x, StringComparer.OrdinalIgnoreCase);

                var dbRecordSetFn = CreateDbRecordSetFunc(reportDataSets, finalizers, commandBuilder, context, token, recordSetsCache);

                // Calls with equal names, parent names and parameters, as judged by
                // RecordSetArgsComparer, are treated as the same request; the last lambda is true
                // only for non-nested data sets.
                var recordSetFn = dbRecordSetFn.Memoize(true, RecordSetArgsComparer.Instance, args => !reportDataSets[args.Name].IsNested());

                if (prefetchData)
                    PrefetchData(reportDataSets, recordSetFn, token, context);

                // The aggregate lookup is memoized on the data set name alone, so each data set
                // builds its provider command through the memo rather than on every lookup.
                var aggProviderFn = CreateAggregateProviderFunc(reportDataSets, commandBuilder).Memoize(true, null, null);

                // A spanning aggregate is the first report-level field aggregate that names a
                // scope or has an argument referring to fields; only then is a top-level record
                // set needed.
                var aggs = report.Content.Fields.SelectMany(f => AggregateHelper.GetAggregates(f, true));
                var spanningAgg =
                    aggs.FirstOrDefault(
                        e => e.IsScopeSpecified || e.Arguments.Any(x => x.HasFieldRefs())); // there is dataset ref

                RecordSet topLevelRecordSet;
                if (spanningAgg == null)
                    topLevelRecordSet = null;
                else
                {
                    // Takes the first non-nested data set in dictionary enumeration order as the
                    // root.
                    var rootRecordSet = reportDataSets.Values.FirstOrDefault(d => !d.IsNested());
                    if (rootRecordSet != null)
                    {
                        // Parameters are evaluated only for a cacheable root; any other root is
                        // requested with an empty parameter array.
                        var parameters = Array.Empty<DataParameter>();
                        if (rootRecordSet.CanBeCached())
                            parameters = rootRecordSet.GetParameters(context);

                        topLevelRecordSet =
                            recordSetFn(new GetRecordSetArgs(rootRecordSet.Name, parameters, null, null));
                    }
                    else
                        throw new Exception($"The aggregate '{spanningAgg}' must specify a data set.")
                        { Data = { ["ErrorCode"] = "AggregateMustSpecifyDataSet", ["Aggregate"] = spanningAgg.ToString() } };
                }

                return RecordSetProvider.Create(recordSetFn, topLevelRecordSet,
                    a => aggProviderFn(a.Name));
            };
        }

        /// <summary>
        /// Fetches every cacheable data set up front through the memoized function, with its
        /// evaluated parameters, so later requests with equal arguments can reuse the result. When
        /// the record set has no aggregate provider, a long-running task reads every record so the
        /// rows are loaded in the background; the task is not awaited.
        /// </summary>
        static void PrefetchData(Dictionary<string, IDataSet> reportDataSets, Func<GetRecordSetArgs, RecordSet> recordSetFn, CancellationToken token, IExpressionContext context)
        {
            foreach (var ds in reportDataSets.Values
                .Where(ds => ds.CanBeCached()))
            {
                var recordSet = recordSetFn(new GetRecordSetArgs(ds.Name, ds.GetParameters(context), null, null));

                if (recordSet.AggregateDataProvider == null)
                {
                    Task.Factory.StartNew(() =>
                        // Use Count() here in order to enumerate RecordSet till the last record
                        recordSet.Records.WithCancellation(token).Count(),
                        token, // Specific token is passed in order to prevent causing race condition on canceled notification when this token's canceled.
                        TaskCreationOptions.LongRunning,
                        TaskScheduler.Current);
                }
            }
        }

        /// <summary>
        /// True only when the command text is constant, no query parameter value refers to
        /// date/time functions, and the data set is not nested; for example a constant query with a
        /// parameter bound to a report parameter qualifies, while one bound to a date/time function
        /// does not.
        /// </summary>
        private static bool CanBeCached(this IDataSet ds)
        {
            if (
                ds.Query.CommandText.IsConstant
                && ds.Query.QueryParameters.All(
                    parameter => !parameter.Value.HasDataTimeRefs()) // Parameter can't depend on DateTime function
                && !ds.IsNested())
                return true;
            return false;
        }

        /// <summary>
        /// Evaluates each query parameter's value expression in the given context, keeping the
        /// declared order and names.
        /// </summary>
        private static DataParameter[] GetParameters(this IDataSet ds, IExpressionContext ctx)
        {
            return ds.Query.QueryParameters.Select(
                parameter => new DataParameter(parameter.Name,
                                               parameter.Value.Evaluate(ctx))).ToArray();
        }

        /// <summary>
        /// Returns null for an unknown name and sends top-level data sets straight to the database
        /// function. A nested data set is read out of the records of a parent: the one supplied in
        /// the arguments when its name is an ancestor, otherwise the last entry of the ancestor
        /// chain, fetched without parameters.
        /// </summary>
        private static Func<GetRecordSetArgs, RecordSet> CreateDbRecordSetFunc(IDictionary<string, IDataSet> dataSets,
            IList<Action> finalizers,
            DataSetCommandFactory buildCommandFn,
            IExpressionContext expressionContext,
            CancellationToken token,
            IDictionary<string, IEnumerable<Record>> recordSetsCache)
        {
            var pathFn = MakePathFunc(dataSets);
            var dbRecordSetFn = GetDbRecordSetFunc(dataSets, finalizers, buildCommandFn, expressionContext, token, recordSetsCache);
            var ancestorsMap = GetAncestorsMap(dataSets);

            return args =>
            {
                if (!dataSets.TryGetValue(args.Name, out var ds))
                    return null;

                if (!ds.IsNested())
                    return dbRecordSetFn(args);

                // Every nested data set has an entry here, because GetAncestorsMap adds one for
                // each nested data set.
                var ancestors = ancestorsMap[ds.Name];

                // This branch is also taken when ParentDataSetName is null or names a data set
                // outside the chain.
                if (Array.IndexOf(ancestors, args.ParentDataSetName) < 0)
                {
                    // seems that not all parents defined so we should restore path from ancestors chain
                    var rootDataSet = dataSets[ancestors.Last()];
                    var rootRecordSet = dbRecordSetFn(new GetRecordSetArgs(rootDataSet.Name, Array.Empty<DataParameter>(), null, null));

                    return CreateNestedRecordSet(
                        rootRecordSet,
                        pathFn(ds.Name, rootDataSet.Name));
                }
                return CreateNestedRecordSet(
                    args.ParentRecordSet,
                    pathFn(ds.Name, args.ParentDataSetName));
            };
        }

        /// <summary>
        /// Maps each nested data set name to its ancestor names, starting from its direct parent
        /// and following GetParent repeatedly.
        /// </summary>
        private static Dictionary<string, string[]> GetAncestorsMap(IDictionary<string, IDataSet> reportDataSets)
        {
            var result = new Dictionary<string, string[]>();

            foreach (var ds in reportDataSets.Values.Where(ds => ds.IsNested()))
            {
                var ancestors = GetParent(ds).Flatten(GetParent).Select(parent => parent.Name).ToArray();
                result.Add(ds.Name, ancestors);
            }

            return result;

            // Local function closing over reportDataSets so it can be passed to Flatten as a
            // method group.
            IDataSet GetParent(IDataSet dataSet)
            {
                return NestedDataSetExtensions.GetParentDataSet(dataSet, reportDataSets);
            }
        }

        /// <summary>
        /// Builds the database-backed fetch; the lambda passed down finds, for a data set name and
        /// field name, the first data set declared as the child of that field.
        /// </summary>
        private static Func<GetRecordSetArgs, RecordSet> GetDbRecordSetFunc(IDictionary<string, IDataSet> dataSets,
            IList<Action> finalizers,
            DataSetCommandFactory buildCommandFn,
            IExpressionContext expressionContext,
            CancellationToken token,
            IDictionary<string, IEnumerable<Record>> recordSetsCache)
        {
            return args =>
            {
                if (!dataSets.TryGetValue(args.Name, out var ds))
                    return null;

                return CreateRecordSet(
                    finalizers,
                    buildCommandFn,
                    args.Parameters,
                    ds,
                    expressionContext,
                    token,
                    recordSetsCache,
                    (dataSetName, fieldName) => dataSets.Values.FirstOrDefault(d =>
                        NestedDataSetExtensions.IsChildOf(d, dataSetName, fieldName)));
            };
        }

        /// <summary>
        /// Two requests are equal when Name and ParentDataSetName match exactly (case-sensitive)
        /// and their parameters match element by element, with a null array counting as empty;
        /// ParentRecordSet is not compared.
        /// </summary>
        private class RecordSetArgsComparer : IEqualityComparer<GetRecordSetArgs>
        {
            public static readonly RecordSetArgsComparer Instance = new RecordSetArgsComparer();

            public bool Equals(GetRecordSetArgs x, GetRecordSetArgs y)
            {
                if (x == y)
                    return true;

                if (x == null || y == null)
                    return false;

                if (x.Name == y.Name && x.ParentDataSetName == y.ParentDataSetName)
                    return (x.Parameters ?? Array.Empty<DataParameter>()).SequenceEqual(y.Parameters ?? Array.Empty<DataParameter>());

                return false;
            }

            public int GetHashCode(GetRecordSetArgs obj)
            {
                // XOR makes the hash independent of parameter order, which stays consistent with
                // Equals because equal sequences always produce equal hashes; null and empty
                // parameter arrays both contribute nothing.
                var result = obj.Name?.GetHashCode() ?? 0;
                result ^= obj.ParentDataSetName?.GetHashCode() ?? 0;
                if (obj.Parameters != null)
                {
                    foreach (var param in obj.Parameters)
                    {
                        result ^= param.GetHashCode();
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Lets aggregates be requested by report field name by translating it to the underlying
        /// DataField before asking the wrapped provider.
        /// </summary>
        class CachedAggregateProvider : IAggregateDataProvider
        {
            readonly IAggregateDataProvider original;
            readonly IDictionary<string, string> columnMap;

            public CachedAggregateProvider(IAggregateDataProvider original, IDataSet dataSet)
            {
                this.original = original;
                // Fields without a DataField are left out, so GetAggregateFunction returns
                // NoAggregate for them; duplicate field names make ToDictionary throw.
                columnMap = dataSet.Fields
                    .Where(f => !string.IsNullOrEmpty(f.DataField))
                    .ToDictionary(f => f.Name, f => f.DataField);
            }

            public AggregateFunction GetAggregateFunction(string fieldName)
            {
                if (!columnMap.TryGetValue(fieldName, out var dataField))
                    return AggregateDataProviderExtension.NoAggregate;

                return original.GetAggregateFunction(dataField);
            }
        }

        /// <summary>
        /// Numbers data sets by enumeration order and, for each nested one, collects (parent data
        /// set name, parent field name) pairs along its chain, dropping pairs with no field. The
        /// returned function looks up the field path from a given ancestor down to the data set and
        /// throws for null or unknown names.
        /// </summary>
        private static Func<string, string, string[]> MakePathFunc(IDictionary<string, IDataSet> reportDataSets)
        {
            var ind = 0;
            var dsIndexes = reportDataSets.ToDictionary(kvp => kvp.Key, c => ind++);
            var chains = reportDataSets.Where(kvp => kvp.Value.IsNested()).ToDictionary(kvp => kvp.Key,
                kvp => kvp.Value.Flatten(dataSet => NestedDataSetExtensions.GetParentDataSet(dataSet, reportDataSets))
                    .Select(ds => Tuple.Create(ds?.GetParentDataSetName(), ds?.GetParentFieldName()))
                    .Where(t => t.Item2 != null));
            var pathMap = MakePathMap(reportDataSets, dsIndexes, chains);

            return (dataSetName, parentDataSetName) =>
            {
                if (parentDataSetName == null)
                    throw new ArgumentNullException(nameof(parentDataSetName));

                if(!dsIndexes.TryGetValue(dataSetName, out var ind1))
                    throw new InvalidOperationException($"Cannot find path to the '{dataSetName}' data set.");

                if(!dsIndexes.TryGetValue(parentDataSetName, out var ind2))
                    throw new InvalidOperationException($"Cannot find path to the parent data set: '{parentDataSetName}'.");

                return pathMap[ind1][ind2];
            };
        }

        /// <summary>
        /// Builds map[child][ancestor] as the field names to follow from the ancestor's records
        /// down to the child. For example, if C hangs off B's field "b2c" and B off A's field
        /// "a2b", and the chain yields C, B, A, then pushing "b2c" stores map[C][B] = ["b2c"], and
        /// pushing "a2b" stores map[C][A] = ["a2b", "b2c"], since Stack.ToArray lists the newest
        /// entry first.
        /// </summary>
        private static string[][][] MakePathMap(IDictionary<string, IDataSet> reportDataSets, Dictionary<string, int> dsIndexes, Dictionary<string, IEnumerable<Tuple<string, string>>> chains)
        {
            var map = new string[reportDataSets.Count][][];
            foreach (var chain in chains)
            {
                var dsInd = dsIndexes[chain.Key];
                map[dsInd] = new string[reportDataSets.Count][];
                var stack = new Stack<string>(chain.Value.Count());
                foreach (var pair in chain.Value)
                {
                    stack.Push(pair.Item2);
                    map[dsInd][dsIndexes[pair.Item1]] = stack.ToArray();
                }
                for (int i = 0; i < reportDataSets.Count; i++)
                {
                    // Indexes left unset, other than the data set itself, get the full path from
                    // the outermost ancestor, as if navigation started at the root.
                    if (map[dsInd][i] == null || map[dsInd][i].Length == 0)
                    {
                        if (i != dsInd)
                            map[dsInd][i] = stack.ToArray();
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// Caching is allowed only when the command implements ICacheableCommand and reports
        /// CanBeCached, it has no parameters, and every data set field's Value equals
        /// ExpressionInfo.EmptyString.
        /// </summary>
        private static bool CommandCanBeCached(IDbCommand cmd, Collection<Field> fields)
        {
            if(!(cmd is ICacheableCommand cacheableCommand) || cacheableCommand != null && !cacheableCommand.CanBeCached)
                return false;
            
            if (cmd.Parameters != null && cmd.Parameters.Count > 0)
                return false;

            if (fields.Where(f => f.Value != ExpressionInfo.EmptyString).FirstOrDefault() != null)
                return false;
            
            return true;
        }
        
        /// <summary>
        /// Builds the cache key from the data set name, connection string, command text and an XOR
        /// of field name hashes, so the same fields listed in another order give the same key.
        /// </summary>
        private static string GetCommandHash(IDbCommand cmd, IDataSet ds)
        {
            var columnsHash = 0;
            foreach (var column in ds.Fields)
            {
                columnsHash ^= column.Name.GetHashCode();
            }
            return $"{ds.Name}:{cmd.Connection.ConnectionString}/{cmd.CommandText}/{columnsHash}";
        }

        /// <summary>
        /// Non-cacheable commands always fetch fresh records; otherwise the first fetch for a key
        /// is stored and handed to every later request with the same key.
        /// </summary>
        private static IEnumerable<Record> GetRecordsCached(IDbCommand cmd, IDataSet ds, IExpressionContext ctx,
            CancellationToken token, IDictionary<string, IEnumerable<Record>> cache, Func<string, string, IDataSet> parentDataSetGetter)
        { 
            if(!CommandCanBeCached(cmd, ds.Fields))
                return RecordsAdapter.GetRecords(cmd, ds, ctx, token, parentDataSetGetter);

            var key = GetCommandHash(cmd, ds);
            
            if (cache.TryGetValue(key, out var records))
                return records;

            records = RecordsAdapter.GetRecords(cmd, ds, ctx, token, parentDataSetGetter);
            cache[key] = records;

            return records;
        }

        /// <summary>
        /// Builds the command with no parent record, gets its records (possibly shared through the
        /// cache) and registers a finalizer for buffered results. The aggregate provider is
        /// resolved lazily, and resolving it opens the command's connection.
        /// </summary>
        internal static RecordSet CreateRecordSet(IList<Action> finalizers,
            DataSetCommandFactory buildCommandFn,
            DataParameter[] parameters,
            IDataSet dataSet,
            IExpressionContext ctx,
            CancellationToken token,
            IDictionary<string, IEnumerable<Record>> recordSetsCache,
            Func<string, string, IDataSet> parentDataSetGetter)
        {
            var cmd = buildCommandFn(dataSet,null, parameters);
            var records = GetRecordsCached(cmd, dataSet, ctx, token, recordSetsCache, parentDataSetGetter);
            if (finalizers != null && records is IBuffer<Record>)
                MakeFinalizer(finalizers, (IBuffer<Record>)records);

            // For aggregate-capable commands this reads the first record before the record set is
            // returned.
            if (cmd is IAggregateDataProvider)
                records.FirstOrDefault();

            return new RecordSet(records, () => GetAggDataProvider(cmd));
        }

        /// <summary>
        /// Nested record sets never offer an aggregate provider.
        /// </summary>
        internal static RecordSet CreateNestedRecordSet(RecordSet parentRecordSet, string[] path)
        {
            if (parentRecordSet == null)
                throw new ArgumentNullException("Cannot evaluate nested data set due to the parent recordset is null");

            return new RecordSet(GetRecords(parentRecordSet.Records, 0, path), () => null);
        }

        /// <summary>
        /// Reads, in each record, the field named by the current path step, treats its value as a
        /// record collection (empty if it is not one) and recurses on the next step. With path
        /// ["a2b", "b2c"], the A records yield all C records under all of their B records, lazily.
        /// </summary>
        static IEnumerable<Record> GetRecords(IEnumerable<Record> records, int currentIndexInPath, string[] path)
        {
            if (currentIndexInPath < path.Length)
                return records
                    .Select(r => r[path[currentIndexInPath]].ToObject() as IEnumerable<Record> ?? Array.Empty<Record>())
                    .SelectMany(r => GetRecords(r, currentIndexInPath + 1, path));
            return records;
        }

        /// <summary>
        /// The finalizer holds only a weak reference; when it runs and the buffer is still alive,
        /// it buffers the remaining records.
        /// </summary>
        static void MakeFinalizer(IList<Action> finalizers, IBuffer<Record> records)
        {
            // Not all code paths will enumerate records to the end.
            // Keeping a hard reference to them can cause a memory leak.
            var weakRef = new WeakReference<IBuffer<Record>>(records);

            finalizers.Add(() =>
            {
                if (weakRef.TryGetTarget(out var r))
                    r.BufferizeAll();
            });
        }

        /// <summary>
        /// Returns null for nested data sets or when the command is not an aggregate provider; an
        /// unknown name throws from the dictionary indexer. The command is built without parent
        /// record or parameters.
        /// </summary>
        private static Func<string, IAggregateDataProvider> CreateAggregateProviderFunc(
            IDictionary<string, IDataSet> dataSets, DataSetCommandFactory buildCommandFn)
        {
            return dataSetName =>
            {
                var dataSet = dataSets[dataSetName];
                if (dataSet.IsNested())
                    return null;

                var cmd = buildCommandFn(dataSet, null, null);
                var provider = GetAggDataProvider(cmd);
                return provider != null
                    ? new CachedAggregateProvider(provider, dataSet)
                    : null;
            };
        }

        /// <summary>
        /// Opens the command's connection on every call that finds an aggregate provider.
        /// </summary>
        static IAggregateDataProvider GetAggDataProvider(IDbCommand cmd)
        {
            if (cmd is IAggregateDataProvider dataParameters)
            {
                cmd.Connection.Open();
                return dataParameters;
            }
            return null;
        }

        /// <summary>
        /// Returns a command factory. Each call resolves a shared data set if one is referenced,
        /// selects the data source, loads a shared data source when referenced, checks the provider
        /// and connection string, asks for credentials only when the connection defines a prompt,
        /// and wraps the created command together with the provider's cache-capable adapter.
        /// </summary>
        internal static DataSetCommandFactory CreateCommandBuilder(
            DataSource[] dataSources,
            Func<ExpressionInfo, object> evalFunc,
            IDataProvidersFactory dbFactories,
            ResourceLocator resourceLocator,
            Func<LocateDataSourceArgs, object> locateDataSource,
            Func<DataSource, LoginPasswordCredentials> resolveCredentials)
        {
            return (dataSet, parentRecord, parameters) =>
            {
                string sharedDataSourceId = null;

                if (dataSet.SharedDataSet != null)
                {
                    dataSet = SharedDataSetResolver.ResolveSharedDataSet(dataSet, resourceLocator);
                    sharedDataSourceId = dataSet.Query.DataSourceName;
                }

                // A shared data set's source becomes a placeholder whose reference is loaded
                // below; otherwise exactly one source must match case-insensitively, and
                // SingleOrDefault throws if several do.
                var dataSource = !string.IsNullOrEmpty(sharedDataSourceId)
                    ? new DataSource { Name = sharedDataSourceId, DataSourceReference = sharedDataSourceId }
                    : dataSources.SingleOrDefault(d =>
                            string.Equals(dataSet.Query.DataSourceName, d.Name, StringComparison.OrdinalIgnoreCase))
                      ?? throw DataProcessingException.DataSourceNotFound(dataSet.Query.DataSourceName);

                if (!string.IsNullOrEmpty(dataSource.DataSourceReference))
                {
                    var referenceName = dataSource.DataSourceReference;
                    dataSource = DataSourceTools.LoadSharedDataSource(resourceLocator, dataSource.DataSourceReference);
                    if (dataSource == null)
                        throw DataProcessingException.SharedDataSourceNotLoaded(referenceName);
                }

                var connProps = dataSource.ConnectionProperties;
                if (string.IsNullOrEmpty(connProps.DataProvider))
                    throw DataProcessingException.DataProviderNotSpecified(dataSet.Name);

                var query = dataSet.Query;

                var credentials = LoginPasswordCredentials.Empty;
                if (resolveCredentials != null && !string.IsNullOrEmpty(connProps.Prompt))
                {
                    var cred = resolveCredentials(dataSource);
                    // Copies login and password into a new credentials object instead of keeping
                    // the returned instance.
                    credentials = new LoginPasswordCredentials(cred.Login, cred.Password);
                }

                var validationResults = connProps.ConnectString.Validate();
                if (!validationResults.IsValid)
                {
                    throw DataProcessingException.InvalidConnectionStringExpression(dataSource.Name,
                        validationResults.ErrorDetails);
                }

                try
                {
                    var createdCmd = dbFactories.CreateCommand(connProps, query, evalFunc, parameters, resourceLocator,
                        credentials,
                        locateDataSource != null
                            ? args => locateDataSource(new LocateDataSourceArgs(null, dataSet, args.Parameters.Select(p => new DataParameter(p.ParameterName, p.Value)).ToArray(), args.Name))
                            : (Func<DataLocateDataSourceArgs, object>)null
                        );
                    // The cast yields null when the adapter does not support caching, and the
                    // wrapper then receives null.
                    var cacheAdapter = dbFactories.GetAdapter(connProps.DataProvider) as IDbCommandAdapterWithCache;
                    return new DbCommandWrapper(createdCmd, cacheAdapter);
                }
                catch (Exception ex) when (!(ex is DataProcessingException))
                {
                    throw DataBindingException.OpenConnectionFailed(dataSet.Name, ex);
                }
            };
        }
    }
}
