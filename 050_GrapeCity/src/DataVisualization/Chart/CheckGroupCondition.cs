/*
 * Label position check that rejects any candidate position overlapping the group's items needing
 * checks, as captured at construction.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
  public class CheckGroupCondition : ICondition
  {
    private readonly List<_RadialBarDataLabelViewEx> _itemsNeedConsiderCheck;

    public CheckGroupCondition(_RadialBarDataLabelViewExGroup group)
    {
      this._itemsNeedConsiderCheck = group.getItemsNeedConsiderCheck();
    }

    public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
    {
      // A position is valid only when nothing intersects it.
      return !target.intersectWith(validateInformation.posInfo, this._itemsNeedConsiderCheck);
    }
  }
}
