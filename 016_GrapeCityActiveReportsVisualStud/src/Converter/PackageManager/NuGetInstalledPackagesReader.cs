using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ServiceHub.Framework;
using NuGet.VisualStudio.Contracts;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;

/// <summary>
/// Reads installed NuGet packages for a project.
/// During solution load, the NuGet service may return <see cref="InstalledPackageResultStatus.ProjectNotReady"/>
/// with an empty package list. This helper polls until the data is available.
/// </summary>
internal static class NuGetInstalledPackagesReader
{
  /// <summary>
  /// With a 500 ms delay, the worst case is 10 calls and 9 waits, roughly 4.5 s before the last
  /// answer is accepted.
  /// </summary>
  private const int MaxAttempts = 10;

  private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds(500);

  public static async Task<IReadOnlyCollection<NuGetInstalledPackage>> GetInstalledPackagesAsync(IServiceBroker serviceBroker, Guid projectGuid, CancellationToken cancellationToken)
  {
    var nugetProjectService = await serviceBroker.GetProxyAsync<INuGetProjectService>(NuGetServices.NuGetProjectServiceV1);
    using (nugetProjectService as IDisposable)
    {
      for (var attempt = 1; attempt <= MaxAttempts; ++attempt)
      {
        var result = await nugetProjectService.GetInstalledPackagesAsync(projectGuid, cancellationToken);
        var isLastAttempt = attempt == MaxAttempts;

        // The last attempt returns whatever came back, even if the project is still not ready. A
        // null package list becomes an empty one.
        if (result.Status != InstalledPackageResultStatus.ProjectNotReady || isLastAttempt)
          return result.Packages ?? Array.Empty<NuGetInstalledPackage>();

        // If cancellation is requested, the delay throws and polling stops.
        await Task.Delay(RetryDelay, cancellationToken);
      }

      return Array.Empty<NuGetInstalledPackage>();
    }
  }
}
