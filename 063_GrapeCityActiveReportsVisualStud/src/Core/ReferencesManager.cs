/*
 * Coordinates reference maintenance for one project. It adds and removes project references
 * through the project file service, rewrites binding redirects in the project's app and web config
 * files, prunes packages config entries, and deletes matching files under bin. The reference and
 * redirect methods catch any exception, log it through the optional logger and return a failed
 * OperationResult instead of throwing. The packages and bin cleanup methods let exceptions
 * propagate. The project directory is always taken from the project file's path, and config files
 * are searched only at its top level.
 */
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.References;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.VisualStudio.Core
{
    public class ReferencesManager
    {
        private readonly IProjectFileService _projectFile;
        private readonly IConfigService _config;
        private readonly IPackagesConfigService _packages;
        private readonly IFileSystemService _fs;
        private readonly IReferencesLogger? _logger;

        public ReferencesManager(
            IProjectFileService projectFile,
            IConfigService config,
            IPackagesConfigService packages,
            IFileSystemService fs,
            IReferencesLogger? logger)
        {
            _projectFile = projectFile;
            _config = config;
            _packages = packages;
            _fs = fs;
            _logger = logger;
        }

        /// <summary>
        /// Checks the context's own reference list rather than the project file, ignoring case.
        /// </summary>
        public bool ReferenceExists(IProjectContext context, string name)
            => context.GetReferences().Any(r => r.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

        public OperationResult AddReferences(IProjectContext context, IEnumerable<string> references)
        {
            try
            {
                // Names already in the project file are skipped, ignoring case, and mscorlib is
                // never added. Each AddReference writes the file, and the final Save writes any
                // document still cached.
                var existing = _projectFile.GetReferences(context.FullPath)
                    .Select(r => r.Name)
                    .ToHashSet(StringComparer.OrdinalIgnoreCase);

                foreach (var reference in references.Where(r => !existing.Contains(r)))
                {
                    if (reference.Equals("mscorlib", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    _projectFile.AddReference(context.FullPath, reference);
                    _logger?.ReferenceAdded(context.Name, reference);
                }

                _projectFile.Save(context.FullPath);
                return OperationResult.Ok();
            }
            catch (Exception ex)
            {
                _logger?.Error(context.Name, ex);
                return OperationResult.Fail(ex);
            }
        }

        public OperationResult RemoveReferences(IProjectContext context, Func<string, bool> filter)
        {
            try
            {
                // ToList materialises the current references before any removal, so the filter
                // runs over a fixed snapshot while RemoveReference rewrites the file each time.
                var toRemove = _projectFile.GetReferences(context.FullPath)
                    .ToList()
                    .Where(r => filter(r.Name));

                foreach (var reference in toRemove)
                {
                    _projectFile.RemoveReference(context.FullPath, reference.Name);
                    _logger?.ReferenceRemoved(context.Name, reference.Name);
                }

                _projectFile.Save(context.FullPath);
                return OperationResult.Ok();
            }
            catch (Exception ex)
            {
                _logger?.Error(context.Name, ex);
                return OperationResult.Fail(ex);
            }
        }

        public OperationResult UpdateBindingRedirects(IProjectContext context, Func<string, string> resolveVersion)
        {
            try
            {
                // Only .config files directly in the project folder whose names start with app. or
                // web., ignoring case, are touched; App.Release.config qualifies, but
                // packages.config does not. All of them are edited under one suppression scope.
                var configFiles = _fs.GetFiles(Path.GetDirectoryName(context.FullPath)!, "*.config", false)
                    .Where(file => Path.GetFileName(file).StartsWith("app.", StringComparison.OrdinalIgnoreCase) || Path.GetFileName(file).StartsWith("web.", StringComparison.OrdinalIgnoreCase))
                    .ToList();
                using (_fs.SuppressFileChanges(configFiles))
                {
                    foreach (var file in configFiles)
                    {
                        _config.UpdateBindingRedirects(file, resolveVersion);
                    }
                }
                return OperationResult.Ok();
            }
            catch (Exception ex)
            {
                _logger?.Error(context.Name, ex);
                return OperationResult.Fail(ex);
            }
        }

        public OperationResult EnsureBindingRedirects(IProjectContext context)
        {
            try
            {
                // References come from the context rather than the project file, and ConfigService
                // skips any without a usable version.
                var references = context.GetReferences();
                var configFiles = _fs.GetFiles(Path.GetDirectoryName(context.FullPath)!, "*.config", false)
                    .Where(file => Path.GetFileName(file).StartsWith("app.", StringComparison.OrdinalIgnoreCase) || Path.GetFileName(file).StartsWith("web.", StringComparison.OrdinalIgnoreCase))
                    .ToList();
                using (_fs.SuppressFileChanges(configFiles))
                {
                    foreach (var file in configFiles)
                    {
                        _config.EnsureBindingRedirects(file, references);
                    }
                }
                return OperationResult.Ok();
            }
            catch (Exception ex)
            {
                _logger?.Error(context.Name, ex);
                return OperationResult.Fail(ex);
            }
        }

        /// <summary>
        /// Same as the overload above, but with caller-supplied references, which may carry the
        /// versions and public key tokens used for new redirects.
        /// </summary>
        public OperationResult EnsureBindingRedirects(IProjectContext context, IEnumerable<ReferenceInfo> references)
        {
            try
            {
                var configFiles = _fs.GetFiles(Path.GetDirectoryName(context.FullPath)!, "*.config", false)
                    .Where(file => Path.GetFileName(file).StartsWith("app.", StringComparison.OrdinalIgnoreCase) || Path.GetFileName(file).StartsWith("web.", StringComparison.OrdinalIgnoreCase))
                    .ToList();
                using (_fs.SuppressFileChanges(configFiles))
                {
                    foreach (var file in configFiles)
                    {
                        _config.EnsureBindingRedirects(file, references);
                    }
                }
                return OperationResult.Ok();
            }
            catch (Exception ex)
            {
                _logger?.Error(context.Name, ex);
                return OperationResult.Fail(ex);
            }
        }

        /// <summary>
        /// Every packages*.config file in the project folder is cleaned. If several files remove
        /// the same id, the version from the file listed last wins.
        /// </summary>
        public IDictionary<string, string> CleanPackagesConfig(IProjectContext context, Func<string, bool> filter)
        {
            var removed = new Dictionary<string, string>();
            var packageFiles = _fs.GetFiles(Path.GetDirectoryName(context.FullPath)!, "packages*.config", false);
            foreach (var file in packageFiles)
            {
                foreach (var r in _packages.Remove(file, filter))
                {
                    removed[r.Key] = r.Value;
                }
            }
            return removed;
        }

        public void CleanBin(IProjectContext context, Func<string, bool> filter)
        {
            // A missing bin folder means there is nothing to do. Files in all subfolders are
            // candidates, and the filter sees only the file name, not its path.
            var binDir = Path.Combine(Path.GetDirectoryName(context.FullPath)!, "bin");
            if (!_fs.Exists(binDir))
            {
                return;
            }

            foreach (var file in _fs.GetFiles(binDir, "*.*", true))
            {
                var name = Path.GetFileName(file);
                if (filter(name))
                {
                    _fs.Delete(file);
                }
            }
        }
    }
}
