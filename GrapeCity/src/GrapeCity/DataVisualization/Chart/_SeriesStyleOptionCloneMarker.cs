/*
 * Clones series style options into a new _SeriesStyleOption. The private _copyToInternal first
 * lets the data-point style maker fill every inherited style value, then sets valueField, key and
 * symbols directly. Because of that, a change to data-point styling carries over here without
 * edits.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SeriesStyleOptionCloneMarker : ICloneMaker<ISeriesStyleOption> //line:51
    {
        public static readonly _SeriesStyleOptionCloneMarker _seriesStyleOptionCloneMarker = new _SeriesStyleOptionCloneMarker();//line:52
        public ISeriesStyleOption _cloneOf(ISeriesStyleOption other)//line:57
        {
            var o = new _SeriesStyleOption();//line:61
            // other must be non-null, since option() is read from it first.
            o._setOption(other.option());//line:62
            _copyToInternal(other, o);//line:63
            return o;//line:64
        }//line:65
        void _copyToInternal(ISeriesStyleOption from, IInternalSeriesStyleOption to)//line:67
        {
            _DataPointStyleOptionCloneMaker._dataPointStyleOptionCloneMaker._copyToInternal(from, to);//line:69
            to._setValueField(from.valueField);//line:70
            to._setKey(from.key);//line:71
            to._setSymbols(from.symbols);//line:72
        }//line:73
    }
}
