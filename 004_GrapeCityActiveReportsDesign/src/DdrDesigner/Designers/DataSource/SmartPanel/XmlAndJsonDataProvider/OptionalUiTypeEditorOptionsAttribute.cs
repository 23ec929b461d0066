using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
  /// <summary>
  /// Specifies options that are used by the optionally used default UITypeEditors of the connection builders.
  /// </summary>
  internal sealed class OptionalUiTypeEditorOptionsAttribute : Attribute
  {
    /// <summary>
    /// Holds two resource keys, not display text, so the dialog title and filter are looked up in
    /// resources.
    /// </summary>
    public OptionalUiTypeEditorOptionsAttribute(
      string openDialogTitleResourceKey,
      string openDialogFilterResourceKey,
      string dropDownFilesExtension)
    {
      OpenDialogTitleResourceKey = openDialogTitleResourceKey;
      OpenDialogFilterResourceKey = openDialogFilterResourceKey;
      // The extension is stored exactly as given; nothing here checks its form or whether it is
      // null.
      DropDownFilesExtension = dropDownFilesExtension;
    }

    /// <summary>
    /// Gets the resource key of the title of the Open File Dialog of the optional UITypeEditor.
    /// </summary>
    public string OpenDialogTitleResourceKey { get; private set; }
    /// <summary>
    /// Gets the resource key of the filter of the Open File Dialog of the optional UITypeEditor.
    /// </summary>
    public string OpenDialogFilterResourceKey { get; private set; }
    /// <summary>
    /// Gets the extension of the files accepted by the drop-down form of the UITypeEditor.
    /// </summary>
    public string DropDownFilesExtension { get; private set; }
  }
}
