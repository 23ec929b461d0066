/*
 * Works out two root folders once, in the static constructor, and reads, writes and deletes named
 * files in subfolders under them. The global root is the folder named by an environment variable
 * when that folder exists. Otherwise it is a machine-wide application data folder on Windows, or
 * the per-user local one elsewhere. The local root is always per-user, so outside Windows the two
 * roots can be the same path. Reads prefer the global copy. Writes always land in the global root
 * and first remove any local copy, so files move from local to global over time. Logging is
 * switched by a folder and a marker file under the global root.
 */
using System;
using System.IO;
using System.Security.AccessControl;

namespace GARRITO
{
    internal static class FileHelper
    {
        /// <summary>
        /// Used only when the variable names a directory that already exists; a path that has not
        /// been created yet falls back to the default root.
        /// </summary>
        public static readonly string GARRITO_LIC_PATH = "GARRITO_LIC_PATH";
        public static readonly string GARRITO_FOLDER = "GARRITO";
        public static readonly string GARRITO_TOOL_UI = "synenor-ui.exe";

        /// <summary>
        /// The empty initial values are replaced in the static constructor before any member is
        /// used.
        /// </summary>
        public static readonly string RootPathLocal = "";
        public static readonly string RootPathGlobal = "";
        public static readonly string ProductsFolder = "products";
        public static readonly string LogFolder = "logs";               // this is under RootPathGlobal
        public static readonly string LogDisableFile = ".disable";       // this is under RootPathGlobal\Logs
        public static readonly string ConfigFolder = ".config";
        public static readonly string WinUIFolder = "Desktop";
        public static readonly string InstanceFile = ".data";
        public static readonly string ProductInfoFile = ".info";
        public static readonly string ProductDataFile = ".data";
        public static readonly string ProductTokenFile = ".token";
        public static readonly string LicenseDataFileSuffix = ".license";

        static FileHelper()
        {
            var envLicPath = Environment.GetEnvironmentVariable(GARRITO_LIC_PATH);
            if (!string.IsNullOrEmpty(envLicPath) && Directory.Exists(envLicPath))
            {
                RootPathGlobal = envLicPath;
            }

            if (string.IsNullOrEmpty(RootPathGlobal))
            {
                // On non-Windows systems this is the same path that the local root gets below,
                // which is why later methods compare the two roots before deleting.
                RootPathGlobal = Path.Combine(Environment.GetFolderPath(Environment.OSVersion.Platform == PlatformID.Win32NT ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData), GARRITO_FOLDER);
            }

            RootPathLocal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GARRITO_FOLDER);
        }

        /// <summary>
        /// Looks in the global root first, then the local one. It returns an empty string both for
        /// a missing file and for an empty file, so callers cannot tell the two apart.
        /// </summary>
        public static string ReadFile(string dir, string fileName)
        {
            var fileFullName = string.Empty;
            var globalFileFullName = Path.Combine(RootPathGlobal, dir, fileName);
            var localFileFullName = Path.Combine(RootPathLocal, dir, fileName);
            if (File.Exists(globalFileFullName))
            {
                fileFullName = globalFileFullName;
            }
            else if (File.Exists(localFileFullName))
            {
                fileFullName = localFileFullName;
            }
            if (!string.IsNullOrEmpty(fileFullName))
            {
                // The mutex name is only the bare file name, so the same name in different
                // subfolders, or in both roots, shares one system-wide lock.
                var mutex = new System.Threading.Mutex(false, fileName);
                // Waits at most five seconds. The return value is not checked, so the read goes
                // ahead even when the wait times out.
                mutex.WaitOne(5000);
                try
                {
                    return File.ReadAllText(fileFullName);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            return string.Empty;
        }

        public static bool HasFile(string dir, string fileName)
        {
            // A copy in either root counts as present.
            return File.Exists(Path.Combine(RootPathLocal, dir, fileName)) || File.Exists(Path.Combine(RootPathGlobal, dir, fileName));
        }

        public static void WriteFile(string dir, string fileName, string content)
        {
            // Null content leaves both roots untouched, including any local copy, while an empty
            // string still writes an empty file.
            if (content == null)
            {
                return;
            }

            var mutex = new System.Threading.Mutex(false, fileName);
            // When the roots are equal, the local path is the very file about to be written, so
            // deleting it here would be pointless.
            if (RootPathLocal != RootPathGlobal)
            {
                var localFile = Path.Combine(RootPathLocal, dir, fileName);
                if (File.Exists(localFile))
                {
                    mutex.WaitOne(5000);
                    try
                    {
                        File.Delete(localFile);
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
            // Content is stored trimmed, so leading and trailing whitespace never survive a write
            // and read round trip.
            content = content.Trim();
            // Permissions are widened only on folders this call creates; folders that already
            // exist keep their access rules.
            if (!Directory.Exists(RootPathGlobal))
            {
                Directory.CreateDirectory(RootPathGlobal);
                SetFolderPermission(RootPathGlobal);
            }
            dir = Path.Combine(RootPathGlobal, dir);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
                SetFolderPermission(dir);
            }
            mutex.WaitOne(5000);
            try
            {
                var file = Path.Combine(dir, fileName);
                File.WriteAllText(file, content);
                // The file's access rule is added again on every write, not just on first
                // creation.
                SetFilePermission(file);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        public static void DeleteFile(string dir, string fileName)
        {
            // Both copies are removed, so afterwards neither ReadFile nor HasFile finds the name
            // in either root.
            var localPathFullName = Path.Combine(RootPathLocal, dir, fileName);
            var globalPathFullName = Path.Combine(RootPathGlobal, dir, fileName);
            var mutex = new System.Threading.Mutex(false, fileName);
            if (File.Exists(localPathFullName))
            {
                mutex.WaitOne(5000);
                try
                {
                    File.Delete(localPathFullName);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            // Skips the second delete when both roots resolve to the same path.
            if (globalPathFullName != localPathFullName && File.Exists(globalPathFullName))
            {
                mutex.WaitOne(5000);
                try
                {
                    File.Delete(globalPathFullName);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// On Windows, adds an allow rule granting FullControl to the well-known World SID, so any
        /// account can later rewrite or delete the file; on other platforms the call does nothing.
        /// </summary>
        public static void SetFilePermission(string file)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                // no implementation
                return;
            }
            var fileInfo = new FileInfo(file);
            var fileSecurity = fileInfo.GetAccessControl();
            if (fileSecurity != null)
            {
                fileSecurity.AddAccessRule(new FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
                fileInfo.SetAccessControl(fileSecurity);
            }
        }

        public static void SetFolderPermission(string folder)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                // no implementation
                return;
            }
            var di = new DirectoryInfo(folder);
            var dirSecurity = di.GetAccessControl();
            if (dirSecurity != null)
            {
                // ContainerInherit and ObjectInherit pass the rule to files and subfolders, and
                // NoPropagateInherit limits that to the folder's direct children.
                dirSecurity.AddAccessRule(new FileSystemAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                di.SetAccessControl(dirSecurity);
            }
        }

        /// <summary>
        /// Returns an empty string when logging is off, meaning the log folder is missing or the
        /// marker file exists; otherwise it returns the folder path.
        /// </summary>
        public static string GetLogFolder()
        {
            var logFolder = Path.Combine(RootPathGlobal, LogFolder);
            var logDisableFile = Path.Combine(logFolder, LogDisableFile);
            if (!Directory.Exists(logFolder) || File.Exists(logDisableFile))
            {
                return string.Empty;
            }
            return logFolder;
        }

        /// <summary>
        /// Logging counts as on only when the folder exists and the marker is absent, so both
        /// conditions are set here.
        /// </summary>
        public static void EnableLog()
        {
            var logFolder = Path.Combine(RootPathGlobal, LogFolder);
            var logDisableFile = Path.Combine(logFolder, LogDisableFile);
            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
                SetFolderPermission(logFolder);
            }
            if (File.Exists(logDisableFile))
            {
                File.Delete(logDisableFile);
            }
        }

        public static void DisableLog()
        {
            var logFolder = Path.Combine(RootPathGlobal, LogFolder);
            var logDisableFile = Path.Combine(logFolder, LogDisableFile);
            // Without the folder, GetLogFolder already reports logging as off, so no marker is
            // needed.
            if (!Directory.Exists(logFolder))
            {
                return;
            }
            if (!File.Exists(logDisableFile))
            {
                File.WriteAllText(logDisableFile, string.Empty);
                SetFilePermission(logDisableFile);
            }
        }
    }
}
