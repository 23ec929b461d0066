/*
 * Builds a read-only tree of interactivity scopes from rendering data nodes, with one scope per
 * node. CreateInstance recurses through child nodes, maps each region type to the public scope
 * type, and wraps each node filter in an InteractivityFilter that has a FilterId and a resolved
 * display name. The Select calls are lazy, so the recursion and the filter wrapping run only when
 * the constructor calls ToList on them.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Document
{
	/// <summary>
	/// Provides information about scopes in the interactivity tree of the current page.
	/// </summary>
	public sealed class InteractivityScope
	{
		private readonly List<InteractivityScope> _children;
		private readonly List<InteractivityFilter> _filters;

		/// <summary>
		/// Returns the list of interactivity filters directly associated with this scope.
		/// </summary>
		public IReadOnlyList<InteractivityFilter> Filters => _filters;

		internal static InteractivityScope CreateInstance(InteractiveDataNode dataNode)
		{			
			var displayName = dataNode.DisplayName;
			var bookmarkId = dataNode.BookmarkId;
			var scopeType = MapRegionType(dataNode.RegionType);
			var children = dataNode.Children?.Select(CreateInstance);
			var filters = dataNode.Filters?.Select((filter, idx) =>
			{
				// A filter that targets another scope is keyed by that scope's path and a negative
				// index, -(idx + 1), so idx 0 gives -1 and idx 2 gives -3. Filters defined in this
				// scope keep idx, which starts at 0, so the two kinds never share an index value.
				var (scopeId, filterIndex) = filter.TargetScopeKey != null
					?
					// filter targeting another scope
					(filter.TargetScopeKey.GetValueOrDefault().Path, -(idx + 1))
					:
					// filter defined in this scope
					(dataNode.ScopeKey.Path, idx);

				// The available values are copied into a new list here, so the filter keeps its
				// own list.
				return new InteractivityFilter(new FilterId(scopeId, filterIndex), ResolveDisplayName(filter.DisplayName, filter.FilterExpression, idx), filter.UiType, filter.ValueType,
					filter.Values.ToList(), filter.FilterExpression);
			});
			return new InteractivityScope(displayName, bookmarkId, scopeType, children, filters);
		}

		/// <summary>
		/// Any region type not listed below maps to Unknown instead of throwing.
		/// </summary>
		private static InteractivityScopeType MapRegionType(InteractiveNodeRegionType regionType) => regionType switch
		{
				InteractiveNodeRegionType.DataSet => InteractivityScopeType.DataSet,
				InteractiveNodeRegionType.List => InteractivityScopeType.List,
				InteractiveNodeRegionType.Table => InteractivityScopeType.Table,
				InteractiveNodeRegionType.Tablix => InteractivityScopeType.Tablix,
				InteractiveNodeRegionType.CustomReportItem => InteractivityScopeType.CustomReportItem,
				InteractiveNodeRegionType.BandedList => InteractivityScopeType.BandedList,
				InteractiveNodeRegionType.Sparkline => InteractivityScopeType.Sparkline,
				InteractiveNodeRegionType.Chart => InteractivityScopeType.Chart,
				InteractiveNodeRegionType.Group => InteractivityScopeType.Group,
				InteractiveNodeRegionType.TableGroup => InteractivityScopeType.TableGroup,
				InteractiveNodeRegionType.RowHierarchy => InteractivityScopeType.RowHierarchy,
				InteractiveNodeRegionType.ColumnHierarchy => InteractivityScopeType.ColumnHierarchy,
				InteractiveNodeRegionType.Subreport => InteractivityScopeType.Subreport,
				_ => InteractivityScopeType.Unknown
			};
		/// <summary>
		/// An explicit name wins. Otherwise the first field the expression references is put into
		/// the default name format. If there is no such field, the fallback name uses a 1-based
		/// position, so idx 0 shows as 1.
		/// </summary>
		private static string ResolveDisplayName(string displayName, string filterExpression, int filterIndex)
		{
			if (!string.IsNullOrEmpty(displayName))
				return displayName;

			var fieldName = ExtractFieldName(filterExpression);
			return fieldName != null
				? string.Format(CommonResources.InteractiveFilterDefaultDisplayName, fieldName)
				: string.Format(CommonResources.InteractiveFilterFallbackDisplayName, filterIndex + 1);
		}

		private static string ExtractFieldName(string expression)
		{
			if (string.IsNullOrEmpty(expression))
				return null;
			// Any failure while parsing the expression gives null, so a malformed expression falls
			// back to the numbered name instead of stopping the tree build.
			try
			{
				var info = (Enterprise.Data.Expressions.ExpressionInfo)expression;
				// Non-expressions and invalid expressions give no field name.
				if (!info.IsExpression || !info.IsValid())
					return null;

				// Returns null when the expression references no fields.
				return info.GetReferencedFields().FirstOrDefault();
			}
			catch
			{
				return null;
			}
		}

		internal InteractivityScope(string displayName, string bookmarkId, InteractivityScopeType scopeType,
			IEnumerable<InteractivityScope> children, IEnumerable<InteractivityFilter> filters)
		{
			DisplayName = displayName;
			BookmarkId = bookmarkId;
			ScopeType = scopeType;
			// Null child or filter sequences become empty lists, so Children and Filters are never
			// null.
			_children = children?.ToList() ?? new List<InteractivityScope>();
			_filters = filters?.ToList() ?? new List<InteractivityFilter>();
		}

		/// <summary>
		/// Gets the display name of the scope.
		/// </summary>
		public string DisplayName { get; }

		/// <summary>
		/// Gets the bookmark id of the scope.
		/// </summary>
		public string BookmarkId { get; }

		/// <summary>
		/// Gets the type of the scope.
		/// </summary>
		public InteractivityScopeType ScopeType { get; }

		/// <summary>
		/// Gets the immediate descendant scopes in the interactivity tree.
		/// </summary>
		public IReadOnlyList<InteractivityScope> Children => _children;
	}
}
