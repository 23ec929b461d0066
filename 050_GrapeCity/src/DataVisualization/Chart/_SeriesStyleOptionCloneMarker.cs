/*
 * Clones series style options by creating a _SeriesStyleOption, giving it the source's option()
 * value and then filling it.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SeriesStyleOptionCloneMarker : ICloneMaker<ISeriesStyleOption>
	{
		public static readonly _SeriesStyleOptionCloneMarker _seriesStyleOptionCloneMarker = new _SeriesStyleOptionCloneMarker();

		public ISeriesStyleOption _cloneOf(ISeriesStyleOption other)
		{
			var ret = new _SeriesStyleOption(null, false);
			ret._setOption(other.option());
			_copy(other, ret);
			return ret;
		}
		/// <summary>
		/// Reuses the data point style clone maker for the style members, then assigns value field,
		/// key and symbols directly.
		/// </summary>
		void _copy(ISeriesStyleOption a, IInternalSeriesStyleOption b)
		{
			((_DataPointStyleOptionCloneMaker)_DataPointStyleOptionCloneMaker._dataPointStyleOptionCloneMaker)._copyToInternal(a, b);
			b._setValueField(a.valueField);
			b._setKey(a.key);
			b._setSymbols(a.symbols);
		}
	}
}
