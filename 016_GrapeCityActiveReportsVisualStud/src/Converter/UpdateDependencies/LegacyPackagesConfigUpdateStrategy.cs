/*
 * Updates classic packages.config projects: ones that are not SDK-style, not .NET Core, use no
 * PackageReference, are not web sites and are not AR13 or lower. Preparation cleans
 * ActiveReports-related entries from packages.config, points binding redirects at the new
 * dependency versions, and removes the matching assembly references from both the project and its
 * in-memory model. Package ids are mapped to the assembly reference names they produce, such as
 * brand-prefixed ".Win" names and suffix-stripped names. That lets references whose names differ
 * from their package ids be matched too. PrepareAsync completes synchronously and discards
 * PrepareLegacy's result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using GrapeCity.ActiveReports.Web.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    internal class LegacyPackagesConfigUpdateStrategy : LegacyProjectUpdateStrategyBase
    {
        public override bool CanHandle(IProjectContext context)
        {
            return !context.IsNewSdkStyle &&
                   !context.IsNetcoreApp &&
                   !context.UsesPackageReferences &&
                   !context.IsWebSite &&
                   !context.IsAr13OrLower;
        }

        protected override Task PrepareAsync(
            ProjectUpdateContext projectUpdateContext,
            Dictionary<string, Specification> arDependencies,
            Dictionary<string, string> installationPack)
        {
            PrepareLegacy(projectUpdateContext, arDependencies, installationPack);
            return Task.CompletedTask;
        }

        internal bool PrepareLegacy(
            ProjectUpdateContext projectUpdateContext,
            Dictionary<string, Specification> arDependencies,
            Dictionary<string, string> installationPack)
        {
            var context = projectUpdateContext.ProjectContext;

            // The new installation pack is mapped to reference names, so a package that is kept
            // can be recognised under either its package id or the reference name it maps to.
            var currentReferences = MapArPackageReferenceToProjectReferences(installationPack);

            // A package is cleaned when it is ActiveReports-related and either absent from the
            // installation pack under both names or listed in arDependencies. For example, a
            // related package found only in installationPack is kept, while one also present in
            // arDependencies is removed for reinstallation.
            bool DesireToCleanPackages(string package) =>
                ProjectHelper.IsRelatedToActiveReports(package) &&
                (!installationPack.ContainsKey(package) && !currentReferences.ContainsKey(package) ||
                  arDependencies.ContainsKey(package));

            // The name/version pairs returned by this cleanup pass are expanded to their reference
            // names, and those names feed the reference-removal predicate below.
            var projReferences =
                MapArPackageReferenceToProjectReferences(projectUpdateContext.ReferencesManager.CleanPackagesConfig(context, DesireToCleanPackages));

            // Added unconditionally with an empty version so that a reference with this name is
            // always removed, even when no package entry produced it.
            projReferences.Add("BouncyCastle.Crypto", string.Empty);

            string[] specialCases = { "Portable.BouncyCastle" };
            // A second pass covers the new dependencies and Portable.BouncyCastle whether or not
            // they are ActiveReports-related. The indexer overwrites existing keys, so overlaps
            // with the first pass do not throw.
            foreach (var pair in projectUpdateContext.ReferencesManager.CleanPackagesConfig(context, package => arDependencies.ContainsKey(package) || specialCases.Contains(package)))
            {
                projReferences[pair.Key] = pair.Value;
            }

            // Names not among the new dependencies get an empty version.
            string BindingRedirectsGetter(string name) =>
                arDependencies.TryGetValue(name, out var specification) ? specification.AssemblyVersion : string.Empty;

            projectUpdateContext.ReferencesManager.UpdateBindingRedirects(context, BindingRedirectsGetter);

            // Evaluated before anything is removed, so it reports whether the project had any
            // reference that matches the removal predicate. The local function is declared below,
            // but C# allows that, and projReferences is already assigned at this point.
            var hasNonDeprecated = context.GetReferences().Any(r => DesireToCleanProjectReferences(r.Name));

            // Uses the same test as DesireToCleanPackages and also accepts any name collected in
            // projReferences.
            bool DesireToCleanProjectReferences(string package) => projReferences.ContainsKey(package) ||
                                                                   ProjectHelper.IsRelatedToActiveReports(package) &&
                                                                   (!installationPack.ContainsKey(package) && !currentReferences.ContainsKey(package) ||
                                                                     arDependencies.ContainsKey(package));

            // The same predicate is applied to the project's references and then to the in-memory
            // model, so the two stay consistent.
            projectUpdateContext.ReferencesManager.RemoveReferences(context, DesireToCleanProjectReferences);
            context.RemoveReferencesFromModel(DesireToCleanProjectReferences);
            return hasNonDeprecated;
        }

        /// <summary>
        /// Keys compare case-insensitively. Example: given only "GrapeCity.ActiveReports" with
        /// version v, the brand resolves to GrapeCity and no suffixed main package exists. The
        /// result then holds "GrapeCity.ActiveReports.Win" mapped to v, plus the original key.
        /// </summary>
        private static Dictionary<string, string> MapArPackageReferenceToProjectReferences(IDictionary<string, string> oldArPackageRefs)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            var previousBrand = ResolvePreviousBrand(oldArPackageRefs);
            var jasSuffix = HasJasSuffix(oldArPackageRefs, previousBrand) ? NuGetHelper.PackageSuffix : string.Empty;

            var arNetCore = $"{previousBrand}.ActiveReports{jasSuffix}";
            var expImg = $"{previousBrand}.ActiveReports.Export.Image{jasSuffix}";
            var expPdf = $"{previousBrand}.ActiveReports.Export.Pdf{jasSuffix}";
            var advReporting = $"{previousBrand}.ActiveReports.Design.Win{jasSuffix}";

            if (oldArPackageRefs.ContainsKey(arNetCore))
                result.Add($"{previousBrand}.ActiveReports.Win", oldArPackageRefs[arNetCore]);

            if (oldArPackageRefs.ContainsKey(expImg))
                result.Add($"{previousBrand}.ActiveReports.Export.Image.Win", oldArPackageRefs[expImg]);

            if (oldArPackageRefs.ContainsKey(expPdf))
                result.Add($"{previousBrand}.ActiveReports.Export.Pdf.Win", oldArPackageRefs[expPdf]);

            if (oldArPackageRefs.ContainsKey(advReporting))
                result.Add($"{previousBrand}.ActiveReports.Advanced.Win", oldArPackageRefs[advReporting]);

            foreach (var kvp in oldArPackageRefs)
            {
                // The first split part is the id with everything from the first PackageSuffix or
                // ".VS2022" marker removed. It is added with the same version when absent, so
                // references named without the suffix also match.
                var packageNameParts = kvp.Key.Split(new[] { NuGetHelper.PackageSuffix, $".VS2022{jasSuffix}" }, StringSplitOptions.RemoveEmptyEntries);
                result.Add(kvp.Key, kvp.Value);
                if (!result.ContainsKey(packageNameParts[0]))
                    result.Add(packageNameParts[0], kvp.Value);
            }

            return result;
        }

        /// <summary>
        /// The suffix is assumed only when the brand's main package appears in its suffixed form.
        /// </summary>
        private static bool HasJasSuffix(IDictionary<string, string> oldPkgReferences, string previousBrand) =>
            oldPkgReferences.ContainsKey($"{previousBrand}.ActiveReports{NuGetHelper.PackageSuffix}");

        /// <summary>
        /// Defaults to GrapeCity. SOLDENIX is checked last, so it wins when both prefixes are
        /// present.
        /// </summary>
        private static string ResolvePreviousBrand(IDictionary<string, string> oldPkgReferences)
        {
            var previousBrand = "GrapeCity";
            // VELROVEX is detected only by its unsuffixed main package, while SOLDENIX is detected
            // in either form.
            if (oldPkgReferences.ContainsKey("VELROVEX.ActiveReports"))
                previousBrand = "VELROVEX";
            if (oldPkgReferences.ContainsKey("SOLDENIX.ActiveReports") ||
                oldPkgReferences.ContainsKey($"SOLDENIX.ActiveReports{NuGetHelper.PackageSuffix}"))
                previousBrand = "SOLDENIX";
            return previousBrand;
        }
    }
}
