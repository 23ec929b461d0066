/*
 * Value type that holds a cell's border as three parallel arrays of colors, style names and
 * widths, one entry per side. It can report whether the border draws nothing, and it compares and
 * hashes by value, matching colors by ARGB and style names without regard to case.
 */
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  internal struct CellBorders
  {
    /// <summary>
    /// Each array needs at least four entries, because GetHashCode and Equals index positions 0 to
    /// 3 directly.
    /// </summary>
    public readonly Color[] LtrbColors;
    public readonly string[] LtrbStyles;
    public readonly float[] LtrbWidths;

    public CellBorders(Color[] ltrbColors, string[] ltrbStyles, float[] ltrbWidths)
    {
      LtrbColors = ltrbColors;
      LtrbStyles = ltrbStyles;
      LtrbWidths = ltrbWidths;
    }

    public static CellBorders Empty
    {
      get
      {
        // Each call builds new arrays, so callers may change the result without affecting later
        // Empty values.
        return new CellBorders(new[]
        {
          Color.Transparent,
          Color.Transparent,
          Color.Transparent,
          Color.Transparent
        }, new[]
        {
          "None",
          "None",
          "None",
          "None"
        }, new float[4]);
      }
    }

    public bool IsNone
    {
      get
      {
        // The result is true as soon as any one property is empty on all four sides. For example,
        // solid red borders whose four widths are all 0 still count as none.
        return LtrbColors.All(c => c.A == 0) ||
               LtrbStyles.All(s => string.IsNullOrEmpty(s) || s.Equals("None", System.StringComparison.InvariantCultureIgnoreCase)) ||
               LtrbWidths.All(w => w <= 0);
      }
    }

    public override int GetHashCode()
    {
      int retVal = 1;
      // Each side XORs in its ARGB color, the hash of its lower-cased style and the hash of its
      // width. A null style hashes the same as an empty string.
      for (var i = 0; i < 4; i++)
      {
        retVal ^= LtrbColors[i].ToArgb();
        retVal ^= (LtrbStyles[i] ?? string.Empty).ToLowerInvariant().GetHashCode();
        retVal ^= LtrbWidths[i].GetHashCode();
      }
      return retVal;
    }

    public override bool Equals(object obj)
    {
      // The cast means obj must be a CellBorders.
      var other = ((CellBorders)obj);
      for (int i = 0; i < 4; i++)
      {
        if (other.LtrbColors[i].ToArgb() != LtrbColors[i].ToArgb()) return false;
        // A null style counts as equal to an empty one, and letter case is ignored.
        if (!(other.LtrbStyles[i] ?? string.Empty).Equals(LtrbStyles[i] ?? string.Empty, System.StringComparison.InvariantCultureIgnoreCase)) return false;
        if (other.LtrbWidths[i] != LtrbWidths[i]) return false;
      }
      return true;
    }
  }
}
