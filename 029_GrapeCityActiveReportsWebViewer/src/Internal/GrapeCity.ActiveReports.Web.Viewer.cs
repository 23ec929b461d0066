/*
 * Finds, reads and writes license files under a machine-level root and a user-level root, pulls
 * values out of license JSON strings, and models licenses and the products they apply to.
 * LicenseStorage resolves both roots once in its static constructor. Its file operations join a
 * root with a sub-folder and a file name, and guard disk access with a named mutex keyed by the
 * file name. LicenseInfo derives edition, features, grace period and expiry from LicenseData
 * strings through JsonValueReader, and FileLicense and BuildLicense change how the expiry date is
 * found. ProductLicense collects licenses and keeps as active whichever batch-leading license
 * LicenseInfo.Compare ranks ahead of the current one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal {
	/// <summary>
	/// Holds the folder and file names used for license storage and the two resolved roots, and
	/// offers file helpers that write to the global root while reading from or deleting in both
	/// roots.
	/// </summary>
	internal static class LicenseStorage {
        public static readonly string GARRITO_LIC_PATH;  // The environment variable to specify the root path

        public static readonly string GARRITO_FOLDER;    // Required, folder name
        public static readonly string GARRITO_TOOL_UI;   // Required, application file name


        public static readonly string RootPathLocal;   // User Level
        public static readonly string RootPathGlobal;  // Machine Level


        // Sub folders and files
        public static readonly string ProductsFolder;
        public static readonly string LogFolder;
        public static readonly string LogDisableFile;
        public static readonly string ConfigFolder;
        public static readonly string WinUIFolder;

        public static readonly string InstanceFile;
        public static readonly string ProductInfoFile;
        public static readonly string ProductDataFile;
        public static readonly string ProductTokenFile;
        public static readonly string LicenseDataFileSuffix;


        /// <summary>
        /// Every field is assigned here before any member runs, so the roots are fixed for the life
        /// of the process and later changes to the environment variable are ignored.
        /// </summary>
        static LicenseStorage() {
            GARRITO_LIC_PATH = "GARRITO_LIC_PATH";
            GARRITO_FOLDER = "GARRITO";
            GARRITO_TOOL_UI = "synenor-ui.exe";

            RootPathLocal = "";
            RootPathGlobal = "";

            ProductsFolder = "products";
            LogFolder = "logs";
            LogDisableFile = ".disable";
            ConfigFolder = ".config";
            WinUIFolder = "Desktop";

            InstanceFile = ".data";
            ProductInfoFile = ".info";
            ProductDataFile = ".data";
            ProductTokenFile = ".token";
            LicenseDataFileSuffix = ".license";


            // Read from custom path
            string sEnvLicPath = Environment.GetEnvironmentVariable(GARRITO_LIC_PATH);
            // The environment override is used only if it names a directory that already exists;
            // otherwise it is ignored and the default root applies.
            if (!string.IsNullOrEmpty(sEnvLicPath) && Directory.Exists(sEnvLicPath)) {
                RootPathGlobal = sEnvLicPath;
            }
            // On Windows NT the default global root is the all-users application data folder.
            // Elsewhere it falls back to the per-user local folder, which makes it equal to
            // RootPathLocal.
            if (string.IsNullOrEmpty(RootPathGlobal)) {
                RootPathGlobal = Path.Combine(Environment.GetFolderPath(Environment.OSVersion.Platform == PlatformID.Win32NT
                    ? Environment.SpecialFolder.CommonApplicationData
                    : Environment.SpecialFolder.LocalApplicationData
                ), GARRITO_FOLDER);
            }

            // The local root is always the per-user local application data folder, whatever the
            // override, so it can equal RootPathGlobal.
            RootPathLocal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GARRITO_FOLDER);
        }


        /// <summary>
        /// Returns the text of dir/fileName, preferring the copy under the global root and falling
        /// back to the local one. It returns an empty string when neither copy exists.
        /// </summary>
        public static string ReadFile(string dir, string fileName) {
            var sRealPath = string.Empty;
            var sFilePath = Path.Combine(RootPathGlobal, dir, fileName);
            var sFilePath2 = Path.Combine(RootPathLocal, dir, fileName);
            if (File.Exists(sFilePath)) {
                sRealPath = sFilePath;
            } else if (File.Exists(sFilePath2)) {
                sRealPath = sFilePath2;
            }

            if (!string.IsNullOrEmpty(sRealPath)) {
                // The mutex is named by fileName alone, so reads, writes and deletes of any file
                // with that name, in any dir and from any process sharing the name, go through the
                // same lock.
                var mutex = new System.Threading.Mutex(false, fileName);
                mutex.WaitOne(5000);
                try {
                    return File.ReadAllText(sRealPath);
                } finally {
                    mutex.ReleaseMutex();
                }
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        /// True if the file exists under either root; unlike ReadFile, the order of checks does not
        /// matter here.
        /// </summary>
        public static bool HasFile(string dir, string fileName) {
            return File.Exists(Path.Combine(RootPathLocal, dir, fileName)) || File.Exists(Path.Combine(RootPathGlobal, dir, fileName));
        }

        /// <summary>
        /// Writes always target the global root, and any copy of the same file under the local root
        /// is removed first. After a successful call only the global copy remains, which ReadFile
        /// also prefers.
        /// </summary>
        public static void WriteFile(string dir, string fileName, string content) {
            // A null content is a no-op, so it neither deletes the local copy nor creates folders;
            // an empty string still writes an empty file.
            if (content == null) {
                return;
            }

            var mutex = new System.Threading.Mutex(false, fileName);

            // Delete file created in local path
            if (RootPathLocal != RootPathGlobal) {
                var sLocalFile = Path.Combine(RootPathLocal, dir, fileName);
                if (File.Exists(sLocalFile)) {
                    mutex.WaitOne(5000);
                    try {
                        File.Delete(sLocalFile);
                    } finally {
                        mutex.ReleaseMutex();
                    }
                }
            }

            // Leading and trailing whitespace is dropped before writing, so ReadFile returns the
            // trimmed text.
            content = content.Trim();

            // Newly created folders get the permission rule added by SetFolderPermission. Folders
            // that already exist keep their current access rules.
            if (!Directory.Exists(RootPathGlobal)) {
                Directory.CreateDirectory(RootPathGlobal);
                SetFolderPermission(RootPathGlobal);
            }

            // From here on dir holds the full global sub-folder path, not the relative name passed
            // in.
            dir = Path.Combine(RootPathGlobal, dir);
            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
                SetFolderPermission(dir);
            }

            // The write and the permission change both happen under the mutex, so a concurrent
            // reader sees the file only after its access rule has been set.
            mutex.WaitOne(5000);
            try {
                var sFileName = Path.Combine(dir, fileName);
                File.WriteAllText(sFileName, content);
                SetFilePermission(sFileName);
            } finally {
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Removes the file from both roots, each under the file-name mutex. Missing files are
        /// skipped rather than treated as errors.
        /// </summary>
        public static void DeleteFile(string dir, string fileName) {
            string sFilePathLocal = Path.Combine(RootPathLocal, dir, fileName);
            string sFilePathGlobal = Path.Combine(RootPathGlobal, dir, fileName);
            var mutex = new System.Threading.Mutex(false, fileName);

            if (File.Exists(sFilePathLocal)) {
                mutex.WaitOne(5000);
                try {
                    File.Delete(sFilePathLocal);
                } finally {
                    mutex.ReleaseMutex();
                }
            }

            // When both roots resolve to the same path, the first delete already removed the file,
            // so the second check is skipped.
            if (sFilePathGlobal != sFilePathLocal) {
                if (File.Exists(sFilePathGlobal)) {
                    mutex.WaitOne(5000);
                    try {
                        File.Delete(sFilePathGlobal);
                    } finally {
                        mutex.ReleaseMutex();
                    }
                }
            }
        }


        /// <summary>
        /// On Windows NT, adds an allow rule giving full control of the file to the world SID
        /// (Everyone). On other platforms it does nothing.
        /// </summary>
        public static void SetFilePermission(string file) {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
                FileInfo fInfo = new FileInfo(file);
                System.Security.AccessControl.FileSecurity fSecurity = fInfo.GetAccessControl();
                // AddAccessRule merges the rule into the existing ACL rather than replacing it, so
                // rules already on the file stay in place.
                fSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                    new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                    System.Security.AccessControl.FileSystemRights.FullControl,
                    System.Security.AccessControl.AccessControlType.Allow
                ));
                fInfo.SetAccessControl(fSecurity);
            }
        }


        /// <summary>
        /// Same as SetFilePermission but for a directory. The inheritance flags carry the rule to
        /// files and sub-folders created inside it.
        /// </summary>
        public static void SetFolderPermission(string folder) {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
                DirectoryInfo dInfo = new DirectoryInfo(folder);
                System.Security.AccessControl.DirectorySecurity dSecurity = dInfo.GetAccessControl();
                dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                    new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                    System.Security.AccessControl.FileSystemRights.FullControl,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.NoPropagateInherit,
                    System.Security.AccessControl.AccessControlType.Allow
                ));
                dInfo.SetAccessControl(dSecurity);
            }
        }


        /// <summary>
        /// Logging is on only when the logs folder exists under the global root and holds no
        /// .disable marker. An empty return means callers should not log.
        /// </summary>
        public static string GetLogFolder() {
            var sLogFolderPath = Path.Combine(RootPathGlobal, LogFolder);
            var sDisableFilePath = Path.Combine(sLogFolderPath, LogDisableFile);

            // A missing folder counts as disabled, so logging is off by default until EnableLog
            // creates the folder.
            if (!Directory.Exists(sLogFolderPath) || File.Exists(sDisableFilePath)) {
                return string.Empty;
            }

            return sLogFolderPath;
        }

        /// <summary>
        /// Turns logging on by making sure the logs folder exists and removing the .disable marker;
        /// calling it when logging is already on changes nothing.
        /// </summary>
        public static void EnableLog() {
            var sLogFolderPath = Path.Combine(RootPathGlobal, LogFolder);
            var sDisableFilePath = Path.Combine(sLogFolderPath, LogDisableFile);

            if (!Directory.Exists(sLogFolderPath)) {
                Directory.CreateDirectory(sLogFolderPath);
                SetFolderPermission(sLogFolderPath);
            }

            if (File.Exists(sDisableFilePath)) {
                File.Delete(sDisableFilePath);
            }
        }

        /// <summary>
        /// Turns logging off by writing an empty .disable marker into the logs folder.
        /// </summary>
        public static void DisableLog() {
            var sLogFolderPath = Path.Combine(RootPathGlobal, LogFolder);
            var sDisableFilePath = Path.Combine(sLogFolderPath, LogDisableFile);

            // When the folder is missing, GetLogFolder already reports logging as off, so no
            // marker is needed.
            if (!Directory.Exists(sLogFolderPath)) {
                return;
            }

            if (!File.Exists(sDisableFilePath)) {
                File.WriteAllText(sDisableFilePath, string.Empty);
                SetFilePermission(sDisableFilePath);
            }
        }
    }

	internal static class JsonValueReader {
        /// <summary>
        /// Pulls a single top-level value by key from a JSON string without parsing it, and returns
        /// default(T) on empty input, no match or a failed conversion.
        /// </summary>
        internal static T ReadJsonValue<T>(string json, string name) {
            if (string.IsNullOrEmpty(json)) {
                return default(T);
            }
            // Only a quoted string without embedded quotes or a run of digits is matched. For
            // example, "GP": 7 gives "7" and "E":"Pro" gives "\"Pro\"", while true, null,
            // decimals, negatives or objects do not match. The key is inserted into the pattern as
            // written.
            string pattern = "\"" + name + "\"\\s*:\\s*(\"[^\"]*\"|\\d+)";
            Match match = Regex.Match(json, pattern);
            string value = string.Empty;
            if (match.Success) {
                value = match.Groups[1].Value;
                // Surrounding quotes are stripped, so "\"Pro\"" becomes Pro. For string T the
                // result is never null when a match is found, only possibly empty.
                value = value.Trim('"');
            } else {
                return default(T);
            }
            try {
                // JSON-style escapes inside the value are resolved with regex unescape rules. A
                // malformed escape throws and ends up in the catch below.
                value = Regex.Unescape(value);
                T result = (T)Convert.ChangeType(value, typeof(T));
                return result;
            } catch {
                T result = default(T);
                return result;
            }
        }
    }

	/// <summary>
	/// Base for one license entry. All parsed values are read once from LicenseData in the
	/// constructor, while expiry and state are computed on every access from the current clock.
	/// </summary>
	internal abstract class LicenseInfo {
        private LicenseData _data;
        private string _nativeData;
        private string _edition;
        private HashSet<string> _features;
        private int _gracePeriod;
        private bool _allowPlugIn;
        private bool _builtInTrial;
        private string _localUsage;
        private long _localExpiration;


        public abstract string DisplayName {
            get;
        }


        protected LicenseInfo(LicenseData data, string nativeData) {
            _data = data;
            _nativeData = nativeData;

            // A null data or a missing key gives empty strings, an empty feature set and zeros.
            // The object is still built, and State reports it as Invalid.
            Edition = JsonValueReader.ReadJsonValue<string>(_data?.Features, "E") ?? String.Empty;
            // Features come as one comma-separated string, so "A,B" yields the set {A, B}.
            // Duplicates collapse, and an empty string yields a set holding one empty entry.
            string[] sFeatures = JsonValueReader.ReadJsonValue<string>(_data?.Features, "F")?.Split(',');
            Features = new HashSet<string>(sFeatures ?? Array.Empty<string>());
            // Numeric flags P and T count as true only when exactly 1; a missing or quoted
            // non-numeric value reads as 0.
            GracePeriod = JsonValueReader.ReadJsonValue<int>(_data?.Features, "GP");
            AllowPlugIn = JsonValueReader.ReadJsonValue<int>(_data?.Features, "P") == 1;
            BuiltInTrial = JsonValueReader.ReadJsonValue<int>(_data?.Features, "T") == 1;
            // LOCAL and LOCAL_EXPIRATION come from ExtraData rather than Features.
            // LOCAL_EXPIRATION is read as Unix seconds, with 0 meaning none.
            LocalUsage = JsonValueReader.ReadJsonValue<string>(_data?.ExtraData, "LOCAL") ?? String.Empty;
            LocalExpiration = JsonValueReader.ReadJsonValue<long>(_data?.ExtraData, "LOCAL_EXPIRATION");
        }

        protected LicenseData Data {
            get {
                return _data;
            }
        }

        public string NativeData {
            get {
                return _nativeData;
            }
        }

        public Guid ProductId {
            get {
                return _data?.ProductId ?? Guid.Empty;
            }
        }

        public string SerialKey {
            get {
                return _data?.MaskedSerialKey ?? String.Empty;
            }
        }
        /// <summary>
        /// Recomputed from ExtraData on each access through GetBaseKey; empty when there is no data
        /// or no BK value.
        /// </summary>
        public string BasedSerialKey {
            get {
                if (_data != null) {
                    return GetBaseKey(_data);
                }
                return String.Empty;
            }
        }

        public DateTimeOffset Date {
            get {
                return _data?.Date ?? DateTimeOffset.MinValue;
            }
        }

        public Version Version {
            get {
                return _data?.Version ?? (new Version());
            }
        }

        /// <summary>
        /// A version whose number from LicenseHelper.VersionToNumber is 0 means the license is not
        /// tied to one product version, as LicensedProduct.Accepts also assumes.
        /// </summary>
        public bool ApplyToAllVersion {
            get {
                return _data != null && LicenseHelper.VersionToNumber(_data.Version) == 0;
            }
        }


        public string Edition {
            get {
                return this._edition;
            }
            private set {
                this._edition = value;
            }
        }

        public HashSet<string> Features {
            get {
                return this._features;
            }
            private set {
                this._features = value;
            }
        }

        public int GracePeriod {
            get {
                return this._gracePeriod;
            }
            private set {
                this._gracePeriod = value;
            }
        }

        public bool AllowPlugIn {
            get {
                return this._allowPlugIn;
            }
            private set {
                this._allowPlugIn = value;
            }
        }

        // Indicates whether the license is Trial, if so we provide 30 days trial
        public bool BuiltInTrial {
            get {
                return this._builtInTrial;
            }
            private set {
                this._builtInTrial = value;
            }
        }

        // Indicates whether the License is a local license.
        public string LocalUsage {
            get {
                return this._localUsage;
            }
            private set {
                this._localUsage = value;
            }
        }

        public long LocalExpiration {
            get {
                return this._localExpiration;
            }
            private set {
                this._localExpiration = value;
            }
        }

        public bool CanRefresh {
            get {
                return _data?.ActivationParameters.AllowDeactivation ?? false;
            }
        }

        public bool CanDeactivate {
            get {
                return _data?.ActivationParameters.AllowDeactivation ?? false;
            }
        }

        public bool Trial {
            get {
                return _data?.ActivationParameters.Trial ?? false;
            }
        }


        /// <summary>
        /// Whole calendar days from today to the local expiry date, ignoring time of day: expiring
        /// tomorrow gives 1, today 0, yesterday -1. Null means no expiry.
        /// </summary>
        public int? LeftDays {
            get {
                var dExpiredDate = ExpiredDate;
                if (dExpiredDate != null) {
                    return ((DateTimeOffset)dExpiredDate).LocalDateTime.Date.Subtract(DateTime.Today.Date).Days;
                }
                return null;
            }
        }

        /// <summary>
        /// Remaining days plus grace period; it stays null when LeftDays is null, because adding to
        /// a null int? gives null.
        /// </summary>
        public int? LeftGraceDays {
            get {
                var iLeftDays = LeftDays;
                int? iLeftGraceDays = (int?)iLeftDays;
                int iGraceDays = GracePeriod;

                return iLeftGraceDays + iGraceDays;
            }
        }


        /// <summary>
        /// Takes the earlier of the activation expiry and the LOCAL_EXPIRATION time, then converts
        /// it to local time.
        /// </summary>
        public virtual DateTimeOffset? ExpiredDate {
            get {
                DateTimeOffset? dResult = _data?.ActivationParameters.ExpiredDate;
                var iNativeExpired = this.LocalExpiration;
                if (iNativeExpired != 0) {
                    DateTimeOffset dNativeExpiration = DateTimeOffset.FromUnixTimeSeconds(iNativeExpired);
                    // For example, an activation expiry 40 days away and a local expiration 10
                    // days away give 10 days away; with no activation expiry the local one is used
                    // as is.
                    dResult = (dResult == null || dResult > dNativeExpiration) ? dNativeExpiration : dResult;
                }
                return ((DateTimeOffset?)dResult)?.ToLocalTime();
            }
        }


        /// <summary>
        /// Missing data is Invalid and no expiry is Valid. While LeftDays is at least 0 the license
        /// is Valid; after that, it is GracePeriod until the grace days run out, then Expired.
        /// </summary>
        public GARRITO.ActivationState State {
            get {
                if (_data == null) {
                    return GARRITO.ActivationState.Invalid;
                }

                var iLeftDays = LeftDays;
                if (iLeftDays == null) {
                    return GARRITO.ActivationState.Valid;
                }
                if (iLeftDays >= 0) {
                    return GARRITO.ActivationState.Valid;
                }

                // For example, LeftDays -3 with GracePeriod 7 gives 4, so GracePeriod; with
                // GracePeriod 2 it gives -1, so Expired.
                var iGraceDays = GracePeriod;
                int? iLeftGraceDays = iLeftDays + iGraceDays;
                if (iLeftGraceDays >= 0) {
                    return GARRITO.ActivationState.GracePeriod;
                }

                return GARRITO.ActivationState.Expired;
            }
        }


        /// <summary>
        /// Compare 2 license, return value lic1 - lic2
        /// </summary>
        public static int Compare(LicenseInfo lic1, LicenseInfo lic2) {
            // A negative result means lic1 ranks first. The rules are checked in order: state,
            // then non-trial before trial, then more remaining grace days, then display name.
            if (ReferenceEquals(lic1, lic2)) {
                return 0;
            }
            // A null license always ranks after a non-null one.
            if (lic1 == null || lic2 == null) {
                if (lic1 != null) {
                    return -1;
                }
                return 1;
            }

            // The license whose State has the larger numeric value ranks first.
            if (lic1.State != lic2.State) {
                return (int)lic2.State - (int)lic1.State;
            }

            if (lic1.Trial != lic2.Trial) {
                if (!lic1.Trial) {
                    return -1;
                }
                return 1;
            }

            // 3650000 ≈ 10000 years
            int iLeftGraceDays1 = lic1.LeftGraceDays ?? 3650000;
            int iLeftGraceDays2 = lic2.LeftGraceDays ?? 3650000;
            // Because a missing expiry becomes 3650000 days, a non-expiring license ranks ahead of
            // any dated one. Otherwise 20 remaining days beats 5, since 5 - 20 is negative.
            if (iLeftGraceDays1 != iLeftGraceDays2) {
                return iLeftGraceDays2 - iLeftGraceDays1;
            }

            // The ordinal name comparison gives a stable final tie-break, so equal licenses still
            // get a fixed order.
            return string.CompareOrdinal(lic1.DisplayName, lic2.DisplayName);
        }


        /// <summary>
        /// Returns the BK value from ExtraData after passing it through
        /// SerialKeys.TryFormatSerialKey. Any exception, including one from a null licenseData,
        /// gives an empty string.
        /// </summary>
        public static string GetBaseKey(LicenseData licenseData) {
            try {
                if (licenseData.ExtraData != null) {
                    string baseKey = JsonValueReader.ReadJsonValue<string>(licenseData.ExtraData, "BK");
                    if (baseKey != null) {
                        if (!string.IsNullOrEmpty(baseKey)) {
                            SerialKeys.TryFormatSerialKey(ref baseKey, false, true, "");
                        }
                    }
                    return baseKey ?? string.Empty;
                }
            } catch {
            }
            return string.Empty;
        }
    }

	/// <summary>
	/// A license loaded from a file of an installed product. It keeps the raw file name and a
	/// display name formatted from it.
	/// </summary>
	internal sealed class FileLicense : LicenseInfo {
        private InstalledProduct _product;
        private string _fileName;
        private string _displayName;


        public FileLicense(InstalledProduct product, string filename, LicenseData data, string nativeData) : base(data, nativeData) {
            _product = product;
            _fileName = filename;

            // filename is passed by ref, so only _displayName gets the formatted form while
            // _fileName keeps the name as given.
            SerialKeys.TryFormatSerialKey(ref filename, true, true, "");
            _displayName = filename;
        }

        public InstalledProduct Product {
            get {
                return _product;
            }
        }

        public string FileName {
            get {
                return _fileName;
            }
        }

        public override string DisplayName {
            get {
                return _displayName;
            }
        }

        /// <summary>
        /// A built-in trial that is also a Trial activation expires 30 days after the install date
        /// the product records for its activation code. In all other cases the base expiry rules
        /// apply.
        /// </summary>
        public override DateTimeOffset? ExpiredDate {
            get {
                if (BuiltInTrial && Trial && Data != null) {
                    var iInstallDate = Product.Data.GetLicenseInstallDate(Data.ActivationCode);
                    // An install date more than one day in the future is not used, so the base
                    // expiry applies instead.
                    if (iInstallDate != null && iInstallDate <= DateTimeOffset.UtcNow.AddDays(1)) {
                        return iInstallDate.Value.AddDays(30);
                    }
                }
                return base.ExpiredDate;
            }
        }
    }

	/// <summary>
	/// A license tied to a build date and machine. Its display name is the base serial key, or the
	/// masked serial key when there is no base key.
	/// </summary>
	internal sealed class BuildLicense : LicenseInfo {
        private DateTimeOffset _buildDate;
        private string _buildMachine;
        private string _displayName;


        public BuildLicense(LicenseData data, string nativeData, DateTimeOffset buildDate, string buildMachine) : base(data, nativeData) {
            this._buildDate = buildDate;
            this._buildMachine = buildMachine;
            var basedSerialKey = this.BasedSerialKey;
            this._displayName = string.IsNullOrEmpty(basedSerialKey) ? this.SerialKey : basedSerialKey;
        }

        public override string DisplayName {
            get {
                return _displayName;
            }
        }

        public DateTimeOffset BuildDate {
            get {
                return _buildDate;
            }
        }

        public string BuildMachine {
            get {
                return _buildMachine;
            }
        }

        /// <summary>
        /// Only trial build licenses expire: 30 days after a build date that is not in the future,
        /// otherwise by the base rules.
        /// </summary>
        public override DateTimeOffset? ExpiredDate {
            get {
                if (Trial) {
                    DateTimeOffset buildDate = _buildDate;
                    return buildDate <= DateTimeOffset.UtcNow ? buildDate.AddDays(30) : base.ExpiredDate;
                }
                // A non-trial build license has no expiry, so LeftDays is null and State is Valid
                // whenever data is present.
                return null;
            }
        }
    }

	/// <summary>
	/// Describes a product that licenses can be matched against by name, code, id and version.
	/// </summary>
	internal abstract class LicensedProduct {
        public abstract string ProductName {
            get;
        }

        public abstract string Code {
            get;
        }

        public abstract Guid Guid {
            get;
        }

        public abstract Version Version {
            get;
        }


        /// <summary>
        /// Accepts a license that applies to all versions (number 0) or whose version number equals
        /// this product's. Overrides may widen or narrow this.
        /// </summary>
        public virtual bool Accepts(LicenseInfo license) {
            if (LicenseHelper.VersionToNumber(license.Version) == 0 || LicenseHelper.VersionToNumber(license.Version) == LicenseHelper.VersionToNumber(Version)) {
                return true;
            }
            return false;
        }
    }

	/// <summary>
	/// Per-product licensing result: an enabled flag and message set at construction, every license
	/// added so far, and the one currently treated as active.
	/// </summary>
	internal sealed class ProductLicense : License {
        private bool _isEnabled;
        private string _key;
        private LicensedProduct _product;
        private LicenseInfo _activeLicense;
        private List<LicenseInfo> _licenses = new List<LicenseInfo>();
        private LicenseTraceLog _settings = new LicenseTraceLog();


        /// <summary>
        /// The message argument is exposed as Key; it is separate from LicenseKey, which comes from
        /// the active license.
        /// </summary>
        internal ProductLicense(bool valid, string message, LicensedProduct product) {
            _isEnabled = valid;
            _key = message;
            _product = product;
        }


        /// <summary>
        /// Records the whole batch in Licenses. Only its first element competes for active, and it
        /// replaces the current one, along with the product, when Compare ranks it strictly ahead.
        /// </summary>
        internal void AddLicenses(IEnumerable<LicenseInfo> all, LicensedProduct product) {
            // An empty batch leaves both the licenses and the active license unchanged.
            if (!all.Any()) {
                return;
            }

            _licenses.AddRange(all);

            var license = all.First();
            // A tie (Compare equal to 0) keeps the earlier active license.
            if (_activeLicense == null || LicenseInfo.Compare(license, _activeLicense) < 0) {
                _activeLicense = license;
                _product = product;
            }
        }


        internal bool IsEnabled {
            get {
                return _isEnabled;
            }
        }

        internal string Key {
            get {
                return _key;
            }
        }


        internal LicensedProduct Product {
            get {
                return _product;
            }
        }

        internal string ProductName {
            get {
                return Product.ProductName ?? String.Empty;
            }
        }


        internal LicenseInfo ActiveLicense {
            get {
                return _activeLicense;
            }
        }


        internal string ActiveEdition {
            get {
                if (_activeLicense != null) {
                    return _activeLicense.Edition;
                }
                return String.Empty;
            }
        }


        /// <summary>
        /// Gives the active license's display name, or an empty string when no license has become
        /// active.
        /// </summary>
        public override string LicenseKey {
            get {
                if (_activeLicense != null) {
                    return _activeLicense.DisplayName;
                }
                return string.Empty;
            }
        }


        /// <summary>
        /// None means no license has been made active; this differs from Invalid, which an active
        /// license with no data reports.
        /// </summary>
        internal GARRITO.ActivationState State {
            get {
                if (_activeLicense != null) {
                    return _activeLicense.State;
                }
                return GARRITO.ActivationState.None;
            }
        }


        internal bool IsTrial {
            get {
                return _activeLicense != null && _activeLicense.Trial;
            }
        }


        internal IEnumerable<LicenseInfo> Licenses {
            get {
                return _licenses;
            }
        }


        internal LicenseTraceLog Settings {
            get {
                return _settings;
            }
        }


        /// <summary>
        /// Nothing is released here; the instance holds no unmanaged resources of its own.
        /// </summary>
        public override void Dispose() {
        }
    }
}
