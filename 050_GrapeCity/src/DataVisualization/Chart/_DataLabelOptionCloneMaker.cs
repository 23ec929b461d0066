/*
 * Builds and fills copies of data label options. _cloneOf creates a new _DataLabelOption, gives it
 * the source's option() value and fills it through _copyToInternal, while _copy writes into an
 * existing target. Format, style and text style are cloned through their own clone makers; scope,
 * template and overlapping labels are assigned as they are.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _DataLabelOptionCloneMaker : ICloneMaker<IDataLabelOption>
	{
		/// <summary>
		/// Shared instance that other clone makers call, as the plot config text clone maker does;
		/// the class has no other state.
		/// </summary>
		public static readonly _DataLabelOptionCloneMaker _dataLabelOptionCloneMaker = new _DataLabelOptionCloneMaker();

		public IDataLabelOption _cloneOf(IDataLabelOption other)
		{
			var ret = new _DataLabelOption(null, false);
			ret._setOption(other.option());
			_copyToInternal(other, ret);
			return ret;
		}

		public void _copy(IDataLabelOption from, IDataLabelOption to)
		{
			if (to == null || from == null) return;
			// A target with the internal interface is filled through its setter methods. Any other
			// target gets plain property assignments, with the same nested cloning.
			if (to is IInternalDataLabelOption)
			{
				_copyToInternal(from, (IInternalDataLabelOption)to);
				return;
			}
			to.scope = from.scope;
			to.template = from.template;
			to.format = from.format == null ? null : _FormatOptionCloneMarker._formatOptionCloneMarker._cloneOf(from.format);
			to.overlappingLabels = from.overlappingLabels;
			to.style = from.style == null ? null : _StyleOptionCloneMaker._styleOptionCloneMaker._cloneOf(from.style);
			to.textStyle = from.textStyle == null ? null : _TextStyleOptionCloneMarker._textStyleOptionCloneMarker._cloneOf(from.textStyle);
		}
		/// <summary>
		/// Returns silently when either argument is null. A null member in the source is passed on
		/// as null, so it overwrites the target's value instead of being skipped.
		/// </summary>
		public void _copyToInternal(IDataLabelOption from, IInternalDataLabelOption to)
		{
			if (to == null || from == null) return;
			to._setScope(from.scope);
			to._setTemplate(from.template);
			to._setFormat(from.format == null ? null : _FormatOptionCloneMarker._formatOptionCloneMarker._cloneOf(from.format));
			to._setOverlappingLabels(from.overlappingLabels);
			to._setStyle(from.style == null ? null : _StyleOptionCloneMaker._styleOptionCloneMaker._cloneOf(from.style));
			to._setTextStyle(from.textStyle == null ? null : _TextStyleOptionCloneMarker._textStyleOptionCloneMarker._cloneOf(from.textStyle));
		}
	}
}
