using System;
using System.ComponentModel.Design;
using System.IO;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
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
namespace GARRITO
    {
    using System;
    using System.IO;
    using System.Text;
    
    enum InstancePolicy
        {
        Hundred = 100,
        Hex = 16
        }

    enum HashAlgorithmName
        {
        SHA256 = 1,
        SHA1 = 0,
        }
    
    enum RSAEncryptionPadding
        {
        Pkcs1,
        OaepSHA1,
        OaepSHA256,
        }

    enum RSASignaturePadding
        {
        Pkcs1,
        }

    enum ActivationResult
        {
        OK = 0,
        RequestError = 1000,
        RequestInvalidData = 1001,
        RequestInvalidSchema = 1002,
        RequestInvalidDate = 1003,
        RequestInvalidKey = 1004,
        RequestInvalidVersion = 1005,
        RequestInvalidInstance = 1006,
        RequestInvalidPreviousActivation = 1007,
        RequestInvalidExtras = 1008,
        RequestInvalidBaseKey = 1009,
        ResponseError = 2000,
        ResponseInvalidData = 2001,
        ResponseInvalidSchema = 2002,
        ResponseInvalidToken = 2003,
        ResponseInvalidDate = 2004,
        LicenseError = 3000,
        LicenseDisabled = 3001,
        LicenseExpired = 3002,
        LicenseInvalidVersion = 3003,
        LicenseInvalidReleaseDate = 3004,
        OperationError = 4000,
        OperationDisallowOffline = 4001,
        OperationDisallowDeactivation = 4002,
        OperationOverCount = 4003,
        OperationOverFrequency = 4004,
        ServerError = 5000,
        ServerDatabaseError = 5001,
        ServerBaseDatabaseError = 5002,
        MigrationError = 6000,
        MigrationErrorKeyNotFound = 6001,
        MigrationErrorProductNotFound = 6002,
        MigrationErrorTemplateNotFound = 6003,
        MigrationErrorUnknown = 6004,
        LocalPackageError = 7000,
        LocalPackageInvalidFile = 7001,
        LocalPackageInvalidSchema = 7002,
        LocalPackageInvalidKey = 7003,
        LocalPackageInvalidPassword = 7004,
        LocalPackageInvalidDate = 7005,
        LocalPackageInvalidLicense = 7006,
        Unknown = 65535,
        }

    enum ActivationState
        {
        None = 0,
        Invalid = 1,
        Expired = 2,
        GracePeriod = 5,
        Valid = 10,
        }

    enum SerialKeyKind
        {
        Error = -1,
        NormalKey,
        VersionUpKey,
        LocalKey
        }

    enum CipherMode
        {
        CBC
        }

    enum PaddingMode
        {
        None = 1,
        PKCS7 = 0
        }

    enum CryptoStreamMode
        {
        Read
        }
    }
