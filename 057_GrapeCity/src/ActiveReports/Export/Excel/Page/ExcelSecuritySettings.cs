namespace GrapeCity.ActiveReports.Export.Excel.Page
{
  /// <summary>
  /// Security options for Excel rendered output.
  /// </summary>
  public sealed class ExcelSecuritySettings
  {
    /// <summary>
    /// Sets string that will be displayed in red in read only mode.
    /// </summary>
    public string ProtectedBy = null;

    /// <summary>
    /// Sets "User to edit file" password.
    /// </summary>
    public string WritePassword = null;

    /// <summary>
    /// Password to open the file without restrictions.
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// Sets whether the file should be opened as read-only by default.
    /// </summary>
    public bool ReadOnlyRecommended { get; set; } = false;
  }
}
