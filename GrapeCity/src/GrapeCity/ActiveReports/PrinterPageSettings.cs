/*
 * Immutable value holding page orientation and paper width and height, set only through the
 * constructor; the code fixes no unit for the sizes.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct PrinterPageSettings
  {
    public bool IsLandscape { get; private set; }

    public float PaperWidth { get; private set; }

    public float PaperHeight { get; private set; }

    public PrinterPageSettings(bool landscape, float width, float height)
    {
      IsLandscape = landscape;
      PaperWidth = width;
      PaperHeight = height;
    }
  }
}
