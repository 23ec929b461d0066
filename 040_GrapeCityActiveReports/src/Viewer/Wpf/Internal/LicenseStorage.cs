/*
 * Reads, writes and deletes small text files under two root folders: a shared global root and a
 * per-user local root. A named mutex per file name guards each file access across processes. Reads
 * prefer the global copy, writes always go to the global root and remove any local copy, and
 * deletes clear both. On Windows, new folders and files get a full-control rule for the world SID.
 * A marker file inside the logs folder switches logging off and on.
 */
using System;
using System.IO;
using System.Threading;
using System.Security.AccessControl;
namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal static class LicenseStorage
    {
        /// <summary>
        /// Names the environment variable that may point the global root at an existing directory.
        /// </summary>
        public static readonly string GARRITO_LIC_PATH = "GARRITO_LIC_PATH";
        public static readonly string GARRITO_FOLDER = "GARRITO";
        public static readonly string GARRITO_TOOL_UI = "synenor-ui.exe";
        public static readonly string RootPathLocal = "";
        public static readonly string RootPathGlobal = "";
        public static readonly string ProductsFolder = "products";
        public static readonly string LogFolder = "logs";
        public static readonly string LogDisableFile = ".disable";
        public static readonly string ConfigFolder = ".config";
        public static readonly string WinUIFolder = "Desktop";
        public static readonly string InstanceFile = ".data";
        public static readonly string ProductInfoFile = ".info";
        public static readonly string ProductDataFile = ".data";
        public static readonly string ProductTokenFile = ".token";
        public static readonly string LicenseDataFileSuffix = ".license";
        /// <summary>
        /// Resolves both roots once. The variable's path wins when it names an existing directory.
        /// Otherwise the product folder goes under the common application data folder on Windows
        /// NT, or the user's local application data folder elsewhere. Off Windows the two roots
        /// therefore coincide unless the variable is set.
        /// </summary>
        static LicenseStorage()
        {
            var path = Environment.GetEnvironmentVariable(GARRITO_LIC_PATH);
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path)) {
                RootPathGlobal = path;
            }
            if (string.IsNullOrEmpty(RootPathGlobal)) {
                RootPathGlobal = Path.Combine(
                     Environment.GetFolderPath(Environment.OSVersion.Platform == PlatformID.Win32NT ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData),
                     GARRITO_FOLDER
                    );
            }
            RootPathLocal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GARRITO_FOLDER);
        }
        public static string ReadFile(string dir, string fileName)
        {
            var file = string.Empty;
            string globalPath = Path.Combine(RootPathGlobal, dir, fileName);
            string localPath = Path.Combine(RootPathLocal, dir, fileName);
            // The global copy shadows the local one when both exist; if neither exists, the result
            // is an empty string.
            if (File.Exists(globalPath)) {
                file = globalPath;
            } else if (File.Exists(localPath)) {
                file = localPath;
            }
            if (!string.IsNullOrEmpty(file))
            {
                // The mutex is named by the bare file name, so the same name in different folders
                // shares one lock.
                var mutex = new Mutex(false, fileName);
                // Waits up to five seconds for other processes touching the same file name.
                mutex.WaitOne(5000);
                try
                {
                    return File.ReadAllText(file);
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
            return File.Exists(Path.Combine(RootPathLocal, dir, fileName)) ||
                File.Exists(Path.Combine(RootPathGlobal, dir, fileName));
        }
        public static void WriteFile(string dir, string fileName, string content)
        {
            if (content == null)
            {
                return;
            }
            var mutex = new Mutex(false, fileName);
            // When the roots differ, any per-user copy is removed first so the written global file
            // is the only one left for ReadFile and HasFile to find.
            if (RootPathLocal != RootPathGlobal)
            {
                string tmpPath = Path.Combine(RootPathLocal, dir, fileName);
                if (File.Exists(tmpPath))
                {
                    mutex.WaitOne(5000);
                    try
                    {
                        File.Delete(tmpPath);
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
            // Content is trimmed before writing, so surrounding whitespace never reaches the file.
            content = content.Trim();
            // Creating the root before the subfolder lets each new level get its own permission
            // rule.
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
                SetFilePermission(file);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
        public static void DeleteFile(string dir, string fileName)
        {
            string tmpPath = Path.Combine(RootPathLocal, dir, fileName);
            string globalPath = Path.Combine(RootPathGlobal, dir, fileName);
            var mutex = new Mutex(false, fileName);
            if (File.Exists(tmpPath))
            {
                mutex.WaitOne(5000);
                try
                {
                    File.Delete(tmpPath);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            // When both roots are equal the two paths match, and this test keeps the same file
            // from being deleted twice.
            if (globalPath != tmpPath && File.Exists(globalPath))
            {
                mutex.WaitOne(5000);
                try
                {
                    File.Delete(globalPath);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }
        /// <summary>
        /// Adds, rather than replaces, an allow rule giving the world SID full control; other
        /// platforms are left unchanged.
        /// </summary>
        public static void SetFilePermission(string file)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var fileInfo = new FileInfo(file);
                var fileSecurity = fileInfo.GetAccessControl();
                fileSecurity.AddAccessRule(new FileSystemAccessRule(
                    identity: new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                    fileSystemRights: FileSystemRights.FullControl,
                    type: AccessControlType.Allow));
                fileInfo.SetAccessControl(fileSecurity);
            }
        }
        public static void SetFolderPermission(string folder)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var dirInfo = new DirectoryInfo(folder);
                var dirSecurity = dirInfo.GetAccessControl();
                // ContainerInherit and ObjectInherit with NoPropagateInherit pass the rule to the
                // folder's direct children only, not to deeper levels.
                dirSecurity.AddAccessRule(new FileSystemAccessRule(
                    identity: new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                    fileSystemRights: FileSystemRights.FullControl,
                    inheritanceFlags: InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    propagationFlags: PropagationFlags.NoPropagateInherit,
                    type: AccessControlType.Allow));
                dirInfo.SetAccessControl(dirSecurity);
            }
        }
        /// <summary>
        /// Returns an empty string when logging is off, meaning the logs folder is missing or holds
        /// the disable marker.
        /// </summary>
        public static string GetLogFolder()
        {
            var path = Path.Combine(RootPathGlobal, LogFolder);
            var file = Path.Combine(path, LogDisableFile);
            if (!Directory.Exists(path) || File.Exists(file))
            {
                return string.Empty;
            }
            return path;
        }
        /// <summary>
        /// Logging is switched on by making sure the folder exists and removing the marker.
        /// </summary>
        public static void EnableLog()
        {
            var path = Path.Combine(RootPathGlobal, LogFolder);
            var file = Path.Combine(path, LogDisableFile);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                SetFolderPermission(path);
            }
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }
        /// <summary>
        /// With no logs folder logging is already off, so no marker is written.
        /// </summary>
        public static void DisableLog()
        {
            var path = Path.Combine(RootPathGlobal, LogFolder);
            var file = Path.Combine(path, LogDisableFile);
            if (!Directory.Exists(path))
            {
                return;
            }
            if (!File.Exists(file))
            {
                File.WriteAllText(file, string.Empty);
                SetFilePermission(file);
            }
        }
    }
}
