/*
 * An immutable record of one interactive filter's settings. The constructor stores each argument
 * in a readonly field, and each overridden InteractiveFilterData property returns its field
 * unchanged.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class FilterDataItem : InteractiveFilterData
	{
		private readonly string _displayName;
		private readonly IEnumerable<object> _values;
		private readonly InteractiveFilterUiType _uiType;
		private readonly InteractiveFilterValueType _valueType;
		private readonly string _filterExpression;
		private readonly GrapeCity.ActiveReports.Extensibility.Rendering.Components.ScopeKey? _targetScopeKey;

		/// <summary>
		/// The argument order differs from the property order: filterExpression comes before
		/// valueType. Callers that omit targetScopeKey get a filter whose TargetScopeKey is null.
		/// </summary>
		public FilterDataItem(string displayName, IEnumerable<object> values, InteractiveFilterUiType uiType,
			string filterExpression, InteractiveFilterValueType valueType, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ScopeKey? targetScopeKey = null)
		{
			_displayName = displayName;
			_values = values;
			_uiType = uiType;
			_valueType = valueType;
			_filterExpression = filterExpression;
			_targetScopeKey = targetScopeKey;
		}

		public override string DisplayName => _displayName;

		public override IEnumerable<object> Values => _values;

		public override InteractiveFilterUiType UiType => _uiType;

		public override InteractiveFilterValueType ValueType => _valueType;

		public override string FilterExpression => _filterExpression;

		public override GrapeCity.ActiveReports.Extensibility.Rendering.Components.ScopeKey? TargetScopeKey => _targetScopeKey;
	}
}
