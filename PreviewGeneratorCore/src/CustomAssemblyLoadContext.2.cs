/*
 * Loads a report assembly's dependencies into a separate, collectible load context. A requested
 * assembly is looked up first through a dependency resolver built from this tool's own location,
 * then through a fixed table of data provider names, and last by file name among DLLs in the
 * runtime directory and the report's bin directory. Native libraries are resolved only through the
 * resolver.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;

namespace PreviewGeneratorCore;

public class CustomAssemblyLoadContext : AssemblyLoadContext
{
    private readonly string _bin;
    private readonly List<string> _assemblies;
    private readonly AssemblyDependencyResolver _resolver;

    /// <summary>
    /// Passing true to the base constructor makes the context collectible.
    /// </summary>
    public CustomAssemblyLoadContext(string binPath) : base(true)
    {
        this._bin = binPath;
        var entryAssemblyPath = Assembly.GetExecutingAssembly().Location;
        _resolver = new AssemblyDependencyResolver(entryAssemblyPath);

        string[] runtimeAssemblies = Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll");
        string[] binAssemblies = Directory.GetFiles(binPath, "*.dll")
            .Where(f => !Path.GetFileName(f).Equals(
                        "System.Diagnostics.PerformanceCounter.dll", StringComparison.OrdinalIgnoreCase))
            .ToArray();

        // Runtime DLLs go in before bin DLLs, so when a name exists in both places the lookup in
        // Load finds the runtime copy first.
        this._assemblies = new List<string>(runtimeAssemblies);
        this._assemblies.AddRange(binAssemblies);
    }

    /// <summary>
    /// Maps an assembly simple name to a provider type this tool already references, so that
    /// assembly is loaded from the location of the copy this tool holds rather than from the
    /// report's folder.
    /// </summary>
    private static readonly Dictionary<string, Func<Type>> DataProviderFactories = new()
    {
        ["Microsoft.Data.SqlClient"] = () => Microsoft.Data.SqlClient.SqlClientFactory.Instance.GetType(),
        ["System.Data.OleDb"] = () => System.Data.OleDb.OleDbFactory.Instance.GetType(),
        ["System.Data.Odbc"] = () => System.Data.Odbc.OdbcFactory.Instance.GetType(),
        ["System.Data.SQLite"] = () => System.Data.SQLite.SQLiteFactory.Instance.GetType(),
        ["Npgsql"] = () => Npgsql.NpgsqlFactory.Instance.GetType(),
        ["MySqlConnector"] = () => MySqlConnector.MySqlConnectorFactory.Instance.GetType(),
        ["SOLDENIX.ActiveReports.Core.DataProviders.Excel"] =
            () => typeof(GrapeCity.ActiveReports.Core.DataProviders.Excel.ExcelDataProviderFactory)
    };

    protected override Assembly Load(AssemblyName assemblyName)
    {
        var path = string.Empty;

        //Try to resolve the assembly path using standard .deps.json and .dll.config approach.
        var appLocalPath = _resolver.ResolveAssemblyToPath(assemblyName);
        if (!string.IsNullOrEmpty(appLocalPath) && File.Exists(appLocalPath))
        {
            return LoadFromAssemblyPath(appLocalPath);
        }

        try
        {
            if (DataProviderFactories.TryGetValue(assemblyName.Name, out var factory))
            {
                path = factory().Assembly.Location;
                return LoadFromAssemblyPath(path);
            }
        }
        catch (Exception)
        {
            throw;
        }

        string dllName = assemblyName.Name + ".dll";
        // Matches on the path's ending: a request for Npgsql takes the first listed path ending in
        // Npgsql.dll.
        string? found = _assemblies.FirstOrDefault(a => a.EndsWith(dllName));
        if (found is not null)
        {
            return LoadFromAssemblyPath(found);
        }

        // Returning null leaves the request to the default load context.
        return null;
    }

    protected override IntPtr LoadUnmanagedDll(string unmanagedDllName)
    {
        // Try to resolve unmanaged dlls from .deps.json (aka native dlls)
        string nativeLibPath = _resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
        if (!string.IsNullOrEmpty(nativeLibPath))
        {
            return LoadUnmanagedDllFromPath(nativeLibPath);
        }

        // IntPtr.Zero lets the runtime fall back to its default native library search.
        return IntPtr.Zero;
    }
}
