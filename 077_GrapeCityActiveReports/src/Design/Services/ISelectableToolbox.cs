namespace GrapeCity.ActiveReports.Design.Services
{
  /// <summary>
  /// An interface providing services for the selectable toolbox access.
  /// </summary>
  internal interface ISelectableToolbox
  {
    /// <summary>
    /// Functions, which returns flag determining is there a selected toolbox item.
    /// </summary>
    /// <returns><see langword="true" />, if there is a selected toolbox item and <see langword="false" />, if not.</returns>
    bool HasSelectedToolboxItem();
  }
}
