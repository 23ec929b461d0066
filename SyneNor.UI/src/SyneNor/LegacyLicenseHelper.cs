/*
 * Installs and removes legacy license text as one file per product under a machine- or user-level
 * data folder. Install and uninstall both Base64-decode the input and read a product GUID and a
 * component string from it. They only act when both values are present. Files live at
 * root/{product GUID}/.license, and every path is built from the root that the static constructor
 * computes. When the helper creates folders or files on Windows, it grants the World SID full
 * control over them.
 */
namespace SyneNor
{
    using System;
    using System.IO;
    using System.Text;

    public static class LegacyLicenseHelper
    {
        /// <summary>
        /// The empty initializer is always overwritten by the static constructor before any member
        /// can use the root.
        /// </summary>
        private static readonly string LGC_LICS_DIR_ROOT = "";
        private static readonly string LGC_LICS_FILE_EXT = ".license";
        /// <summary>
        /// Gates installation only; uninstall does not read this flag.
        /// </summary>
        private static bool lgc_lics_enabled;

        /// <summary>
        /// On Windows NT the root is machine-wide (CommonApplicationData), so every account shares
        /// the license files; other platforms use the per-user LocalApplicationData folder.
        /// </summary>
        static LegacyLicenseHelper()
        {
            Environment.SpecialFolder sf;

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                sf = Environment.SpecialFolder.CommonApplicationData;
            }
            else
            {
                sf = Environment.SpecialFolder.LocalApplicationData;
            }

            LGC_LICS_DIR_ROOT = Path.Combine(Environment.GetFolderPath(sf), "GrapeCity");
        }

        public static bool Enabled
        {
            get { return LegacyLicenseHelper.lgc_lics_enabled; }
            set { LegacyLicenseHelper.lgc_lics_enabled = value; }
        }

        /// <summary>
        /// Every failure is swallowed by the empty catch, including bad Base64, a malformed GUID
        /// and I/O or ACL errors, so callers get no signal whether anything was written.
        /// </summary>
        public static void InstallLegacyLicense(string legacyLicense)
        {
            if (LegacyLicenseHelper.Enabled == false)
            {
                return;
            }

            try
            {
                legacyLicense = CryptoUtil.Base64Decode(legacyLicense);

                (Guid legacyProduct, string legacyComponents) = LegacyLicenseHelper.GetLegacyLicenseInfo(legacyLicense);

                // Guid.Empty also stands for "fewer than 11 tokens or empty input", so such
                // licenses are silently ignored.
                if (legacyProduct == Guid.Empty || string.IsNullOrEmpty(legacyComponents))
                {
                    return;
                }

                // The "D" format gives the hyphenated 36-character GUID, which becomes the
                // per-product directory name.
                LegacyLicenseHelper.StoreLegacyLicense(legacyProduct.ToString("D"), legacyLicense);
            }
            catch { }
        }

        public static void UninstallLegacyLicense(string legacyLicense)
        {
            try
            {
                legacyLicense = CryptoUtil.Base64Decode(legacyLicense);

                (Guid legacyProduct, string legacyComponents) = LegacyLicenseHelper.GetLegacyLicenseInfo(legacyLicense);

                if (legacyProduct == Guid.Empty || string.IsNullOrEmpty(legacyComponents))
                {
                    return;
                }

                // The file is deleted only when its stored text matches the decoded license
                // exactly (ordinal, case-sensitive), so uninstalling a different license for the
                // same product leaves the file in place.
                if (string.Compare(LegacyLicenseHelper.RetreiveLegacyLicense(legacyProduct.ToString("D")), legacyLicense, StringComparison.Ordinal) == 0)
                {
                    LegacyLicenseHelper.RemoveLegacyLicense(legacyProduct.ToString("D"));
                }
            }
            catch { }
        }

        /// <summary>
        /// Expects a comma-separated string whose first two fields are Base64 text: field 0 is a
        /// GUID and field 1 is the components. For example, 10 commas give 11 tokens and pass the
        /// check, while 9 commas give 10 and yield (Guid.Empty, "").
        /// </summary>
        private static (Guid p, string c) GetLegacyLicenseInfo(string l)
        {
            if (string.IsNullOrEmpty(l))
            {
                return (Guid.Empty, string.Empty);
            }

            string[] token = l.Split(',');

            if (token.Length < 11)
            {
                return (Guid.Empty, string.Empty);
            }

            // Guid.Parse throws on a decoded value that is not a GUID; the callers' catch blocks
            // absorb that.
            return (Guid.Parse(LegacyLicenseHelper.DecryptLegacyLicenseToken(token[0])),
                    LegacyLicenseHelper.DecryptLegacyLicenseToken(token[1]));
        }

        /// <summary>
        /// An empty token maps to an empty string, which makes a component field fail the caller's
        /// IsNullOrEmpty test.
        /// </summary>
        private static string DecryptLegacyLicenseToken(string x)
        {
            if (string.IsNullOrEmpty(x))
            {
                return string.Empty;
            }

            return Encoding.UTF8.GetString(CryptoUtil.Base64DecodeBytes(x));
        }

        private static string RetreiveLegacyLicense(string p)
        {
            return RetreiveLicense(p, LGC_LICS_FILE_EXT);
        }

        private static void StoreLegacyLicense(string p, string l)
        {
            StoreLicense(p, LGC_LICS_FILE_EXT, l);
        }

        private static void RemoveLegacyLicense(string p)
        {
            RemoveLicense(p, LGC_LICS_FILE_EXT);
        }

        private static string RetreiveLicense(string product, string fExt)
        {
            // fExt is a path segment here, not an extension, so the file is literally named
            // ".license" inside the product folder.
            string licFile = Path.Combine(LGC_LICS_DIR_ROOT, product, fExt);

            if (File.Exists(licFile))
            {
                return File.ReadAllText(licFile);
            }

            return null;
        }

        /// <summary>
        /// A null license writes nothing; the text is trimmed before it is stored.
        /// </summary>
        private static void StoreLicense(string product, string fExt, string license)
        {
            if (license == null)
            {
                return;
            }

            license = license.Trim();

            // Permissions are granted only when a folder is newly created; folders that already
            // exist keep their current ACLs.
            if (Directory.Exists(LGC_LICS_DIR_ROOT) == false)
            {
                Directory.CreateDirectory(LGC_LICS_DIR_ROOT);

                LegacyLicenseHelper.SetFullControlAccessToAllForDirectory(LGC_LICS_DIR_ROOT);
            }

            string lDir = Path.Combine(LGC_LICS_DIR_ROOT, product);

            if (Directory.Exists(lDir) == false)
            {
                Directory.CreateDirectory(lDir);

                LegacyLicenseHelper.SetFullControlAccessToAllForDirectory(lDir);
            }

            string licenseFile = Path.Combine(lDir, fExt);

            // Overwrites any previous license for the same product.
            File.WriteAllText(licenseFile, license);

            LegacyLicenseHelper.SetFullControlAccessToAll(licenseFile);
        }

        /// <summary>
        /// A missing file is not an error; nothing happens.
        /// </summary>
        private static void RemoveLicense(string product, string fExt)
        {
            string licenseFile = Path.Combine(Path.Combine(LGC_LICS_DIR_ROOT, product), fExt);

            if (File.Exists(licenseFile))
            {
                File.Delete(licenseFile);
            }
        }

        /// <summary>
        /// Adds an Allow rule for the World SID (Everyone) with FullControl. On non-Windows
        /// platforms this does nothing.
        /// </summary>
        private static void SetFullControlAccessToAll(string file)
        {
            // Set Full Control access to ALL accounts
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                FileInfo fileInfo = new FileInfo(file);

                var fileSecurity = fileInfo.GetAccessControl();

                fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                                                    new System.Security.Principal.SecurityIdentifier(
                                                                            System.Security.Principal.WellKnownSidType.WorldSid, null),
                                                    System.Security.AccessControl.FileSystemRights.FullControl,
                                                    System.Security.AccessControl.AccessControlType.Allow));

                fileInfo.SetAccessControl(fileSecurity);
            }
        }

        /// <summary>
        /// The ContainerInherit and ObjectInherit flags with NoPropagateInherit pass the rule to
        /// direct children only, not to deeper descendants.
        /// </summary>
        private static void SetFullControlAccessToAllForDirectory(string dir)
        {
            // Set Full Control access to ALL accounts
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                DirectoryInfo dirInfo = new DirectoryInfo(dir);

                var dirSecurity = dirInfo.GetAccessControl();

                dirSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                                                    new System.Security.Principal.SecurityIdentifier(
                                                                            System.Security.Principal.WellKnownSidType.WorldSid, null),
                                                    System.Security.AccessControl.FileSystemRights.FullControl,
                                                    System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                                                    System.Security.AccessControl.PropagationFlags.NoPropagateInherit,
                                                    System.Security.AccessControl.AccessControlType.Allow));

                dirInfo.SetAccessControl(dirSecurity);
            }
        }
    }
}
