/*
 * Extension helpers over project-system tree nodes: they read a node's SubType, classify nodes as
 * source, embedded resource or compile items, and look up the item node for a document path in the
 * published project tree.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.VisualStudio.ProjectSystem;

namespace GrapeCity.ActiveReports.VisualStudio.Tools
{
	internal static class ProjectTreeExtensions
	{
		/// <summary>
		/// Returns null rather than a task for a null node, a root node or a node without browse
		/// properties, so callers must check for null before awaiting.
		/// </summary>
		public static Task<string> GetSubTypeAsync(this IProjectTree node)
		{
			if (node?.Parent != null)
				return node.BrowseObjectProperties?.GetPropertyValueAsync("SubType");
			return null;
		}

		public static bool IsSourceFile(this IProjectTree node)
		{
			return node.Flags.Contains(ProjectTreeFlags.Common.SourceFile);
		}

		public static bool IsResourceFile(this IProjectTree node)
		{
			// The ItemType comparison is case-sensitive; a missing property gives false.
			return node.GetProperty("ItemType")?.ToString()?.Equals("EmbeddedResource") ?? false;
		}

		public static async Task<IProjectItemTree> GetProjectTreeItemAsync(this IProjectTreeService treeService, string documentMoniker)
		{
			var publishedtree = await treeService.PublishAnyNonLoadingTreeAsync();
			var item = publishedtree.TreeProvider.FindByPath((await treeService.PublishAnyNonLoadingTreeAsync()).Tree, documentMoniker);
			// A path that is not found, or a node that is not an item node, gives null.
			return item as IProjectItemTree;
		}

		/// <summary>
		/// Excludes files nested under another source file and requires the Compile item type,
		/// compared case-insensitively.
		/// </summary>
		public static bool IsCompileSourceFile(this IProjectItemTree node)
		{
			return node != null &&
					node.Parent != null &&
					!node.Parent.Flags.Contains(ProjectTreeFlags.SourceFile) &&
					string.Equals(node.Item?.ItemType, "Compile", StringComparison.OrdinalIgnoreCase);
		}
	}
}
