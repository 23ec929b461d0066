using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
  /// <summary>
  /// Describes the open-file dialog and the designer-action file list for a file-valued property.
  /// </summary>
  internal sealed class FileUiTypeEditorAttribute : Attribute
  {
    /// <summary>
    /// The first two arguments are resource keys, not display text; the extension is given without
    /// a leading dot, as in "json".
    /// </summary>
    public FileUiTypeEditorAttribute(
      string openDialogTitleResourceKey,
      string openDialogFilterResourceKey,
      string dropDownFilesExtension)
    {
      OpenDialogTitleResourceKey = openDialogTitleResourceKey;
      OpenDialogFilterResourceKey = openDialogFilterResourceKey;
      DropDownFilesExtension = dropDownFilesExtension;
    }

    /// <summary>
    /// Open dialog title resource key
    /// </summary>
    public string OpenDialogTitleResourceKey { get; }

    /// <summary>
    /// Open dialog file filter resource key
    /// </summary>
    public string OpenDialogFilterResourceKey { get; }

    /// <summary>
    /// Designer action dropdown action file extension without '.', example - "cs"
    /// </summary>
    public string DropDownFilesExtension { get; }
  }
}
