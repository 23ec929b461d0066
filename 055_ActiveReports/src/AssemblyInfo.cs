// Global attributes required for assembly

internal static class AssemblyInfo {
	public const string ProductName = "ActiveReports";
	public const string SalesEmail = "activereports.sales@soldenix.com";
	public const string SupportEmail =
		"customerengagement@soldenix.com";

	public const string SoftwareKeyPrefix = @"SOFTWARE\";
	public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

    private static string GetCopyright()
    {
        //get the current assembly path
        var assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
        if (string.IsNullOrEmpty(assemblyPath))
        {
            return null;
        }
        //get the current copyright message
        var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assemblyPath);
        var copyright = fileVersionInfo?.LegalCopyright;
        return copyright;
    }

    //define major version from the assembly version

    public static int MajorVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
    //define company name
    public static string CompanyName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];

	public static string Copyright = GetCopyright();

    //define ARKey (ActiveReportsKey)
	public static string ActiveReportsKey =
		CompanyName + @"\ActiveReports"
		+ @"\v" + MajorVersion.ToString();
	}
