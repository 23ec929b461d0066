/*
 * Provides a color legend model built without a legend option, so the base substitutes a default.
 * It answers an "IColorLegend" query with itself and picks its color iterator from the plot first,
 * then from the plot area.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _EmptyColorLegendDataModel : _SingleLegendDataModel, IColorLegend
	{
		public _EmptyColorLegendDataModel(ILegendDefinition encodingDefinition, ILegendAdopter adopter = null) : base(encodingDefinition, null, adopter)
		{
		}

		public IColorIterator _getColorIterator(IPlotAreaView plotAreaView)
		{
			// The plot definition's own iterator wins. The plot area view's iterator is used only
			// when the plot definition returns null.
			IColorIterator result = _definition._plotDefinition.colorIterator();
            if (result == null)
                result = plotAreaView._colorIterator;

			return result;
		}

		public override IQueryInterface queryInterface(string name)
		{
			if (name == "IColorLegend")
			{
				return this;
			}
			return base.queryInterface(name);
		}
	}
}
