/*
 * Temporarily stops Visual Studio's file change service from reporting changes to a given set of
 * paths, so the converter can write those files without the writes being reported as external
 * changes. SuppressFileChanges marks each path as ignored on the main thread, blocking the calling
 * thread to get there if needed, and returns a FileChangeScope holding the same path list and
 * service. Disposing that scope, again on the main thread, syncs each file and lifts the ignore,
 * so callers must keep the scope alive for the span of their writes, such as in a using block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure
{
    internal sealed class VsFileSystemService : FileSystemService
    {
        public override IDisposable SuppressFileChanges(IEnumerable<string> paths)
        {
            // Materialises the paths once so the same list is used to ignore now and to restore on
            // dispose, even if the source sequence is lazy.
            var pathList = paths.ToList();
            IVsFileChangeEx fileChangeEx = null;

            // The service is used from the main thread: on it the work runs directly, otherwise
            // JoinableTaskFactory.Run blocks the caller until the work has finished on the main
            // thread.
            if (ThreadHelper.CheckAccess())
            {
                fileChangeEx = ServiceProvider.GlobalProvider.GetService(typeof(SVsFileChangeEx)) as IVsFileChangeEx;
                if (fileChangeEx == null)
                {
                    ActivityLog.LogWarning("VsFileSystemService", $"SVsFileChangeEx service unavailable; file change suppression skipped for: {string.Join(", ", pathList)}");
                }
                else
                {
                    foreach (var path in pathList)
                    {
                        // The last argument 1 turns ignoring on for this path; Dispose passes 0 to
                        // turn it off again.
                        fileChangeEx.IgnoreFile(0, path, 1);
                    }
                }
            }
            else
            {
                ThreadHelper.JoinableTaskFactory.Run(async () =>
                {
                    await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                    fileChangeEx = ServiceProvider.GlobalProvider.GetService(typeof(SVsFileChangeEx)) as IVsFileChangeEx;
                    if (fileChangeEx == null)
                    {
                        ActivityLog.LogWarning("VsFileSystemService", $"SVsFileChangeEx service unavailable; file change suppression skipped for: {string.Join(", ", pathList)}");
                        return;
                    }
                    foreach (var path in pathList)
                    {
                        fileChangeEx.IgnoreFile(0, path, 1);
                    }
                });
            }

            // When the service was unavailable the scope holds null and its Dispose does nothing,
            // so callers can dispose it in every case.
            return new FileChangeScope(pathList, fileChangeEx);
        }

        private sealed class FileChangeScope : IDisposable
        {
            private readonly List<string> _paths;
            private readonly IVsFileChangeEx _fileChangeEx;
            private bool _disposed;

            public FileChangeScope(List<string> paths, IVsFileChangeEx fileChangeEx)
            {
                _paths = paths;
                _fileChangeEx = fileChangeEx;
            }

            public void Dispose()
            {
                // Guards against a second disposal and against scopes created without the service.
                if (_disposed || _fileChangeEx == null)
                {
                    return;
                }

                // Set before the restore work, so a later Dispose is a no-op even if this one
                // throws partway.
                _disposed = true;

                if (ThreadHelper.CheckAccess())
                {
                    foreach (var path in _paths)
                    {
                        // SyncFile comes before lifting the ignore so the service refreshes its
                        // record of the file first, and the writes made during the scope are not
                        // reported once listening resumes.
                        _fileChangeEx.SyncFile(path);
                        _fileChangeEx.IgnoreFile(0, path, 0);
                    }
                }
                else
                {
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
}
