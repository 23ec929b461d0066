/*
 * Shows a color selection dialog every time Color is read and remembers the last confirmed choice.
 * IsValid reports whether that most recent read ended with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
  /// <summary>
  /// Used for choosing Color
  /// </summary>
  internal sealed class ColorChooser
  {
    private readonly IServiceProvider serviceProvider;
    private Color currentColor;
    private bool isValid;

    public ColorChooser(IServiceProvider serviceProvider)
    {
      this.serviceProvider = serviceProvider;
    }

    public Color Color
    {
      get
      {
        // IsValid is cleared before the dialog opens. A cancelled dialog returns Color.Empty and
        // leaves both IsValid false and the stored color unchanged.
        isValid = false;
        var colorDialog = new ColorSelectionDialog(currentColor, serviceProvider);
        var uiService = serviceProvider.GetService(typeof(IUIService)) as IUIService;
        if (uiService.ShowDialog(colorDialog) != DialogResult.OK)
        {
          return Color.Empty;
        }

        isValid = true;
        currentColor = colorDialog.Color;
        return currentColor;
      }

      set { currentColor = value; }
    }

    public bool IsValid
    {
      get { return isValid; }
    }
  }
}
