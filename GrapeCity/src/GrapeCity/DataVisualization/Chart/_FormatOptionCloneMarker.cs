/*
 * Clones a format option into a new _FormatOption by carrying over option() and assigning type and
 * value directly. other must be non-null, and no nested object is cloned.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _FormatOptionCloneMarker : ICloneMaker<IFormatOption> //line:8
    {
        public static readonly _FormatOptionCloneMarker _formatOptionCloneMarker = new _FormatOptionCloneMarker();//line:9
        public IFormatOption _cloneOf(IFormatOption other)//line:14
        {
            var o = new _FormatOption();//line:18
            o._setOption(other.option());//line:19
            o.type = other.type;//line:20
            o.value = other.value;//line:21
            return o;//line:23
        }//line:24
    }
}
