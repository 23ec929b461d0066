/*
 * Declares an axis scale: queries for ticks, raw and nice bounds, start, end and a nullable value
 * conversion, plus underscore-prefixed getter and setter pairs. The pairs cover tick number,
 * domain, range, origin, reversal, major and minor units, actual units and major and minor tick
 * lists. The scale can also return its major tick value models and value range, and _refresh takes
 * no arguments and returns nothing.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisScale
	{
		ValueScaleType type { get; }
		List<double> ticks();
		double max();
		double min();
		double niceMax();
		double niceMin();
		double start();
		double end();
		double? value(double? value);

		double? _getTickNumber();
		void _setTickNumber(double? value);

		List<double?> _getDomain();
		void _setDomain(List<double?> value);

		List<double> _getRange();
		void _setRange(List<double> value);
		void _internalSetRange(List<double> value);

		double _getOrigin();
		void _setOrigin(double value);

		bool _getReversed();
		void _setReversed(bool value);
		
		double _getMajorUnit();
		/// <summary>
		/// The major-unit setter accepts null, but its getter and both minor-unit methods use plain
		/// doubles.
		/// </summary>
		void _setMajorUnit(double? value);

		double _getMinorUnit();
		void _setMinorUnit(double value);

		double _getActualMajorUnit();
		void _setActualMajorUnit(double value);

		double _getActualMinorUnit();
		void _setActualMinorUnit(double value);

		List<ITickValueModel> _majorTickValueModels();

		List<double> _getMajorTicks();
		void _setMajorTicks(List<double> value);

		List<double> _getMinorTicks();
		void _setMinorTicks(List<double> value);

		double _getActualValue(double value);

		IDataDomain _valueRange();

		void _refresh();
	}
}
