/*
 * A color legend with no legend option of its own: the base receives null and falls back to its
 * default option. It answers the "IColorLegend" query with itself. Its color iterator comes from
 * the plot definition, or from the plot area view when the plot definition gives none.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _EmptyColorLegendDataModel : _SingleLegendDataModel, IColorLegend
    {
        public _EmptyColorLegendDataModel(
            ILegendDefinition encodingDefinition,
            ILegendAdopter adopter = null
            )
            : base(encodingDefinition, null, adopter)
        {
        }

        public IColorIterator _getColorIterator(IPlotAreaView plotAreaView)
        {
            IColorIterator colorIterator = this._definition._plotDefinition.colorIterator();

            if (colorIterator == null)
            {
                colorIterator = plotAreaView._colorIterator;
            }

            return colorIterator;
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
