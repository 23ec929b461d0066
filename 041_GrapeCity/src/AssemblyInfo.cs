using System.Reflection;
using System.Diagnostics;

internal static class AssemblyInfo
{
    //assembly wide information
    public const string ProductName = "ActiveReports";
 
    public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
    public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
    public const string SalesEmail = "sales@vendor.example";
    public const string SupportEmail = "support@vendor.example";
    public const string SupportUrl = "developer.vendor.example/my-account/my-support";


    public static string Copyright = GetCopyright();

    private static string GetCopyright()
    {
        string location = Assembly.GetExecutingAssembly().Location;
        if (string.IsNullOrEmpty(location))
        {
            return null;
        }

        return FileVersionInfo.GetVersionInfo(location)?.LegalCopyright;
    }

    //registry-related
    public const string SoftwareKeyPrefix = "SOFTWARE\\";
    public const string Software64KeyPrefix = "SOFTWARE\\Wow6432Node\\";
    public static string ActiveReportsKey = CompanyName + "\\" + ProductName + "\\" + "v" + MajorVersion;
}
