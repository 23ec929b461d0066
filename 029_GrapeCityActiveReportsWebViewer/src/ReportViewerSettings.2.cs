using GrapeCity.ActiveReports.Configuration;
using System.IO;

namespace GrapeCity.ActiveReports.Web.Viewer
{
    /// <summary>
    /// Configures the report viewer.
    /// </summary>
    public class ReportViewerSettings
    {
        /// <summary>
        /// Routing url prefix where the viewer is mapped to.
        /// </summary>
        /// <value>Default is "/api/reporting".</value>
        public string Prefix { get; set; } = "/api/reporting";

        /// <summary>
        /// Data providers used for data operations initialized via configuration file and user code in runtime.
        /// </summary>
        public DataProviderInfo[] DataProviders { get; set; }

        /// <summary>
        /// Data caching setting.
        /// </summary>
        public CacheDataSettings CacheDataSettings { get; set; } = new CacheDataSettings();
    }

    /// <summary>
    /// Data buffer storage setting.
    /// </summary>
    public class CacheDataSettings
    {
        /// <summary>
        /// Disk storage path. <see langword="null"/> means memory storage.
        /// </summary>
        public DirectoryInfo CacheDataPath { get; set; }

        /// <summary>
        /// Whether to use data compression. Default is <see langword="true" />.
        /// </summary>
        public bool UseCompression { get; set; } = true;


        /// <summary>
        /// Sets disk storage as the data storage place.
        /// </summary>
        /// <param name="path">Storage path.</param>
        /// <param name="useCompression">Whether to use data compression. Default is true.</param>
        public void UseDisk(DirectoryInfo path, bool useCompression = true)
        {
            // Both values are always overwritten, so calling UseDisk after UseMemory, or the
            // reverse, fully replaces the earlier choice.
            CacheDataPath = path;
            UseCompression = useCompression;
        }

        /// <summary>
        /// Sets memory storage as the data storage place.
        /// </summary>
        /// <param name="useCompression">Whether to use data compression. Default is true.</param>
        public void UseMemory(bool useCompression = true)
        {
            CacheDataPath = null;
            UseCompression = useCompression;
        }
    }
}
