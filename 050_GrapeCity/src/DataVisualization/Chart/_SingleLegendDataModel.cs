/*
 * Serves as the base for legend data models that each carry one legend definition. The constructor
 * fills in defaults, derives the initial kind bits from the definition's legend type and marks the
 * model available. Subclasses override _refresh and queryInterface; here, queryInterface returns
 * null for every name, so interface lookups end at this class.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _SingleLegendDataModel : ISingleLegendDataModel
	{
		public ILegendDefinition _definition { get; private set; }
        public ILegendAdopter _adopter { get; private set; }
        public ILegendOption _option { get; private set; }
		public _LegendLabelBuilder _labelBuilder { get; private set; }
        public _SingleLegendDataModel(ILegendDefinition legendDefinition, ILegendOption legendOption, ILegendAdopter adopter = null)
        {
            _definition = legendDefinition;
            _adopter = adopter;
            // A null option is replaced by a fresh _LegendOption, so _option is never null after
            // construction.
            _option = legendOption ?? new _LegendOption();
            _labelBuilder = new _LegendLabelBuilder();
            _available = true;
            // The starting bits come from the legend type. _applyKind can only add bits after
            // that; no member here clears them.
            _kinds = (int)_LegendUtility._typeToKind(legendDefinition._legendType);
        }

        public ILegendDefinition _getDefinition()
        {
            return _definition;
        }

        public string _visualType()
        {
            return _getDefinition()._legendVisualType;
        }

        public List<IPlotView> _findRelatedPlotViews(IPlotAreaView plotAreaView)
        {
            // Related plot views are those whose definition is the same reference as this legend's
            // plot definition.
            return plotAreaView._getPlotViews().filter(plotView => plotView._getDefinition() == _definition._plotDefinition);
        }

        private bool _available;

        public void _applyKind(int kind)
        {
            // Example: kinds 1, then applying 4, gives 5. Applying 4 again leaves the value at 5.
            _kinds |= kind;
        }

        private int _kinds;
        public int _kind()
        {
            return _kinds;
        }
        public bool _getAvailable()
        {
            return _available;
        }

        public void _setAvailable(bool value)
        {
            _available = value;
        }

        public virtual void _refresh(IPlotAreaView plotAreaView) { }
        public virtual IQueryInterface queryInterface(string name) { return null; }
    }
}
