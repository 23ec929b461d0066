/*
 * Clones a color option by testing its runtime type against four color-option interfaces and
 * handing it to the matching type-specific clone maker, which is reached through that maker's
 * shared static instance.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
  public class _ColorOptionCloneMarker : ICloneMaker<IColorOption> {
    public static readonly _ColorOptionCloneMarker _colorOptionCloneMarker = new _ColorOptionCloneMarker();

    public IColorOption _cloneOf(IColorOption other) {
      // The type tests run in order, so an object implementing several of these interfaces is
      // cloned by the first match; a null argument fails every test and reaches the throw.
      if (other is IPatternOption) {
        return _PatternOptionCloneMaker._patternOptionCloneMaker._cloneOf(other as IPatternOption);
      }
      else if (other is ICssColorOption) {
        return _CssColorOptionCloneMarker._cssColorOptionCloneMarker._cloneOf(other as ICssColorOption);
      }
      else if (other is ILinearGradientOption) {
        return _LinearGradientOptionCloneMaker._linearGradientOptionCloneMaker._cloneOf(other as ILinearGradientOption);
      }
      else if (other is IRadialGradientOption) {
        return _RadialGradientOptionCloneMaker._radialGradientOptionCloneMaker._cloneOf(other as IRadialGradientOption);
      }
      else {
        throw new OptionError(ErrorCode.Unknown);
      }
    }
  }
}
