/*
 * Clones a color option by testing its runtime type against four option interfaces in a fixed
 * order and handing it to the matching cloner's shared instance. The static field gives callers
 * one reusable dispatcher.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public class _ColorOptionCloneMarker : ICloneMaker<IColorOption> {
        public static readonly _ColorOptionCloneMarker _colorOptionCloneMarker = new _ColorOptionCloneMarker();

        public IColorOption _cloneOf(IColorOption other) {
            // Order decides the cloner: an object implementing several of these interfaces is
            // cloned by the first match, pattern before CSS color before the gradients.
            if (other is IPatternOption) {
                return PatternCloner.Instance._cloneOf(other as IPatternOption);
            }

            if (other is ICssColorOption) {
                return CssColorCloner.Instance._cloneOf(other as ICssColorOption);
            }

            if (other is ILinearGradientOption) {
                return LinearGradientCloner.Instance._cloneOf(other as ILinearGradientOption);
            }

            if (other is IRadialGradientOption) {
                return RadialGradientCloner.Instance._cloneOf(other as IRadialGradientOption);
            }

            // Any other implementation ends here, and so does null, because every is-test above is
            // false for null.
            throw new OptionError(ErrorCode.Unknown);
        }
    }
}
