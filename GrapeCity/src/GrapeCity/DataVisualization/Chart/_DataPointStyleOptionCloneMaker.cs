/*
 * Copies data-point style options, either building a new _DataPointStyleOption from any
 * IDataPointStyleOption or filling an existing target. _cloneOf and _copy both route to
 * _copyToInternal when the target implements IInternalDataPointStyleOption; otherwise _copy
 * assigns the public properties. Both paths handle the same sixteen values. Color-like values go
 * through the shared color maker, and strokeWidth and borderRadius go through their own makers.
 * Dash patterns, opacities and the symbol shape, width and size are assigned as they are. The
 * series style maker reuses _copyToInternal for its inherited part.
 */
using GrapeCity.DataVisualization.Options;
using System.Diagnostics.CodeAnalysis;
namespace GrapeCity.DataVisualization.Chart
{
    public class _DataPointStyleOptionCloneMaker : ICloneMaker<IDataPointStyleOption> //line:55
    {
        /// <summary>
        /// No per-instance state is held, so every caller can share this instance.
        /// </summary>
        public static readonly _DataPointStyleOptionCloneMaker _dataPointStyleOptionCloneMaker = new _DataPointStyleOptionCloneMaker();//line:56
        public IDataPointStyleOption _cloneOf(IDataPointStyleOption other)//line:61
        {
            // other must be non-null, because option() is read from it before any field is copied;
            // o is freshly created, so the null checks in _copyToInternal never fire on this path.
            var o = new _DataPointStyleOption();//line:65
            o._setOption(other.option());//line:66
            _copyToInternal(other, o);//line:67
            return o;//line:68
        }//line:69
        public void _copy(IDataPointStyleOption from, IDataPointStyleOption to)//line:73
        {
            // If either argument is null, the target is left untouched.
            if (from == null)//line:75
                return;//line:76
            if (to == null)//line:78
                return;//line:79
            //handle inheritance//line:80
            {
                // This branch returns early, so a new style value has to be added both to the
                // assignments below and to _copyToInternal, or one of the two paths will not copy
                // it.
                if (to is IInternalDataPointStyleOption)//line:81
                {
                    _copyToInternal(from, (IInternalDataPointStyleOption)to);//line:83
                    return;//line:84
                }//line:85
            }//line:86
            //handle current object//line:88
            to.fill = from.fill != null ? _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.fill) : null;//line:89
            to.backgroundColor = from.backgroundColor != null ? _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.backgroundColor) : null;//line:91
            to.stroke = from.stroke != null ? _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.stroke) : null;//line:93
            to.strokeWidth = from.strokeWidth != null ? _StrokeWidthOptionCloneMarker._strokeWidthOptionCloneMarker._cloneOf(from.strokeWidth) : null;//line:95
            // The dash pattern, the opacities, and the symbol shape, stroke width and size are
            // assigned without any clone maker.
            to.strokeDasharray = from.strokeDasharray;//line:97
            to.opacity = from.opacity;//line:99
            to.strokeOpacity = from.strokeOpacity;//line:101
            to.symbolShape = from.symbolShape;//line:103
            to.symbolFill = from.symbolFill != null ? _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.symbolFill) : null;//line:105
            to.symbolStroke = from.symbolStroke != null ? _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.symbolStroke) : null;//line:107
            to.symbolStrokeWidth = from.symbolStrokeWidth;//line:109
            to.symbolOpacity = from.symbolOpacity;//line:111
            to.symbolStrokeOpacity = from.symbolStrokeOpacity;//line:113
            to.symbolStrokeDasharray = from.symbolStrokeDasharray;//line:115
            to.symbolSize = from.symbolSize;//line:117
            to.borderRadius = from.borderRadius != null ? _BorderRadiusOptionCloneMaker._borderRadiusOptionCloneMaker._cloneOf(from.borderRadius) : null;//line:119
        }//line:121
        public void _copyToInternal(IDataPointStyleOption from, IInternalDataPointStyleOption to)//line:123
        {
            if (from == null)//line:125
                return;//line:126
            if (to == null)//line:128
                return;//line:129
            //handle inheritance//line:130
            to._setOpacity(from.opacity);//line:131
            to._setStrokeOpacity(from.strokeOpacity);//line:132
            //handle current object//line:134
            to._setFill(from.fill != null ? _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.fill) : null);//line:136
            to._setBackgroundColor(from.backgroundColor != null ? _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.backgroundColor) : null);//line:138
            to._setStroke(from.stroke != null ? _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.stroke) : null);//line:140
            to._setStrokeWidth(from.strokeWidth != null ? _StrokeWidthOptionCloneMarker._strokeWidthOptionCloneMarker._cloneOf(from.strokeWidth) : null);//line:142
            to._setStrokeDasharray(from.strokeDasharray);//line:144
            to._setSymbolShape(from.symbolShape);//line:146
            to._setSymbolFill(from.symbolFill != null ? _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.symbolFill) : null);//line:148
            to._setSymbolStroke(from.symbolStroke != null ? _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.symbolStroke) : null);//line:150
            to._setSymbolStrokeWidth(from.symbolStrokeWidth);//line:152
            to._setSymbolOpacity(from.symbolOpacity);//line:154
            to._setSymbolStrokeOpacity(from.symbolStrokeOpacity);//line:156
            to._setSymbolStrokeDasharray(from.symbolStrokeDasharray);//line:158
            to._setSymbolSize(from.symbolSize);//line:160
            to._setBorderRadius(from.borderRadius != null ? _BorderRadiusOptionCloneMaker._borderRadiusOptionCloneMaker._cloneOf(from.borderRadius) : null);//line:162
        }//line:164
    }
}
