using System;

#pragma warning disable IDE1006,IDE0044,CA1824,IDE0052,IDE0028,IDE0060,IDE0051,IDE0011
static class AssemblyInfo
{
    public const string ProductName = "ActiveReports";
    public static int MajorVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
    public static string CompanyName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];

    public const string SalesEmail = "sales@vendor.example";
    public const string SupportEmail = "support@vendor.example";
    public const string SoftwareKeyPrefix = "SOFTWARE\\";
    public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";
    public static string Copyright = GetCopyright();
    public static string ActiveReportsKey = CompanyName + @"\ActiveReports\v" + MajorVersion;

    private static string GetCopyright()
    {
        string location = System.Reflection.Assembly.GetExecutingAssembly().Location;
        if (string.IsNullOrEmpty(location)) {
            return null;
        }
        var fi = System.Diagnostics.FileVersionInfo.GetVersionInfo(location);
        return fi?.LegalCopyright;
    }
}
