using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Document;
using DomainInteractiveFilterValueType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.InteractiveFilterValueType;

namespace GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity
{
	/// <summary>
	/// Presentation wrapper for one filter. Condition and Values are the only parts a user can
	/// change.
	/// </summary>
	public abstract class InteractivityFilterModelBase : ActiveModel
	{
		/// <summary>
		/// Gets a unique identifier of the associated <see cref="InteractivityFilter"/>.
		/// </summary>
		public abstract string Id { get; }

		/// <summary>
		/// Gets the display name of the filter.
		/// </summary>
		public abstract string DisplayName { get; }

		/// <summary>
		/// Gets the list of available filter values.
		/// </summary>
		public abstract IReadOnlyList<object> AvailableValues { get; }

		/// <summary>
		/// Gets the value type of the filter.
		/// </summary>
		public abstract DomainInteractiveFilterValueType ValueType { get; }

		/// <summary>
		/// Gets the UI type used to render the filter.
		/// </summary>
		public abstract InteractiveFilterUiType UiType { get; }

		/// <summary>
		/// Gets the current filter condition.
		/// </summary>
		public abstract FilterConditionType Condition { get; set; }

		/// <summary>
		/// Gets the list of selected filter values.
		/// </summary>
		public abstract ObservableCollection<object> Values { get; }
	}
}
