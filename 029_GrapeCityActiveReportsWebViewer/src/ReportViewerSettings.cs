/*
 * Holds viewer settings shared with the backend API: the URL prefix, the cache storage and extra
 * data providers. CacheDataSettings chooses how buffers are stored: a non-null CacheDataPath
 * selects disk, null selects memory, and compression is on by default.
 */
using System.IO;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports.Web.Viewer
{
    /// <summary>
    /// Contains settings specific for a report viewer.
    /// </summary>
    public class ReportViewerSettings
    {
        /// <summary>
        /// URL prefix: *.ashx, *.aspx, MyController/MyViewer etc
        /// </summary>
        public string Prefix { get; set; } = "/api/reporting";
        public CacheDataSettings CacheDataSettings { get; set; } = new CacheDataSettings();
        public DataProviderInfo[] DataProviders { get; set; }
    }

    public class CacheDataSettings
    {
        public DirectoryInfo CacheDataPath { get; set; }
        public bool UseCompression { get; set; } = true;

        public void UseDisk(DirectoryInfo path, bool useCompression = true)
        {
            CacheDataPath = path;
            UseCompression = useCompression;
        }

        public void UseMemory(bool useCompression = true)
        {
            // Clearing the path is what selects memory buffering in CreateStreamBuffer.
            CacheDataPath = null;
            UseCompression = useCompression;
        }
    }
}
