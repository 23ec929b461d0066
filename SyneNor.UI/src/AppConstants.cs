/// <summary>
/// String constants shared across the UI: its namespace, the client version string, and three
/// two-character codes.
/// </summary>
internal static class AppConstants
{
    public const string UiNamespace = "SyneNor.UI";

    public const string ClientVersion = "1.4.1";

    public const string ProductCode = "A2";

    public const string BuildCode = "1F";

    public const string ReleaseCode = "PZ";
}
