/*
 * Converts fonts and dash styles between the document drawing types and System.Drawing by copying
 * each font property and casting the enums by their numeric values.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Document.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class FontExtensions
  {
    public static Font ToGdi(this GrapeCity.ActiveReports.Document.Drawing.Font section)
    {
      // The casts work only if each enum member has the same numeric value in both types, and
      // ToSection casts the same fields back the other way.
      return new Font(section.Name, section.Size, (FontStyle) section.Style, (GraphicsUnit) section.Unit, section.GdiCharSet, section.GdiVerticalFont);
    }

    public static GrapeCity.ActiveReports.Document.Drawing.Font ToSection(this Font gdi)
    {
      return new GrapeCity.ActiveReports.Document.Drawing.Font(gdi.Name, gdi.Size, (GrapeCity.ActiveReports.Document.Drawing.FontStyle) gdi.Style, (GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit) gdi.Unit, gdi.GdiCharSet, gdi.GdiVerticalFont);
    }

    public static System.Drawing.Drawing2D.DashStyle ToGdi(this DashStyle section)
    {
      return (System.Drawing.Drawing2D.DashStyle) section;
    }
  }
}
