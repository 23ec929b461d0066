/*
 * Resolves CSV data file paths through a ResourceLocator first and the file system second. It
 * answers whether a file exists and opens it for reading; the caller must dispose the stream
 * returned by OpenRead.
 */
namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core
{
    using System;
    using System.IO;

    internal sealed class CsvFileResourceProvider : ICsvResourceProvider
    {
        private readonly ResourceLocator _resourceLocator;

        public CsvFileResourceProvider(ResourceLocator resourceLocator)
        {
            _resourceLocator = resourceLocator;
        }

        public bool IsExists(string path)
        {
            // When there is a locator, its answer is final: a null stream or any exception means
            // false, with no file-system check. Without a path or a locator, File.Exists decides,
            // and it returns false for a null or empty path.
            if (!string.IsNullOrEmpty(path) && _resourceLocator != null) {
                try {
                    var resource = _resourceLocator.GetResource(new ResourceInfo(path, ResourceType.DataFile));
                    using (var stream = resource.Value)
                        return stream != null;
                }
                catch (Exception) {
                    return false;
                }
            }
            return File.Exists(path);
        }

        public Stream OpenRead(string path)
        {
            // If the locator is null or gives no stream, the file is opened read-only with
            // FileShare.ReadWrite, so a file that another process holds open for writing can still
            // be read.
            return (_resourceLocator?.GetResource(new ResourceInfo(path, ResourceType.DataFile)).Value) ?? File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

    }
}
