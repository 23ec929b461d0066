/*
 * Keeps the state shared by single legend data models: the definition, an optional adopter, a
 * legend option that defaults to a new _LegendOption(null, false), a label builder, an
 * availability flag and kind bits. The kind bits start from the definition's legend type, and
 * _applyKind only adds to them. Here _refresh does nothing and queryInterface returns null for
 * every name, and subclasses override these, as _EmptyColorLegendDataModel does for
 * "IColorLegend".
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
        private bool _available;
        private int _kindFlags;

        public _SingleLegendDataModel(
            ILegendDefinition legendDefinition,
            ILegendOption legendOption,
            ILegendAdopter adopter = null
        )
        {
            this._definition = legendDefinition;
            this._adopter = adopter;
            this._option = legendOption != null ? legendOption : new _LegendOption(null, false);
            this._labelBuilder = new _LegendLabelBuilder();
            // A new model starts as available until _setAvailable changes it.
            this._available = true;
            this._kindFlags = (int)_LegendUtility._typeToKind(legendDefinition._legendType);
        }

        public ILegendDefinition _getDefinition()
        {
            return this._definition;
        }

        public string _visualType()
        {
            return this._getDefinition()._legendVisualType;
        }

        public List<IPlotView> _findRelatedPlotViews(IPlotAreaView plotAreaView)
        {
            // The == on interface references compares identity, so only views holding the very
            // same plot definition object are kept.
            return ArrayExtension.filter<IPlotView>(plotAreaView._getPlotViews(), (plotView) => plotView._getDefinition() == this._definition._plotDefinition);
        }

        public void _applyKind(int kind)
        {
            // Bitwise OR means kinds accumulate and none is ever cleared. For example, flags 1
            // after applying 4 become 5, and applying 4 again leaves 5.
            this._kindFlags |= kind;
        }

        public int _kind()
        {
            return this._kindFlags;
        }

        public bool _getAvailable()
        {
            return this._available;
        }

        public void _setAvailable(bool value)
        {
            this._available = value;
        }

        public virtual void _refresh(IPlotAreaView plotAreaView)
        {
        }

        public virtual IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
