/*
 * Abstract description of an interactive filter: its id and display data are read-only, while
 * Condition and Values hold the selection that callers change.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Internal
{
	internal abstract class InteractivityFilterBase
	{
		/// <summary>
		/// The id is a plain string here, not a FilterId.
		/// </summary>
		public abstract string Id { get; }
		public abstract string DisplayName { get; }
		public abstract InteractiveFilterUiType UiType { get; }
		public abstract InteractiveFilterValueType ValueType { get; }
		public abstract IReadOnlyList<object> AvailableValues { get; }
		public abstract FilterConditionType Condition { get; set; }
		public abstract IList<object> Values { get; }
	}
}
