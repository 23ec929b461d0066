using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Reflection;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
  internal static class ProductInfo
	{
    public const string ProductName = "ActiveReports";
    public const string SalesEmail = "sales@vendor.example";
    public const string SupportEmail = "support@vendor.example";
    public const string SoftwareKeyPrefix = "SOFTWARE\\";
    public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

    public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;

    public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];

    public static string Copyright = GetCopyright();

    /// <summary>
    /// Static initializers run in textual order, so CompanyName and MajorVersion are set before
    /// this; moved above them, it would read null and 0.
    /// </summary>
    public static string ActiveReportsKey = CompanyName + "\\" + ProductName + "\\v" + MajorVersion;

    private static string GetCopyright()
    {
      var location = Assembly.GetExecutingAssembly().Location;
      if (string.IsNullOrEmpty(location))
      {
        return null;
      }

      var versionInfo = FileVersionInfo.GetVersionInfo(location);
      return versionInfo?.LegalCopyright;
    }
  }
}
