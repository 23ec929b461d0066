using System.IO;

internal static class AppPaths
{
    /// The per-user data path
    public static readonly string LocalDataRoot;

    // The shared data path, can be overridden by the environment
    public static readonly string RoamingDataRoot;

    /// Environment variable to pass alternate root path
    public static readonly string LicensePathVariable = "GARRITO_LIC_PATH";

    /// Root folder name for application data
    public static readonly string AppFolderName = "GARRITO";

    public static readonly string UiExecutableName = "synenor-ui.exe";

    /// Folder for products common data storage
    public static readonly string ProductsFolderName = "products";

    /// Logs folder name
    public static readonly string LogsFolderName = "logs";

    /// Log disable flag file name
    public static readonly string DisableMarkerName = ".disable";

    public static readonly string ConfigSuffix = ".config";

    public static readonly string DesktopFolderName = "Desktop";

    /// The storage name for the active ID
    public static readonly string DataSuffix = ".data";

    /// Product information file name
    public static readonly string InfoSuffix = ".info";

    /// Activation state file name
    public static readonly string LegacyDataSuffix = ".data";

    public static readonly string TokenSuffix = ".token";

    /// Extension for license files
    public static readonly string LicenseSuffix = ".license";

    static AppPaths()
    {
        var root = Environment.GetEnvironmentVariable(LicensePathVariable);
        if (!string.IsNullOrEmpty(root) && Directory.Exists(root))
        {
            RoamingDataRoot = root;
        }

        if (string.IsNullOrEmpty(RoamingDataRoot))
        {
            RoamingDataRoot = Path.Combine(Environment.GetFolderPath(Environment.OSVersion.Platform == PlatformID.Win32NT ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData), AppFolderName);
        }

        LocalDataRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppFolderName);
    }

    public static string ReadFileLocked(string path0, string path1)
    {
        var content = String.Empty;

        // It can follow the root if configured
        var rootPath = Path.Combine(RoamingDataRoot, path0, path1);
        // The target or default path
        var targetPath = Path.Combine(LocalDataRoot, path0, path1);

        if (File.Exists(rootPath))
        {
            content = rootPath;
        }
        else if (File.Exists(targetPath))
        {
            content = targetPath;
        }

        if (!String.IsNullOrEmpty(content))
        {
            Mutex mutex = new Mutex(false, path1);
            mutex.WaitOne(5000);
            try
            {
                return File.ReadAllText(content);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        return String.Empty;
    }

    public static bool FileExistsAnywhere(string path0, string path1)
    {
        return
            File.Exists(Path.Combine(LocalDataRoot, path0, path1)) ||
            File.Exists(Path.Combine(RoamingDataRoot, path0, path1));
    }

    public static void WriteFileLocked(string path0, string path1, string value)
    {
        if (value == null)
            return;

        Mutex mutex = new Mutex(false, path1);

        // Delete legacy file
        if (LocalDataRoot != RoamingDataRoot)
        {
            var legacyFilePath = Path.Combine(LocalDataRoot, path0, path1);
            if (File.Exists(legacyFilePath))
            {
                mutex.WaitOne(5000);
                try
                {
                    File.Delete(legacyFilePath);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        value = value.Trim();

        // Ensure root
        if (!Directory.Exists(RoamingDataRoot))
        {
            Directory.CreateDirectory(RoamingDataRoot);
            SecureDirectoryAccess(RoamingDataRoot);
        }
        // Ensure product folder
        path0 = Path.Combine(RoamingDataRoot, path0);
        if (!Directory.Exists(path0))
        {
            Directory.CreateDirectory(path0);
            SecureDirectoryAccess(path0);
        }

        mutex.WaitOne(5000);

        try
        {
            var targetFile = Path.Combine(path0, path1);
            File.WriteAllText(targetFile, value);

            SecureFileAccess(targetFile);
        }
        finally
        {
            mutex.ReleaseMutex();
        }
    }

    public static void DeleteFileEverywhere(string path0, string path1)
    {
        var legacyPath = Path.Combine(LocalDataRoot, path0, path1);
        var currentPath = Path.Combine(RoamingDataRoot, path0, path1);

        Mutex mutex = new Mutex(false, path1);
        if (File.Exists(legacyPath))
        {
            mutex.WaitOne(5000);
            try
            {
                File.Delete(legacyPath);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        if (legacyPath != currentPath && File.Exists(currentPath))
        {
            mutex.WaitOne(5000);
            try
            {
                File.Delete(currentPath);
            }
            finally
            {
                mutex.ReleaseMutex();
            }

        }
    }

    public static void SecureFileAccess(string path)
    {
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            var f1 = new FileInfo(path);
            var fa = f1.GetAccessControl();
            fa.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                System.Security.AccessControl.FileSystemRights.FullControl,
                System.Security.AccessControl.AccessControlType.Allow));
            f1.SetAccessControl(fa);
        }
    }

    public static void SecureDirectoryAccess(string path)
    {
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            var f1 = new DirectoryInfo(path);
            var fa = f1.GetAccessControl();
            fa.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                System.Security.AccessControl.FileSystemRights.FullControl,
                System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                System.Security.AccessControl.PropagationFlags.NoPropagateInherit,
                System.Security.AccessControl.AccessControlType.Allow));
            f1.SetAccessControl(fa);
        }
    }

    /// <summary>
    /// Return the logs folder path, or an empty string if logging is off
    /// </summary>
    /// <returns></returns>
    public static string GetActiveLogsFolder()
    {
        var rootPath = Path.Combine(RoamingDataRoot, LogsFolderName);
        var disablePath = Path.Combine(rootPath, DisableMarkerName);
        bool isDisabled = !Directory.Exists(rootPath) || File.Exists(disablePath);

        return isDisabled ? String.Empty : rootPath;
    }

    /// <summary>
    /// Enable the LOG files
    /// </summary>
    public static void EnableLogs()
    {
        var rootEnd = Path.Combine(RoamingDataRoot, LogsFolderName);
        var rootDisable = Path.Combine(rootEnd, DisableMarkerName);

        if (!Directory.Exists(rootEnd))
        {
            Directory.CreateDirectory(rootEnd);
            SecureDirectoryAccess(rootEnd);
        }

        if (File.Exists(rootDisable))
        {
            File.Delete(rootDisable);
        }
    }
    /// <summary>
    /// Disable the LOG files
    /// </summary>
    public static void DisableLogs()
    {
        var rootEnd = Path.Combine(RoamingDataRoot, LogsFolderName);
        var rootDisable = Path.Combine(rootEnd, DisableMarkerName);

        if (!Directory.Exists(rootEnd))
            return;

        if (!File.Exists(rootDisable))
        {
            File.WriteAllText(rootDisable, string.Empty);
            SecureFileAccess(rootDisable);
        }
    }
}
