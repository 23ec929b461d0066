using System.Diagnostics;
using System.Reflection;

internal static class AssemblyInfo
{
    public const string ProductName = "ActiveReports";
    public const string SalesEmail = "sales@vendor.example";
    public const string SupportEmail = "support@vendor.example";
    public const string SoftwareKeyPrefix = "SOFTWARE\\";
    public const string Software64KeyPrefix = "SOFTWARE\\Wow6432Node\\";

    private static string GetCopyright()
    {
        string location = Assembly.GetExecutingAssembly().Location;
        if (string.IsNullOrEmpty(location))
            return null;

        var versionInfo = FileVersionInfo.GetVersionInfo(location);
        return versionInfo != null ? versionInfo.LegalCopyright : null;
    }

    public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
    public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
    public static string Copyright = GetCopyright();
    /// <summary>
    /// Must stay below CompanyName and MajorVersion, because static fields initialize in textual
    /// order.
    /// </summary>
    public static string ActiveReportsKey = string.Concat(CompanyName, "\\ActiveReports\\v", MajorVersion.ToString());
}
