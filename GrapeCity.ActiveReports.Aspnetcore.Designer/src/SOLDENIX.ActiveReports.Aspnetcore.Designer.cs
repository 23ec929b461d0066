using System;
using System.ComponentModel.Design;
using System.IO;
namespace GrapeCity.ActiveReports.Aspnetcore.Designer
    {
        enum ErrorCode
        {
            /// <summary>
            /// Unknown error.
            /// </summary>
            UnknownError = -1,

            /// <summary>
            /// The report was not found.
            /// </summary>
            ReportNotFound = 0,

            /// <summary>
            /// The theme was not found.
            /// </summary>
            ThemeNotFound = 1,

            /// <summary>
            /// The image was not found.
            /// </summary>
            ImageNotFound = 2,

            /// <summary>
            /// The data source was not found.
            /// </summary>
            DataSourceNotFound = 3,

            /// <summary>
            /// Contents of document is unsupported.
            /// </summary>
            InvalidReportContent = 4,

            /// <summary>
            /// Contents of theme is unsupported.
            /// </summary>
            InvalidThemeContent = 5,

            /// <summary>
            /// Data source is unsupported.
            /// </summary>
            InvalidDataSource = 6,

            /// <summary>
            /// Query is unsupported.
            /// </summary>
            InvalidQuery = 7,

            /// <summary>
            /// SQL error.
            /// </summary>
            SqlError = 8,

            /// <summary>
            /// ODBC error. 
            /// </summary>
            OdbcError = 9,

            /// <summary>
            /// OLE DB error.
            /// </summary>
            OledbError = 10,

            /// <summary>
            /// JSON error.
            /// </summary>
            JsonError = 11,

            /// <summary>
            /// XML error.
            /// </summary>
            XmlError = 12,
            CommandTextIsEmpty = 13
        }
    }
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    using System;
    using System.IO;
    using System.Text;
    using System.Runtime.Versioning;
    using System.Security.Principal;
    using System.Threading.Tasks;
    using Microsoft.Win32.SafeHandles;
    using System.Security.Cryptography;
    using System.Runtime.CompilerServices;
    using System.Diagnostics.CodeAnalysis;
    using GrapeCity.ActiveReports.Web.Viewer;
    using GrapeCity.ActiveReports.Web.Designer;

    internal interface ICipherTransform : System.IDisposable
    {
        int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
        int InputBlockSize { get; }
        int OutputBlockSize { get; }
        bool CanReuseTransform { get; }
        bool CanTransformMultipleBlocks { get; }
    }

    internal struct RsaKeyParameters
        {
        public byte[] Modulus;
        public byte[] Exponent;
        }

    internal delegate T Projection2<T>(JsonValue val);

    internal delegate JsonValue Encoder<in T>(T val);

    internal interface IReportStorage
        {
        Stream LoadReport(string reportId, ReportType? type = null);
        Task<string> SaveReport(ReportType reportType, string reportId, Stream reportData,
            SaveSettings settings = SaveSettings.None);
        Task<string> UpdateReport(ReportType reportType, string reportId, Stream reportData);
        ReportInfo[] ListReports();
        void DeleteReport(string reportId);
        }

    internal interface IResourceProvider
        {
        Stream GetResource(ResourceInfo resource);
        ResourceDescriptor[] ListResources(ResourceType resourceType);
        ResourceDescriptor[] DescribeResources(ResourceInfo[] resources);
        }
}
namespace GrapeCity.ActiveReports.Web.Designer
    {
    using System;
    using System.IO;
    using GrapeCity.ActiveReports.Web.Viewer;

    [Flags]
    public enum FileStoreOptions
        {
        None = 0,
        NestedFoldersLookup = 1
        }

    public interface IReportDesignerBackendApi : IReportStore, IResourceRepositoryProvider
        {
        GrapeCity.ActiveReports.Configuration.IConfigurationProvider ConfigurationProvider { get; set; }
        Func<object> LocateDataSource { get; set; }
        ReportDesignerSettings Settings { get; set; }
        }

    public interface IReportStore
        {
        ReportDescriptor GetReportDescriptor(string reportId);
        Stream LoadReport(string reportId);
        string SaveReport(ReportType reportType, string reportId, Stream reportData,
            SaveSettings settings = SaveSettings.None);
        string UpdateReport(ReportType reportType, string reportId, Stream reportData);
        ReportInfo[] ListReports();
        void DeleteReport(string reportId);
        }

    public interface IResourceRepositoryProvider
        {
        Stream GetResource(ResourceInfo resource);
        ResourceDescriptor[] ListResources(ResourceType resourceType);
        ResourceDescriptor[] DescribeResources(ResourceInfo[] resources);
        }

    public enum RdlSubtype
        {
        GenericRdl = 0,
        MultiSection = 1,
        ContinuousPage = 2,
        FixedPage = 3,
        Dashboard = 4
        }

    [Flags]
    public enum SaveSettings
        {
        None = 0,
        IsTemporary = 8
        }
    }
namespace GrapeCity.ActiveReports.Web.Designer.Utilities
    {
    internal enum ClientType
        {
        String = 0,
        Integer = 1,
        Boolean = 2,
        DateTime = 3,
        Float = 4,
        DataSet = 5
        }
    }
