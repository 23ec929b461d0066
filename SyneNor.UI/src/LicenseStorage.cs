using System.IO;

/// <summary>
/// Where the licence data lives: a shared root (GARRITO_LIC_PATH, else the machine's or the user's
/// application data) and the user's own root, which older versions used.
/// </summary>
internal static class LicenseStorage
{
    public static readonly string LocalRoot;

    public static readonly string DataRoot;

    public static readonly string LicensePathVariable = "GARRITO_LIC_PATH";

    public static readonly string AppFolderName = "GARRITO";

    public static readonly string ProductsFolderName = "products";

    public static readonly string LogsFolderName = "logs";

    public static readonly string DisableFileName = ".disable";

    public static readonly string ConfigFileSuffix = ".config";

    public static readonly string DataFileSuffix = ".data";

    public static readonly string InfoFileSuffix = ".info";

    public static readonly string StateFileSuffix = ".data";

    public static readonly string TokenFileSuffix = ".token";

    public static readonly string LicenseFileSuffix = ".license";

    static LicenseStorage()
    {
        var root = Environment.GetEnvironmentVariable(LicensePathVariable);
        if (!string.IsNullOrEmpty(root) && Directory.Exists(root))
        {
            DataRoot = root;
        }

        if (string.IsNullOrEmpty(DataRoot))
        {
            DataRoot = Path.Combine(Environment.GetFolderPath(Environment.OSVersion.Platform == PlatformID.Win32NT ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData), AppFolderName);
        }

        LocalRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppFolderName);
    }

    /// <summary>
    /// The file's text from the shared root, else from the user's root; empty when neither has it.
    /// </summary>
    public static string ReadSecureText(string folder, string name)
    {
        var path = Path.Combine(DataRoot, folder, name);
        if (!File.Exists(path))
            path = Path.Combine(LocalRoot, folder, name);
        if (!File.Exists(path))
            return string.Empty;

        var mutex = new Mutex(false, name);
        mutex.WaitOne(5000);
        try
        {
            return File.ReadAllText(path);
        }
        finally
        {
            mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Writes the trimmed text under the shared root and drops the user's older copy.
    /// </summary>
    public static void WriteSecureText(string folder, string name, string value)
    {
        if (value == null)
            return;

        var mutex = new Mutex(false, name);
        if (LocalRoot != DataRoot)
        {
            var oldPath = Path.Combine(LocalRoot, folder, name);
            if (File.Exists(oldPath))
            {
                mutex.WaitOne(5000);
                try
                {
                    File.Delete(oldPath);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        if (!Directory.Exists(DataRoot))
        {
            Directory.CreateDirectory(DataRoot);
            GrantDirectoryAccess(DataRoot);
        }
        var directory = Path.Combine(DataRoot, folder);
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
            GrantDirectoryAccess(directory);
        }

        mutex.WaitOne(5000);
        try
        {
            var path = Path.Combine(directory, name);
            File.WriteAllText(path, value.Trim());
            GrantFileAccess(path);
        }
        finally
        {
            mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Deletes the file under both roots.
    /// </summary>
    public static void DeleteFiles(string folder, string name)
    {
        var mutex = new Mutex(false, name);
        foreach (var path in new[] { Path.Combine(LocalRoot, folder, name), Path.Combine(DataRoot, folder, name) }.Distinct())
        {
            if (!File.Exists(path))
                continue;
            mutex.WaitOne(5000);
            try
            {
                File.Delete(path);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
    }

    /// <summary>
    /// On Windows everyone gets full control of the file, so every user's programs share it.
    /// </summary>
    public static void GrantFileAccess(string path)
    {
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            var file = new FileInfo(path);
            var access = file.GetAccessControl();
            access.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                System.Security.AccessControl.FileSystemRights.FullControl,
                System.Security.AccessControl.AccessControlType.Allow));
            file.SetAccessControl(access);
        }
    }

    public static void GrantDirectoryAccess(string path)
    {
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            var directory = new DirectoryInfo(path);
            var access = directory.GetAccessControl();
            access.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                System.Security.AccessControl.FileSystemRights.FullControl,
                System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                System.Security.AccessControl.PropagationFlags.NoPropagateInherit,
                System.Security.AccessControl.AccessControlType.Allow));
            directory.SetAccessControl(access);
        }
    }

    /// <summary>
    /// The logs folder, or empty when logging is off (no folder, or a .disable file in it).
    /// </summary>
    public static string GetLogDirectory()
    {
        var logs = Path.Combine(DataRoot, LogsFolderName);
        return !Directory.Exists(logs) || File.Exists(Path.Combine(logs, DisableFileName)) ? string.Empty : logs;
    }

    public static void EnableLogging()
    {
        var logs = Path.Combine(DataRoot, LogsFolderName);
        if (!Directory.Exists(logs))
        {
            Directory.CreateDirectory(logs);
            GrantDirectoryAccess(logs);
        }
        var disable = Path.Combine(logs, DisableFileName);
        if (File.Exists(disable))
            File.Delete(disable);
    }

    public static void DisableLogging()
    {
        var logs = Path.Combine(DataRoot, LogsFolderName);
        if (!Directory.Exists(logs))
            return;
        var disable = Path.Combine(logs, DisableFileName);
        if (!File.Exists(disable))
        {
            File.WriteAllText(disable, string.Empty);
            GrantFileAccess(disable);
        }
    }
}
