/*
 * Holds the group editor's images as shared static Icon objects: row group, column group, plain
 * group, and horizontal and vertical layout modes. Each maps pixel sizes 16, 24 and 32 to a lambda
 * returning the matching resource image, so an image is read only when its lambda runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using IServiceProvider = System.IServiceProvider;
using Icon = GrapeCity.ActiveReports.Design.Win.Internal.Icon;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class GroupEditorIcons
  {
    /// <summary>
    /// The collection initializer calls Icon's Add once per size and loader pair; sizes other than
    /// 16, 24 and 32 get no entry.
    /// </summary>
    public static Icon RowGroup = new Icon()
    {
      {16, () => Resources.GroupEditorResources.RowGroup_16px},
      {24, () => Resources.GroupEditorResources.RowGroup_24px},
      {32, () => Resources.GroupEditorResources.RowGroup_32px}
    };

    public static Icon ColGroup = new Icon()
    {
      {16, () => Resources.GroupEditorResources.ColGroup_16px},
      {24, () => Resources.GroupEditorResources.ColGroup_24px},
      {32, () => Resources.GroupEditorResources.ColGroup_32px}
    };

    public static Icon Group = new Icon()
    {
      {16, () => Resources.GroupEditorResources.Group_16px},
      {24, () => Resources.GroupEditorResources.Group_24px},
      {32, () => Resources.GroupEditorResources.Group_32px}
    };
    /// <summary>
    /// The mode icons use the same three sizes as the group icons, so every size is available for
    /// all five.
    /// </summary>
    public static Icon HorizontalMode = new Icon()
    {
      {16, () => Resources.GroupEditorResources.HorizontalMode_16px},
      {24, () => Resources.GroupEditorResources.HorizontalMode_24px},
      {32, () => Resources.GroupEditorResources.HorizontalMode_32px}
    };
    public static Icon VerticalMode = new Icon()
    {
      {16, () => Resources.GroupEditorResources.VerticalMode_16px},
      {24, () => Resources.GroupEditorResources.VerticalMode_24px},
      {32, () => Resources.GroupEditorResources.VerticalMode_32px}
    };
  }
}
