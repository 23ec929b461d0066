/*
 * Lists the connection string names the designer may offer and resolves each name to a data
 * provider invariant name. The constructor maps each registered ADO.NET provider factory that can
 * be created to its factory type's assembly-qualified name. It also loads the package's connection
 * string settings when an IPackageService is registered. Without that service, names and providers
 * come from ConnectionStringNames instead. ConnectionStringsNames keeps a name only if its
 * provider is empty or matches a configured data provider by factory type, and records each match
 * in a static map that GetProviderName checks first.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
  internal class ConnectionStringsService : IConnectionStringsService
  {
    /// <summary>
    /// Kept so IsRuntimeMode can look up the package service again on every call.
    /// </summary>
    private readonly IServiceProvider _provider;
    private IConfigurationManager _reportingConfiguration { get; }
    private IList<ConnectionStringSettings> _connectionStringsSettings { get; }
    /// <summary>
    /// Key is the provider invariant name, value the factory type's assembly-qualified name. It
    /// holds only providers whose factory could be created.
    /// </summary>
    private readonly Dictionary<string, string> _availableProviderFactoriesNames = new Dictionary<string, string>();

    /// <summary>
    /// Filled once by the constructor in the order of the package settings; it stays empty when no
    /// package service is registered.
    /// </summary>
    private List<string> _connectionStringsNames = new List<string>();

    private ConnectionStringsService(IServiceProvider provider)
    {
      // Prefers a registered configuration manager. Otherwise it builds one over the registered
      // IConfigurationProvider, or over a DefaultConfigurationProvider when none is registered.
      _reportingConfiguration = provider.GetService(typeof(IConfigurationManager)) as IConfigurationManager
        ?? new ReportingConfiguration((provider.GetService(typeof(IConfigurationProvider)) as IConfigurationProvider) ?? new DefaultConfigurationProvider());

      foreach (DataRow row in DbProviderFactories.GetFactoryClasses().Rows)
      {
        string name = (string)row["InvariantName"];
        try
        {
          // A factory that fails to load is skipped. Its invariant name stays out of the map, so
          // ConnectionStringsNames later drops the names that use it.
          DbProviderFactory factory = DbProviderFactories.GetFactory(name);
          _availableProviderFactoriesNames[name] = factory.GetType().AssemblyQualifiedName;
        }
        catch { }
      }
      
      var host = provider.GetService((typeof(IPackageService))) as IPackageService;
      _provider = provider;
      // Null when no package service is registered or when the service returns null; both cases
      // become an empty list.
      IList<ConnectionStringSettings>? connectionStringsSettings = host?.GetConnectionStringSettings();
      if (connectionStringsSettings == null)
      {
        connectionStringsSettings = new List<ConnectionStringSettings>();
      }

      _connectionStringsSettings = connectionStringsSettings;
      foreach (var connectionStringSettings in _connectionStringsSettings)
      {
        _connectionStringsNames.Add(connectionStringSettings.Name);
      }
    }

    /// <summary>
    /// Runtime mode here means only that no IPackageService is registered.
    /// </summary>
    private bool IsRuntimeMode()
    {
      return _provider.GetService((typeof(IPackageService))) as IPackageService == null;
    }

    /// <summary>
    /// Each call builds a new instance, which repeats the provider factory scan.
    /// </summary>
    public static ConnectionStringsService Instance(IServiceProvider provider)
    {
      return new ConnectionStringsService(provider);
    }

    public IReadOnlyCollection<string> ConnectionStringsNames
    {
      get
      {
        IEnumerable<string> names = IsRuntimeMode() ? ConnectionStringNames.AllNames : _connectionStringsNames;
        List<string> result = new List<string>(names.Count<string>());
        foreach (string name in names)
        {
          // A name already resolved by an earlier pass is kept without being checked again.
          if (_providersRenamed.ContainsKey(name))
          {
            result.Add(name);
          }
          else
          {
            var provName = GetProviderName(name);
            if (string.IsNullOrEmpty(provName))
            {
              result.Add(name);
            }
            else if (_availableProviderFactoriesNames.ContainsKey(provName))
            {
              var providerAssemblyInfo = _availableProviderFactoriesNames[provName];
              // A provider is accepted only when a configured data provider has the same factory
              // type. For example, a name whose provider P maps to factory type T matches the
              // DataProviderInfo whose AssemblyQualifiedName is T, and that entry's InvariantName
              // is stored for the name. Names whose provider is missing from the factory map, or
              // that match nothing, are left out of the result.
              var provider = _reportingConfiguration.DataProviders.FirstOrDefault(a => a.AssemblyQualifiedName == providerAssemblyInfo);
              if (!provider.Equals(default(DataProviderInfo)))
              {
                _providersRenamed[name] = provider.InvariantName;
                result.Add(name);
              }
            }
          }
        }

        return result;
      }
    }

    /// <summary>
    /// Lookup order is: the static map (case-insensitive), then ConnectionStringNames in runtime
    /// mode, then the package settings matched by exact, case-sensitive name. It returns null when
    /// no setting matches.
    /// </summary>
    public string? GetProviderName(string? name)
    {
      string connectionStringName = name;
      // The emptiness check keeps a null name from reaching the dictionary, which would throw on a
      // null key.
      if (!string.IsNullOrEmpty(connectionStringName) && _providersRenamed.ContainsKey(connectionStringName))
        return _providersRenamed[connectionStringName];
      if (IsRuntimeMode())
      {
        return ConnectionStringNames.GetProviderName(connectionStringName);
      }

      var setting = _connectionStringsSettings.FirstOrDefault(by => by.Name == connectionStringName);
      return setting?.ProviderName;
    }

    /// <summary>
    /// Static, so it is shared by every instance and outlives them. It is written only by the
    /// ConnectionStringsNames getter, so GetProviderName returns a mapped name only after that
    /// getter has run.
    /// </summary>
    private static Dictionary<string, string> _providersRenamed =
      new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
  }
}
