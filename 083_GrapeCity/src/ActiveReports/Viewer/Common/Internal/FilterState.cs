/*
 * Immutable snapshot of one filter's identifier, condition and selected values. It serves as one
 * entry of an undo snapshot.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Document;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	// Record to store immutable state of each filter
	internal sealed record FilterState
	{
		private readonly string _filterId;
		private readonly IReadOnlyList<object> _values;
		private readonly FilterConditionType _conditionType;

		public string FilterId => _filterId;
		public IReadOnlyList<object> Values => _values;
		public FilterConditionType ConditionType => _conditionType;

		public FilterState(string filterId, FilterConditionType conditionType, IReadOnlyList<object> values)
		{
			// Both reference arguments are required. The condition is a value type, so it needs no
			// null check.
			_filterId = filterId ?? throw new ArgumentNullException("filterId");
			_values = values ?? throw new ArgumentNullException("values");
			_conditionType = conditionType;
		}
	}
}
