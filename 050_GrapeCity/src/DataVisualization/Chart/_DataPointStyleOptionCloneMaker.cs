/*
 * Builds and fills copies of data point style options in the same pattern as the data label clone
 * maker. _cloneOf creates a new _DataPointStyleOption, gives it the source's option() value and
 * fills it through _copyToInternal, while _copy fills an existing target. The colour members
 * (fill, background colour, stroke, symbol fill and symbol stroke), the stroke width and the
 * border radius are cloned through their own clone makers, so the target gets new instances.
 * Opacities, dash arrays, symbol shape, symbol stroke width and symbol size are assigned as they
 * are. The series style clone maker reuses _copyToInternal for these members.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _DataPointStyleOptionCloneMaker : ICloneMaker<IDataPointStyleOption>
	{
		/// <summary>
		/// Shared instance; the series style clone maker reaches _copyToInternal through it.
		/// </summary>
		public static readonly _DataPointStyleOptionCloneMaker _dataPointStyleOptionCloneMaker = new _DataPointStyleOptionCloneMaker();

		public IDataPointStyleOption _cloneOf(IDataPointStyleOption other)
		{
			var ret = new _DataPointStyleOption(null, false);
			ret._setOption(other.option());
			_copyToInternal(other, ret);
			return ret;
		}

		/// <summary>
		/// Does nothing when either argument is null. Both this path and _copyToInternal copy the
		/// same sixteen members in the same order, so a member added to the option has to be added
		/// to both.
		/// </summary>
		public void _copy(IDataPointStyleOption from, IDataPointStyleOption to)
		{
			if (to == null || from == null) return;
			if (to is IInternalDataPointStyleOption)
			{
				_copyToInternal(from, (IInternalDataPointStyleOption)to);
				return;
			}
			to.opacity = from.opacity;
			to.strokeOpacity = from.strokeOpacity;
			to.fill = from.fill == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.fill);
			to.backgroundColor = from.backgroundColor == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.backgroundColor);
			to.stroke = from.stroke == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.stroke);
			// strokeWidth is cloned here, while symbolStrokeWidth further down is assigned
			// directly.
			to.strokeWidth = from.strokeWidth == null ? null : _StrokeWidthOptionCloneMarker._strokeWidthOptionCloneMarker._cloneOf(from.strokeWidth);
			to.strokeDasharray = from.strokeDasharray;
			to.symbolShape = from.symbolShape;
			to.symbolOpacity = from.symbolOpacity;
			to.symbolStrokeOpacity = from.symbolStrokeOpacity;
			to.symbolFill = from.symbolFill == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.symbolFill);
			to.symbolStroke = from.symbolStroke == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.symbolStroke);
			to.symbolStrokeWidth = from.symbolStrokeWidth;
			to.symbolStrokeDasharray = from.symbolStrokeDasharray;
			to.symbolSize = from.symbolSize;
			to.borderRadius = from.borderRadius == null ? null : _BorderRadiusOptionCloneMaker._borderRadiusOptionCloneMaker._cloneOf(from.borderRadius);
		}
		/// <summary>
		/// Writes through the internal setters instead of properties. A null member in the source
		/// is passed on as null, so it overwrites the target's existing value.
		/// </summary>
		public void _copyToInternal(IDataPointStyleOption from, IInternalDataPointStyleOption to)
		{
			if (to == null || from == null) return;
			to._setOpacity(from.opacity);
			to._setStrokeOpacity(from.strokeOpacity);
			to._setFill(from.fill == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.fill));
			to._setBackgroundColor(from.backgroundColor == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.backgroundColor));
			to._setStroke(from.stroke == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.stroke));
			to._setStrokeWidth(from.strokeWidth == null ? null : _StrokeWidthOptionCloneMarker._strokeWidthOptionCloneMarker._cloneOf(from.strokeWidth));
			to._setStrokeDasharray(from.strokeDasharray);
			to._setSymbolShape(from.symbolShape);
			to._setSymbolOpacity(from.symbolOpacity);
			to._setSymbolStrokeOpacity(from.symbolStrokeOpacity);
			to._setSymbolFill(from.symbolFill == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.symbolFill));
			to._setSymbolStroke(from.symbolStroke == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(from.symbolStroke));
			to._setSymbolStrokeWidth(from.symbolStrokeWidth);
			to._setSymbolStrokeDasharray(from.symbolStrokeDasharray);
			to._setSymbolSize(from.symbolSize);
			to._setBorderRadius(from.borderRadius == null ? null : _BorderRadiusOptionCloneMaker._borderRadiusOptionCloneMaker._cloneOf(from.borderRadius));
		}
	}
}
