using System.Collections.ObjectModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  /// Custom color for palette.
  /// </summary>
  public class CustomPaletteColorsCollection : Collection<ExpressionInfo>
  {
    /// <summary>
    /// Constructs an instance of <see cref="CustomPaletteColorsCollection"/>
    /// </summary>
    public CustomPaletteColorsCollection()
    {
    }
  }
}
