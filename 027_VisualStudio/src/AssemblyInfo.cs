using System;

/// <summary>
/// Assembly infos
/// </summary>
internal static class AssemblyInfo
{
  /// <summary>
  /// Product name.
  /// </summary>
  public const string ProductName = "ActiveReports";


  public static int MajorVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;

  /// <summary>
  /// Copyright caption.
  /// </summary>
  /// <returns>Copyright.</returns>
  private static string GetCopyright()
  {
    var assemblyFilename = System.Reflection.Assembly.GetExecutingAssembly().Location;
    if (string.IsNullOrEmpty(assemblyFilename))
    {
      return null;
    }
    return System.Diagnostics.FileVersionInfo.GetVersionInfo(assemblyFilename)?.LegalCopyright;
  }

  public static string CompanyName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];
  public static string Copyright = GetCopyright();
  public static string ActiveReportsKey = CompanyName + "\\ActiveReports\\v" + MajorVersion.ToString(); 

  public const string SalesEmail = "sales@vendor.example";
  public const string SupportEmail = "support@vendor.example";
  public const string SoftwareKeyPrefix = @"SOFTWARE\";
    public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";
}
