using System;
using System.Diagnostics;
using System.Reflection;

internal static class AssemblyInfo
{
    public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;

    public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];

    public static string Copyright = GetCopyright();

    public static string ActiveReportsKey = CompanyName + "\\ActiveReports\\v" + MajorVersion;

    public const string ProductName = "ActiveReports";

    public const string SalesEmail = "sales@vendor.example";

    public const string SupportEmail = "support@vendor.example";

    public const string SupportUrl = "support.vendor.example/my-account/my-support";

    public const string SoftwareKeyPrefix = @"SOFTWARE\";

    public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

    private static string GetCopyright()
    {
        string path = Assembly.GetExecutingAssembly().Location;
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        return FileVersionInfo.GetVersionInfo(path)?.LegalCopyright;
    }
}
