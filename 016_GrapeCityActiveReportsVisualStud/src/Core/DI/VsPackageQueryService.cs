/*
 * Answers installed-package queries for a project by passing the service broker from dependency
 * injection to NuGetInstalledPackagesReader. It keeps no state besides that broker.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Core.DI
{
    using Microsoft.ServiceHub.Framework;
    using GrapeCity.ActiveReports.VisualStudio;
    using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
    using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
    using NuGet.VisualStudio.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;

    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    internal sealed class VsPackageQueryService : IPackageQueryService
    {
        /// <summary>
        /// Comes from DIContainer's factory and is null when no async service provider was given.
        /// </summary>
        private readonly IServiceBroker _serviceBroker;

        public VsPackageQueryService(IServiceBroker broker)
        {
            _serviceBroker = broker;
        }

        public Task<IReadOnlyCollection<NuGetInstalledPackage>> GetInstalledPackagesAsync(Guid projectGuid, CancellationToken cancellationToken)
        {
            // The project GUID and cancellation token are forwarded unchanged, and the reader's
            // task is returned without awaiting it here.
            return NuGetInstalledPackagesReader.GetInstalledPackagesAsync(_serviceBroker, projectGuid, cancellationToken);
        }
    }
}
