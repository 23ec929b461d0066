/*
 * Category value view with a value and points, a point containment test, layout into a _BaseShape
 * region, and a tick held through a getter and setter.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICategoryValueView : IViewModel, IModel, IQueryInterface
	{
		DataValueType value { get; }
		List<IPointModel> points { get; }
		bool contains(IPoint point);
		void _layout(_BaseShape region);
		double _getTick();
		void _setTick(double value);
	}
}
