/*
 * Rejects a candidate label position when the target label placed there would intersect any item
 * its group reports as needing a check.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class CheckGroupCondition : ICondition
    {
        private readonly List<_RadialBarDataLabelViewEx> _items;

        public CheckGroupCondition(_RadialBarDataLabelViewExGroup group)
        {
            this._items = group.getItemsNeedConsiderCheck();
        }

        public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
        {
            // The result is negated, so any intersection makes the position invalid.
            return !target.intersectWith(validateInformation.posInfo, _items);
        }
    }
}
