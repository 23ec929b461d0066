/*
 * Clones a line-style option into a new _LineStyleOption. option(), strokeOpacity, strokeWidth and
 * strokeDasharray are assigned directly, while stroke gets its own copy from the shared color
 * maker.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineStyleOptionCloneMarker : ICloneMaker<ILineStyleOption> //line:49
    {
        public static readonly _LineStyleOptionCloneMarker _lineStyleOptionCloneMarker = new _LineStyleOptionCloneMarker();//line:50
        public ILineStyleOption _cloneOf(ILineStyleOption other)//line:55
        {
            var o = new _LineStyleOption();//line:59
            o._setOption(other.option());//line:60
            o.strokeOpacity = other.strokeOpacity;//line:61
            // A null stroke stays null and is not passed to the color maker.
            o.stroke = other.stroke != null ? _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.stroke) : null;//line:62
            o.strokeWidth = other.strokeWidth;//line:63
            o.strokeDasharray = other.strokeDasharray;//line:64
            return o;//line:66
        }//line:67
    }
}
