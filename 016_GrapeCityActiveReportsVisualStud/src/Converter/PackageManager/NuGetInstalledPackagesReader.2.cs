/*
 * Asks the NuGet project service, obtained as a proxy through the service broker, for the packages
 * installed in one project, retrying while NuGet reports the project as not ready, and returns an
 * empty collection when NuGet returns no package list.
 */
using Microsoft.ServiceHub.Framework;
using NuGet.VisualStudio.Contracts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
    internal static class NuGetInstalledPackagesReader
    {
        private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds(500);
        private const int MaxAttempts = 10;

        public static async Task<IReadOnlyCollection<NuGetInstalledPackage>> GetInstalledPackagesAsync(IServiceBroker serviceBroker, Guid projectGuid, CancellationToken cancellationToken)
        {
            var nugetProjectService = await serviceBroker.GetProxyAsync<INuGetProjectService>(NuGetServices.NuGetProjectServiceV1);
            // The proxy is disposed when the block ends; if it does not implement IDisposable the
            // cast yields null and the using does nothing.
            using(nugetProjectService as IDisposable)
            {
                int attempt = 1;
                while (attempt <= MaxAttempts)
                {
                    var result = await nugetProjectService!.GetInstalledPackagesAsync(projectGuid, cancellationToken);
                    var isLastAttempt = attempt == MaxAttempts;
                    // ProjectNotReady is retried at most 9 times with 500 ms between tries, so
                    // about 4.5 s of waiting; the tenth result is returned whatever its status.
                    if(result.Status == InstalledPackageResultStatus.ProjectNotReady && !isLastAttempt)
                    {
                        // Cancelling the token during the wait ends the delay with a cancellation
                        // exception instead of retrying.
                        await Task.Delay(RetryDelay, cancellationToken);
                        attempt++;
                        continue;
                    }

                    return result.Packages ?? Array.Empty<NuGetInstalledPackage>();
                }
                return Array.Empty<NuGetInstalledPackage>();
            }

        }
    }
}
