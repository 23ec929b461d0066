/*
 * Prepares a legacy, non-SDK, non-web-site project that lists its packages in packages.config for
 * an ActiveReports upgrade by clearing out the old packages and their assembly references.
 * PrepareLegacy removes ActiveReports packages from packages.config, turns the removed ids into
 * the set of assembly reference names they had produced, removes the packages of the new
 * dependency set as well, rewrites binding redirects to the new versions, and finally drops every
 * project reference in the collected set. The private helpers work out which brand prefix and
 * suffix the old packages used so the derived assembly names line up with them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using GrapeCity.ActiveReports.Web.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    internal class LegacyPackagesConfigUpdateStrategy : LegacyProjectUpdateStrategyBase
    {
        /// <summary>
        /// Excludes projects flagged IsAr13OrLower, which LegacyWithoutPackagesStrategy accepts
        /// when they are not web sites.
        /// </summary>
        public override bool CanHandle(IProjectContext context) =>
            !context.IsNewSdkStyle
            && !context.IsNetcoreApp
            && !context.UsesPackageReferences
            && !context.IsWebSite
            && !context.IsAr13OrLower;
        
        protected override Task PrepareAsync(ProjectUpdateContext projectUpdateContext, Dictionary<string, Specification> arDependencies)
        {
            PrepareLegacy(projectUpdateContext, arDependencies);
            return Task.CompletedTask;
        }

        private void PrepareLegacy(
            ProjectUpdateContext projectUpdateContext,
            Dictionary<string, Specification> arDependencies)
        {
            var projectContext = projectUpdateContext.ProjectContext;
            // The result maps each removed package id to its version and is captured first, since
            // the mapping below needs the old ids.
            var oldArPackageRefs = projectUpdateContext.ReferencesManager.CleanPackagesConfig(
                projectContext,
                ProjectHelper.IsRelatedToActiveReports);

            var projReferences = MapArPackageReferenceToProjectReferences(oldArPackageRefs);
            // workaround for step where user has old AR referenced, but has no AR packages installed
            projReferences.Add("BouncyCastle.Crypto", string.Empty);

            var specialCases = new[]
            {
                "Portable.BouncyCastle"
            };
            // This second pass removes packages of the new dependency set plus
            // Portable.BouncyCastle; the indexer overwrites any name already mapped, so the
            // version read here wins.
            foreach (var package in projectUpdateContext.ReferencesManager.CleanPackagesConfig(projectContext,
                package => arDependencies.ContainsKey(package) || specialCases.Contains(package)))
            {
                projReferences[package.Key] = package.Value;
            }

            // Names found in arDependencies get their new version; any other name receives an
            // empty string.
            projectUpdateContext.ReferencesManager.UpdateBindingRedirects(projectContext,
                name => arDependencies.TryGetValue(name, out var specification) ? specification.Version : string.Empty);

            // Runs last so it can use every name gathered above; lookups ignore case because
            // projReferences comes from the case-insensitive map.
            projectUpdateContext.ReferencesManager.RemoveReferences(
                projectContext, package => projReferences.ContainsKey(package) || ProjectHelper.IsRelatedToActiveReports(package));
        }

        /// <summary>
        /// Builds a map from old package ids to the assembly reference names they produced, each
        /// carrying the package version. For example, prefix "VELROVEX" with package
        /// "VELROVEX.ActiveReports" maps "VELROVEX.ActiveReports.Win" to that version too.
        /// </summary>
        private static Dictionary<string, string> MapArPackageReferenceToProjectReferences(
            IDictionary<string, string> oldArPackageRefs)
        {
            // Case-insensitive so reference names differing only in case still match in the
            // removal predicate.
            var nameMapping = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
            var oldPkgPrefix = ResolvePreviousBrand(oldArPackageRefs);
            var hasJasSuffix = HasJasSuffix(oldArPackageRefs, oldPkgPrefix);
            // When the old core package carried NuGetHelper.PackageSuffix, all four candidate
            // package ids below are built with it too.
            var pkgSuffix = hasJasSuffix ? NuGetHelper.PackageSuffix : string.Empty;
            var arCore = $"{oldPkgPrefix}.ActiveReports{pkgSuffix}";
            var arImage = $"{oldPkgPrefix}.ActiveReports.Export.Image{pkgSuffix}";
            var arPdf = $"{oldPkgPrefix}.ActiveReports.Export.Pdf{pkgSuffix}";
            var arDesign = $"{oldPkgPrefix}.ActiveReports.Design.Win{pkgSuffix}";
            
            if (oldArPackageRefs.ContainsKey(arCore))
            {
                // For example, prefix "GrapeCity" without suffix and "GrapeCity.ActiveReports" at
                // version v adds "GrapeCity.ActiveReports.Win" mapped to v; the Design.Win package
                // likewise yields the Advanced.Win assembly name.
                nameMapping.Add($"{oldPkgPrefix}.ActiveReports.Win", oldArPackageRefs[arCore]);
            }

            if (oldArPackageRefs.ContainsKey(arImage))
            {
                nameMapping.Add($"{oldPkgPrefix}.ActiveReports.Export.Image.Win", oldArPackageRefs[arImage]);
            }

            if (oldArPackageRefs.ContainsKey(arPdf))
            {
                nameMapping.Add($"{oldPkgPrefix}.ActiveReports.Export.Pdf.Win", oldArPackageRefs[arPdf]);
            }

            if (oldArPackageRefs.ContainsKey(arDesign))
            {
                nameMapping.Add($"{oldPkgPrefix}.ActiveReports.Advanced.Win", oldArPackageRefs[arDesign]);
            }

            foreach (var pair in oldArPackageRefs)
            {
                // Splitting on the suffix and on ".VS2022" plus the suffix keeps the text before
                // the first match; with an empty suffix,
                // "GrapeCity.ActiveReports.Design.Win.VS2022" gives
                // "GrapeCity.ActiveReports.Design.Win", which is added only if not already
                // present.
                var tokens = pair.Key.Split(new[] {NuGetHelper.PackageSuffix, ".VS2022" + pkgSuffix}, System.StringSplitOptions.RemoveEmptyEntries);
                nameMapping.Add(pair.Key, pair.Value);
                if (!nameMapping.ContainsKey(tokens[0]))
                {
                    nameMapping.Add(tokens[0], pair.Value);
                }
            }

            return nameMapping;
        }

        private static bool HasJasSuffix(IDictionary<string, string> oldPkgReferences, string previousBrand) =>
            oldPkgReferences.ContainsKey($"{previousBrand}.ActiveReports" + NuGetHelper.PackageSuffix);

        /// <summary>
        /// Later checks win: a SOLDENIX package overrides a VELROVEX one, and with neither,
        /// "GrapeCity" is kept.
        /// </summary>
        private static string ResolvePreviousBrand(IDictionary<string, string> oldPkgReferences)
        {
            var oldPkgPrefix = "GrapeCity";
            if (oldPkgReferences.ContainsKey("VELROVEX.ActiveReports"))
            {
                oldPkgPrefix = "VELROVEX";
            }

            // Unlike VELROVEX, SOLDENIX is also recognised from its suffixed package id.
            if (oldPkgReferences.ContainsKey("SOLDENIX.ActiveReports") || oldPkgReferences.ContainsKey("SOLDENIX.ActiveReports" + NuGetHelper.PackageSuffix))
            {
                oldPkgPrefix = "SOLDENIX";
            }

            return oldPkgPrefix;
        }
    }
}
