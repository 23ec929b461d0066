/*
 * Holds the state of a condition-based filter editor: the conditions offered for one value type,
 * the chosen condition, and up to two operand strings. Whether each operand input is shown is
 * derived from the chosen condition, so changing the condition also raises notifications for
 * `ShowFirstInput` and `ShowSecondInput`. `ClearSelection` goes back to no condition and empties
 * both operands.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common.ViewModel.Interactivity;

[EditorBrowsable(EditorBrowsableState.Never)]
public class ByConditionFilterViewModel : ActiveModel
{
    private FilterConditionType _selectedConditionType;
    private string _conditionValue;
    private string _conditionSecondValue;

    public ByConditionFilterViewModel(InteractiveFilterValueType valueType)
    {
        // The iterator is materialized once, so the offered list stays fixed for the life of the
        // view model; Boolean, for example, gives four entries: IsNull, NotIsNull, Equal,
        // NotEqual.
        AvailableConditions = GetAvailableConditions(valueType).ToList().AsReadOnly();
        // This raises notifications only if None differs from the field's default enum value.
        SelectedConditionType = FilterConditionType.None;
    }

    public IReadOnlyList<FilterConditionType> AvailableConditions { get; }

    public FilterConditionType SelectedConditionType
    {
        get => _selectedConditionType;
        set
        {
            // The two Show properties have no setters of their own, so their notifications must
            // come from here or bound inputs would not appear or hide.
            if (_selectedConditionType != value)
            {
                _selectedConditionType = value;
                RaisePropertyChanged(nameof(SelectedConditionType));
                RaisePropertyChanged(nameof(ShowFirstInput));
                RaisePropertyChanged(nameof(ShowSecondInput));
            }
        }
    }

    public string ConditionValue
    {
        get => _conditionValue;
        set
        {
            // String equality is ordinal and treats null and "" as different, so setting "" after
            // null still raises.
            if (!Equals(_conditionValue, value))
            {
                _conditionValue = value;
                RaisePropertyChanged(nameof(ConditionValue));
            }
        }
    }

    public string ConditionSecondValue
    {
        get => _conditionSecondValue;
        set
        {
            if (!Equals(_conditionSecondValue, value))
            {
                _conditionSecondValue = value;
                RaisePropertyChanged(nameof(ConditionSecondValue));
            }
        }
    }

    /// <summary>
    /// True for every condition except None, IsNull and NotIsNull; for example, Greater shows the
    /// input and IsNull hides it.
    /// </summary>
    public bool ShowFirstInput => SelectedConditionType is not (FilterConditionType.None or FilterConditionType.IsNull or FilterConditionType.NotIsNull);

    /// <summary>
    /// Only the range conditions take a second operand: Between shows both inputs, while Greater
    /// shows just the first.
    /// </summary>
    public bool ShowSecondInput => SelectedConditionType is FilterConditionType.Between or FilterConditionType.NotBetween or FilterConditionType.DateBetween or FilterConditionType.DateNotBetween;

    public void ClearSelection()
    {
        SelectedConditionType = FilterConditionType.None;
        ConditionValue = null;
        ConditionSecondValue = null;
    }

    /// <summary>
    /// Every value type starts with IsNull and NotIsNull; a value type with no case below gets only
    /// those two.
    /// </summary>
    private static IEnumerable<FilterConditionType> GetAvailableConditions(InteractiveFilterValueType valueType)
    {
        yield return FilterConditionType.IsNull;
        yield return FilterConditionType.NotIsNull;
        switch (valueType)
        {
            // String conditions compare text patterns.
            case InteractiveFilterValueType.String:
                yield return FilterConditionType.Like;
                yield return FilterConditionType.NotLike;
                yield return FilterConditionType.BeginsWith;
                yield return FilterConditionType.NotBeginsWith;
                yield return FilterConditionType.EndsWith;
                break;
            // This version's engine has no Number or Date value type: its numbers are Integer, FloatingPoint and
            // Decimal, and its dates are DateTime (the list below).
            case InteractiveFilterValueType.Integer:
            case InteractiveFilterValueType.FloatingPoint:
            case InteractiveFilterValueType.Decimal:
                yield return FilterConditionType.Greater;
                yield return FilterConditionType.Less;
                yield return FilterConditionType.GreaterOrEqual;
                yield return FilterConditionType.Between;
                yield return FilterConditionType.NotBetween;
                break;
            case InteractiveFilterValueType.DateTime:
                yield return FilterConditionType.Before;
                yield return FilterConditionType.After;
                yield return FilterConditionType.OnOrBefore;
                yield return FilterConditionType.OnOrAfter;
                yield return FilterConditionType.DateBetween;
                yield return FilterConditionType.DateNotBetween;
                yield return FilterConditionType.InLast;
                yield return FilterConditionType.NotInLast;
                yield return FilterConditionType.InNext;
                yield return FilterConditionType.NotInNext;
                break;
            // Boolean values offer only equality tests.
            case InteractiveFilterValueType.Boolean:
                yield return FilterConditionType.Equal;
                yield return FilterConditionType.NotEqual;
                break;
        }
    }
}
