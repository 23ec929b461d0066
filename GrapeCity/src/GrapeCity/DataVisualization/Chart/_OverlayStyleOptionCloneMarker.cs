/*
 * Copies an overlay style option. The base option is set first, then each style property is
 * copied. Fill, background and stroke colors are cloned through the color clone marker, and a null
 * color stays null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayStyleOptionCloneMarker : ICloneMaker<Options.IOverlayStyleOption>
    {
        /// <summary>
        /// A single shared instance, since the cloner holds no state.
        /// </summary>
        public static readonly _OverlayStyleOptionCloneMarker _overlayStyleOptionCloneMarker =
            new _OverlayStyleOptionCloneMarker();
        public Options.IOverlayStyleOption _cloneOf(Options.IOverlayStyleOption other)
        {
            var result = new Options._OverlayStyleOption();
            result._setOption(other.option());
            result.opacity = other.opacity;
            result.strokeOpacity = other.strokeOpacity;
            result.fill = other.fill == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.fill);
            result.backgroundColor = other.backgroundColor == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.backgroundColor);
            result.stroke = other.stroke == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.stroke);
            result.strokeWidth = other.strokeWidth;
            result.strokeDasharray = other.strokeDasharray;

            return result;
        }
    }
}
