using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Document
{
	/// <summary>
	/// Provides information about a filter on an interactive dataset.
	/// </summary>
	public sealed class InteractivityFilter
	{
		/// <summary>
		/// The raw expression is kept so that a display name can be derived from it and for
		/// internal use.
		/// </summary>
		internal string FilterExpression { get; }

		internal InteractivityFilter(FilterId id, string displayName, InteractiveFilterUiType uiType, InteractiveFilterValueType valueType, 
			IReadOnlyList<object> availableValues, string filterExpression)
		{
			Id = id;
			DisplayName = displayName;
			UiType = uiType;
			ValueType = valueType;
			// The list passed in is stored as given, not copied.
			AvailableValues = availableValues;
			FilterExpression = filterExpression;
		}

		/// <summary>
		/// Gets the filter id.
		/// </summary>
		public FilterId Id { get; }
		/// <summary>
		/// This property is never assigned, so it is always 0. The public index is held in
		/// Id.FilterIndex.
		/// </summary>
		internal int FilterIndex { get; }

		/// <summary>
		/// Gets the display name of the filter.
		/// </summary>
		public string DisplayName { get; }

		/// <summary>
		/// Gets the type of UI on which the filter is based.
		/// </summary>
		public InteractiveFilterUiType UiType { get; }

		/// <summary>
		/// Gets the type of values which the filter contains.
		/// </summary>
		public InteractiveFilterValueType ValueType { get; }

		/// <summary>
		/// Gets the list of available values to filter by.
		/// </summary>
		public IReadOnlyList<object> AvailableValues { get; }

		/// <summary>
		/// Gets or sets the filter condition applied to the dataset.
		/// </summary>
		public FilterConditionType Condition { get; set; }

		/// <summary>
		/// Provides a collection of values to filter by.
		/// </summary>
		public IList<object> Values { get; } = new List<object>();

		/// <summary>
		/// Resets all filter conditions.
		/// </summary>
		/// <remarks>
		/// The <see cref="Condition"/> property is reset to <see cref="FilterConditionType.None"/> and <see cref="Values"/> to the empty list.
		/// </remarks>
		public void Reset()
		{
			// Only the user's choice is cleared. Id, DisplayName and AvailableValues keep their
			// values.
			Condition = FilterConditionType.None;
			// The same list instance is cleared rather than replaced, so references held by
			// callers stay valid.
			Values.Clear();
		}
	}
}
