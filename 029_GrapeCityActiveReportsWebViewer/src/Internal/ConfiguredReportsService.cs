/*
 * Resolves a report id to a loaded report object and to a ResourceLocator for its dependencies. It
 * first asks the host delegates for a descriptor and a stream, loading RDL, snapshot, RPX or RDF
 * content by descriptor type. If the store has nothing, it falls back to the code-based service
 * and then the runtime service. Loaded RDL reports and store-backed reports get a
 * ReportResourceLocator, which tries embedded data, the report store, host resources, any wrapped
 * locator and finally files under the root folder.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Xml;
  using GrapeCity.ActiveReports;
  using GrapeCity.ActiveReports.Configuration;
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Rdl.Persistence;

  /// <summary>
  /// Provides a stucture of report properties and provider of the report by id
  /// </summary>
  internal class ConfiguredReportsService : IReportsService
  {
    private readonly GetReportFn _getReport;
    private readonly GetReportDescriptorFn _getReportDescriptor;
    private readonly GetResourceFn _getResourceStream;
    private readonly Func<IConfigurationProvider> _config;
    private readonly DirectoryInfo _rootFolder;
    private readonly IReportsService _codeBasedService;
    private readonly IReportsService _runtimeService;
    private readonly Func<System.Collections.Generic.IList<DataProviderInfo>> _dataProviders;

    /// <summary>
    /// Only the first four arguments are required; a null codeBasedService or runtimeService simply
    /// drops that fallback.
    /// </summary>
    public ConfiguredReportsService(GetReportFn getReport, GetReportDescriptorFn getReportDescriptor, GetResourceFn getResource, Func<IConfigurationProvider> config, DirectoryInfo rootFolder = null, IReportsService codeBasedService = null, IReportsService runtimeService = null, Func<System.Collections.Generic.IList<DataProviderInfo>> dataProviders = null)
    {
      this._getReport = getReport;
      this._getReportDescriptor = getReportDescriptor;
      this._getResourceStream = getResource;
      this._config = config;
      this._rootFolder = rootFolder;
      this._codeBasedService = codeBasedService;
      this._runtimeService = runtimeService;
      _dataProviders = dataProviders;
    }

    // Get a report from a store
    public object GetReport(string reportId)
    {
      // For example "sales%2Fq1.rdlx" becomes "sales/q1.rdlx"; the same unescaped id is passed to
      // both store delegates.
      var unescaped = UnescapeReportId(reportId);

      var desc = this._getReportDescriptor(unescaped);
      var rdlFile = this._getReport(unescaped);
      // Both the descriptor and the stream must be non-null; the stream is disposed once the
      // loader returns. Otherwise control reaches the code-based and runtime fallbacks, and the
      // exception carries the id as received, still escaped.
      if (desc != null && rdlFile != null)
        using (rdlFile)
          switch (desc.Type)
          {
            case ReportType.RdlXml:
            case ReportType.RdlMasterXml:
              return this.LoadRdlReport(rdlFile, unescaped);
            case ReportType.RdlDataSnapshot:
              return ReportLoader.LoadRdlSnapshot(rdlFile);
            case ReportType.RpxXml:
              return this.LoadRpx(rdlFile, unescaped);
            case ReportType.Rdf:
              return ReportLoader.LoadRdf(rdlFile, unescaped);
            default:
              throw ViewerException.UnsupportedReportType();
          }

      // if report is not found at store try to layout report in code 
      return this._codeBasedService?.GetReport(unescaped)
        // and if it still not found try to retrieve the report from run-time cache
        ?? this._runtimeService?.GetReport(unescaped)
        // and report not found in run-time cache
        ?? throw new ReportNotFoundException(reportId);
    }

    // Build non default resource locator that passed from the host application
    public ResourceLocator GetResourceLocator(string reportId)
    {
      var unescaped = UnescapeReportId(reportId);
      var desc = this._getReportDescriptor(unescaped);
      // The stream is opened only to test that the report exists in the store and is disposed when
      // the block ends.
      using (var rdlFile = this._getReport(unescaped))
      {
        // The type list matches the loadable cases in GetReport, so store-backed reports get a
        // locator with no wrapped locator, which falls back to DefaultResourceLocator.
        if (desc != null && rdlFile != null &&
            (desc.Type == ReportType.RdlXml || desc.Type == ReportType.RdlMasterXml ||
             desc.Type == ReportType.RdlDataSnapshot || desc.Type == ReportType.RpxXml ||
             desc.Type == ReportType.Rdf))
          return new ReportResourceLocator(this._getResourceStream, this._getReport, null, this._rootFolder);

        // The cast keeps the second operand typed as object; report stays null when neither
        // service knows the id.
        var report = this._codeBasedService?.GetReport(unescaped) ?? (object) this._runtimeService?.GetReport(unescaped);

        ResourceLocator locator = null;
        switch (report)
        {
          case SectionReport sectionReport:
            locator = sectionReport.ResourceLocator;
            break;
          case PageReport pageReport:
            locator = pageReport.ResourceLocator;
            break;
          case Report rep:
            locator = rep.Site?.GetService(typeof(ResourceLocator)) as ResourceLocator;
            break;
        }
        // A null locator is wrapped too, so the caller always gets a locator that consults the
        // store and host callbacks first.
        return locator is ReportResourceLocator ? locator : new ReportResourceLocator(_getResourceStream, _getReport, locator, _rootFolder);
      }
    }

    /// <summary>
    /// Resolution order in GetResource: embedded data, report layouts from the store, skip absolute
    /// web links for external resources, host resource callback, wrapped non-default locator, then
    /// files under the root folder.
    /// </summary>
    private class ReportResourceLocator : ResourceLocator
    {
      private readonly GetResourceFn _getResource;
      private readonly GetReportFn _getReport;
      private ResourceLocator _resourceLocator;
      private DirectoryInfo _rootFolder;
      private const string EmbeddedDataPrefix = "data:";
      private const string _http = "http://";
      private const string _https = "https://";

      public ReportResourceLocator(GetResourceFn getResource, GetReportFn getReport, ResourceLocator resourceLocator,
        DirectoryInfo rootFolder)
      {
        _getResource = getResource;
        _getReport = getReport;
        _resourceLocator = resourceLocator ?? new DefaultResourceLocator();
        _rootFolder = rootFolder;
      }

      public override Resource GetResource(ResourceInfo resourceInfo)
      {
        // A null name or a "data:" URI is handed to the wrapped locator; if it yields no value,
        // lookup continues below.
        if (((resourceInfo.Name == null) || resourceInfo.Name.StartsWith(EmbeddedDataPrefix)))
        {
          var embeddedResource = _resourceLocator.GetResource(resourceInfo);
          if (embeddedResource.Value != null)
            return embeddedResource;
        }

        // Layout and data resources such as subreports or master reports are read through the same
        // delegate as top-level reports.
        if (resourceInfo.Type == ResourceType.RdlData || resourceInfo.Type == ResourceType.RdlMasterData ||
            resourceInfo.Type == ResourceType.RdlLayout || resourceInfo.Type == ResourceType.RdlMasterLayout ||
            resourceInfo.Type == ResourceType.Rpx)
        {
          var stream = _getReport(resourceInfo.Name);
          if (stream != null)
            return new Resource(stream, new Uri(resourceInfo.Name, UriKind.RelativeOrAbsolute));
        }

        if (!String.IsNullOrEmpty(resourceInfo.Name))
        {
          if (resourceInfo.Name.StartsWith(_http) || resourceInfo.Name.StartsWith(_https))
          {
            // Well-formed absolute http or https links of type ExternalResource return the default
            // Resource, so they are not loaded here.
            if (Uri.IsWellFormedUriString(resourceInfo.Name, UriKind.Absolute) && resourceInfo.Type == ResourceType.ExternalResource)
              return default;
          }
        }

        // The host callback is tried before any wrapped locator or file system lookup.
        var resourceStream = _getResource(resourceInfo);
        if (resourceStream != null)
          return new Resource(resourceStream, new Uri(resourceInfo.Name, UriKind.RelativeOrAbsolute));

        // A custom wrapped locator gets the final say and the root folder is not searched.
        if (!(_resourceLocator is DefaultResourceLocator))
          return _resourceLocator.GetResource(resourceInfo);

        var resource = default(Resource);
        if (_rootFolder != null)
          resource = new FileResourceLocator(_resourceLocator, _rootFolder).GetResource(resourceInfo);

        // Only a missing ExternalResource throws; other types come back as an empty Resource,
        // including when no root folder is set.
        if (resource.Value == null && resourceInfo.Type == ResourceType.ExternalResource)
          throw ViewerException.ResourceNotFound(resourceInfo.Name);

        return resource;
      }
    }

    private Report LoadRdlReport(Stream rdlStream, string reportId)
    {
      using (var rdlReader = new StreamReader(rdlStream))
      {
        try
        {
          return PersistenceFilter.Load(rdlReader, new ReportResourceLocator(_getResourceStream, _getReport, null, _rootFolder), true);
        }
        catch (Exception ex)
        {
          // A ReportUnitValue definition error maps to its own range-validation error; any other
          // load failure is reported as an invalid format.
          if (ex is PageReportModel.ReportDefinitionException rderr && rderr.ErrorCode == PageReportModel.ReportDefinitionException.ErrorCodes.ReportUnitValue)
            throw ViewerException.ReportUnitRangeValidationError(ex);

          throw ViewerException.InvalidReportFormat(ex);
        }
      }
    }

    private SectionReport LoadRpx(Stream rpxStream, string reportId)
    {
      var rpx = new SectionReport
      {
        DataProviders = _dataProviders?.Invoke()
      };

      var settings = new XmlReaderSettings();
      // With DTD processing prohibited, a layout containing a DTD makes XmlReader throw instead of
      // expanding it.
      settings.DtdProcessing = DtdProcessing.Prohibit;
      using (var reader = XmlReader.Create(rpxStream, settings))
      {
        rpx.LoadLayout(reader);
        // The policy is applied after LoadLayout, so the configured value is what the report ends
        // up with.
        SetScriptExecutionPolicyOfRpx(rpx);
        return rpx;
      }
    }

    private void SetScriptExecutionPolicyOfRpx(object instance)
    {
      if (instance is SectionReport report)
      {
        // A missing or unparsable setting yields the default ScriptExecutionPolicy.
        var configManager = new ReportingConfiguration(_config?.Invoke());
        report.ScriptExecutionPolicy = configManager.GetScriptExecutionPolicy();
      }
    }

    private static string UnescapeReportId(string reportId)
    {
      // Embedded viewer uses WebForms which blocks encoded / in URLs as a security measure
      return reportId.Replace("%2F", "/");
    }
  }
}
