using System;
using System.Diagnostics;
using System.Reflection;

internal static class AssemblyInfo
{
  public const string ProductName = "ActiveReports";
  public const string SalesEmail = "sales@reports-vendor.example";
  public const string SupportEmail = "support@reports-vendor.example";
  public const string SoftwareKeyPrefix = "SOFTWARE\\";
  public const string Software64KeyPrefix = "SOFTWARE\\Wow6432Node\\";
  public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
  public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
  public static string Copyright = AssemblyInfo.GetCopyright();
  public static string ActiveReportsKey = CompanyName + "\\ActiveReports" + "\\v" + MajorVersion;

  private static string GetCopyright()
  {
    string location = Assembly.GetExecutingAssembly().Location;
    if (string.IsNullOrEmpty(location))
      return (string) null;
    return System.Diagnostics.FileVersionInfo.GetVersionInfo(location)?.LegalCopyright;
  }
}
