/*
 * Compares two stroke-width options by their four side values.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {

  public class _StrokeWidthOptionExtension {

    public static bool _equalsStrokeWidthOption(IStrokeWidthOption value1, IStrokeWidthOption value2) {
      // The same reference, which includes both being null, counts as equal; if only one is null,
      // they are unequal.
      if (value1 == value2)
        return true;
      if (value1 == null || value2 == null)
        return false;
      if (value1.left != value2.left ||
        value1.right != value2.right ||
        value1.top != value2.top ||
        value1.bottom != value2.bottom)
        return false;
      return true;
    }
  }
}
