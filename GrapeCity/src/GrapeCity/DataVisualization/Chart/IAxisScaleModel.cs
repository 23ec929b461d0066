/*
 * Declares an axis-side holder of an IAxisScale through the settable _scale property. It adds
 * nullable bounds and units, range and padding accessors, tick queries, and _adjustScaleDomain,
 * which takes an axis option and a list of other origins that may hold nulls.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisScaleModel
	{
		IAxisScale _scale { get; set; }
		double? _maximum { get; }
		double? _minimum { get; }
		double? _majorUnit { get; }
		double? _minorUnit { get; }
		double? _value(double? value);
		double? _getActualValue(double value);
		double? _getBaseValue();
		List<double> _getRange();
		void _setRange(List<double> value);
		void _internalSetRange(List<double> value);
		/// <summary>
		/// Range padding and domain padding are lists of plain doubles, while IAxisScale keeps its
		/// domain as nullable entries.
		/// </summary>
		List<double> _getRangePadding();
		void _setRangePadding(List<double> value);
		List<double> _getDomainPadding();
		void _setDomainPadding(List<double> value);
		bool _getReversed();
		void _setReversed(bool value);
		double? _getTickNumber();
		void _setTickNumber(double? value);
		List<double> _ticks();
		void _adjustScaleDomain(IAxisOption option, List<double?> otherOrigins);
		bool _hasScale();
		List<ITickValueModel> _majorTickValueModels();
	}
}
