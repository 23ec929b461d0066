/*
 * Describes a legend whose items come from a caller-supplied list rather than from data, with an
 * optional sort definition. The constructor hands the base the fixed string "Default" in place of
 * a fourth argument. equalsWith decides sameness in stages: the base comparison, then the sort
 * definitions, then the item lists compared position by position.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CustomLegendEncodingDefinition : _LegendEncodingDefinition, ICustomLegendEncodingDefinition
    {
        /// <summary>
        /// The item list is stored by reference, so later changes the caller makes to that list
        /// show up in _getCustomLegendItems and in equality checks.
        /// </summary>
        public _CustomLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            LegendType type,
            List<ILegendItemEncodingOption> legendItems,
            string label,
            ISortDefinition sortDefinition,
            ILegendDataModelBuilder legendDataModelBuilder)
            : base(
                plotDefinition,
                type,
                "Default",
                label,
                legendDataModelBuilder
                )
        {
            _customLegendItems = legendItems;
            _sortDefinition = sortDefinition;
        }

        private readonly List<ILegendItemEncodingOption> _customLegendItems;

        public ISortDefinition _sortDefinition { get; private set; }

        public List<ILegendItemEncodingOption> _getCustomLegendItems()
        {
            return _customLegendItems;
        }

        public override bool equalsWith(ILegendDefinition definition)
        {
            // The base comparison runs first, so a definition that fails it is rejected before the
            // interface test.
            if (!base.equalsWith(definition))
                return false;

            if (!(definition is ICustomLegendEncodingDefinition))
                return false;


            ICustomLegendEncodingDefinition def = definition as ICustomLegendEncodingDefinition;

            // Two null sort definitions count as equal. If only one side is null, the definitions
            // differ. When both are set, the comparison is delegated to this side's equalsWith.
            if (_sortDefinition !=null)
            {
                if(def._sortDefinition == null)
                    return false;

                if (!_sortDefinition.equalsWith(def._sortDefinition))
                    return false;
            }
           else
            {
                if (def._sortDefinition != null)
                    return false;
            }

            // Differing counts end the check here, which also keeps the indexed access in the loop
            // below within bounds.
            if  (_getCustomLegendItems().Count != def._getCustomLegendItems().Count)
                return false;

            var matched = false;
            for (var i = 0;  i < _getCustomLegendItems().Count; i++)
            {
                // The comparison depends on order, so the same items in a different order make the
                // definitions unequal. Only title and ruleType are compared; other fields of the
                // item options are ignored.
                if (!(_getCustomLegendItems()[i].title == def._getCustomLegendItems()[i].title))
                    return false;

                if (!(_getCustomLegendItems()[i].ruleType == def._getCustomLegendItems()[i].ruleType))
                    return false;

                matched = true;
            }

            return matched;

        }
    }
}
