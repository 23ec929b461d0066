using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Provides root node of interactive data.
	/// </summary>
	public abstract class InteractiveData
	{
		/// <summary>
		/// An internal constructor keeps subclasses inside this assembly.
		/// </summary>
		internal InteractiveData()
		{
		}

		/// <summary>
		/// Returns a collection of child <see cref="InteractiveDataNode"/> objects.
		/// </summary>
		public abstract IEnumerable<InteractiveDataNode> Children { get; }
	}


	/// <summary>
	/// Node of interactive data suitable for building a representation of interactive data.
	/// </summary>
	public abstract class InteractiveDataNode
	{
		/// <summary>
		/// Nodes can be built only inside this assembly, and each one is identified by its
		/// ScopeKey.
		/// </summary>
		internal InteractiveDataNode()
		{
		}

		/// <summary>
		/// The node's display name.
		/// </summary>
		public abstract string DisplayName { get; }

		/// <summary>
		/// The scope key that identifies this data node.
		/// </summary>
		public abstract ScopeKey ScopeKey { get; }

		/// <summary>
		/// Returns a collection of child <see cref="InteractiveDataNode"/> objects.
		/// </summary>
		public abstract IEnumerable<InteractiveDataNode> Children { get; }

		/// <summary>
		/// Returns a collection of <see cref="InteractiveFilterData"/> objects.
		/// </summary>
		public abstract IEnumerable<InteractiveFilterData> Filters { get; }

		/// <summary>
		/// Returns the type of region (static or dynamic) defined for the node.
		/// </summary>
		public abstract InteractiveNodeRegionType RegionType { get; }

		/// <summary>
		/// Returns the BookmarkId associated with the node.
		/// </summary>
		public abstract string BookmarkId { get; }
	}

	/// <summary>
	/// Provides information about node's filter.
	/// </summary>
	public abstract class InteractiveFilterData
	{
		/// <summary>
		/// TargetScopeKey is null when the filter targets no other node.
		/// </summary>
		internal InteractiveFilterData()
		{
		}

		/// <summary>
		/// Returns the filter name.
		/// </summary>
		public abstract string DisplayName { get; }

		/// <summary>
		/// Returns a list of filter values.
		/// </summary>
		public abstract IEnumerable<object> Values { get; }

		/// <summary>
		/// Returns the type of filter UI for a user to select filter values (dropdown, radiobutton etc.).
		/// </summary>
		public abstract InteractiveFilterUiType UiType { get; }

		/// <summary>
		/// Returns the type of filter value (single value, multiple values, range of values).
		/// </summary>
		public abstract InteractiveFilterValueType ValueType { get; }

		/// <summary>
		/// Returns the filter's expression.
		/// </summary>
		public abstract string FilterExpression { get; }

		/// <summary>
		/// Returns the filter's target scope key if it is targeted to other node.
		/// </summary>
		public abstract ScopeKey? TargetScopeKey { get; }
	}
}
