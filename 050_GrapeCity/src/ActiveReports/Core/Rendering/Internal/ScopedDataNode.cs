/*
 * A node in a tree of interactive data regions, holding a display name, scope key, child nodes,
 * filters and region type. Every value is fixed at construction, and each overridden
 * InteractiveDataNode property returns its stored field.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ScopedDataNode : InteractiveDataNode
	{
		private readonly string _displayName;
		private readonly GrapeCity.ActiveReports.Extensibility.Rendering.Components.ScopeKey _scopeKey;
		private readonly IEnumerable<InteractiveDataNode> _children;
		private readonly IEnumerable<InteractiveFilterData> _filters;
		private readonly InteractiveNodeRegionType _regionType;
		private readonly string _bookmarkId;

		/// <summary>
		/// The children and filters arrive as read-only lists but are exposed only as enumerables.
		/// </summary>
		public ScopedDataNode(string displayName, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ScopeKey scopeKey, IReadOnlyList<InteractiveDataNode> children, 
			IReadOnlyList<InteractiveFilterData> filters, InteractiveNodeRegionType regionType)
		{
			_displayName = displayName;
			_scopeKey = scopeKey;
			_children = children;
			_filters = filters;

			_regionType = regionType;
			// The bookmark id is derived once from the scope path. For example, a Path of "Table1"
			// gives "$scope_Table1".
			_bookmarkId = "$scope_" + scopeKey.Path;
		}

		public override string DisplayName => _displayName;

		public override GrapeCity.ActiveReports.Extensibility.Rendering.Components.ScopeKey ScopeKey => _scopeKey;

		public override IEnumerable<InteractiveDataNode> Children => _children;

		public override IEnumerable<InteractiveFilterData> Filters => _filters;

		public override InteractiveNodeRegionType RegionType => _regionType;

		public override string BookmarkId => _bookmarkId;
	}
}
