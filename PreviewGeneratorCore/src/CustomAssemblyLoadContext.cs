/*
 * Supplies a collectible load context that finds assemblies for a report and its data providers in
 * three steps: the dependency resolver built from this program's own location, a fixed table
 * mapping a provider id to a factory type already linked into this program, and a file-name search
 * among the runtime directory's and the report folder's DLLs. ResolveForDefaultContext is meant
 * for the default context's Resolving event. It tries the report folder first, then falls back to
 * this context's Load. Unmanaged libraries are looked up only through the dependency resolver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Data.Common;

// ★ Provider クラス群 using
using Microsoft.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SQLite;
using Npgsql;
using MySqlConnector;
using GrapeCity.ActiveReports.Core.DataProviders.Excel;

namespace PreviewGeneratorCore
{
    public class CustomAssemblyLoadContext : AssemblyLoadContext
    {
        // DataProviderId → Factory生成 Lambda
        private static readonly Dictionary<string, Func<Type>> DataProviderFactories = new()
        {
            // 必要なだけ追加。id は project.rdlx に記載の id 属性。
            ["Microsoft.Data.SqlClient"] = () => SqlClientFactory.Instance.GetType(),
            ["System.Data.OleDb"] = () => OleDbFactory.Instance.GetType(),
            ["System.Data.Odbc"] = () => OdbcFactory.Instance.GetType(),
            ["System.Data.SQLite"] = () => SQLiteFactory.Instance.GetType(),
            ["Npgsql"] = () => NpgsqlFactory.Instance.GetType(),
            ["MySqlConnector"] = () => MySqlConnectorFactory.Instance.GetType(),
            ["SOLDENIX.ActiveReports.Core.DataProviders.Excel"] = () => typeof(ExcelDataProviderFactory),
        };

        private readonly string _binPath;
        private readonly List<string> _assemblies;

        private readonly HashSet<string> _resolvingAssemblies = new();

        private readonly AssemblyDependencyResolver _resolver;

        public CustomAssemblyLoadContext(string binPath) : base(isCollectible: true)
        {
            _binPath = binPath;
            var myDir = Assembly.GetExecutingAssembly().Location;
            _resolver = new AssemblyDependencyResolver(myDir);
            var runtimeDirectory = RuntimeEnvironment.GetRuntimeDirectory();

            var runtimeFiles = Directory.GetFiles(runtimeDirectory, "*.dll");
            // Every DLL in the report folder except the performance-counter assembly, matched
            // case-insensitively, becomes a candidate for the name search in Load.
            var rdlxFiles = Directory.GetFiles(binPath, "*.dll")
                .Where(f => !Path.GetFileName(f).Equals("System.Diagnostics.PerformanceCounter.dll", StringComparison.OrdinalIgnoreCase))
                .ToArray();

            // Runtime files come first, so when a file name exists in both folders the search in
            // Load finds the runtime copy.
            _assemblies = new List<string>(runtimeFiles);
            _assemblies.AddRange(rdlxFiles);
        }

        public Assembly? ResolveForDefaultContext(AssemblyLoadContext context, AssemblyName name)
        {
            // Add returns false when this name is already being resolved further up the call
            // stack, so the nested request is declined instead of recursing; finally removes the
            // name again even on failure.
            if (!_resolvingAssemblies.Add(name.Name)) return null;
            try
            {
                // A copy in the report folder is loaded into the requesting context itself; if
                // that load throws, the search continues below.
                var candidate = Path.Combine(_binPath, name.Name + ".dll");
                if (File.Exists(candidate))
                {
                    try { return context.LoadFromAssemblyPath(candidate); }
                    catch { /* 失敗→下のフォールバックへ */ }
                }

                // Falls back to this context, which runs Load; any failure becomes null, leaving
                // the name unresolved.
                try { return LoadFromAssemblyName(name); }
                catch { return null; }
            }
            finally { _resolvingAssemblies.Remove(name.Name); }
        }

        protected override Assembly? Load(AssemblyName assemblyName)
        {
            var providerInstanceType = string.Empty;
            // .NET Core の依存関係解決
            var assemblyPath = _resolver.ResolveAssemblyToPath(assemblyName);
            // The resolver reads this program's own dependency data, so this step covers what the
            // program ships with; an empty or nonexistent path falls through.
            if (!string.IsNullOrEmpty(assemblyPath) && File.Exists(assemblyPath))
            {
                return LoadFromAssemblyPath(assemblyPath);
            }

            // Factory の探索
            if (DataProviderFactories.TryGetValue(assemblyName.Name, out var factory))
            {
                // Calling the lambda touches the provider type, which loads its assembly; that
                // file's location is then loaded into this context.
                providerInstanceType = factory().Assembly.Location;
                return LoadFromAssemblyPath(providerInstanceType);
            }

            // カスタムパス探索
            string dllName = assemblyName.Name + ".dll";
            // Matches by path suffix: a request for Foo takes the first path ending in Foo.dll.
            // Null lets the runtime continue with its own probing.
            var assembly = _assemblies.FirstOrDefault(a => a.EndsWith(dllName));
            if (assembly != null)
            {
                return LoadFromAssemblyPath(assembly);
            }

            return null;
        }

        protected override IntPtr LoadUnmanagedDll(string unmanagedDllName)
        {
            // Only the dependency resolver is asked; IntPtr.Zero hands the search back to the
            // runtime's default probing.
            var unmanagedDllPath = _resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
            if (!string.IsNullOrEmpty(unmanagedDllPath))
            {
                return LoadUnmanagedDllFromPath(unmanagedDllPath);
            }

            return IntPtr.Zero;
        }
    }
}
