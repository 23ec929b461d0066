/*
 * Forwards the two installed-package queries to a wrapped NuGet IPackageQueryService, which adapts
 * it to the program's own INugetPackageQueryService interface. Both calls pass the project GUID
 * and cancellation token through unchanged and return the inner task as is. The constructor
 * rejects a null inner service, so neither method has to check for it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using NuGet.VisualStudio.Contracts;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public sealed class NugetPackageQueryService : INugetPackageQueryService
	{
		private readonly IPackageQueryService _inner;
		public NugetPackageQueryService(IPackageQueryService inner) => _inner = inner ?? throw new ArgumentNullException(nameof(inner));
		public Task<IReadOnlyCollection<NuGetInstalledPackage>> GetInstalledPackagesAsync(Guid projectGuid, CancellationToken cancellationToken) => _inner.GetInstalledPackagesAsync(projectGuid, cancellationToken);
		public Task<IEnumerable<string>> GetInstalledPackageNamesAsync(Guid projectGuid, CancellationToken cancellationToken) => _inner.GetInstalledPackageNamesAsync(projectGuid, cancellationToken);
	}
}
