/*
 * Tells Visual Studio's file-change service to ignore a set of paths while they are rewritten, and
 * returns a scope whose disposal ends the suppression. Every IVsFileChangeEx call is made on the
 * main thread: directly when already there, otherwise by blocking on JoinableTaskFactory.Run after
 * switching. If the service cannot be obtained, a warning naming the paths is logged and the
 * returned scope does nothing. Dispose the scope only after the writes finish, because disposal
 * syncs each file and then stops ignoring it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
namespace GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure;

internal sealed class VsFileSystemService : FileSystemService
{
    public override IDisposable SuppressFileChanges(IEnumerable<string> paths)
    {
        // The paths are materialized once because they are enumerated twice: to start ignoring and
        // again in the scope's Dispose.
        var pathList = paths.ToList();

        if (ThreadHelper.CheckAccess())
        {
            return TrySuppressFileChanges(pathList);
        }

        IVsFileChangeEx? fileChangeEx = null;
        // Run blocks the calling thread until the main-thread work completes, so by the time the
        // scope is returned the ignore calls have been made.
        ThreadHelper.JoinableTaskFactory.Run(async () =>
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            fileChangeEx = TryGetFileChangeService(pathList);
            if (fileChangeEx == null) return;
            // An fIgnore value of 1 starts ignoring changes to the path, and Dispose later passes
            // 0 to resume.
            foreach (var path in pathList)
                fileChangeEx.IgnoreFile(0, path, 1);
        });
        // The captured service may still be null here, and that makes the scope's Dispose a no-op.
        return new FileChangeScope(pathList, fileChangeEx);
    }

    private static IDisposable TrySuppressFileChanges(List<string> pathList)
    {
        var fileChangeEx = TryGetFileChangeService(pathList);
        if (fileChangeEx != null)
        {
            foreach (var path in pathList)
                fileChangeEx.IgnoreFile(0, path, 1);
        }

        return new FileChangeScope(pathList, fileChangeEx);
    }

    /// <summary>
    /// Returns null instead of throwing when the service is unavailable, after logging which paths
    /// lose suppression.
    /// </summary>
    private static IVsFileChangeEx? TryGetFileChangeService(List<string> pathList)
    {
        var service = ServiceProvider.GlobalProvider.GetService(typeof(SVsFileChangeEx)) as IVsFileChangeEx;
        if (service == null)
        {
            ActivityLog.LogWarning(nameof(VsFileSystemService),
                $"SVsFileChangeEx service unavailable; file change suppression skipped for: {string.Join(", ", pathList)}");
        }
        return service;
    }

    private sealed class FileChangeScope : IDisposable
    {
        private readonly List<string> _paths;
        private readonly IVsFileChangeEx? _fileChangeEx;
        /// <summary>
        /// Set only once real work is done, so a second Dispose returns immediately.
        /// </summary>
        private bool _disposed;

        public FileChangeScope(List<string> paths, IVsFileChangeEx? fileChangeEx)
        {
            _paths = paths;
            _fileChangeEx = fileChangeEx;
        }

        public void Dispose()
        {
            if (_disposed || _fileChangeEx == null)
                return;
            _disposed = true;
            if (ThreadHelper.CheckAccess())
            {
                foreach (var path in _paths)
                {
                    // The file is synced before ignoring stops, so the service's recorded state
                    // reflects the writes made inside the scope.
                    _fileChangeEx.SyncFile(path);
                    _fileChangeEx.IgnoreFile(0, path, 0);
                }
            }
            else
            {
                // On a background thread, disposal blocks until the main thread has synced and
                // un-ignored every path.
                ThreadHelper.JoinableTaskFactory.Run(async () =>
                {
                    await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                    foreach (var path in _paths)
                    {
                        _fileChangeEx.SyncFile(path);
                        _fileChangeEx.IgnoreFile(0, path, 0);
                    }
                });
            }
        }
    }
}
