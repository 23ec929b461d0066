/*
 * Checks for and opens CSV paths, asking the resource locator first. It uses the local file system
 * when no locator is set or, when opening, when the locator yields no stream.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core
{
    internal sealed class CsvFileResourceProvider : ICsvResourceProvider
    {
        private readonly ResourceLocator _resourceLocator;

        public CsvFileResourceProvider(ResourceLocator resourceLocator)
        {
            _resourceLocator = resourceLocator;
        }

        public bool IsExists(string path)
        {
            if (!string.IsNullOrEmpty(path) && _resourceLocator != null)
            {
                try
                {
                    var res = _resourceLocator.GetResource(new ResourceInfo(path, ResourceType.All));
                    // The stream is opened only to test for it and is disposed right away; a null
                    // stream reports false without trying the file system.
                    using (var stream = res.Value)
                        return !(stream == null);
                }
                catch (Exception)
                {
                    // resource is not found
                    return false;
                }
            }

            return File.Exists(path);
        }

        public Stream OpenRead(string path)
        {
            // FileShare.ReadWrite lets the file be read while another program holds it open for
            // writing; the caller owns and must dispose the returned stream.
            return _resourceLocator?.GetResource(new ResourceInfo(path, ResourceType.All)).Value ?? File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }
    }
}
