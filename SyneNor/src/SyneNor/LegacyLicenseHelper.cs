/*
 * Stores and removes per-product license files under a fixed vendor folder, which sits in common
 * application data on Windows and local application data elsewhere. An incoming license is
 * base64url text: it is decoded and split on commas, and the first two fields yield the product
 * GUID and name. The GUID in "D" form names a subfolder holding a ".license" file with the decoded
 * text. Installing happens only while Enabled is set; uninstalling ignores Enabled and deletes
 * only a file whose content matches exactly. Both entry points swallow every exception.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace SyneNor
{
    public static class LegacyLicenseHelper
    {
        /// <summary>
        /// The empty initial value is replaced by the static constructor before any member runs.
        /// </summary>
        static readonly string _licensesCommonDirectory = "";
        static readonly string _licenseFileName = ".license";
        /// <summary>
        /// Stays false until something sets Enabled, so by default installation does nothing.
        /// </summary>
        static bool _enabled;

        static LegacyLicenseHelper()
        {
            Environment.SpecialFolder specialFolder;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                specialFolder = Environment.SpecialFolder.CommonApplicationData;
            }
            else
            {
                specialFolder = Environment.SpecialFolder.LocalApplicationData;
            }
            _licensesCommonDirectory = Path.Combine(Environment.GetFolderPath(specialFolder), "GrapeCity");
        }

        public static bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        public static void InstallLegacyLicense(string legacyLicense)
        {
            if (!Enabled)
                return;

            try
            {
                legacyLicense = LicenseCrypto.Base64UrlDecodeText(legacyLicense);
                (var productId, var productName) = ParseLegacyLicense(legacyLicense);
                // A short field list or an empty name field gives an empty result here, so nothing
                // is written.
                if (productId == Guid.Empty || string.IsNullOrEmpty(productName))
                    return;

                // "D" formatting gives the hyphenated 8-4-4-4-12 form, so the folder name does not
                // depend on how the GUID was written inside the license.
                WriteLegacyFile(productId.ToString("D"), legacyLicense);
            }
            catch { }
        }

        public static void UninstallLegacyLicense(string legacyLicense)
        {
            try
            {
                legacyLicense = LicenseCrypto.Base64UrlDecodeText(legacyLicense);
                (var productId, var productName) = ParseLegacyLicense(legacyLicense);
                if (productId == Guid.Empty || string.IsNullOrEmpty(productName))
                    return;

                // The comparison is ordinal on the full text. WriteFile trims before saving, so
                // only a license without leading or trailing whitespace matches its stored copy. A
                // missing file returns null, which never matches.
                if (string.Compare(ReadLegacyFile(productId.ToString("D")), legacyLicense, StringComparison.Ordinal) == 0)
                {
                    DeleteLegacyFile(productId.ToString("D"));
                }
            }
            catch { }
        }

        /// <summary>
        /// At least 11 comma-separated fields are required, but only the first two are read. For
        /// example, "a,b,c" yields Guid.Empty. Guid.Parse throws on a malformed first field, and
        /// the catch blocks of both callers absorb that.
        /// </summary>
        private static (Guid productId, string productName) ParseLegacyLicense(string? legacyLicense)
        {
            if (string.IsNullOrEmpty(legacyLicense))
                return (Guid.Empty, string.Empty);

            var licenseBlocks = legacyLicense.Split(',');
            if (licenseBlocks.Length < 11)
                return (Guid.Empty, string.Empty);

            var productId = Guid.Parse(DeobfuscateBase64(licenseBlocks[0]));
            var productName = DeobfuscateBase64(licenseBlocks[1]);
            return (productId, productName);
        }

        /// <summary>
        /// Turns a base64url field into UTF-8 text through LicenseCrypto, and returns an empty
        /// string for null or empty input without decoding.
        /// </summary>
        private static string DeobfuscateBase64(string? base64)
        {
            if (string.IsNullOrEmpty(base64))
                return string.Empty;
            var buffer = LicenseCrypto.FromBase64Url(base64);
            return Encoding.UTF8.GetString(buffer);
        }

        private static string? ReadLegacyFile(string productId)
        {
            return ReadFile(productId, _licenseFileName);
        }

        private static void WriteLegacyFile(string productId, string license)
        {
            WriteFile(productId, _licenseFileName, license);
        }

        private static void DeleteLegacyFile(string productId)
        {
            DeleteFile(productId, _licenseFileName);
        }

        static string? ReadFile(string productId, string fileName)
        {
            var path = Path.Combine(_licensesCommonDirectory, productId, fileName);
            if (File.Exists(path))
                return File.ReadAllText(path);
            return null;
        }

        static void WriteFile(string productId, string fileName, string? license)
        {
            if (license == null)
                return;

            // The trimmed text is what gets stored and what UninstallLegacyLicense later compares
            // against.
            license = license.Trim();

            // directory.
            if (!Directory.Exists(_licensesCommonDirectory))
            {
                // The root folder and the product subfolder are each created, and AppPaths is
                // applied to them, only when they are missing.
                Directory.CreateDirectory(_licensesCommonDirectory);
                AppPaths.SecureDirectoryAccess(_licensesCommonDirectory);
            }

            var directoryPath = Path.Combine(_licensesCommonDirectory, productId);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
                AppPaths.SecureDirectoryAccess(directoryPath);
            }

            // file.
            var filePath = Path.Combine(directoryPath, fileName);
            // Overwrites any earlier license stored for the same product.
            File.WriteAllText(filePath, license);
            AppPaths.SecureFileAccess(filePath);
        }

        static void DeleteFile(string productId, string fileName)
        {
            // Only the file is removed; the product folder is left in place even when it becomes
            // empty.
            var directoryPath = Path.Combine(_licensesCommonDirectory, productId);
            var filePath = Path.Combine(directoryPath, fileName);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        static void ChangeFullControlPermissionsToFile(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var info = new FileInfo(path);
                var accessControl = info.GetAccessControl();
                accessControl.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
                info.SetAccessControl(accessControl);
            }
        }

        static void ChangeFullControlPermissionsToFolder(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var info = new DirectoryInfo(path);
                var accessControl = info.GetAccessControl();
                accessControl.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                info.SetAccessControl(accessControl);
            }
        }
    }
}
