/*
 * Copies data-label options, either building a new _DataLabelOption from any IDataLabelOption or
 * filling an existing target. Both _cloneOf and _copy route to _copyToInternal whenever the target
 * implements IInternalDataLabelOption, so the field list there is the one every clone uses. The
 * nested format, style and text-style objects are cloned through their own shared makers, while
 * scope, template and overlappingLabels are assigned directly.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _DataLabelOptionCloneMaker : ICloneMaker<IDataLabelOption> //line:49
    {
        /// <summary>
        /// The class holds no per-instance state, so this one shared instance serves every caller,
        /// including the plot-config text maker.
        /// </summary>
        public static readonly _DataLabelOptionCloneMaker _dataLabelOptionCloneMaker = new _DataLabelOptionCloneMaker();//line:50
        public IDataLabelOption _cloneOf(IDataLabelOption other)//line:55
        {
            // other must be non-null, since option() is read from it right away; the new object
            // takes that value before any field is copied.
            var o = new _DataLabelOption();//line:59
            o._setOption(other.option());//line:60
            _copyToInternal(other, o);//line:61
            return o;//line:62
        }//line:63
        public void _copy(IDataLabelOption from, IDataLabelOption to)//line:67
        {
            // A null source or a null target makes the copy a no-op rather than an error.
            if (from == null)//line:69
                return;//line:70
            if (to == null)//line:72
                return;//line:73
            //handle inheritance//line:74
            {
                // An internal target is filled through its _set* methods, and the property
                // assignments below are skipped entirely.
                if (to is IInternalDataLabelOption)//line:75
                {
                    _copyToInternal(from, (IInternalDataLabelOption)to);//line:77
                    return;//line:78
                }//line:79
            }//line:80
            //handle current object//line:82
            to.format = from.format != null ? _FormatOptionCloneMarker._formatOptionCloneMarker._cloneOf(from.format) : null;//line:83
            to.overlappingLabels = from.overlappingLabels;//line:85
            to.scope = from.scope;//line:87
            to.style = from.style != null ? _StyleOptionCloneMaker._styleOptionCloneMaker._cloneOf(from.style) : null;//line:89
            to.template = from.template;//line:91
            to.textStyle = from.textStyle != null ? _TextStyleOptionCloneMarker._textStyleOptionCloneMarker._cloneOf(from.textStyle) : null;//line:93
        }//line:95
        public void _copyToInternal(IDataLabelOption from, IInternalDataLabelOption to)//line:97
        {
            if (from == null)//line:99
                return;//line:100
            if (to == null)//line:102
                return;//line:103
            //handle inheritance//line:104
            to._setScope(from.scope);//line:105
            to._setTemplate(from.template);//line:106
            to._setStyle(from.style != null ? _StyleOptionCloneMaker._styleOptionCloneMaker._cloneOf(from.style) : null);//line:107
            //handle current object//line:109
            to._setFormat(from.format != null ? _FormatOptionCloneMarker._formatOptionCloneMarker._cloneOf(from.format) : null);//line:111
            to._setOverlappingLabels(from.overlappingLabels);//line:113
            to._setTextStyle(from.textStyle != null ? _TextStyleOptionCloneMarker._textStyleOptionCloneMarker._cloneOf(from.textStyle) : null);//line:115
        }//line:117
    }
}
